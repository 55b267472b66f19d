namespace LanveVio
{
    /// <summary>
    /// A guide line of a layer: horizontal at y = dPos, or vertical at x = dPos. A value type, so
    /// the kernel can fill the elements of a new array in place.
    /// </summary>
    public struct GuideLine
    {
        public bool bHori;
        public double dPos;
    }
}
