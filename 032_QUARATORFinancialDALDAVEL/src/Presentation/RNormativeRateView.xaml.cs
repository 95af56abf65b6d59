namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of a normative rate: its type, start date and value.
    /// </summary>
    public partial class RNormativeRateView
    {
        public RNormativeRateView()
        {
            InitializeComponent();
        }
    }
}
