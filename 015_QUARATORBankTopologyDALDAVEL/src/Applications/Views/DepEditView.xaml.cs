namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of a department: its name, type and state, with the buttons of the chosen work mode.
    /// </summary>
    public partial class DepEditView
    {
        public DepEditView()
        {
            InitializeComponent();
        }
    }
}
