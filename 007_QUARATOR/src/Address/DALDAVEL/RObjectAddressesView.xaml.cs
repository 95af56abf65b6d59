/*
 * A WPF control that hands its dependency properties to a view model it creates for its inner
 * container, and sends context-menu clicks to that view model's operations. The constructor sets
 * an AddressesViewModelBase as MainContainer's DataContext. Each property callback copies the new
 * value into that same instance, so values set by the host reach the inner container only through
 * it. A schedule change is the exception: it only raises a change notice for the computed
 * UseSchedule flag. Every handler finds the view model again by casting the DataContext, so that
 * DataContext must stay an AddressesViewModelBase.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QUARATOR.Business.Address;
using QUARATOR.Business.Schedule;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core.Helper;
using QUARATOR.Core.Logger;
using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL
{
    public partial class RObjectAddressesView : RObservableContentControl
    {
        #region Constructors...

        public RObjectAddressesView()
        {
            InitializeComponent();
            // The callbacks and handlers below cast this DataContext back to the view model, so it
            // must be in place before any property changes. Each control instance gets its own
            // view model.
            this.MainContainer.DataContext = new AddressesViewModelBase();
        }

        #endregion

        #region Addresses

        public RAddressCollection AddressCollection
        {
            get { return (RAddressCollection)GetValue(AddressCollectionProperty); }
            set { SetValue(AddressCollectionProperty, value); }
        }

        public static readonly DependencyProperty AddressCollectionProperty =
            DependencyProperty.Register("AddressCollection", typeof(RAddressCollection), typeof(RObjectAddressesView), new PropertyMetadata(OnAddressCollectionProperty));

        /// <summary>
        /// The collection is copied first and AddressesChanged is called after it, so the view
        /// model refreshes against the new collection and not the old one.
        /// </summary>
        private static void OnAddressCollectionProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var objectAddress = d as RObjectAddressesView;

            (objectAddress.MainContainer.DataContext as AddressesViewModelBase).AddressCollection = objectAddress.AddressCollection;
            (objectAddress.MainContainer.DataContext as AddressesViewModelBase).AddressesChanged();
        }

        public bool AddressIsEnabled
        {
            get { return (bool)GetValue(AddressIsEnabledProperty); }
            set { SetValue(AddressIsEnabledProperty, value); }
        }

        public static readonly DependencyProperty AddressIsEnabledProperty =
            DependencyProperty.Register("AddressIsEnabled", typeof(bool), typeof(RObjectAddressesView), new PropertyMetadata(OnAddressIsEnabledProperty));

        /// <summary>
        /// The flag is only passed on; the view model decides what enabling or disabling affects.
        /// </summary>
        private static void OnAddressIsEnabledProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var objectAddress = d as RObjectAddressesView;
            (objectAddress.MainContainer.DataContext as AddressesViewModelBase).AddressIsEnabled = objectAddress.AddressIsEnabled;
        }

        #endregion

        #region Contacts

        public RContactInfoCollection ContactCollection
        {
            get { return (RContactInfoCollection)GetValue(ContactCollectionProperty); }
            set { SetValue(ContactCollectionProperty, value); }
        }

        public static readonly DependencyProperty ContactCollectionProperty =
            DependencyProperty.Register("ContactCollection", typeof(RContactInfoCollection), typeof(RObjectAddressesView), new PropertyMetadata(OnContactCollectionProperty));

        /// <summary>
        /// Contacts are only copied; unlike addresses, no refresh call follows.
        /// </summary>
        private static void OnContactCollectionProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var objectAddress = d as RObjectAddressesView;
            (objectAddress.MainContainer.DataContext as AddressesViewModelBase).ContactCollection = objectAddress.ContactCollection;
        }

        #endregion

        #region Schedule

        public RObjectScheduleCollection ScheduleCollection
        {
            get { return (RObjectScheduleCollection)GetValue(ScheduleCollectionProperty); }
            set { SetValue(ScheduleCollectionProperty, value); }
        }

        public static readonly DependencyProperty ScheduleCollectionProperty =
            DependencyProperty.Register("ScheduleCollection", typeof(RObjectScheduleCollection), typeof(RObjectAddressesView), new PropertyMetadata(OnScheduleCollectionProperty));

        /// <summary>
        /// The schedule collection is never given to the view model. UseSchedule has no setter or
        /// storage of its own, so a change notice is the only way bindings re-read it.
        /// </summary>
        private static void OnScheduleCollectionProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var addr = d as RObjectAddressesView;
            if (addr != null)
                addr.RaisePropertyChanged(() => addr.UseSchedule);
        }

        public bool UseSchedule
        {
            get
            {
                // The && chain stops early. With no collection, or with an Owner of null, the
                // result is false without the type lookup. Otherwise it is true only when the
                // owner's TypeID has at least one schedule type.
                return ScheduleCollection != null && ScheduleCollection.Owner != null && RScheduleTypeCollectionPull.GetObjectScheduleTypes(ScheduleCollection.Owner.TypeID).Count > 0;
            }
        }

        #endregion

        #region IsOwnerNonResident

        public bool? IsOwnerNonResident
        {
            get { return (bool?)GetValue(IsOwnerNonResidentProperty); }
            set { SetValue(IsOwnerNonResidentProperty, value); }
        }

        public static readonly DependencyProperty IsOwnerNonResidentProperty =
            DependencyProperty.Register("IsOwnerNonResident", typeof(bool?), typeof(RObjectAddressesView), new PropertyMetadata(null, OnIsOwnerNonResidentProperty));

        private static void OnIsOwnerNonResidentProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var objAddr = d as RObjectAddressesView;
            // Goes through ResidenceChanged, which pushes the nullable value unchanged to the view
            // model.
            objAddr.ResidenceChanged();
        }

        #endregion

        #region Events...

        #region Context menu events

        private void OpenContextMenuEvent(object sender, RoutedEventArgs e)
        {
            // The submenu is filled each time the menu opens, so it shows PossibleAddresses as it
            // is at that moment.
            AddItem.ItemsSource = (MainContainer.DataContext as AddressesViewModelBase).PossibleAddresses;
        }

        private void CopyAddressToBufferEvent(object sender, RoutedEventArgs e)
        {
            (MainContainer.DataContext as AddressesViewModelBase).CopyAddressToBuffer();
        }

        private void CopyAddressFromBufferEvent(object sender, RoutedEventArgs e)
        {
            (MainContainer.DataContext as AddressesViewModelBase).CopyAddressFromBuffer();
        }

        private void ClearAddressEvent(object sender, RoutedEventArgs e)
        {
            (MainContainer.DataContext as AddressesViewModelBase).ClearAddress();
        }

        private void AddPossibleAddressEvent(object sender, RoutedEventArgs e)
        {
            // The clicked item is taken from OriginalSource. Its Header is expected to be an
            // RAddress supplied by the ItemsSource set on opening.
            MenuItem elem = (MenuItem)e.OriginalSource;
            if (elem.Header != null)
            {
                // Any exception is swallowed, including a failed cast of Header to RAddress. In
                // that case the click has no effect.
                try
                {
                    (MainContainer.DataContext as AddressesViewModelBase).CurrentPossibleAddress = (RAddress)elem.Header;
                    (MainContainer.DataContext as AddressesViewModelBase).AddPossibleAddress();
                }
                catch (Exception)
                {
                    //doNothing
                }
            }
        }

        private void DeleteAddressEvent(object sender, RoutedEventArgs e)
        {
            (MainContainer.DataContext as AddressesViewModelBase).DeleteAddress();
        }

        /// <summary>
        /// The view model's own CurrentAddress is passed back to it as the address to
        /// transliterate.
        /// </summary>
        private void TransliterateAddressEvent(object sender, RoutedEventArgs e)
        {
            (this.MainContainer.DataContext as AddressesViewModelBase).TransliterateAddress((this.MainContainer.DataContext as AddressesViewModelBase).CurrentAddress);
        }

        #endregion

        #region Misc

        private void ResidenceChanged()
        {
            (MainContainer.DataContext as AddressesViewModelBase).IsOwnerNonResident = IsOwnerNonResident;
        }

        #endregion

        /// <summary>
        /// Each property change builds a fresh OneWay binding of IsExpanded to
        /// SinglAddressIsExpanded. Setting it replaces any earlier binding or local value. With no
        /// Source given, it resolves against the expander's DataContext. Because it is OneWay,
        /// expanding by hand does not write back to that property.
        /// </summary>
        private void SingleAddressOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Binding bindExpand = new Binding();
            bindExpand.Path = new PropertyPath("SinglAddressIsExpanded");
            bindExpand.Mode = BindingMode.OneWay;
            this.SingleAddressExpander.SetBinding(Expander.IsExpandedProperty, bindExpand);
        }

        #endregion

    }
}
