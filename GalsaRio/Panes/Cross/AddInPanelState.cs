/*
 * Two layout states of the add-in panel, expanded or collapsed.
 */
namespace GalsaRio.Panes.Cross
{
    public enum AddInPanelState
    {
        Expanded,

        Collapsed,
    }
}
