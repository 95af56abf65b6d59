namespace QUARATOR.Financial.DALDAVEL.Presentation.TaxAccounting
{
    /// <summary>
    /// View of a tax payment: its period, tax code and sum.
    /// </summary>
    public partial class TaxPaymentEditView
    {
        public TaxPaymentEditView()
        {
            InitializeComponent();
        }
    }
}
