using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.Applications.TypicalMenuCreatorNamespace
{
    /// <summary>
    /// View of a typical menu: its items with the buttons that add, edit, delete, move and save, and the
    /// element form (name, hot key, image, operation, report and conditions) shown while an element is added or edited;
    /// the tree shows the model's current element, which the buttons act on and which the model moves itself
    /// </summary>
    public partial class TypicalMenuCreator : RContentControl
    {
        public TypicalMenuCreator()
        {
            InitializeComponent();
        }
    }
}
