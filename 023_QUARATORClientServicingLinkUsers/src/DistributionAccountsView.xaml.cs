/*
 * Code-behind that copies the selection of each of its three lists into the matching collection of
 * the DistributionAccountsViewModel set as DataContext, every time that selection changes.
 */
using System.Collections;
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.ClientServicing.LinkUsersOfAccounts
{
    /// <summary>
    /// View of the account distribution screen; hands the lists' selections to the view model.
    /// </summary>
    public partial class DistributionAccountsView : RContentControl
    {
        public DistributionAccountsView()
        {
            InitializeComponent();
        }

        private DistributionAccountsViewModel Model
        {
            // Null until the DataContext is a DistributionAccountsViewModel; while it is null, the
            // handlers do nothing.
            get { return DataContext as DistributionAccountsViewModel; }
        }

        private void AccountsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The new ArrayList is a snapshot, so the model holds the selection as it was and is
            // not tied to the list's live SelectedItems. The other two handlers work the same way.
            if (Model != null)
                Model.SelectedUserAccountCollection = new ArrayList(AccountsList.SelectedItems);
        }

        private void FreeUsersList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Model != null)
                Model.SelectedUser1Collection = new ArrayList(FreeUsersList.SelectedItems);
        }

        private void LinkedUsersList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Model != null)
                Model.SelectedUser2Collection = new ArrayList(LinkedUsersList.SelectedItems);
        }
    }
}
