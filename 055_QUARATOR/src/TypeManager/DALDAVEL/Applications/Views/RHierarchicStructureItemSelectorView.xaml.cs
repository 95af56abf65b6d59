using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the choice of hierarchic structure items: the search, the structure's items, the chosen items, and the add, save and close buttons
    /// </summary>
    public partial class RHierarchicStructureItemSelectorView : RContentControl
    {
        public RHierarchicStructureItemSelectorView()
        {
            InitializeComponent();
        }
    }
}
