namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of a currency exchange operation: the operation code, the currencies and rates, the client and the escort document.
    /// </summary>
    public partial class CurrencyOperationView
    {
        public CurrencyOperationView()
        {
            InitializeComponent();
        }
    }
}
