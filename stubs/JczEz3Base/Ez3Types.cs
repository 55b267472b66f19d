// Plain stand-in for the marking kernel's own record types (JczEz3Base): points, boxes, font
// records, hatch and barcode parameters, as LanveVio passes them to the kernel.
namespace JczEz3Base
{
    public struct PT_2D
    {
        public double x, y;

        public PT_2D(double dx, double dy)
        {
            x = dx; y = dy;
        }
    }

    public struct BOX_2D
    {
        public PT_2D A, B;
    }

    /// <summary>One installed font: its name and its one type.</summary>
    public class Ez3FontRecord
    {
        internal const int FONT_TTF = 0, FONT_JSF = 1, FONT_DMF = 2, FONT_BCF = 3, FONT_SHX = 4;

        public string FontName;
        internal int FontType;

        public bool IsTTF { get { return FontType == FONT_TTF; } }
        public bool IsJSF { get { return FontType == FONT_JSF; } }
        public bool IsDMF { get { return FontType == FONT_DMF; } }
        public bool IsBCF { get { return FontType == FONT_BCF; } }
        public bool IsSHX { get { return FontType == FONT_SHX; } }
    }

    /// <summary>One hatch fill. LanveVio only hands these to the kernel and back, reading no field.</summary>
    public class Ez3HatchParam
    {
    }

    /// <summary>A text's barcode values: 22 int and 28 double parameters, fonts and three fills.</summary>
    public class Ez3BarcodeParam
    {
        int[] m_nParam = new int[22];
        double[] m_dParam = new double[28];
        public string m_strBarcodeFontName = "";
        public string m_strTextFontName = "";
        public Ez3HatchParam m_HatchFillParam1 = new Ez3HatchParam();
        public Ez3HatchParam m_HatchFillParam2 = new Ez3HatchParam();
        public Ez3HatchParam m_HatchFillParam3 = new Ez3HatchParam();

        public int[] GetParamN() { return (int[])m_nParam.Clone(); }
        public double[] GetParamD() { return (double[])m_dParam.Clone(); }
        public void SetParamN(int[] nParam) { m_nParam = (int[])nParam.Clone(); }
        public void SetParamD(double[] dParam) { m_dParam = (double[])dParam.Clone(); }
    }
}
