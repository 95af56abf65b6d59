using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.Applications.TypicalMenuWithTransitions
{
    /// <summary>
    /// View of a menu bound to transitions: the available transitions, the typical menu items, the object's menus with the
    /// chosen menu's elements, and the bind, unbind, move and save buttons
    /// </summary>
    public partial class RTypicalMenuWithTransitions : RContentControl
    {
        public RTypicalMenuWithTransitions()
        {
            InitializeComponent();
        }
    }
}
