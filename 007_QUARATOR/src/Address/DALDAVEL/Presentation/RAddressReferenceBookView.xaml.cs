using System.Collections;
using System.Windows.Controls;
using QUARATOR.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// View of an element of the address reference book: its country, level, name, place in the hierarchy and synonyms
    /// </summary>
    public partial class RAddressReferenceBookView : RContentControl
    {
        public RAddressReferenceBookView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: the synonyms chosen are handed to the model for «Удалить синоним».
        /// </summary>
        private void SynonymList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RAddressReferenceBookViewModel model = DataContext as RAddressReferenceBookViewModel;
            if (model != null)
                model.SelectedSynonyms = new ArrayList(SynonymList.SelectedItems);
        }
    }
}
