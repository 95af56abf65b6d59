namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of a firm category: its payment system, codes, name and floor limit group.
    /// </summary>
    public partial class FirmCategoryView
    {
        public FirmCategoryView()
        {
            InitializeComponent();
        }
    }
}
