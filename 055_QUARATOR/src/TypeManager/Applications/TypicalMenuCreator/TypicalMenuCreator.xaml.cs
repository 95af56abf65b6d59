using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.Applications.TypicalMenuCreatorNamespace
{
    /// <summary>
    /// View of a typical menu: its items, the selected item's name, and the buttons that add, delete, move and save
    /// </summary>
    public partial class TypicalMenuCreator : RContentControl
    {
        public TypicalMenuCreator()
        {
            InitializeComponent();
        }
    }
}
