using System.Windows;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the tax reference codes: the profit codes and the deduction codes.
    /// </summary>
    public partial class TaxReferenceCodesEditView
    {
        public TaxReferenceCodesEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Writes the profit codes ticked for the chosen deduction code back to it when their grid loses focus,
        /// so the ticks made just before «ОК» are saved.
        /// </summary>
        private void OnDeductionProfitCodesLostFocus(object sender, RoutedEventArgs e)
        {
            TaxReferenceCodesEditViewModel model = DataContext as TaxReferenceCodesEditViewModel;
            if (model != null)
                model.DeductionGridLostFocusCommand.Execute(null);
        }
    }
}
