// Plain stand-in for the marking kernel's renderer (JczEz3Base): draws a document's entities and
// nodes into a device context.
// filled by the issue-4 work: until then each call refuses with E3_ERR_NOTIMPL.
using System;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    public static partial class Ez3KernelPrime
    {
        public static E3_ERR E3_DrawEnt(IntPtr hdc, E3_ID idEnt, int nFlags, int nBmpWidth, int nBmpHeight, double dLogOriginX, double dLogOriginY,
            double dLogScale, bool bOnlyPick, double[] mtxValues) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_DrawEntNodeInDC(IntPtr hdc, E3_ID idEnt, int nFlag, int nBmpWidth, int nBmpHeight, double dLogOriginX, double dLogOriginY,
            double dLogScale, double[] mtxValues) { return E3_ERR.E3_ERR_NOTIMPL; }
    }
}
