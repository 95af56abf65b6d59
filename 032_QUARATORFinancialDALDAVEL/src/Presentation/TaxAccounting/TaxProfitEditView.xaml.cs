namespace QUARATOR.Financial.DALDAVEL.Presentation.TaxAccounting
{
    /// <summary>
    /// View of a taxable profit: its code and sums before and after the deduction.
    /// </summary>
    public partial class TaxProfitEditView
    {
        public TaxProfitEditView()
        {
            InitializeComponent();
        }
    }
}
