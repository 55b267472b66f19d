// Plain stand-in for the marking kernel (JczEz3Base), a CAD kernel that cannot be had: the ids,
// error codes and enums LanveVio names. The document model and the controller come in other files.
namespace JczEz3Base
{
    public static partial class Ez3Kernel
    {
        /// <summary>The id of a kernel object; 0 is no object.</summary>
        public enum E3_ID : ulong
        {
        }

        public enum E3_ERR
        {
            noerr = 0,
            E3_ERR_NOERROR = 0,
            E3_ERR_IO_INVALID_IO = 1,

            // The marking controller's refusals (stubs/JczEz3Base/Ez3Marker*.cs).
            E3_ERR_MARKER_LISTNOTREADY = 101,
            E3_ERR_MARKER_PARAM = 102,
            E3_ERR_MARKER_NOTFOUND = 103,
        }
    }

    public enum LaserTypeEnum
    {
        LTE_LPC,
        MopfaRFConst,
        MopfaRFPulse,
    }

    public enum FiberTypeEnum
    {
        FTE_Default,
        YLR,
        IPG,
    }
}
