/*
 * Records one crossing of a curve with a split box: the parent curve, the crossing point, the
 * index of the curve segment it lies on and the parameter T along that segment. Curve2d clamps T
 * to 0..1 and sorts these tags before cutting.
 */
using JczMath;

namespace LanveVio
{
    public class Curve2dTagPt
    {
        Curve2d m_curveParent;
        Pt2d m_ptTag;
        double m_dT;
        /// <summary>
        /// The -1 start value is always replaced by the only constructor.
        /// </summary>
        int m_nSegIndex = -1;
        
        public Curve2dTagPt(Curve2d curve, Pt2d pt, double t, int nIndex)
        {
            m_curveParent = curve;
            m_ptTag = pt;
            m_dT = t;
            m_nSegIndex = nIndex;
        }
        public Curve2d CurveParent
        {
            get
            {
                return m_curveParent;
            }
            set
            {
                m_curveParent = value;
            }
        }
        public int SegIndex
        {
            get
            {
                return m_nSegIndex;
            }
            set
            {
                m_nSegIndex = value;
            }
        }
        public Pt2d PtTag
        {
            get
            {
                return m_ptTag;
            }
            set
            {
                m_ptTag = value;
            }
        }
        public double T
        {
            get
            {
                return m_dT;
            }
            set
            {
                m_dT = value;
            }
        }

    }
}
