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
            /// <summary>The call is declared but the stand-in does not do it yet.</summary>
            E3_ERR_NOTIMPL = 2,
            /// <summary>An id names no document, layer or entity of the stand-in.</summary>
            E3_ERR_INVALID_ID = 3,
            /// <summary>A value is out of its range (an index, a pen number, a count …).</summary>
            E3_ERR_PARAM = 4,
            /// <summary>The entity is not of the type the call works on.</summary>
            E3_ERR_ENTTYPE = 5,
            /// <summary>A file is missing, unreadable or not in the expected format.</summary>
            E3_ERR_FILE = 6,
            /// <summary>A name (entity, parameter-library entry …) is not found, or there is nothing to work on (no pick, an empty clipboard).</summary>
            E3_ERR_NOTFOUND = 7,

            // The marking controller's refusals (stubs/JczEz3Base/Ez3Marker*.cs).
            /// <summary>A mark-list call with no list open (E3_MarkerListReady not called).</summary>
            E3_ERR_MARKER_LISTNOTREADY = 101,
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
