namespace QUARATOR.Financial.DALDAVEL.Presentation.TaxAccounting
{
    /// <summary>
    /// View of a tax deduction: its code, sums and notification.
    /// </summary>
    public partial class TaxDeductionEditView
    {
        public TaxDeductionEditView()
        {
            InitializeComponent();
        }
    }
}
