/*
 * A WPF content control shows one client's identity documents, addresses and contacts, and lets
 * the user add addresses or mark them deleted. Setting ClientID builds a new RClient and assigns
 * it to Client. Every Client change drops the cached documents and addresses and raises change
 * notifications, so bindings re-read the lazily computed properties. The selected document is
 * mirrored both ways between the plain SelectedDocument property and the ClientSelectedDocument
 * dependency property, with the internalDocumentsetter flag suppressing the echo. Closing the
 * address popup may fill a Russian address through RAddressKLADR.
 */
using System;
using System.Linq;
using QUARATOR.Address.Common;
using QUARATOR.Address.Data;
using QUARATOR.Business.Address;
using QUARATOR.Business.Address.KLADR;
using QUARATOR.Business.Client;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Exceptions;
using QUARATOR.View.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QUARATOR.Interfaces.Controls;
using QUARATOR.Business.Client.InformationManagement;
using QUARATOR.Data;
using QUARATOR.Interfaces;
using System.Windows.Markup;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
	/// <summary>
	/// Простая представление информации о клиенте, используемая в банковских мастерах.
	/// Данная версия не поддерживает разграничение прав доступа к элементам представления.
	/// </summary>
	public partial class SimpleClientView : RObservableContentControl
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public SimpleClientView()
        {
            // Loads the XAML and creates the named elements (showContactPopup, newAddressPopup,
            // newAddressType) that the click handlers below use.
            this.InitializeComponent();
        }

        /// <summary>
        /// Если задано разрешение на ввод данных, клиента можно будет создать через эту ВИС. 
        /// Если не задано (false), то указанное в ID вводить просто нельзя.
        /// IsEnabled этого не регулирует.
        /// </summary>
        public bool ClientIsEnabled
        {
            // Read only by the ShowAddressPopup setter, where it gates the KLADR lookup; it has no
            // change callback, so changing it refreshes nothing by itself.
            get { return (bool)this.GetValue(ClientIsEnabledProperty); }
            set { this.SetValue(ClientIsEnabledProperty, value); }
        }

        /// <summary>
        /// Клиент, с которым должна работать ВИС
        /// </summary>
        public RClient Client
        {
            get { return (RClient)GetValue(ClientProperty); }
            set { SetValue(ClientProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default is false.
        /// </summary>
        public static readonly DependencyProperty ClientIsEnabledProperty =
            DependencyProperty.Register(
                "ClientIsEnabled",
                typeof(bool),
                typeof(SimpleClientView));

        /// <summary>
        /// СКРЫВАЕТ ИНФОРМАЦИЮ О КОНТАКТАХ
        /// </summary>
        public bool HideContactInfo
        {
            get { return (bool)GetValue(HideContactInfoProperty); }
            set { SetValue(HideContactInfoProperty, value); }
        }

        /// <summary>
        /// No change callback; the default is false.
        /// </summary>
        public static readonly DependencyProperty HideContactInfoProperty =
            DependencyProperty.Register(
                "HideContactInfo",
                typeof(bool),
                typeof(SimpleClientView));

        /// <summary>
        /// Идентификатор клиента, чтобы подгрузить его в случае, если в
        /// свойство Client не выставлен клиент.
        /// </summary>
        public decimal ClientID
        {
            get { return (decimal)GetValue(ClientIDProperty); }
            set { SetValue(ClientIDProperty, value); }
        }

        /// <summary>
        /// The default is 0 and the callback fires only on an actual change, so assigning the same
        /// ID again does not reload the client.
        /// </summary>
        public static readonly DependencyProperty ClientIDProperty =
            DependencyProperty.Register(
                "ClientID",
                typeof(decimal),
                typeof(SimpleClientView),
                new PropertyMetadata(
                    new PropertyChangedCallback(ClientIDUpdated)));

        /// <summary>
        /// Any new Client value, including null, runs ClientUpdated to reset the cached per-client
        /// state.
        /// </summary>
        public static readonly DependencyProperty ClientProperty =
            DependencyProperty.Register(
                "Client",
                typeof(RClient),
                typeof(SimpleClientView),
                new PropertyMetadata(
                    new PropertyChangedCallback(ClientUpdated)));

        /// <summary>
        /// Обработчик изменения Клиента.
        /// </summary>
        private static void ClientUpdated(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var view = d as SimpleClientView;

            // Backing fields are nulled directly instead of through the setters, so nothing is
            // written to ClientSelectedDocument here. The notifications make bindings call the
            // getters again, which rebuild the addresses and pick the first document and address
            // of the new client.
            view.documents = null;
            view.selectedDocument = null;
            view.RaisePropertyChanged("SelectedDocument");
            view.addresses = null;
            view.selectedAddress = null;
            view.RaisePropertyChanged("Addresses");
            view.RaisePropertyChanged("SelectedAddress");
            view.RaisePropertyChanged("NotUsedAddressTypeCollection");
            view.RaisePropertyChanged("Contacts");
        }

        /// <summary>
        /// Обработчик изменения ID клиента
        /// </summary>
        private static void ClientIDUpdated(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var view = d as SimpleClientView;
            // Each ID change replaces the Client object, which in turn triggers ClientUpdated
            // through the Client property metadata.
            view.Client = new RClient(view.ClientID, 8L);
        }

        #region Прочее

        /// <summary>
        /// Содержимое не сохраняется.
        /// </summary>
        public override bool ShouldSerializeContent()
        {
            // Returning false makes XAML serialization skip the Content property.
            return false;
        }

        #endregion

        #region Основная информация о клиенте
        /// <summary>
        /// Доступный в данный момент документ клиента.
        /// </summary>
        private RClientIdentDoc selectedDocument;
        /// <summary>
        /// Доступный в данный момент адрес.
        /// </summary>
        private RAddress selectedAddress;
        /// <summary>
        /// Документы клиента
        /// </summary>
        private RClientIdentDocCollection documents;

        public RClientIdentDocCollection Documents
        {
            get
            {
                if (this.Client != null)
                {
                    // Re-read from Client.ActiveIdentDocs on every get while a client is set; with
                    // no client, the last stored value (null after ClientUpdated) is returned.
                    this.documents = this.Client.ActiveIdentDocs;
                }
                return documents;
            }
        }

        public RClientIdentDoc SelectedDocument
        {
            get
            {
                // Auto-selects the first document when nothing is selected. The flag is raised
                // before writing ClientSelectedDocument so that ClientSelectedDocumentUpdated
                // consumes it and returns instead of pushing the value back. While the flag is
                // left true by the clearing branches of that callback, this getter returns null
                // instead of re-picking the first document.
                if (selectedDocument == null && !internalDocumentsetter &&
                    this.Client != null &&
                    this.Documents.Count > 0)
                {
                    this.selectedDocument = this.Documents[0];

                    this.internalDocumentsetter = true;
                    this.ClientSelectedDocument = selectedDocument;
                }
                return selectedDocument;
            }
            set
            {
                // Trace for a UI pick of document X: the field becomes X, and
                // ClientSelectedDocument changes to X, so the callback runs. The callback finds X,
                // sets the flag and assigns X here again. The nested write to
                // ClientSelectedDocument is the same value, so WPF raises no callback. The flag is
                // then cleared, and SelectedDocument is announced twice.
                this.selectedDocument = value;
                this.ClientSelectedDocument = this.selectedDocument;
                this.RaisePropertyChanged("SelectedDocument");
            }
        }

        /// <summary>
        /// Адреса клиента.
        /// </summary>
        public RAddressCollection Addresses
        {
            get
            {
                if (addresses == null && this.Client != null)
                {
                    // Entries flagged Deleted stay in Client.Addresses but are hidden here; the
                    // filtered list is cached until a handler or ClientUpdated sets the field to
                    // null.
                    var notDeleted = from entry in this.Client.Addresses.AccessedToRead where entry.Deleted == false select entry;
                    addresses = new RAddressCollection(notDeleted);
                }
                return addresses;
            }
        }

        public RAddressTypeCollection AddressTypeCollection
        {
            get
            {
                // Fetched by the client's TypeID on the first read with a client present, then
                // kept in the field.
                if (addressesTypes == null && this.Client != null)
                    addressesTypes = RAddressCollectionPull.GetAddressTypeCollection(this.Client.TypeID).AccessedToRead;
                return addressesTypes;
            }
        }

        public RAddressTypeCollection NotUsedAddressTypeCollection
        {
            get
            {
                RAddressTypeCollection collection = null;
                // Recomputed on every read. Without a client, this returns the full type list,
                // which is null if no client was ever set. Otherwise it keeps only the types for
                // which FindByAddressType finds no address, e.g. with types A, B, C and one
                // address of type B, the result is A, C.
                if (this.Client == null || this.Client.Addresses == null)
                {
                    collection = this.AddressTypeCollection;
                }
                else
                {
                    var notUsed = from entry in this.AddressTypeCollection
                                  where this.Client.Addresses.FindByAddressType(entry.Type) == null
                                  select entry;
                    collection = new RAddressTypeCollection(notUsed);
                }
                return collection;
            }
        }

        /// <summary>
        /// Выбранный в представлении адрес клиента
        /// </summary>
        public RAddress SelectedAddress
        {
            get
            {
                // A null selection is replaced by the first visible address on read, so after a
                // delete the next remaining address becomes selected.
                if (this.selectedAddress == null &&
                    this.Client != null &&
                    this.Addresses.Count > 0)
                    this.selectedAddress = this.Addresses[0];
                return selectedAddress;
            }
            set
            {
                this.selectedAddress = value;
                this.RaisePropertyChanged("SelectedAddress");
            }
        }

        /// <summary>
        /// Коллекция стран мира.
        /// </summary>
        public ICountryCollection Countries
        {
            get
            {
                // Returns the shared static country list; it does not depend on the client.
                return RCountryCollection.CountryCollection;
            }
        }
        #endregion

        #region Контактная информация и адреса
        /// <summary>
        /// Коллекция Контактов клиента.
        /// </summary>
        public RContactInfoCollection Contacts
        {
            get
            {
                // A live collection from the client, not cached, so it needs no reset when the
                // client changes.
                if (this.Client != null)
                    return this.Client.ContactInfoCollection;
                return null;
            }
        }

        /// <summary>
        /// Возвращает коллекцию Резиденств из
        /// RStandardCollection.GetStandardCollection(RStandardCollectionType.Резидентство).
        /// </summary>
        public RStandardCollection ResidentFlagCollection
        {
            get
            {
                // Loaded once per view and independent of the client, which is why ClientUpdated
                // leaves it alone.
                if (residentFlagCollection == null)
                {
                    residentFlagCollection =
                         RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ResidencyTypes);
                }
                return residentFlagCollection;
            }
        }

        /// <summary>
        /// Показывать ли всплывающее окно с контактной информацией
        /// </summary>
        private bool showAddressPopup = false;

        public bool ShowAddressPopup
        {
            get
            {
                return this.showAddressPopup;
            }
            set
            {
                // The check below runs on every assignment of false, even if the popup was already
                // closed.
                this.showAddressPopup = value;
                this.RaisePropertyChanged("ShowAddressPopup");

                // Closing the popup triggers a KLADR lookup only for a Russian address, only while
                // ClientIsEnabled is true, and only when the address type uses KLADR fill mode.
                if (!showAddressPopup && this.SelectedAddress != null &&
                    this.SelectedAddress.IsRussia &&
                    this.ClientIsEnabled &&
                    this.SelectedAddress.AddressType.FillModeKLADRCode !=
                    AddressFieldFillingMode.NotUsed)
                {
                    RAddressKLADR.GetAndSetForAddress(this.SelectedAddress);
                }
            }
        }

        /// <summary>
        /// Включает возможность скрывать кнопку закрытия всплывающего окна
        /// </summary>
        public bool HidePopupCloseButton
        {
            get { return (bool)GetValue(HidePopupCloseButtonProperty); }
            set { SetValue(HidePopupCloseButtonProperty, value); }
        }
        /// <summary>
        /// Derived and not a dependency property, so HidePopupCloseButtonUpdated raises its change
        /// notification by hand.
        /// </summary>
        public bool ShowPopupCloseButton
        {
            get
            {
                return !HidePopupCloseButton;
            }
        }

        /// <summary>
        /// The change callback exists only to refresh ShowPopupCloseButton.
        /// </summary>
        public static readonly DependencyProperty HidePopupCloseButtonProperty =
            DependencyProperty.Register(
                "HidePopupCloseButtonEnabled",
                typeof(bool),
                typeof(SimpleClientView),
                new PropertyMetadata(
                    new PropertyChangedCallback(HidePopupCloseButtonUpdated)));


        private static void HidePopupCloseButtonUpdated(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var view = d as SimpleClientView;
            view.RaisePropertyChanged("ShowPopupCloseButton");
        }

        /// <summary>
        /// Выбранный в представлении документ клиента
        /// </summary>
        public RClientIdentDoc ClientSelectedDocument
        {
            get
            {
                return (RClientIdentDoc)GetValue(ClientSelectedDocumentProperty);
            }
            set
            {
                this.SetValue(ClientSelectedDocumentProperty, value);
            }
        }


        public static readonly DependencyProperty ClientSelectedDocumentProperty =
            DependencyProperty.Register(
                "ClientSelectedDocument",
                typeof(RClientIdentDoc),
                typeof(SimpleClientView),
                new PropertyMetadata(
                    new PropertyChangedCallback(ClientSelectedDocumentUpdated)));


        /// <summary>
        /// Обработчик изменения выбранного документа клиента.
        /// </summary>
        private static void ClientSelectedDocumentUpdated(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var view = d as SimpleClientView;
            // A raised flag means the value was written by this class; the flag is consumed and
            // the change is ignored.
            if (view.internalDocumentsetter)
            {
                view.internalDocumentsetter = false;
                return;
            }

            if (view.Client != null)
            {
                if (view.ClientSelectedDocument != null)
                {
                    // An outside value is mirrored into SelectedDocument only when it is one of
                    // the current Documents. The flag makes the setter's write-back of the same
                    // value harmless.
                    var index = view.Documents.IndexOf(view.ClientSelectedDocument);
                    if (index != -1)
                    {
                        view.internalDocumentsetter = true;
                        view.SelectedDocument = view.Documents[index];
                        view.internalDocumentsetter = false;
                    }
                    else
                    {
                        // If the outside document is not in the list, only the local selection is
                        // cleared. The flag is left true, so the SelectedDocument getter does not
                        // immediately auto-select the first document again.
                        if (view.selectedDocument != null)
                        {
                            view.internalDocumentsetter = true;
                            view.selectedDocument = null;
                            view.RaisePropertyChanged("SelectedDocument");
                        }
                    }
                }
                else
                {
                    // A null outside value clears the local selection the same way, also leaving
                    // the flag raised.
                    view.internalDocumentsetter = true;
                    view.selectedDocument = null;
                    view.RaisePropertyChanged("SelectedDocument");
                }
            }
        }

        /// <summary>
        /// Выводит всплывающее окно контактной информации при нажатии кнопки
        /// "Контактная информация"
        /// </summary>
        private void showContact_Click(object sender, RoutedEventArgs e)
        {
            // Opens the contact popup; closeContact_Click closes it again.
            this.showContactPopup.IsOpen = true;
        }
        /// <summary>
        /// True means the next ClientSelectedDocument change came from this class. It is set before
        /// internal writes and reset either by the change callback or directly after the write.
        /// </summary>
        private bool internalDocumentsetter = false;

        /// <summary>
        /// Закрывает всплывающее окно контактной информации при нажатии кнопки
        /// "Закрыть" всплывающего окна
        /// </summary>
        private void closeContact_Click(object sender, RoutedEventArgs e)
        {
            this.showContactPopup.IsOpen = false;
            // Marking the event handled stops it from routing further up the element tree.
            e.Handled = true;
        }

        private void ShowAddress()
        {
            // Runs through ShowAddressCommand; the setter raises the change notification for the
            // popup binding.
            this.ShowAddressPopup = true;
        }
        /// <summary>
        /// Можно ли открыть всплывающее окно адресов (есть выбранный адрес)
        /// </summary>
        private bool CanShowAddress()
        {
            // Serves as the command's can-execute check, so the address popup can only be opened
            // when an address is selected.
            return (this.SelectedAddress != null);
        }

        /// <summary>
        /// Закрывает всплывающее окно адресов при нажатии кнопки "Закрыть"
        /// всплывающего окна
        /// </summary>
        private void closeAddress_Click(object sender, RoutedEventArgs e)
        {
            // Assigning false is what triggers the KLADR fill in the ShowAddressPopup setter.
            this.ShowAddressPopup = false;
            e.Handled = true;
        }

        /// <summary>
        /// Коллекция типов адресов
        /// </summary>
        private RAddressTypeCollection addressesTypes;
        /// <summary>
        /// Filtered cache of non-deleted addresses; setting it to null forces Addresses to rebuild
        /// on the next read.
        /// </summary>
        private RAddressCollection addresses;
        private RStandardCollection residentFlagCollection;

        /// <summary>
        /// Выводит всплывающее окно для создания нового адреса при нажатии кнопки
        /// "Новый"
        /// </summary>
        private void newAddress_Click(object sender, RoutedEventArgs e)
        {
            // Opens the popup with the type picker; the address itself is created in
            // confirmNewAddress_Click.
            this.newAddressPopup.IsOpen = true;
        }

        /// <summary>
        /// Закрывает всплывающее окно для создания нового адреса при нажатии кнопки
        /// "Отменить" во всплывающем окне
        /// </summary>
        private void cancelNewAddress_Click(object sender, RoutedEventArgs e)
        {
            this.newAddressPopup.IsOpen = false;
            e.Handled = true;
        }

        /// <summary>
        /// Создает новый адрес и закрывает всплывающее окно создания адреса при нажатии
        /// кнопки "Применить" во всплывающем окне
        /// </summary>
        private void confirmNewAddress_Click(object sender, RoutedEventArgs e)
        {
            // The popup closes before the client check, so it closes even when there is no client
            // to add to.
            this.newAddressPopup.IsOpen = false;
            if (this.Client == null)
                return;
            var address = new RAddress();
            // The new address is bound to the client's ID and TypeID, and its type is taken from
            // the newAddressType picker, whose selected item is cast to RAddressType.
            address.Create(new RObject(this.Client == null ? 0 : this.Client.ID, this.Client.TypeID, String.Empty), (RAddressType)this.newAddressType.SelectedItem);
            //Этот метод убран из конструктора, чтобы не делал запрос лишний
            //т.к. у нас тут получается заведомо несуществующий адрес
            address.Deleted = false;
            // Deleted is set explicitly before the address joins the client's collection, so the
            // Addresses filter keeps it.
            this.Client.Addresses.Add(address);
            // Dropping the cache makes the new address appear, and refreshing
            // NotUsedAddressTypeCollection removes its type from the picker.
            this.addresses = null;
            this.RaisePropertyChanged("Addresses");
            this.RaisePropertyChanged("NotUsedAddressTypeCollection");
            // Selects the new address so that the view shows it right away.
            this.SelectedAddress = address;
            // Clears the picker so that the next new-address popup starts empty.
            this.newAddressType.SelectedValue = null;
            e.Handled = true;
        }

        /// <summary>
        /// Удаляет выбранный адрес клиента при нажатии кнопки "Удалить"
        /// </summary>
        private void deleteAddress_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Удалить выбранный адрес?", "Внимание",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // A soft delete: the address only gets the Deleted flag and stays in
                // Client.Addresses, but the rebuilt Addresses list hides it.
                var deleted = this.SelectedAddress;
                deleted.Deleted = true;
                this.addresses = null;
                this.RaisePropertyChanged("Addresses");
                this.RaisePropertyChanged("NotUsedAddressTypeCollection");
                // A null selection lets the SelectedAddress getter pick the first remaining
                // address on the next read.
                this.SelectedAddress = null;
            }
        }

        /// <summary>
        /// Предотвращает всплывающие окна, которые обернуты не в Popup, от работы, если не открыт Popup.
        /// </summary>
        private void PopupStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Looks for the first Popup among the panel's direct children; if it is open, the
            // click is marked handled so it goes no further.
            StackPanel popupPanel = sender as StackPanel;
            Popup popup = null;
            if (popupPanel != null)
            {
                foreach (UIElement element in popupPanel.Children)
                {
                    popup = element as Popup;
                    if (popup != null)
                        break;
                }
            }
            if (popup != null && popup.IsOpen)
                e.Handled = true;
        }

        public ICommand ShowAddressCommand
        {
            // Each read returns a new command object that wraps ShowAddress as the action and
            // CanShowAddress as the enable check.
            get { return new RDelegateCommand(() => this.ShowAddress(),
                () => this.CanShowAddress()); }
        }
        #endregion
    }
}
