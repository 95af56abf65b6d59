namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the floor limit groups of a payment system: their codes and limits.
    /// </summary>
    public partial class FloorLimitView
    {
        public FloorLimitView()
        {
            InitializeComponent();
        }
    }
}
