/*
 * Shows one marking pen's parameters in a categorized property grid and writes every edit back to
 * the entity manager. ChangeLaserType_Internal rebuilds all rows from scratch. Which rows exist
 * depends on the static laser and fiber types, the Show* flags and DisableChangeOnOff. UpdatePen
 * only refreshes the values of rows already present. ChangeParamState then locks or unlocks rows
 * by position from the read-only, mark-enable and default-parameter states. Edits arrive in
 * PropertyValueChangedEventHandler, which sets the matching m_penParam field by row name and
 * stores the pen with SetMarkerPenParam, while the manager's OnSelectEntChanged event loads the
 * picked entity's pen on the UI thread.
 */
using System;
using System.Windows.Forms;
using JczTool;
using JczControl.JPropertyGrid;
using JczMath;
using JczEz3Base;
using System.Drawing;
namespace LanveVio
{
    public partial class LorroviaPenParamCtrl : UserControl
    {
        /// <summary>
        /// The manager that stores pen parameters and reports selection changes. While it is null,
        /// the grid is left empty and edits are dropped, because both the rebuild and the change
        /// handler return early on null.
        /// </summary>
        private JczEntMgr m_entMgr = null;
        public JczEntMgr EntMgr
        {
            get { return m_entMgr; }
            set
            {
                // Assigning a non-null manager subscribes to its selection event and rebuilds the
                // grid at once. The Show* and DisableChangeOnOff flags should therefore be set
                // before this assignment. Assigning null only clears the field, and rows already
                // built stay until the next rebuild.
                m_entMgr = value;
                if (m_entMgr != null)
                {
                    m_entMgr.OnSelectEntChanged += new SelectEntChangedEvent(OnSelectEntChanged);
                    // ChangeLaserType marshals to the UI thread itself, so this setter may be used
                    // from any thread.
                    ChangeLaserType();
                }
            }
        }
        /// <summary>
        /// Raised after the enable-mark or color row is edited, once the new value has been stored
        /// with SetMarkerPenParam. No other edit in the change handler raises it.
        /// </summary>
        public event PenBaseInfoChangedEvent OnPenBaseInfoChanged = null;
        private JczLogWndControl m_wndLogCtrl = null;
        /// <summary>
        /// Splitter position passed to MoveSplitterTo at the start of every rebuild. Changing the
        /// field has no visible effect until ChangeLaserType runs again.
        /// </summary>
        public int m_nSplitSize = 120;
        /// <summary>
        /// When true, the Pen category holds only the name row, and the mark-enable, color,
        /// default-parameter and loop rows are not built. That shifts every later row position.
        /// ChangeParamState reads the flag to choose its starting positions, so a rebuild must
        /// follow any change to it.
        /// </summary>
        private bool m_bDisableChangeOnOff = false;

        /// <summary>
        /// Section flags, all read only while ChangeLaserType_Internal builds rows. Each set flag
        /// adds its section's rows and advances the category numbering by one. Changing a flag
        /// after the grid is built takes effect on the next ChangeLaserType call.
        /// </summary>
        private bool m_bShowSKYParam = false;
        private bool m_bShowPSOParam = false;
        private bool m_bShowPROJECTParam = false;
        private bool m_bShowFOCUSParam = false;
        private bool m_bShowSCANCONTROLParam = false;
        private bool m_bShowWOBBLEParam = false;
        private bool m_bShowPOINTParam = false;
        private bool m_bShowJUMPParam = false;
        private bool m_bShowDELAYParam = false;
        private bool m_bShowPOWERRAMPParam = false;
        private bool m_bShowSPEEDRAMPParam = false;
        private bool m_bShowFREQRAMPParam = false;
        private bool m_bShowMARKSTEPParam = false;
        /// <summary>
        /// Read-only mode, applied by ChangeParamState over every other state: when true, all rows
        /// are locked whatever DisableMark and UseDefParam hold. The setter does not reapply locks,
        /// so UpdatePen or a rebuild has to follow a change.
        /// </summary>
        private bool m_bOnlyRead = false;

        public bool ShowSKYParam
        {
            get { return m_bShowSKYParam; }
            set { m_bShowSKYParam = value; }
        }
        public bool ShowPSOParam
        {
            get { return m_bShowPSOParam; }
            set { m_bShowPSOParam = value; }
        }
        public bool ShowPROJECTParam
        {
            get { return m_bShowPROJECTParam; }
            set { m_bShowPROJECTParam = value; }
        }
        public bool ShowFOCUSParam
        {
            get { return m_bShowFOCUSParam; }
            set { m_bShowFOCUSParam = value; }
        }
        public bool ShowSCANCONTROLParam
        {
            get { return m_bShowSCANCONTROLParam; }
            set { m_bShowSCANCONTROLParam = value; }
        }
        public bool ShowWOBBLEParam
        {
            get { return m_bShowWOBBLEParam; }
            set { m_bShowWOBBLEParam = value; }
        }
        public bool ShowPOINTParam
        {
            get { return m_bShowPOINTParam; }
            set { m_bShowPOINTParam = value; }
        }
        public bool ShowJUMPParam
        {
            get { return m_bShowJUMPParam; }
            set { m_bShowJUMPParam = value; }
        }
        public bool ShowDELAYParam
        {
            get { return m_bShowDELAYParam; }
            set { m_bShowDELAYParam = value; }
        }
        public bool ShowPOWERRAMPParam
        {
            get { return m_bShowPOWERRAMPParam; }
            set { m_bShowPOWERRAMPParam = value; }
        }
        public bool ShowMARKSTEPParam
        {
            get { return m_bShowMARKSTEPParam; }
            set { m_bShowMARKSTEPParam = value; }
        } 
        public bool ShowFREQRAMPParam
        {
            get { return m_bShowFREQRAMPParam; }
            set { m_bShowFREQRAMPParam = value; }
        }
        public bool ShowSPEEDRAMPParam
        {
            get { return m_bShowSPEEDRAMPParam; }
            set { m_bShowSPEEDRAMPParam = value; }
        }
        public bool OnlyRead
        {
            get { return m_bOnlyRead; }
            set { m_bOnlyRead = value; }
        }
        /// <summary>
        /// Category prefixes, one character per section position: 1 to 9, then A to G. The highest
        /// position reached is 15, when all thirteen section flags are set (2 plus 13), which is
        /// the last of the sixteen characters. A new section therefore needs another character
        /// here.
        /// </summary>
        string IndexLabel = "123456789ABCDEFG";

        public bool DisableChangeOnOff
        {
            get { return m_bDisableChangeOnOff; }
            set { m_bDisableChangeOnOff = value; }
        }
        public JczLogWndControl LogWndControl
        {
            get { return m_wndLogCtrl; }
            set { m_wndLogCtrl = value; }
        }
        /// <summary>
        /// The pen shown and edited. The change handler writes each edit into it before passing it
        /// to SetMarkerPenParam, and the UseDefParam branch refills it from the manager through a
        /// ref call.
        /// </summary>
        LorroviaMarkPen m_penParam = new LorroviaMarkPen();
        public LorroviaMarkPen PenParam
        {
            get { return m_penParam; }
            set
            {
                // Assigning a pen refreshes the values of rows already in the grid through
                // UpdatePen but does not rebuild them. Sections or laser-type rows that were not
                // built stay absent.
                m_penParam = value;
                // The pen name goes to the trace listeners on every assignment.
                System.Diagnostics.Trace.WriteLine("PenName=" + m_penParam.PenName);
                UpdatePen();
            }
        }
        /// <summary>
        /// Display divisor for the frequency row: the grid shows FreqKHz divided by it, and an edit
        /// is multiplied back. With a ratio of 2, a stored 40 shows as 20, and typing 25 stores 50.
        /// It must not be zero. Its setter does not refresh the grid, so set it before the rows are
        /// built or before UpdatePen runs.
        /// </summary>
        double m_ShowRatio_Freq = 1;
        public double ShowRatio_Freq
        {
            set
            {
                m_ShowRatio_Freq = value;
            }
        }

        /// <summary>
        /// Parameterless delegate through which ChangeLaserType and OnSelectEntChanged rerun
        /// themselves on the UI thread.
        /// </summary>
        private delegate void InvokeCallback();

        public LorroviaPenParamCtrl()
        {
            InitializeComponent();
            // The change handler is attached in code after InitializeComponent. It is the route by
            // which grid edits reach m_penParam and the manager.
            this.qPropertyGridCtrl1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.PropertyValueChangedEventHandler);
        }

