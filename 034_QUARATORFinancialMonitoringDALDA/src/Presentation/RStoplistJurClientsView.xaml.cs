/*
 * A WPF card showing one legal-entity client from the stop list. Setting SelectedClientViewModel
 * fires a change notification for SelectedClientAddressCollection, whose getter rebuilds its list
 * from the selected client's addresses. The same address collection object is refilled on every
 * read instead of being replaced. ClientList is an independent dependency property with no change
 * callback.
 */
using System.Windows;
using System.Windows.Controls;

using QUARATOR.Controls;

using QUARATOR.Business;
using QUARATOR.Business.Affiliation;
using QUARATOR.Business.Bank;
using QUARATOR.Business.Client;
using QUARATOR.Business.Employee;
using QUARATOR.Business.Case;
using QUARATOR.Business.Case.Stoplist;
using QUARATOR.Business.Law;
using QUARATOR.Business.Payment;

using QUARATOR.Controls.ViewModels;

using QUARATOR.View;
using QUARATOR.View.Core;


using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.SubscribedClients;
using QUARATOR.Business.Address;
using QUARATOR.Utils.Data;
using QUARATOR.Business.Legal;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Вид для отображения карточки
    /// подтвержденного или отклоненного клиента
    /// (юридического лица).
    /// </summary>
    public partial class RStoplistJurClientsView : RObservableContentControl
    {

        /// <summary>
        /// Created once per view and returned by every read of SelectedClientAddressCollection, so
        /// bound controls always hold the same object, which is refilled in place.
        /// </summary>
        private RAddressCollection m_SelectedClientAddressCollection = new RAddressCollection();

        public RStoplistJurClientsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Модель представления для отображения в карточке.
        /// </summary>
        public ClientInStopListViewModel SelectedClientViewModel
        {
            get { return (ClientInStopListViewModel)GetValue(SelectedClientViewModelProperty); }
            set { SetValue(SelectedClientViewModelProperty, value); }
        }
        public static readonly DependencyProperty SelectedClientViewModelProperty =
            DependencyProperty.Register("SelectedClientViewModel", typeof(ClientInStopListViewModel), typeof(RStoplistJurClientsView), new UIPropertyMetadata(OnSelectedClientViewModelChanged));
        /// <summary>
        /// The address collection has no dependency property of its own, so this callback is what
        /// makes bindings re-query it after the selected client changes.
        /// </summary>
        private static void OnSelectedClientViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on this type, so d is expected to be this view; any
            // other object would leave view null.
            RStoplistJurClientsView view = d as RStoplistJurClientsView;
            view.RaisePropertyChanged(() => view.SelectedClientAddressCollection);
        }


        /// <summary>
        /// Список подтвержденных и отклоненных клиентов.
        /// </summary>
        public ClientInStopListCollection ClientList
        {
            get { return (ClientInStopListCollection)GetValue(ClientListProperty); }
            set { SetValue(ClientListProperty, value); }
        }
        /// <summary>
        /// Registered without a change callback, so replacing the list leaves the address
        /// collection untouched.
        /// </summary>
        public static readonly DependencyProperty ClientListProperty =
            DependencyProperty.Register("ClientList", typeof(ClientInStopListCollection), typeof(RStoplistJurClientsView), new UIPropertyMetadata());


        /// <summary>
        /// Коллекция адресов выбранной организации.
        /// </summary>
        public RAddressCollection SelectedClientAddressCollection
        {
            get
            {
                if (SelectedClientViewModel != null)
                {
                    IClient c = SelectedClientViewModel.GetClient();
                    // Both casts throw InvalidCastException if the client is not an ILegal or its
                    // Addresses is not an RAddressCollection; the copy is taken from its
                    // AccessedToRead collection.
                    RAddressCollection collectionToRead = ((RAddressCollection)((ILegal)c).Addresses).AccessedToRead;

                    // Emptied before copying so repeated reads do not stack up: a client with 3
                    // addresses read twice still gives 3 items, not 6.
                    m_SelectedClientAddressCollection.Clear();
                    foreach (RAddress a in collectionToRead)
                    {
                        m_SelectedClientAddressCollection.Add(a);
                    }
                    return m_SelectedClientAddressCollection;
                }
                else
                {
                    // With no selection the list is emptied, so the previous client's addresses do
                    // not stay on the card.
                    m_SelectedClientAddressCollection.Clear();
                    return m_SelectedClientAddressCollection;
                }
            }
        }
    }
}
