// Plain stand-in for the marking kernel's entry points (JczEz3Base.Ez3KernelPrime), written from
// LanveVio's calls.
using JczMath;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    public static partial class Ez3KernelPrime
    {
        /// <summary>
        /// Maps a point through the kernel's std-to-real map with that id. LanveVio creates no
        /// such map, so an id the kernel never made leaves the point as it is.
        /// </summary>
        public static Pt2d E3_AffineTranStdToReal(E3_ID idAffineTran, Pt2d pt)
        {
            return pt;
        }
    }
}
