using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.Applications.Views
{
    /// <summary>
    /// View of a hierarchic structure: its items with their children, the selected item's name, and the buttons that add, delete, move and save
    /// </summary>
    public partial class RHierarchicStructureView : RContentControl
    {
        public RHierarchicStructureView()
        {
            InitializeComponent();
        }
    }
}
