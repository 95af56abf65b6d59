namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    /// <summary>
    /// Plain view of the screen: it shows its view model.
    /// </summary>
    public partial class FirmCategoryView
    {
        public FirmCategoryView()
        {
            InitializeComponent();
        }
    }
}
