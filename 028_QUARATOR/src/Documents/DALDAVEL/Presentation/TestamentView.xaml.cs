using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Controls.Xaml.DataGridConverters;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для TestamentView.xaml
    /// </summary>
    public partial class TestamentView : RContentControl
    {
        public TestamentView()
        {
            // InitializeComponent creates the heir and legacy grids and the product selector, so
            // it must run first.
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: the agreements chosen are handed to the model as
        /// they are selected.
        /// </summary>
        private void LegacyAgreementList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TestamentViewModel model = DataContext as TestamentViewModel;
            if (model != null)
            {
                model.SelectedOnViewAgreements = LegacyAgreementList.SelectedItems;
                if (model.GetTestamentRestrictionCommand.CanExecute(null))
                    model.GetTestamentRestrictionCommand.Execute(null);
            }
        }
    }
}
