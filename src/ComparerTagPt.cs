/*
 * Orders Curve2dTagPt cut points along a curve: lower SegIndex first, then lower T within one
 * segment. Equal pairs compare as 1, never 0.
 */
using System.Collections;

namespace LanveVio
{
    class ComparerTagPt : IComparer
    {
        int IComparer.Compare(object x, object y)
        {
            Curve2dTagPt pt1 = (Curve2dTagPt)x;
            Curve2dTagPt pt2 = (Curve2dTagPt)y;
            if (pt1.SegIndex < pt2.SegIndex)
                return -1;
            else if (pt1.SegIndex == pt2.SegIndex && pt1.T < pt2.T)
                return -1;
            else
                return 1;
        }
    }
}
