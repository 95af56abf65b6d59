using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the choice of hierarchic structure items: the search, the structure's items, the chosen items with their menu, and the add, delete, save and close buttons
    /// </summary>
    public partial class RHierarchicStructureItemSelectorView : RContentControl
    {
        public RHierarchicStructureItemSelectorView()
        {
            InitializeComponent();
        }
    }
}
