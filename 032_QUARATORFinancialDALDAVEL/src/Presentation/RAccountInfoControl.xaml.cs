using System.Windows.Controls;
using QUARATOR.Business.Financial;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// Account information of the account card: the account that the card shows, loaded by its id,
    /// with the card's navigation and commands.
    /// </summary>
    public partial class RAccountInfoControl : UserControl
    {
        public RAccountInfoControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the account and shows it through the card's view model.
        /// </summary>
        public void ShowAccountInfo(decimal accountId, RAccountCardActivity activity)
        {
            RAccount account = new RAccount(accountId);
            account.Load();
            DataContext = new RAccountCardViewModel(activity, account);
        }
    }
}
