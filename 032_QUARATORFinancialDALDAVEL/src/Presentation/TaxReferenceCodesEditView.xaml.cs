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
    }
}
