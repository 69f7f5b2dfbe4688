/*
 * Names two ways a stack panel can distribute its child elements.
 */
using Delta.Utilities.Datatypes;

namespace Delta.UserInterface.LayoutProperties
{
    public enum StackPanelChildDistribution
    {
        Evenly,
        Compact
    }
}
