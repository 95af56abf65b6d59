/*
 * Shows a list of stop-listed clients and exposes, for the currently selected client, its
 * addresses and identity documents as collections for binding. Setting SelectedClientViewModel
 * drives the rest: its change callback raises property-changed notices for both derived
 * collections, and their getters then rebuild them from the selected client. Each getter refills
 * one long-lived collection held in a private field rather than creating a new one, so whatever
 * reads them keeps the same object across selections.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Address;
using QUARATOR.Business.Client;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{    
    public partial class RStoplistClientsView : QUARATOR.View.Core.RObservableContentControl
    {
        #region Members

        /// <summary>
        /// The registered change callback is what keeps the address and ident-doc properties in
        /// step; without it nothing would announce that those derived collections are out of date
        /// after a new selection.
        /// </summary>
        public static readonly DependencyProperty SelectedClientViewModelProperty =
            DependencyProperty.Register
               ("SelectedClientViewModel", typeof(ClientInStopListViewModel), typeof(RStoplistClientsView),
               new UIPropertyMetadata(SelectedClientViewModelChanged));

        public ClientInStopListViewModel SelectedClientViewModel
        {
            get { return (ClientInStopListViewModel)GetValue(SelectedClientViewModelProperty); }
            set { SetValue(SelectedClientViewModelProperty, (object)value); }
        }

        /// <summary>
        /// Static because dependency-property callbacks receive the owning object as sender; it
        /// casts back to the view to reach that instance's notification method.
        /// </summary>
        public static void SelectedClientViewModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RStoplistClientsView theView = (RStoplistClientsView)sender;
            if (theView != null)
            {
                theView.RaisePropertyChanged("SelectedClientAddressCollection");
                theView.RaisePropertyChanged("SelectedClientIdentDocCollection");
            }
        }
        #endregion
        #region Constructor

        public RStoplistClientsView()
        {
            InitializeComponent();
        }
        #endregion
        #region DependencyProperty implementation
        public static readonly DependencyProperty ClientListProperty =
            DependencyProperty.Register("ClientList", typeof(ClientInStopListCollection), typeof(RStoplistClientsView), new UIPropertyMetadata());

        public ClientInStopListCollection ClientList
        {
            get { return (ClientInStopListCollection)GetValue(ClientListProperty); }
            set { SetValue(ClientListProperty, value); }
        }
        /// <summary>
        /// Every read clears the shared field and then copies from the client's AccessedToRead
        /// collection, so entries never pile up across reads; with no selection the same instance
        /// comes back empty.
        /// </summary>
        public RAddressCollection SelectedClientAddressCollection
        {
            get
            {
                if (SelectedClientViewModel != null)
                {
                    RClient client = SelectedClientViewModel.GetClient() as RClient;
                    RAddressCollection addresses = client.Addresses.AccessedToRead;

                    m_SelectedClientAddressCollection.Clear();
                    foreach (RAddress address in addresses)
                    {
                        m_SelectedClientAddressCollection.Add(address);
                    }

                    return m_SelectedClientAddressCollection;
                }
                else
                {
                    m_SelectedClientAddressCollection.Clear();
                    return m_SelectedClientAddressCollection;
                }
            }
        }
        /// <summary>
        /// Same pattern as the addresses: cleared before each refill, so selecting a client with
        /// three documents and then one with none leaves the collection at zero, not three.
        /// </summary>
        public RClientIdentDocCollection SelectedClientIdentDocCollection
        {
            get
            {
                if (SelectedClientViewModel != null)
                {
                    // Only a natural person has ident docs; for any client not implementing INatural
                    // the collection is left empty.
                    INatural client = SelectedClientViewModel.GetClient() as INatural;

                    m_SelectedClientIdentDocCollection.Clear();
                    if (client != null)
                    foreach (INaturalIdentDoc identDoc in client.IdentDocs)
                    {
                        m_SelectedClientIdentDocCollection.Add(identDoc as RClientIdentDoc);
                    }

                    return m_SelectedClientIdentDocCollection;
                }
                else
                {
                    m_SelectedClientIdentDocCollection.Clear();
                    return m_SelectedClientIdentDocCollection;
                }
            }
        }
        #endregion
        #region Private Fields

        /// <summary>
        /// Created once per view and never reassigned; the getters only mutate these instances,
        /// which is why the change callback raises notifications instead of replacing the values.
        /// </summary>
        private RAddressCollection m_SelectedClientAddressCollection = new RAddressCollection();
        private RClientIdentDocCollection m_SelectedClientIdentDocCollection = new RClientIdentDocCollection(null);

        #endregion
    }
}
