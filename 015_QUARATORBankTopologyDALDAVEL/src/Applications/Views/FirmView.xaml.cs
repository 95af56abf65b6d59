namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of a firm: its names and category, the acquirer and the legal person, and the grid of its special limits.
    /// </summary>
    public partial class FirmView
    {
        public FirmView()
        {
            InitializeComponent();
        }
    }
}
