namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the close of the currency operations' register.
    /// </summary>
    public partial class CurrencyReestrCloseView
    {
        public CurrencyReestrCloseView()
        {
            InitializeComponent();
        }
    }
}
