/*
 * Declares three parameterless, void delegate types carrying no event data.
 */
namespace LanveVio
{
    public delegate void SelectEntChangedEvent();
    public delegate void EntMgrEntChangedEvent();
    public delegate void LayerEntChangedEvent();
}
