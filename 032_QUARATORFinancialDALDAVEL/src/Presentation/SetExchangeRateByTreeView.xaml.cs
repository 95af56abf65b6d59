namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the exchange rate's setting: the rates to choose from.
    /// </summary>
    public partial class SetExchangeRateByTreeView
    {
        public SetExchangeRateByTreeView()
        {
            InitializeComponent();
        }
    }
}
