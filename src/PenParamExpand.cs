namespace LanveVio
{
    /// <summary>
    /// Per-pen values kept outside the kernel; nParamExpand0 holds the pen's cool delay. A value
    /// type, so the 256 entries of a new array are usable at once.
    /// </summary>
    public struct PenParamExpand
    {
        public int nParamExpand0;
    }
}
