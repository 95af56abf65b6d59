namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of a bank: its codes and names, and the grid of its intermediary banks.
    /// </summary>
    public partial class BankView
    {
        public BankView()
        {
            InitializeComponent();
        }
    }
}
