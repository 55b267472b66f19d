/*
 * Declares one parameterless, void delegate type; handlers receive no data.
 */
namespace LanveVio
{
    public delegate void PenBaseInfoChangedEvent();
}
