using JczMath;

namespace LanveVio
{
    /// <summary>
    /// A snap query: the point and tolerance go in; the snapped point and its snap type (the
    /// types DrawSnapPoint draws, 0 when nothing is near) come out.
    /// </summary>
    public class JczSnapPointParam
    {
        public Pt2d m_ptPick;
        public double m_dTol;
        public Pt2d m_ptSnap;
        public int m_nSnapType;
    }
}
