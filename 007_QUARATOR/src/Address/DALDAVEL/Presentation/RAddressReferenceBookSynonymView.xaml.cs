using System.Collections;
using System.Windows.Controls;
using QUARATOR.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the address synonyms not assigned to the hierarchy and the place to assign them
    /// </summary>
    public partial class RAddressReferenceBookSynonymView : RContentControl
    {
        public RAddressReferenceBookSynonymView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: the free synonyms chosen are handed to the model, which ties them
        /// to the position chosen.
        /// </summary>
        private void NotAssignedList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RAddressReferenceBookSynonymViewModel model = DataContext as RAddressReferenceBookSynonymViewModel;
            if (model != null)
                model.SelectedNotAssignedAddresses = new ArrayList(NotAssignedList.SelectedItems);
        }
    }
}