        private void PenParamCtrl_Load(object sender, EventArgs e)
        {
            // Rebuilds the grid when the control loads. If EntMgr has not been assigned yet, this
            // only sets the splitter and clears the grid.
            ChangeLaserType();

        }
        /// <summary>
        /// Rebuilds every row of the grid from m_penParam, the static laser and fiber types on
        /// LorroviaMarkPen, the unit strings and the Show* and DisableChangeOnOff flags. It is
        /// meant to be reached through ChangeLaserType, which keeps it on the UI thread. The order
        /// rows are added in is the order ChangeParamState indexes.
        /// </summary>
        public void ChangeLaserType_Internal()
        {
            this.qPropertyGridCtrl1.ShowCustomProperties = true;
            this.qPropertyGridCtrl1.AutoSizeProperties = false;
            // The splitter returns to m_nSplitSize on every rebuild, whatever position it had
            // before.
            this.qPropertyGridCtrl1.MoveSplitterTo(m_nSplitSize);
            // Clearing first makes each call a full rebuild, so rows never pile up across calls,
            // and a missing manager leaves the grid empty.
            this.qPropertyGridCtrl1.Item.Clear();

            // Everything after this point assumes a manager. The clear above has already run, so
            // the grid ends up empty when no manager is set.
            if (m_entMgr == null)
            {
                return;
            }
            string strPen = "";
            string strMarkparam = "";
            string strLaserParameter = "";
            string strDelayParam = "";
            string strJumpParam = "";
            string strPointParam = "";
            string strScanControlParam = "";
            string strFocusParam = "";
            string strProjectParam = "";
            string strWobbleParam = "";
            string strSkyWriteParam = "";
            string strPSOParam = "";
            string strPowerRampParam = "";
            string strSpeedRampParam = "";
            string strFreqRampParam = "";
            string strMarkStep = "";
            // Unit suffixes for captions, each wrapped in parentheses, such as (us) or (ms). The
            // texts come from JLangFile, with the English text as the second argument.
            string strDegree = "(" + JczTool.JLangFile.Str("DEGREE", "deg") + ")";
            string strMs = "(" + JczTool.JLangFile.Str("MS", "ms") + ")";
            string strNS = "(" + JczTool.JLangFile.Str("NS", "ns") + ")";
            string strUs = "(" + JczTool.JLangFile.Str("US", "us") + ")";
            string strLen = "(" + JczTool.JLangFile.Str("MM", "mm") + ")";
            string strSpeed = "(" + JczTool.JLangFile.Str("MM", "mm") + "/" + JczTool.JLangFile.Str("S", "s") + ")";
            // nTempIndex picks the IndexLabel character for each category title. Pen, mark param
            // and laser parameter always get 1, 2 and 3, and each later section advances the index
            // only when its flag is set. With only delay and jump shown, Delay gets 4 and Jump
            // gets 5. With only jump shown, the Delay title is still computed as 3, the same as
            // the laser category, but no delay rows use it.
            int nTempIndex = 0;
            strPen = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("PEN", "Pen");
            nTempIndex += 1;

            strMarkparam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("MARKPARAM", "Mark param");

            if (m_entMgr != null)
            {
                // Length and speed captions switch from the fixed mm and mm/s texts to the current
                // JUnitStr unit strings. A unit change therefore shows in the captions only after
                // a rebuild.
                strLen = "(" + JczTool.JUnitStr.StrUnitLen + ")";
                strSpeed = "(" + JczTool.JUnitStr.StrUnitSpeed + ")";
            }

            nTempIndex += 1;
            strLaserParameter = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("LASERPARAM", "Laser parameter");

            if (m_bShowDELAYParam)
                nTempIndex += 1;
            strDelayParam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("DELAYPARAM", "Delay parameter");
            if (m_bShowJUMPParam)
                nTempIndex += 1;
            strJumpParam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("JUMPPARAM", "Jump parameter");
            if (m_bShowPOINTParam)
                nTempIndex += 1;
            strPointParam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("POINTPARAM", "Point parameter");
            if (m_bShowSCANCONTROLParam)
                nTempIndex += 1;
            strScanControlParam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("SCANCONTROLPARAM", "Scan Control parameter");
            if (m_bShowFOCUSParam)
                nTempIndex += 1;
            strFocusParam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("FOCUSPARAM", "Focus parameter");
            if (m_bShowWOBBLEParam)
                nTempIndex += 1;
            strWobbleParam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("WOBBLEPARAM", "Wobble Param");
            if (m_bShowPROJECTParam)
                nTempIndex += 1;
            strProjectParam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("PROJECTPARAM", "Project Param");
            if (m_bShowSKYParam)
                nTempIndex += 1;
            strSkyWriteParam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("SKYPARAM", "Sky Param");
            if (m_bShowPSOParam)
                nTempIndex += 1;
            strPSOParam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("PSOPARAM", "PSO Param");
            if (m_bShowPOWERRAMPParam)
                nTempIndex += 1;
            strPowerRampParam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("POWERRAMPING","Power Ramp Param");
            if (m_bShowSPEEDRAMPParam)
                nTempIndex += 1;
            strSpeedRampParam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("SPEEDRAMPING","Speed Ramp Param");
            if (m_bShowFREQRAMPParam)
                nTempIndex += 1;
            strFreqRampParam = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("FREQRAMPING","Freq Ramp Param");
            if (m_bShowMARKSTEPParam)
                nTempIndex += 1;
            strMarkStep = IndexLabel[nTempIndex] + "." + JczTool.JLangFile.Str("STEPMODE","Mark Step Param");
            // This branch decides the layout ChangeParamState indexes: a single Pen row with
            // DisableChangeOnOff, or six rows through MarkLoop otherwise. In the single-row case
            // the grid offers no enable, color, default or loop rows at all.
            if (m_bDisableChangeOnOff)
            {
                this.qPropertyGridCtrl1.Item.Add("PenName", m_penParam.PenName, true
                    ,strPen, JczTool.JLangFile.Str("NAME", "Name"), JczTool.JLangFile.Str("PENPARAMNAME", "Pen parameter name"), true);
            }
            else
            {
                this.qPropertyGridCtrl1.Item.Add("PenNo", m_penParam.PenNo, false
                    , strPen, JczTool.JLangFile.Str("PENNO", "Pen No."), JczTool.JLangFile.Str("PENNO", "Pen No."), true);
                // Locks the row just added. Item.Count - 1 addresses it because Add appends. The
                // pen number decides where SetMarkerPenParam stores the pen, so it is not editable
                // here.
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].IsReadOnly = true;
                // The row shows the inverse of DisableMark under the caption Enable Mark, so true
                // in the grid means marking is on. The change handler and UpdatePen invert it the
                // same way.
                this.qPropertyGridCtrl1.Item.Add("DisableMark", !m_penParam.DisableMark, false
                    , strPen, JczTool.JLangFile.Str("ENMARK", "Enable Mark"), JczTool.JLangFile.Str("ENABLEMARK", "Enable mark pen"), true);
                this.qPropertyGridCtrl1.Item.Add("PenColor", m_penParam.PenColor, false
                    , strPen, JczTool.JLangFile.Str("COLOR", "Color"), JczTool.JLangFile.Str("PENCOLOR", "pen color"), true);
                this.qPropertyGridCtrl1.Item.Add("PenName", m_penParam.PenName, false
                    , strPen, JczTool.JLangFile.Str("NAME", "Name"), JczTool.JLangFile.Str("PENPARAMNAME", "Pen parameter name"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].IsReadOnly = true;

                this.qPropertyGridCtrl1.Item.Add("UseDefParam", m_penParam.UseDefParam, false
                    , strMarkparam, JczTool.JLangFile.Str("USEDEFPENPARAM", "Use default pen parameter"), JczTool.JLangFile.Str("USEDEFPENPARAM", "Use default pen parameter"), true);

                // Loop count bar: whole numbers from 1 to 10000. Every ranged row follows the same
                // pattern: build a JRangeValue, add the row, then attach the range and the
                // value-bar editor to the last item.
                JczControl.JPropertyGrid.JRangeValue rv = new JczControl.JPropertyGrid.JRangeValue();
                rv.m_bIntMode = true;
                rv.m_dValue = m_penParam.MarkLoop;
                rv.m_dMinValue = 1;
                rv.m_dMaxValue = 10000;
                this.qPropertyGridCtrl1.Item.Add("MarkLoop", m_penParam.MarkLoop, false
                    , strMarkparam, JczTool.JLangFile.Str("MARKLOOPCNT", "Marking loop count"), JczTool.JLangFile.Str("MARKLOOPCNT", "Marking loop count"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
            }
            // The marking-speed row exists in both modes. It is the first parameter row after the
            // Pen category: position 1 with DisableChangeOnOff, 6 otherwise. Its bar takes whole
            // numbers between the static galvo limits.
            JczControl.JPropertyGrid.JRangeValue rv1 = new JczControl.JPropertyGrid.JRangeValue();
            rv1.m_bIntMode = true;
            rv1.m_dValue = m_penParam.MarkSpeed;
            // Marking speed and jump speed share the static galvo limits on LorroviaMarkPen.
            rv1.m_dMinValue = LorroviaMarkPen.m_dMinGalvoSpeed;
            rv1.m_dMaxValue = LorroviaMarkPen.m_dMaxGalvoSpeed;
            this.qPropertyGridCtrl1.Item.Add("MarkSpeed", m_penParam.MarkSpeed, false
                , strMarkparam, JczTool.JLangFile.Str("MARKSPEED", "Marking speed") + strSpeed, JczTool.JLangFile.Str("MARKSPEED", "Marking speed"), true);
            this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv1;
            this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
            // Frequency row with no decimals, showing FreqKHz divided by m_ShowRatio_Freq. The bar
            // limits are the static frequency limits times 0.001, so a stored limit of 20000
            // becomes a bound of 20.
            JczControl.JPropertyGrid.JRangeValue rv9 = new JczControl.JPropertyGrid.JRangeValue();
            rv9.m_nDotNum = 0;
            rv9.m_dValue = m_penParam.FreqKHz / m_ShowRatio_Freq;
            rv9.m_dMinValue = (LorroviaMarkPen.m_dMinFreq * 0.001);
            rv9.m_dMaxValue = (LorroviaMarkPen.m_dMaxFreq * 0.001);
            this.qPropertyGridCtrl1.Item.Add("FreqKHz", (m_penParam.FreqKHz / m_ShowRatio_Freq), false
                , strLaserParameter, JczTool.JLangFile.Str("FREQ", "Frequency") + "(kHz)", JczTool.JLangFile.Str("LASERFREQ", "Laser frequency"), true);
            this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv9;
            this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
            // Laser type and fiber type are static on LorroviaMarkPen, so they apply to every pen.
            // They are read only while rows are built, so ChangeLaserType must be called after
            // either one changes. MopfaRFConst gets no power-ratio row and shows pulse width and
            // current instead.
            if (LorroviaMarkPen.m_LaserType != LaserTypeEnum.MopfaRFConst)
            {
                // Power ratio bar: 0 to 100 percent with two decimals.
                JczControl.JPropertyGrid.JRangeValue rv2 = new JczControl.JPropertyGrid.JRangeValue();
                rv2.m_nDotNum = 2;
                rv2.m_dValue = m_penParam.dPowerRatio;
                rv2.m_dMinValue = 0;
                rv2.m_dMaxValue = 100;
                this.qPropertyGridCtrl1.Item.Add("PowerRatio", m_penParam.dPowerRatio, false
                    , strLaserParameter, JczTool.JLangFile.Str("POWER", "Power") + "(%)", JczTool.JLangFile.Str("POWERRATIO2", "The ratio of laser power"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv2;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
            }
            if (LorroviaMarkPen.m_LaserType == LaserTypeEnum.MopfaRFConst)
            {
                // The constant type shows pulse width with a microsecond caption and the current
                // in amperes. Both are plain rows without a value bar.
                this.qPropertyGridCtrl1.Item.Add("QPulseWidth", m_penParam.QPulseWidth, false
                    , strLaserParameter, JczTool.JLangFile.Str("QPULSEWIDTH", "Qswitch pulse width") + strUs, JczTool.JLangFile.Str("QSPULSEWIDTH2", "The  Qswitch pulse width"), true);
                this.qPropertyGridCtrl1.Item.Add("Current", m_penParam.Current, false
                    , strLaserParameter, JczTool.JLangFile.Str("CURRENT", "Currnt") + "(A)", JczTool.JLangFile.Str("LASERCURRENT", "The currnt of laser"), true);

            }
            else if (LorroviaMarkPen.m_LaserType == LaserTypeEnum.MopfaRFPulse)
            {
                // With the pulsed type, a pulse-width row with a nanosecond caption is added only
                // for the YLR and IPG fiber types; other fibers get the power row alone. Any other
                // laser type also shows just the power row. Both branches edit the same
                // QPulseWidth field, and only the caption unit differs.
                if (LorroviaMarkPen.m_FiberType == FiberTypeEnum.YLR
                 || LorroviaMarkPen.m_FiberType == FiberTypeEnum.IPG)
                {
                    this.qPropertyGridCtrl1.Item.Add("QPulseWidth", m_penParam.QPulseWidth, false
                        , strLaserParameter, JczTool.JLangFile.Str("PULSEWIDTH", "Pulse width") + strNS, JczTool.JLangFile.Str("PULSEWIDTH", "Pulse width"), true);
                }
            }
            // Delay rows, all whole microseconds on value bars. The laser-on and laser-off delays
            // go down to -10000 and up to 10000, the end delay runs from 0 to 10000, and the
            // polygon delay from 0 to 50000.
            if (m_bShowDELAYParam)
            {
                JczControl.JPropertyGrid.JRangeValue rv4 = new JczControl.JPropertyGrid.JRangeValue();
                rv4.m_bIntMode = true;
                rv4.m_dValue = m_penParam.StartTC;
                rv4.m_dMinValue = -10000;
                rv4.m_dMaxValue = 10000;
                this.qPropertyGridCtrl1.Item.Add("StartTC", m_penParam.StartTC, false
                    , strDelayParam, JczTool.JLangFile.Str("LASERONTC", "Laser on TC") + strUs, JczTool.JLangFile.Str("LASERONTC2", "The delay time when laser on"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv4;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                JczControl.JPropertyGrid.JRangeValue rv5 = new JczControl.JPropertyGrid.JRangeValue();
                rv5.m_bIntMode = true;
                rv5.m_dValue = m_penParam.LaserOffTC;
                rv5.m_dMinValue = -10000;
                rv5.m_dMaxValue = 10000;
                this.qPropertyGridCtrl1.Item.Add("LaserOffTC", m_penParam.LaserOffTC, false
                    , strDelayParam, JczTool.JLangFile.Str("LASEROFFTC", "Laser off TC") + strUs, JczTool.JLangFile.Str("LASEROFFTC2", "The delay time when laser off "), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv5;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                JczControl.JPropertyGrid.JRangeValue rv6 = new JczControl.JPropertyGrid.JRangeValue();
                rv6.m_bIntMode = true;
                rv6.m_dValue = m_penParam.EndTC;
                rv6.m_dMinValue = 0;
                rv6.m_dMaxValue = 10000;
                this.qPropertyGridCtrl1.Item.Add("EndTC", m_penParam.EndTC, false
                    , strDelayParam, JczTool.JLangFile.Str("LASERENDTC", "End TC") + strUs, JczTool.JLangFile.Str("LASERENDTC2", "The time when wait laser off"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv6;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                JczControl.JPropertyGrid.JRangeValue rv7 = new JczControl.JPropertyGrid.JRangeValue();
                rv7.m_bIntMode = true;
                rv7.m_dValue = m_penParam.PolyTC;
                rv7.m_dMinValue = 0;
                rv7.m_dMaxValue = 50000;
                this.qPropertyGridCtrl1.Item.Add("PolyTC", m_penParam.PolyTC, false
                    , strDelayParam, JczTool.JLangFile.Str("LASERPOLYTC", "Polygon TC") + strUs, JczTool.JLangFile.Str("LASERPOLYTC2", "The delay time when galvo move"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv7;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
            }

            // Jump rows. Jump speed uses the same static galvo limits as marking speed, in
            // non-integer mode with no decimals. Each jump delay has its own 0 to 5000 bar. The
            // length limit runs from 0 to 100 with one decimal.
            if (m_bShowJUMPParam)
            {
                JczControl.JPropertyGrid.JRangeValue rv10 = new JczControl.JPropertyGrid.JRangeValue();
                rv10.m_bIntMode = false;
                rv10.m_nDotNum = 0;
                rv10.m_dValue = m_penParam.JumpSpeed;
                rv10.m_dMinValue = LorroviaMarkPen.m_dMinGalvoSpeed;
                rv10.m_dMaxValue = LorroviaMarkPen.m_dMaxGalvoSpeed;
                this.qPropertyGridCtrl1.Item.Add("JumpSpeed", m_penParam.JumpSpeed, false
                    , strJumpParam, JczTool.JLangFile.Str("JUMPSPEED", "Jump speed") + strSpeed, JczTool.JLangFile.Str("JUMPSPEED", "Jump speed"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv10;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                JczControl.JPropertyGrid.JRangeValue rv11 = new JczControl.JPropertyGrid.JRangeValue();
                rv11.m_bIntMode = true;
                rv11.m_dValue = m_penParam.MinJumpDelayTCUs;
                rv11.m_dMinValue = 0;
                rv11.m_dMaxValue = 5000;
                this.qPropertyGridCtrl1.Item.Add("MinJumpDelayTCUs", m_penParam.MinJumpDelayTCUs, false
                    , strJumpParam, JczTool.JLangFile.Str("MINJUMPDELAY", "Minium delay") + strUs, JczTool.JLangFile.Str("MINJUMPDELAY2", "The minium delay  when jump finish "), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv11;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                JczControl.JPropertyGrid.JRangeValue rv12 = new JczControl.JPropertyGrid.JRangeValue();
                rv12.m_bIntMode = true;
                rv12.m_dValue = m_penParam.MaxJumpDelayTCUs;
                rv12.m_dMinValue = 0;
                rv12.m_dMaxValue = 5000;
                this.qPropertyGridCtrl1.Item.Add("MaxJumpDelayTCUs", m_penParam.MaxJumpDelayTCUs, false
                    , strJumpParam, JczTool.JLangFile.Str("MAXJUMPDELAY", "Maximum delay") + strUs, JczTool.JLangFile.Str("MAXJUMPDELAY2", "The maximum delay  when jump finish"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv12;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                JczControl.JPropertyGrid.JRangeValue rv13 = new JczControl.JPropertyGrid.JRangeValue();
                rv13.m_bIntMode = false;
                rv13.m_dValue = m_penParam.JumpLengthLimit;
                rv13.m_dMinValue = 0;
                rv13.m_dMaxValue = 100;
                rv13.m_nDotNum = 1;
                this.qPropertyGridCtrl1.Item.Add("JumpLengthLimit", m_penParam.JumpLengthLimit, false
                    , strJumpParam, JczTool.JLangFile.Str("JUMPLIMILTLEN", "Limit length") + strLen, JczTool.JLangFile.Str("JUMPLIMILTLEN2", "The limit length of jump"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv13;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
            }
            // Point rows: a point time from 0 to 100000 ms with three decimals, a pulse-point mode
            // switch, and a pulse count from 0 to 50000 shown without decimals.
            if (m_bShowPOINTParam)
            {
                JczControl.JPropertyGrid.JRangeValue rv3 = new JczControl.JPropertyGrid.JRangeValue();
                rv3.m_bIntMode = false;
                rv3.m_dValue = m_penParam.dPointTimeMs;
                rv3.m_dMinValue = 0;
                rv3.m_dMaxValue = 100000;
                rv3.m_nDotNum = 3;
                this.qPropertyGridCtrl1.Item.Add("PointTime", m_penParam.dPointTimeMs, false
                                    , strPointParam, JczTool.JLangFile.Str("POINTTIME", "Point Time") + strMs, JczTool.JLangFile.Str("POINTTIME2", "Point laser delay time"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv3;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                this.qPropertyGridCtrl1.Item.Add("PulsePointMode", m_penParam.PulsePointMode, false
                                    , strPointParam, JczTool.JLangFile.Str("PUlSEPOINTMODE", "PulsePointMode"), JczTool.JLangFile.Str("PUlSEPOINTMODE", "PulsePointMode"), true);
                JczControl.JPropertyGrid.JRangeValue rv4 = new JczControl.JPropertyGrid.JRangeValue();
                rv4.m_bIntMode = false;
                rv4.m_dValue = m_penParam.nPulseNum;
                rv4.m_dMinValue = 0;
                rv4.m_dMaxValue = 50000;
                rv4.m_nDotNum = 0;
                this.qPropertyGridCtrl1.Item.Add("PulseNum", m_penParam.nPulseNum, false
                                    , strPointParam, JczTool.JLangFile.Str("PULSENUM", "PulseNum"), JczTool.JLangFile.Str("PULSENUM2", "Point laser Pulse Num"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv4;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
            }
            // Scan-control rows: the optimize switch, start and end lengths from 0 to 100 with
            // four decimals, and a break angle from -180 to 180 degrees with three decimals.
            if (m_bShowSCANCONTROLParam)
            {
                this.qPropertyGridCtrl1.Item.Add("EnOptimizeMode", m_penParam.bEnableACCMode, false
                    , strScanControlParam, JczTool.JLangFile.Str("ENOPTIMIZEMODE", "Enable optimize mode"), JczTool.JLangFile.Str("ENOPTIMIZEMODE2", "Enable optimize mode"), true);

                JczControl.JPropertyGrid.JRangeValue rv6 = new JczControl.JPropertyGrid.JRangeValue();
                rv6.m_bIntMode = false;
                rv6.m_dValue = m_penParam.dAccDist;
                rv6.m_dMinValue = 0;
                rv6.m_dMaxValue = 100;
                rv6.m_nDotNum = 4;
                this.qPropertyGridCtrl1.Item.Add("AccDist", m_penParam.dAccDist, false
                    , strScanControlParam, JczTool.JLangFile.Str("ACCDIST", "Start length")+ strLen, JczTool.JLangFile.Str("ACCDIST2", "The optimize length of Start"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv6;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;

                JczControl.JPropertyGrid.JRangeValue rv7 = new JczControl.JPropertyGrid.JRangeValue();
                rv7.m_bIntMode = false;
                rv7.m_dValue = m_penParam.dEndComp;
                rv7.m_dMinValue = 0;
                rv7.m_dMaxValue = 100;
                rv7.m_nDotNum = 4;
                this.qPropertyGridCtrl1.Item.Add("EndComp", m_penParam.dEndComp, false
                    , strScanControlParam, JczTool.JLangFile.Str("ENDCOMP", "End length") + strLen, JczTool.JLangFile.Str("ENDCOMP2", "The optimize length of End"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv7;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;

                JczControl.JPropertyGrid.JRangeValue rv8 = new JczControl.JPropertyGrid.JRangeValue();
                rv8.m_bIntMode = false;
                rv8.m_dValue = m_penParam.dBreakAngle;
                rv8.m_dMinValue = -180;
                rv8.m_dMaxValue = 180;
                rv8.m_nDotNum = 3;
                this.qPropertyGridCtrl1.Item.Add("BreakAngle", m_penParam.dBreakAngle, false
                    , strScanControlParam, JczTool.JLangFile.Str("BREAKANGLE", "Break Angle") + strDegree, JczTool.JLangFile.Str("BREAKANGLE2", "The limit Angle of break"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv8;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
            }
            // Focus rows: delta and offset from -10 to 10 with three decimals, and a whole loop
            // count from 0 to 100.
            if (m_bShowFOCUSParam)
            {
                JczControl.JPropertyGrid.JRangeValue rv14 = new JczControl.JPropertyGrid.JRangeValue();
                rv14.m_bIntMode = false;
                rv14.m_dValue = m_penParam.dFocusDelta;
                rv14.m_dMinValue = -10;
                rv14.m_dMaxValue = 10;
                rv14.m_nDotNum = 3;
                this.qPropertyGridCtrl1.Item.Add("FocusDelta", m_penParam.dFocusDelta, false
                    , strFocusParam, JczTool.JLangFile.Str("FOCUSDELTA", "Focus Delta")
                    + strLen, JczTool.JLangFile.Str("FOCUSDELTA2", "The Delta length of Focus"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv14;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;

                JczControl.JPropertyGrid.JRangeValue rv15 = new JczControl.JPropertyGrid.JRangeValue();
                rv15.m_bIntMode = true;
                rv15.m_dValue = m_penParam.nFocusCount;
                rv15.m_dMinValue = 0;
                rv15.m_dMaxValue = 100;
                rv15.m_nDotNum = 0;
                this.qPropertyGridCtrl1.Item.Add("FocusCount", m_penParam.nFocusCount, false
                    , strFocusParam, JczTool.JLangFile.Str("FOCUSCOUNT", "Loop Count")
                    , JczTool.JLangFile.Str("FOCUSCOUNT2", "The Loop Count of Focus Move"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv15;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;

                JczControl.JPropertyGrid.JRangeValue rv16 = new JczControl.JPropertyGrid.JRangeValue();
                rv16.m_bIntMode = false;
                rv16.m_dValue = m_penParam.dFocusOffSet;
                rv16.m_dMinValue = -10;
                rv16.m_dMaxValue = 10;
                rv16.m_nDotNum = 3;
                this.qPropertyGridCtrl1.Item.Add("FocusOffSet", m_penParam.dFocusOffSet, false
                    , strFocusParam, JczTool.JLangFile.Str("FOCUSOFFSET", "Focus OffSet") + strLen,
                    JczTool.JLangFile.Str("FOCUSOFFSET2", "The OffSet length of Focus"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv16;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
            }
            // Wobble rows: the mode switch, a whole wobble type from 0 to 4, and two diameters and
            // a distance, each from 0 to 100 with four decimals.
            if (m_bShowWOBBLEParam)
            {
                this.qPropertyGridCtrl1.Item.Add("EnWobbleMode", m_penParam.bWobbleMode, false
                    , strWobbleParam, JczTool.JLangFile.Str("ENWOBBLEMODE", "Enable wobble mode"), JczTool.JLangFile.Str("ENWOBBLEMODE2", "Enable wobble mode"), true);

                JczControl.JPropertyGrid.JRangeValue rv17 = new JczControl.JPropertyGrid.JRangeValue();
                rv17.m_bIntMode = true;
                rv17.m_dValue = m_penParam.nWobbleType;
                rv17.m_dMinValue = 0;
                rv17.m_dMaxValue = 4;
                rv17.m_nDotNum = 0;
                this.qPropertyGridCtrl1.Item.Add("WobbleType", m_penParam.nWobbleType, false
                    , strWobbleParam, JczTool.JLangFile.Str("WOBBLETYPE", "Wobble Type"), JczTool.JLangFile.Str("WOBBLETYPE2", "Wobble Type"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv17;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                JczControl.JPropertyGrid.JRangeValue rv18 = new JczControl.JPropertyGrid.JRangeValue();
                rv18.m_bIntMode = false;
                rv18.m_dValue = m_penParam.dWobbleDiameter;
                rv18.m_dMinValue = 0;
                rv18.m_dMaxValue = 100;
                rv18.m_nDotNum = 4;
                this.qPropertyGridCtrl1.Item.Add("WobbleDiameter", m_penParam.dWobbleDiameter, false
                    , strWobbleParam, JczTool.JLangFile.Str("WOBBLEDIAMETER", "Wobble Diameter") + strLen, JczTool.JLangFile.Str("WOBBLEDIAMETER2", "Wobble Diameter"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv18;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;

                JczControl.JPropertyGrid.JRangeValue rv19 = new JczControl.JPropertyGrid.JRangeValue();
                rv19.m_bIntMode = false;
                rv19.m_dValue = m_penParam.WobbleDiameterB;
                rv19.m_dMinValue = 0;
                rv19.m_dMaxValue = 100;
                rv19.m_nDotNum = 4;
                this.qPropertyGridCtrl1.Item.Add("WobbleDiameterB", m_penParam.WobbleDiameterB, false
                    , strWobbleParam, JczTool.JLangFile.Str("WOBBLEDIAMETERB", "Wobble DiameterB") + strLen, JczTool.JLangFile.Str("WOBBLEDIAMETERB2", "Wobble DiameterB"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv19;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                JczControl.JPropertyGrid.JRangeValue rv20 = new JczControl.JPropertyGrid.JRangeValue();
                rv20.m_bIntMode = false;
                rv20.m_dValue = m_penParam.dWobbleDist;
                rv20.m_dMinValue = 0;
                rv20.m_dMaxValue = 100;
                rv20.m_nDotNum = 4;
                this.qPropertyGridCtrl1.Item.Add("WobbleDist", m_penParam.dWobbleDist, false
                    , strWobbleParam, JczTool.JLangFile.Str("WOBBLEDIST", "Wobble Distance") + strLen, JczTool.JLangFile.Str("WOBBLEDIST2", "Wobble Distance"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv20;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
            }
            // Project section: one whole-millisecond cool delay from 0 to 9999.
            if (m_bShowPROJECTParam)
            {
                JczControl.JPropertyGrid.JRangeValue rv21 = new JczControl.JPropertyGrid.JRangeValue();
                rv21.m_bIntMode = true;
                rv21.m_dValue = m_penParam.nProMode_CoolDelay;
                rv21.m_dMinValue = 0;
                rv21.m_dMaxValue = 9999;
                rv21.m_nDotNum = 0;
                this.qPropertyGridCtrl1.Item.Add("CoolDelay", m_penParam.nProMode_CoolDelay, false
                    , strProjectParam, JczTool.JLangFile.Str("COOLDELAY", "Cool Delay") + strMs, JczTool.JLangFile.Str("COOLDELAY2", "CoolDelay"), true);
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv21;
                this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
            }
            if (m_entMgr != null)
            {
                // Sky-writing rows. The lead-out and lead-in counts are whole numbers from 0 to
                // 1000. Their captions put 10 before the unit, matching the descriptions' unit of
                // 10 us, so a count of 5 stands for 50 us. Lag time runs from 0 to 1000 us and the
                // limit angle from 0 to 180 degrees.
                if (m_bShowSKYParam)
                {
                    this.qPropertyGridCtrl1.Item.Add("EnSkyWrite", m_penParam.EnSkyWrite, false
                        , strSkyWriteParam, JczTool.JLangFile.Str("ENSKYWRITE", "Enable Sky Write"), JczTool.JLangFile.Str("ENSKYWRITE2", "Enable Sky Write"), true);
                    JczControl.JPropertyGrid.JRangeValue rv22 = new JczControl.JPropertyGrid.JRangeValue();
                    rv22.m_bIntMode = true;
                    rv22.m_dValue = m_penParam.SkyWriteNpost;
                    rv22.m_dMinValue = 0;
                    rv22.m_dMaxValue = 1000;
                    rv22.m_nDotNum = 4;
                    this.qPropertyGridCtrl1.Item.Add("SkyWriteNpost", m_penParam.SkyWriteNpost, false
                        , strSkyWriteParam, JczTool.JLangFile.Str("SKYWRITENPOST", "Export cycle") + "10" + strUs
                        , JczTool.JLangFile.Str("SKYWRITENPOST2", "The cycle time of the exit curve (unit: 10us) "), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv22;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    JczControl.JPropertyGrid.JRangeValue rv23 = new JczControl.JPropertyGrid.JRangeValue();
                    rv23.m_bIntMode = true;
                    rv23.m_dValue = m_penParam.SkyWriteNprev;
                    rv23.m_dMinValue = 0;
                    rv23.m_dMaxValue = 1000;
                    rv23.m_nDotNum = 4;
                    this.qPropertyGridCtrl1.Item.Add("SkyWriteNprev", m_penParam.SkyWriteNprev, false
                        , strSkyWriteParam, JczTool.JLangFile.Str("SKYWRITENPREV", "Lead -in cycle") + "10" + strUs
                        , JczTool.JLangFile.Str("SKYWRITENPREV2", "The period of time that leads into the curve  (unit: 10us)"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv23;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    JczControl.JPropertyGrid.JRangeValue rv24 = new JczControl.JPropertyGrid.JRangeValue();
                    rv24.m_bIntMode = false;
                    rv24.m_dValue = m_penParam.SkyWriteTimelag;
                    rv24.m_dMinValue = 0;
                    rv24.m_dMaxValue = 1000;
                    rv24.m_nDotNum = 3;
                    this.qPropertyGridCtrl1.Item.Add("SkyWriteTimelag", m_penParam.SkyWriteTimelag, false
                        , strSkyWriteParam, JczTool.JLangFile.Str("SKYWRITETIMELAG", "Lag time") + strUs, JczTool.JLangFile.Str("SKYWRITETIMELAG2", "Lag time"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv24;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    JczControl.JPropertyGrid.JRangeValue rv25 = new JczControl.JPropertyGrid.JRangeValue();
                    rv25.m_bIntMode = false;
                    rv25.m_dValue = m_penParam.SkyWriteLimitAngle;
                    rv25.m_dMinValue = 0;
                    rv25.m_dMaxValue = 180;
                    rv25.m_nDotNum = 3;
                    this.qPropertyGridCtrl1.Item.Add("SkyWriteLimitAngle", m_penParam.SkyWriteLimitAngle, false
                        , strSkyWriteParam, JczTool.JLangFile.Str("SKYWRITELIMITANGLE", "Limit Angle") + strDegree,
                        JczTool.JLangFile.Str("SKYWRITELIMITANGLE2", "The curve less than the limit angle will automatically use polygon delay"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv25;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    // The self-tolerance switch is followed by its tolerance length, 0 to 100 with
                    // four decimals.
                    this.qPropertyGridCtrl1.Item.Add("EnSelfCurveTol", m_penParam.EnSelfCurveTol, false
                        , strSkyWriteParam, JczTool.JLangFile.Str("ENSELFCURVETOL", "Enable Self CurveTol"), JczTool.JLangFile.Str("ENSELFCURVETOL2", "Enable SelfCurveTol"), true);
                    JczControl.JPropertyGrid.JRangeValue rv26 = new JczControl.JPropertyGrid.JRangeValue();
                    rv26.m_bIntMode = false;
                    rv26.m_dValue = m_penParam.dSelfCurveTol;
                    rv26.m_dMinValue = 0;
                    rv26.m_dMaxValue = 100;
                    rv26.m_nDotNum = 4;
                    this.qPropertyGridCtrl1.Item.Add("SelfCurveTol", m_penParam.dSelfCurveTol, false
                        , strSkyWriteParam, JczTool.JLangFile.Str("SELFCURVETOL", "SelfCurveTol") + strLen, JczTool.JLangFile.Str("SELFCURVETOL2", "SelfCurveTol"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv26;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                }
                // Power ramp rows come as two triples, acceleration then deceleration: a switch, a
                // length from 0 to 100 with three decimals, and a start ratio from 0 to 100
                // percent with two decimals.
                if (m_bShowPOWERRAMPParam)
                {
                    this.qPropertyGridCtrl1.Item.Add("EnPowerRampAcc", m_penParam.EnPowerRampAcc, false
                        , strPowerRampParam, JczTool.JLangFile.Str("ENABLESTARTRAMP", "Enable Power Ramp Acc"), JczTool.JLangFile.Str("ENABLESTARTPOWERRAMPTIP", "Enable Power Ramp Acc"), true);
                    JczControl.JPropertyGrid.JRangeValue rv27 = new JczControl.JPropertyGrid.JRangeValue();
                    rv27.m_bIntMode = false;
                    rv27.m_dValue = m_penParam.PowerRampAccLen;
                    rv27.m_dMinValue = 0;
                    rv27.m_dMaxValue = 100;
                    rv27.m_nDotNum = 3;
                    this.qPropertyGridCtrl1.Item.Add("PowerRampAccLen", m_penParam.PowerRampAccLen, false
                        , strPowerRampParam, JczTool.JLangFile.Str("STARTLENGTH", "PowerRampAccLen") + strLen, JczTool.JLangFile.Str("STARTRAMPLENGTH", "PowerRampAccLen"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv27;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    JczControl.JPropertyGrid.JRangeValue rv28 = new JczControl.JPropertyGrid.JRangeValue();
                    rv28.m_bIntMode = false;
                    rv28.m_dValue = m_penParam.PowerRampAccStartRatio;
                    rv28.m_dMinValue = 0;
                    rv28.m_dMaxValue = 100;
                    rv28.m_nDotNum = 2;
                    this.qPropertyGridCtrl1.Item.Add("PowerRampAccStartRatio", m_penParam.PowerRampAccStartRatio, false
                        , strPowerRampParam, JczTool.JLangFile.Str("STARTRATIO", "PowerRampAccStartRatio") + "%", JczTool.JLangFile.Str("STARTRAMPRATIO", "PowerRampAccStartRatio"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv28;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    /////////////渐变
                    this.qPropertyGridCtrl1.Item.Add("EnPowerRampDec", m_penParam.EnPowerRampDec, false
                        , strPowerRampParam, JczTool.JLangFile.Str("ENABLEENDRAMP", "Enable Power Ramp Dec"), JczTool.JLangFile.Str("ENABLEENDPOWERRAMPTIP", "Enable Power Ramp Dec"), true);
                    JczControl.JPropertyGrid.JRangeValue rv29 = new JczControl.JPropertyGrid.JRangeValue();
                    rv29.m_bIntMode = false;
                    rv29.m_dValue = m_penParam.PowerRampDecLen;
                    rv29.m_dMinValue = 0;
                    rv29.m_dMaxValue = 100;
                    rv29.m_nDotNum = 3;
                    this.qPropertyGridCtrl1.Item.Add("PowerRampDecLen", m_penParam.PowerRampDecLen, false
                        , strPowerRampParam, JczTool.JLangFile.Str("ENDLENGTH", "PowerRampDecLen") + strLen, JczTool.JLangFile.Str("ENDRAMPLENGTH", "PowerRampDecLen"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv29;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    JczControl.JPropertyGrid.JRangeValue rv30 = new JczControl.JPropertyGrid.JRangeValue();
                    rv30.m_bIntMode = false;
                    rv30.m_dValue = m_penParam.PowerRampDecStartRatio;
                    rv30.m_dMinValue = 0;
                    rv30.m_dMaxValue = 100;
                    rv30.m_nDotNum = 2;
                    this.qPropertyGridCtrl1.Item.Add("PowerRampDecStartRatio", m_penParam.PowerRampDecStartRatio, false
                        , strPowerRampParam, JczTool.JLangFile.Str("ENDRATIO", "PowerRampDecStartRatio") + "%",
                        JczTool.JLangFile.Str("ENDRAMPRATIO", "PowerRampDecStartRatio"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv30;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                }
                // The speed ramp repeats the power ramp layout with its own fields. The range
                // locals reuse the same names, which is legal because each lives in its own if
                // block.
                if (m_bShowSPEEDRAMPParam)
                {
                    this.qPropertyGridCtrl1.Item.Add("EnSpeedRampAcc", m_penParam.EnSpeedRampAcc, false
                        , strSpeedRampParam, JczTool.JLangFile.Str("ENABLESTARTRAMP", "Enable Speed Ramp Acc"), JczTool.JLangFile.Str("ENABLESTARTSPEEDRAMPTIP", "Enable Speed Ramp Acc"), true);
                    JczControl.JPropertyGrid.JRangeValue rv27 = new JczControl.JPropertyGrid.JRangeValue();
                    rv27.m_bIntMode = false;
                    rv27.m_dValue = m_penParam.SpeedRampAccLen;
                    rv27.m_dMinValue = 0;
                    rv27.m_dMaxValue = 100;
                    rv27.m_nDotNum = 3;
                    this.qPropertyGridCtrl1.Item.Add("SpeedRampAccLen", m_penParam.SpeedRampAccLen, false
                        , strSpeedRampParam, JczTool.JLangFile.Str("STARTLENGTH", "SpeedRampAccLen") + strLen, JczTool.JLangFile.Str("STARTRAMPLENGTH", "SpeedRampAccLen"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv27;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    JczControl.JPropertyGrid.JRangeValue rv28 = new JczControl.JPropertyGrid.JRangeValue();
                    rv28.m_bIntMode = false;
                    rv28.m_dValue = m_penParam.SpeedRampAccStartRatio;
                    rv28.m_dMinValue = 0;
                    rv28.m_dMaxValue = 100;
                    rv28.m_nDotNum = 2;
                    this.qPropertyGridCtrl1.Item.Add("SpeedRampAccStartRatio", m_penParam.SpeedRampAccStartRatio, false
                        , strSpeedRampParam, JczTool.JLangFile.Str("STARTRATIO", "SpeedRampAccStartRatio") + "%", JczTool.JLangFile.Str("STARTRAMPRATIO", "SpeedRampAccStartRatio"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv28;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    /////////////渐变
                    this.qPropertyGridCtrl1.Item.Add("EnSpeedRampDec", m_penParam.EnSpeedRampDec, false
                        , strSpeedRampParam, JczTool.JLangFile.Str("ENABLEENDRAMP", "Enable Speed Ramp Dec"), JczTool.JLangFile.Str("ENABLEENDSPEEDRAMPTIP", "Enable Speed Ramp Dec"), true);
                    JczControl.JPropertyGrid.JRangeValue rv29 = new JczControl.JPropertyGrid.JRangeValue();
                    rv29.m_bIntMode = false;
                    rv29.m_dValue = m_penParam.SpeedRampDecLen;
                    rv29.m_dMinValue = 0;
                    rv29.m_dMaxValue = 100;
                    rv29.m_nDotNum = 3;
                    this.qPropertyGridCtrl1.Item.Add("SpeedRampDecLen", m_penParam.SpeedRampDecLen, false
                        , strSpeedRampParam, JczTool.JLangFile.Str("ENDLENGTH", "SpeedRampDecLen") + strLen, JczTool.JLangFile.Str("ENDRAMPLENGTH", "SpeedRampDecLen"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv29;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    JczControl.JPropertyGrid.JRangeValue rv30 = new JczControl.JPropertyGrid.JRangeValue();
                    rv30.m_bIntMode = false;
                    rv30.m_dValue = m_penParam.SpeedRampDecStartRatio;
                    rv30.m_dMinValue = 0;
                    rv30.m_dMaxValue = 100;
                    rv30.m_nDotNum = 2;
                    this.qPropertyGridCtrl1.Item.Add("SpeedRampDecStartRatio", m_penParam.SpeedRampDecStartRatio, false
                        , strSpeedRampParam, JczTool.JLangFile.Str("ENDRATIO", "SpeedRampDecStartRatio") + "%",
                        JczTool.JLangFile.Str("ENDRAMPRATIO", "SpeedRampDecStartRatio"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv30;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                }
                // The frequency ramp uses the same six-row layout again, over the frequency
                // fields.
                if (m_bShowFREQRAMPParam)
                {
                    this.qPropertyGridCtrl1.Item.Add("EnFreqRampAcc", m_penParam.EnFreqRampAcc, false
                        , strFreqRampParam, JczTool.JLangFile.Str("ENABLESTARTRAMP", "Enable Freq Ramp Acc"), JczTool.JLangFile.Str("ENABLESTARTFREQRAMPTIP", "Enable Freq Ramp Acc"), true);
                    JczControl.JPropertyGrid.JRangeValue rv27 = new JczControl.JPropertyGrid.JRangeValue();
                    rv27.m_bIntMode = false;
                    rv27.m_dValue = m_penParam.FreqRampAccLen;
                    rv27.m_dMinValue = 0;
                    rv27.m_dMaxValue = 100;
                    rv27.m_nDotNum = 3;
                    this.qPropertyGridCtrl1.Item.Add("FreqRampAccLen", m_penParam.FreqRampAccLen, false
                        , strFreqRampParam, JczTool.JLangFile.Str("STARTLENGTH", "FreqRampAccLen")+ strLen, JczTool.JLangFile.Str("STARTRAMPLENGTH", "FreqRampAccLen"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv27;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    JczControl.JPropertyGrid.JRangeValue rv28 = new JczControl.JPropertyGrid.JRangeValue();
                    rv28.m_bIntMode = false;
                    rv28.m_dValue = m_penParam.FreqRampAccStartRatio;
                    rv28.m_dMinValue = 0;
                    rv28.m_dMaxValue = 100;
                    rv28.m_nDotNum = 2;
                    this.qPropertyGridCtrl1.Item.Add("FreqRampAccStartRatio", m_penParam.FreqRampAccStartRatio, false
                        , strFreqRampParam, JczTool.JLangFile.Str("STARTRATIO", "FreqRampAccStartRatio") + "%", JczTool.JLangFile.Str("STARTRAMPRATIO", "FreqRampAccStartRatio"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv28;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    /////////////渐变
                    this.qPropertyGridCtrl1.Item.Add("EnFreqRampDec", m_penParam.EnFreqRampDec, false
                        , strFreqRampParam, JczTool.JLangFile.Str("ENABLEENDRAMP", "Enable Freq Ramp Dec"), JczTool.JLangFile.Str("ENABLEENDFREQRAMPTIP", "Enable Freq Ramp Dec"), true);
                    JczControl.JPropertyGrid.JRangeValue rv29 = new JczControl.JPropertyGrid.JRangeValue();
                    rv29.m_bIntMode = false;
                    rv29.m_dValue = m_penParam.FreqRampDecLen;
                    rv29.m_dMinValue = 0;
                    rv29.m_dMaxValue = 100;
                    rv29.m_nDotNum = 3;
                    this.qPropertyGridCtrl1.Item.Add("FreqRampDecLen", m_penParam.FreqRampDecLen, false
                        , strFreqRampParam, JczTool.JLangFile.Str("ENDLENGTH", "FreqRampDecLen") + strLen, JczTool.JLangFile.Str("ENDRAMPLENGTH", "FreqRampDecLen"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv29;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                    JczControl.JPropertyGrid.JRangeValue rv30 = new JczControl.JPropertyGrid.JRangeValue();
                    rv30.m_bIntMode = false;
                    rv30.m_dValue = m_penParam.FreqRampDecStartRatio;
                    rv30.m_dMinValue = 0;
                    rv30.m_dMaxValue = 100;
                    rv30.m_nDotNum = 2;
                    this.qPropertyGridCtrl1.Item.Add("FreqRampDecStartRatio", m_penParam.FreqRampDecStartRatio, false
                        , strFreqRampParam, JczTool.JLangFile.Str("ENDRATIO", "FreqRampDecStartRatio") + "%",
                        JczTool.JLangFile.Str("ENDRAMPRATIO", "FreqRampDecStartRatio"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv30;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                }
                // Mark-step rows: the step switch and a step distance from 0 to 5 with four
                // decimals.
                if (m_bShowMARKSTEPParam)
                {
                    this.qPropertyGridCtrl1.Item.Add("EnMarkStepMode", m_penParam.EnMarkStepMode, false
                        , strMarkStep, JczTool.JLangFile.Str("STEPMODE", "Step Mode"), JczTool.JLangFile.Str("STEPMODE", "Step Mode"), true);
                    JczControl.JPropertyGrid.JRangeValue rv27 = new JczControl.JPropertyGrid.JRangeValue();
                    rv27.m_bIntMode = false;
                    rv27.m_dValue = m_penParam.MarkStepDis;
                    rv27.m_dMinValue = 0;
                    rv27.m_dMaxValue = 5;
                    rv27.m_nDotNum = 4;
                    this.qPropertyGridCtrl1.Item.Add("MarkStepDis", m_penParam.MarkStepDis, false
                        , strMarkStep, JczTool.JLangFile.Str("STEPDIST", "Distance") + strLen, JczTool.JLangFile.Str("STEPDIST", "Distance"), true);
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].ValueRange = rv27;
                    this.qPropertyGridCtrl1.Item[this.qPropertyGridCtrl1.Item.Count - 1].UseValueBarEditor = true;
                }
            }
            // Locks are applied only once every row exists, because ChangeParamState addresses
            // rows by position and checks Item.Count.
            ChangeParamState();
        }
        public void ChangeLaserType()
        {
            // Off the UI thread, the method reenters itself through a synchronous Invoke, so the
            // caller waits until the grid is rebuilt. On the UI thread it calls
            // ChangeLaserType_Internal directly.
            if (this.InvokeRequired)
            {
                InvokeCallback cb = new InvokeCallback(ChangeLaserType);
                this.Invoke(cb);
                return;
            }
            ChangeLaserType_Internal();
        }
        /// <summary>
        /// Sets each row's IsReadOnly from OnlyRead, DisableChangeOnOff, DisableMark and
        /// UseDefParam, then redraws. It runs after every rebuild, after UpdatePen, and after the
        /// enable and default switches are edited. Calling it again with the same state gives the
        /// same locks.
        /// </summary>
        private void ChangeParamState()
        {
            // The enable and color rows (1 and 2) are locked only in read-only mode.
            for (int i = 1; i < 3 && !m_bDisableChangeOnOff && i < this.qPropertyGridCtrl1.Item.Count; i++)
                this.qPropertyGridCtrl1.Item[i].IsReadOnly = m_bOnlyRead;
            // Read-only mode overrides the other states and locks every row, whatever DisableMark
            // and UseDefParam hold.
            if(m_bOnlyRead)
            {
                for (int i = 0; i < this.qPropertyGridCtrl1.Item.Count; i++)
                {
                    this.qPropertyGridCtrl1.Item[i].IsReadOnly = true;
                }
            }
            else
            if (m_penParam.DisableMark)
            {
                // Row indices here follow the layout ChangeLaserType_Internal builds when
                // DisableChangeOnOff is false: 0 PenNo, 1 DisableMark, 2 PenColor, 3 PenName, 4
                // UseDefParam, 5 MarkLoop, then the rest. Starting at 4 leaves the enable and
                // color rows editable, so a disabled pen can still be switched back on, while
                // everything from UseDefParam down is locked. PenNo and PenName keep the read-only
                // flag they were given when added. Inserting or reordering rows above UseDefParam
                // shifts every index used in this method. With DisableChangeOnOff only PenName
                // (row 0) comes before the parameter rows.
                for (int i = m_bDisableChangeOnOff ? 1 : 4; i < this.qPropertyGridCtrl1.Item.Count; i++)
                {
                    this.qPropertyGridCtrl1.Item[i].IsReadOnly = true;
                }
            }
            else
            {
                // Outside read-only mode and with marking enabled, the UseDefParam row at index 4
                // is unlocked on its own. The rows after it are locked exactly while the pen uses
                // the default parameters, so default values cannot be edited through this pen. The
                // Count check covers a grid holding four rows or fewer, where index 4 does not
                // exist. With DisableChangeOnOff there is no UseDefParam row, and the parameter
                // rows start at 1.
                if (!m_bDisableChangeOnOff && this.qPropertyGridCtrl1.Item.Count > 4)
                {
                    this.qPropertyGridCtrl1.Item[4].IsReadOnly = false;
                }
                for (int i = m_bDisableChangeOnOff ? 1 : 5; i < this.qPropertyGridCtrl1.Item.Count; i++)
                {
                    this.qPropertyGridCtrl1.Item[i].IsReadOnly = m_penParam.UseDefParam;
                }
            }
            // Redraws the grid so changed lock states show at once.
            this.qPropertyGridCtrl1.Refresh();
        }
        /// <summary>
        /// Copies the current pen's values into the rows already present, matching on each row's
        /// Name, then reapplies locks. The row set itself does not change, so a laser type or flag
        /// change still needs ChangeLaserType. A row name added in ChangeLaserType_Internal without
        /// a matching branch here keeps the previous pen's value after a pen switch.
        /// </summary>
        private void UpdatePen()
        {

            for (int i = 0; i < this.qPropertyGridCtrl1.Item.Count; i++)
            {
                if (this.qPropertyGridCtrl1.Item[i].Name == "PenNo")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.PenNo;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "PenName")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.PenName;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "PenColor")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.PenColor;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "DisableMark")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = !m_penParam.DisableMark;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "UseDefParam")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.UseDefParam;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "PenColor")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.PenColor;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "MarkLoop")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.MarkLoop;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "MarkSpeed")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.MarkSpeed;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "FreqKHz")
                {
                    // Scaled by the same display divisor as in the rebuild, so a pen switch shows
                    // the frequency the same way.
                    this.qPropertyGridCtrl1.Item[i].Value = (m_penParam.FreqKHz / m_ShowRatio_Freq);
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "PowerRatio")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.PowerRatio;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "QPulseWidth")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.QPulseWidth;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "Current")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.Current;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "StartTC")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.StartTC;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "LaserOffTC")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.LaserOffTC;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EndTC")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.EndTC;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "PolyTC")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.PolyTC;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "JumpSpeed")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.JumpSpeed;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "MinJumpDelayTCUs")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.MinJumpDelayTCUs;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "MaxJumpDelayTCUs")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.MaxJumpDelayTCUs;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "JumpLengthLimit")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.JumpLengthLimit;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "PointTime")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.dPointTimeMs;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "PulsePointMode")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.bPulsePointMode;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "PulseNum")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.nPulseNum;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EnOptimizeMode")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.bEnableACCMode;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EndComp")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.dEndComp;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "AccDist")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.dAccDist;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "BreakAngle")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.dBreakAngle;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "FocusDelta")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.dFocusDelta;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "FocusCount")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.nFocusCount;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "FocusOffSet")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.dFocusOffSet;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "CoolDelay")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.nProMode_CoolDelay;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "SkyWriteLaserOnShift")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.SkyWriteLaserOnShift;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EnSkyWrite")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.EnSkyWrite;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "SkyWriteLimitAngle")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.SkyWriteLimitAngle;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "SkyWriteNpost")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.SkyWriteNpost;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "SkyWriteNprev")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.SkyWriteNprev;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "SkyWriteTimelag")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.SkyWriteTimelag;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EnSelfCurveTol")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.EnSelfCurveTol;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "SelfCurveTol")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.SelfCurveTol;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EnWobbleMode")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.EnWobbleMode;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "WobbleDiameter")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.WobbleDiameter;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "WobbleDiameterB")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.WobbleDiameterB;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "WobbleDist")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.WobbleDist;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "WobbleType")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.WobbleType;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EnPowerRampAcc")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.EnPowerRampAcc;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "PowerRampAccLen")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.PowerRampAccLen;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "PowerRampAccStartRatio")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.PowerRampAccStartRatio;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EnPowerRampDec")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.EnPowerRampDec;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "PowerRampDecLen")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.PowerRampDecLen;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "PowerRampDecStartRatio")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.PowerRampDecStartRatio;
                } 
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EnSpeedRampAcc")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.EnSpeedRampAcc;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "SpeedRampAccLen")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.SpeedRampAccLen;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "SpeedRampAccStartRatio")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.SpeedRampAccStartRatio;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EnSpeedRampDec")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.EnSpeedRampDec;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "SpeedRampDecLen")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.SpeedRampDecLen;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "SpeedRampDecStartRatio")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.SpeedRampDecStartRatio;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EnFreqRampAcc")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.EnFreqRampAcc;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "FreqRampAccLen")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.FreqRampAccLen;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "FreqRampAccStartRatio")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.FreqRampAccStartRatio;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EnFreqRampDec")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.EnFreqRampDec;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "FreqRampDecLen")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.FreqRampDecLen;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "FreqRampDecStartRatio")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.FreqRampDecStartRatio;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "EnMarkStepMode")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.EnMarkStepMode;
                }
                else if (this.qPropertyGridCtrl1.Item[i].Name == "MarkStepDis")
                {
                    this.qPropertyGridCtrl1.Item[i].Value = m_penParam.MarkStepDis;
                }
            }
            // Locks must follow the new pen: moving to a disabled pen, or to one using default
            // parameters, changes which rows are editable.
            ChangeParamState();
        }

        /// <summary>
        /// Writes one grid edit back. The row name picks the m_penParam field, the new value is
        /// unboxed into it, and SetMarkerPenParam stores the whole pen under its own number. Each
        /// unboxing cast must match the exact type of the value the row was created with, or it
        /// throws InvalidCastException. Rows without a branch, such as PenNo and PenName, are not
        /// written back.
        /// </summary>
        private void PropertyValueChangedEventHandler(object s, PropertyValueChangedEventArgs e)
        {
            // Without a manager there is nowhere to store the edit, so m_penParam is left
            // unchanged as well.
            if (m_entMgr == null)
            {
                return;
            }
            // Locks are recomputed before the write, so switching marking off locks the parameter
            // rows at once while the enable row stays open to switch it back on. Listeners are
            // notified only after the manager holds the new value.
            if (e.ChangedItem.PropertyDescriptor.Name == "DisableMark")
            {
                m_penParam.DisableMark = !((bool)e.ChangedItem.Value);
                ChangeParamState();
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                if (OnPenBaseInfoChanged != null)
                    OnPenBaseInfoChanged();
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "UseDefParam")
            {
                // Turning defaults on fetches the pen numbered -1 into m_penParam. The ref call
                // can replace or refill it, so the pen number is saved first and restored
                // afterwards, and UseDefParam is set again before the result is stored under this
                // pen's number. UpdatePen then shows the copied values.
                m_penParam.UseDefParam = ((bool)e.ChangedItem.Value);
                if (m_penParam.UseDefParam)
                {
                    int nTempPenNo = m_penParam.PenNo;
                    m_entMgr.GetMarkerPenParam(-1, true, ref m_penParam);
                    m_penParam.PenNo = nTempPenNo;
                    m_penParam.UseDefParam = true;
                    m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                    UpdatePen();
                }
                else
                {
                    // Turning defaults off stores the values as they stand, so the pen keeps the
                    // parameters it was showing as its own starting point.
                    m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                }
                // Runs in both directions: with defaults on, the rows after UseDefParam lock; with
                // defaults off, they unlock.
                ChangeParamState();
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "PenColor")
            {
                // Color counts as base information, so listeners are notified after the write, as
                // with the enable switch.
                m_penParam.PenColor = ((System.Drawing.Color)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                if (OnPenBaseInfoChanged != null)
                    OnPenBaseInfoChanged();
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "MarkLoop")
            {
                // From here on, each branch follows one pattern: assign the field, store the whole
                // pen, return. Only the enable, default and color branches do more.
                m_penParam.MarkLoop = ((int)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "MarkSpeed")
            {
                m_penParam.MarkSpeed = ((double)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "FreqKHz")
            {
                // The edit is multiplied back by m_ShowRatio_Freq: with a ratio of 2, typing 25
                // stores 50.
                m_penParam.FreqKHz = ((double)e.ChangedItem.Value) * m_ShowRatio_Freq;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "PowerRatio")
            {
                m_penParam.PowerRatio = ((double)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "QPulseWidth")
            {
                m_penParam.QPulseWidth = ((double)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "Current")
            {
                m_penParam.Current = ((double)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "StartTC")
            { 
                // The four delay fields are whole microseconds and are unboxed as int.
                m_penParam.StartTC = ((int)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "LaserOffTC")
            {
                m_penParam.LaserOffTC = ((int)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EndTC")
            {
                m_penParam.EndTC = ((int)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "PolyTC")
            {
                m_penParam.PolyTC = ((int)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "JumpSpeed")
            {
                m_penParam.JumpSpeed = ((double)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "MinJumpDelayTCUs")
            {
                m_penParam.MinJumpDelayTCUs = ((int)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "MaxJumpDelayTCUs")
            {
                m_penParam.MaxJumpDelayTCUs = ((int)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "JumpLengthLimit")
            {
                m_penParam.JumpLengthLimit = ((double)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "PointTime")
            {
                // The row is named PointTime while the field is dPointTimeMs. Rows and fields are
                // linked only through these name strings, here and in UpdatePen.
                m_penParam.dPointTimeMs = ((double)e.ChangedItem.Value);
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "PulsePointMode")
            {
                m_penParam.bPulsePointMode = (bool)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "PulseNum")
            {
                m_penParam.nPulseNum = (int)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EnOptimizeMode")
            {
                // The row named EnOptimizeMode maps to bEnableACCMode.
                m_penParam.bEnableACCMode = (bool)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "AccDist")
            {
                m_penParam.dAccDist = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EndComp")
            {
                m_penParam.dEndComp = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "BreakAngle")
            {
                m_penParam.dBreakAngle = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "FocusDelta")
            {
                m_penParam.dFocusDelta = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "FocusCount")
            {
                m_penParam.nFocusCount = (int)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "FocusOffSet")
            {
                m_penParam.dFocusOffSet = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "CoolDelay")
            {
                // The row named CoolDelay maps to nProMode_CoolDelay.
                m_penParam.nProMode_CoolDelay = (int)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EnSkyWrite")
            {
                m_penParam.EnSkyWrite = (bool)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "SkyWriteLaserOnShift")
            {
                m_penParam.SkyWriteLaserOnShift = (int)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "SkyWriteLimitAngle")
            {
                m_penParam.SkyWriteLimitAngle = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "SkyWriteNpost")
            {
                // The lead-out and lead-in counts are stored as entered, in the 10 us steps the
                // captions name. No conversion happens here.
                m_penParam.SkyWriteNpost = (int)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "SkyWriteNprev")
            {
                m_penParam.SkyWriteNprev = (int)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "SkyWriteTimelag")
            {
                m_penParam.SkyWriteTimelag = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EnSelfCurveTol")
            {
                m_penParam.EnSelfCurveTol = (bool)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "SelfCurveTol")
            {
                m_penParam.SelfCurveTol = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "WobbleDiameter")
            {
                m_penParam.WobbleDiameter = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "WobbleDiameterB")
            {
                m_penParam.WobbleDiameterB = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "WobbleDist")
            {
                m_penParam.WobbleDist = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "WobbleType")
            {
                // The wobble type is unboxed as int, in line with its whole-number bar from 0 to
                // 4.
                m_penParam.WobbleType = (int)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EnWobbleMode")
            {
                m_penParam.EnWobbleMode = (bool)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EnMarkStepMode")
            {
                m_penParam.EnMarkStepMode = (bool)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "MarkStepDis")
            {
                // Step distance, bounded from 0 to 5 by its bar.
                m_penParam.MarkStepDis = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EnPowerRampAcc")
            {
                // The ramp branches mirror the ramp rows. For power, speed and frequency alike, a
                // switch is unboxed as bool and a length or start ratio as double.
                m_penParam.EnPowerRampAcc = (bool)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "PowerRampAccLen")
            {
                m_penParam.PowerRampAccLen = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "PowerRampAccStartRatio")
            {
                m_penParam.PowerRampAccStartRatio = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EnPowerRampDec")
            {
                m_penParam.EnPowerRampDec = (bool)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "PowerRampDecLen")
            {
                m_penParam.PowerRampDecLen = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "PowerRampDecStartRatio")
            {
                m_penParam.PowerRampDecStartRatio = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EnSpeedRampAcc")
            {
                m_penParam.EnSpeedRampAcc = (bool)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "SpeedRampAccLen")
            {
                m_penParam.SpeedRampAccLen = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "SpeedRampAccStartRatio")
            {
                m_penParam.SpeedRampAccStartRatio = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EnSpeedRampDec")
            {
                m_penParam.EnSpeedRampDec = (bool)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "SpeedRampDecLen")
            {
                m_penParam.SpeedRampDecLen = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "SpeedRampDecStartRatio")
            {
                m_penParam.SpeedRampDecStartRatio = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EnFreqRampAcc")
            {
                m_penParam.EnFreqRampAcc = (bool)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "FreqRampAccLen")
            {
                m_penParam.FreqRampAccLen = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "FreqRampAccStartRatio")
            {
                m_penParam.FreqRampAccStartRatio = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "EnFreqRampDec")
            {
                m_penParam.EnFreqRampDec = (bool)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "FreqRampDecLen")
            {
                m_penParam.FreqRampDecLen = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
            else
            if (e.ChangedItem.PropertyDescriptor.Name == "FreqRampDecStartRatio")
            {
                m_penParam.FreqRampDecStartRatio = (double)e.ChangedItem.Value;
                m_entMgr.SetMarkerPenParam(m_penParam.PenNo, true, m_penParam);
                return;
            }
        }

        /// <summary>
        /// Loads pen nPenNo from the manager and shows it through the PenParam setter, which
        /// refreshes values and locks. It uses m_entMgr without a null check, so EntMgr must be set
        /// first. It touches the grid directly, so it must run on the UI thread.
        /// </summary>
        public void OnCurrentPenChanged(object sender, int nPenNo)
        {
            LorroviaMarkPen penParam = new LorroviaMarkPen();
            m_entMgr.GetMarkerPenParam(nPenNo, true, ref penParam);

            PenParam = penParam;
        }

        public void OnSelectEntChanged()
        {
            // The selection event can arrive off the UI thread. In that case the method reruns
            // itself through a synchronous Invoke before any grid access.
            if (InvokeRequired)
            {
                InvokeCallback cb = new InvokeCallback(OnSelectEntChanged);
                this.Invoke(cb);
                return;
            }
            OnSelectEntChanged_Internal();
        }

        public void OnSelectEntChanged_Internal()
        {

            if (m_entMgr == null)
            {
                return;
            }
            // Fetches the picked entity's pen, chosen by PickEntPenNo, into a fresh object rather
            // than the current one, then shows it through the PenParam setter.
            LorroviaMarkPen penParam = new LorroviaMarkPen();
            m_entMgr.GetMarkerPenParam(m_entMgr.PickEntPenNo, true, ref penParam);
            PenParam = penParam;
            // Logs the new pen's disable state to the trace listeners.
            System.Diagnostics.Trace.WriteLine("PenParam.DisableMark=" + penParam.DisableMark);
        }

        private void PenParamCtrl_Resize(object sender, EventArgs e)
        {
            // Keeps a 3-pixel margin on every side: a 204 by 410 control places the grid at (3, 3)
            // with a size of 198 by 404.
            this.qPropertyGridCtrl1.Left = 3;
            this.qPropertyGridCtrl1.Top = 3;
            this.qPropertyGridCtrl1.Width = this.Width - 6;
            this.qPropertyGridCtrl1.Height = this.Height - 6;
        }

        private void qPropertyGridCtrl1_Click(object sender, EventArgs e)
        {

        }
    }
}
