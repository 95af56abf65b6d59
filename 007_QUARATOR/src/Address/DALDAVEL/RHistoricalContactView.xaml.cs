/*
 * Shows a historical contact collection as a list with one row per readable contact type, and
 * writes edits in that list back into the bound collection. Setting ContactCollection runs
 * ContactUpdated, which detaches handlers from the previous list. It then builds a new list from
 * the readable existing entries plus new empty entries for readable types the collection lacks,
 * stamps those new entries with the collection's CutOfHistory and sorts the list by type name.
 * Each row's PropertyChanged goes to ContactCollectionItemView_PropertyChanged, which adds,
 * revives, removes or marks deleted the matching entry in the bound collection. No handler watches
 * the bound collection itself, so the list is rebuilt only when ContactCollection is assigned a
 * different instance.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QUARATOR.Business.Address;
using QUARATOR.View.Core;
using QUARATOR.Controls.Xaml;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using QUARATOR.Controls;
using System.Windows.Input;


namespace QUARATOR.Address.DALDAVEL
{
    #region contact control
    /// <summary>
    /// Interaction logic for RHistoricalContactView.xaml
    /// </summary>
    public partial class RHistoricalContactView : RObservableContentControl
    {
        /// <summary>
        /// Registered without a change callback; ContactUpdated raises its name after each rebuild.
        /// </summary>
        public static readonly DependencyProperty ContactIsEnabledProperty = System.Windows.DependencyProperty.Register("ContactIsEnabled", typeof(bool), typeof(RHistoricalContactView));

        /// <summary>
        /// ContactUpdated runs when a different collection instance is assigned; reassigning the
        /// same instance does not call it.
        /// </summary>
        public static readonly DependencyProperty ContactCollectionProperty = System.Windows.DependencyProperty.Register
           ("ContactCollection", typeof(RHistoricalContactInfoCollection), typeof(RHistoricalContactView), new System.Windows.PropertyMetadata(new PropertyChangedCallback(ContactUpdated)));

        /// <summary>
        /// Display list holding the existing entries as the same objects plus newly created empty
        /// ones; null until a non-null collection is set.
        /// </summary>
        private RHistoricalContactInfoCollection contactCollectionView = null;
        /// <summary>
        /// Contact types for the owner's type ID, reloaded only when that type differs from the
        /// cached one.
        /// </summary>
        private RContactInfoTypeCollection contacInfoTypes = null;
        /// <summary>
        /// Set first in ContactUpdated to the new value; the item handler writes into it.
        /// </summary>
        private RHistoricalContactInfoCollection historicalContactInfoCollection;
        private RHistoricalContactInfoCollection HistoricalContactInfoCollection
        {
            get { return historicalContactInfoCollection; }
            set { historicalContactInfoCollection = value; }
        }

        public RHistoricalContactView()
        {
            InitializeComponent();
        }

        public bool ContactIsEnabled
        {
            get { return (bool)GetValue(ContactIsEnabledProperty); }
            set { SetValue(ContactIsEnabledProperty, value); }
        }

        public RHistoricalContactInfoCollection ContactCollection
        {
            get { return (RHistoricalContactInfoCollection)GetValue(ContactCollectionProperty); }
            set { SetValue(ContactCollectionProperty, value); }
        }

        public RHistoricalContactInfoCollection ContactCollectionView
        {
            get { return contactCollectionView; }
        }

        private static void ContactUpdated(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            RHistoricalContactView contactView = d as RHistoricalContactView;
            contactView.HistoricalContactInfoCollection = (RHistoricalContactInfoCollection)e.NewValue;

            // Handlers on the previous rows are removed so edits in an old list no longer reach
            // the collection bound now.
            if (contactView.contactCollectionView != null)
            {
                foreach (RHistoricalContactInfo contactInfo in contactView.contactCollectionView)
                {
                    contactInfo.PropertyChanged -= contactView.ContactCollectionItemView_PropertyChanged;
                }

                contactView.contactCollectionView = null;
            }

            if (contactView.ContactCollection != null)
            {
                // The cache is reused while the owner type ID stays the same.
                if (contactView.contacInfoTypes == null || contactView.contacInfoTypes.OwnerType != contactView.ContactCollection.Owner.TypeID)
                {
                    contactView.contacInfoTypes = RAddressCollectionPull.GetContactInfoTypeCollection(contactView.ContactCollection.Owner.TypeID);
                }

                contactView.contactCollectionView = new RHistoricalContactInfoCollection(contactView.ContactCollection.Owner, 0, false);

                RHistoricalContactInfoCollection tempContactCollection = new RHistoricalContactInfoCollection(contactView.ContactCollection.Owner, 0, false);
                // Existing entries are kept only when the user can read their type and that type
                // belongs to the owner type's contact types.
                foreach (RHistoricalContactInfo contactInfo in contactView.ContactCollection.Where(entry => entry.ContactInfoType.HasUserReadAccess))
                {
                    if (contactView.contacInfoTypes.FindByID(contactInfo.ContactInfoType.ID) != null)
                    {
                        contactInfo.PropertyChanged += contactView.ContactCollectionItemView_PropertyChanged;
                        tempContactCollection.Add(contactInfo);
                    }
                }

                //добавляем несуществующие контакты
                foreach (RContactInfoType contactInfoType in contactView.contacInfoTypes.Where(entry => entry.HasUserReadAccess))
                {
                    // Each readable type with no entry gets a new empty row stamped with
                    // CutOfHistory, which joins the bound collection only once the handler sees
                    // text in it.
                    if (contactView.ContactCollection.FindByContactInfoType(contactInfoType) == null)
                    {
                        RHistoricalContactInfo contactInfo = new RHistoricalContactInfo(
                            contactView.ContactCollection.Owner,
                            contactInfoType,
                            contactView.ContactCollection.CutOfHistory);
                        tempContactCollection.Add(contactInfo);
                        contactInfo.PropertyChanged += contactView.ContactCollectionItemView_PropertyChanged;
                    }
                }

                // Rows are sorted by type name with the default string comparer; OrderBy is
                // stable, so rows with equal names keep their gathering order.
                IOrderedEnumerable<RHistoricalContactInfo> ordered = tempContactCollection.OrderBy<RHistoricalContactInfo, string>(item => item.ContactInfoType.Name);
                foreach (RHistoricalContactInfo item in ordered)
                {
                    contactView.contactCollectionView.Add(item);
                }
                tempContactCollection.Clear();
            }

            // Only the display list and the enabled flag are re-announced to bindings.
            contactView.RaisePropertyChanged("ContactCollectionView");
            contactView.RaisePropertyChanged("ContactIsEnabled");
        }

        /// <summary>
        /// Mirrors one row into the bound collection: filled rows are added or revived, and empty
        /// rows are removed if New or marked deleted otherwise.
        /// </summary>
        private void ContactCollectionItemView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RHistoricalContactInfo contactInfoView = sender as RHistoricalContactInfo;

            if (contactInfoView != null)
            {
                // Because && binds tighter than ||, this reads as "value non-empty or comment
                // non-empty".
                if (contactInfoView.Value != null && contactInfoView.Value != String.Empty || contactInfoView.Comment != null && contactInfoView.Comment != String.Empty)
                {
                    RHistoricalContactInfo contactInfo = historicalContactInfoCollection.FindByContactInfoType(contactInfoView.ContactInfoType);

                    // When no entry of the row's type exists, the row object itself is added, so
                    // later edits act on the bound collection's item directly.
                    if (contactInfo == null)
                    {
                        //добавить в исходную коллекцию
                        historicalContactInfoCollection.Add(contactInfoView);
                        return;
                    }

                    contactInfo.Deleted = false;
                }
                else
                {
                    RHistoricalContactInfo contactInfo = historicalContactInfoCollection.FindByContactInfoType(contactInfoView.ContactInfoType);

                    // Entries flagged New are removed outright, without the IsLoaded check
                    // RContactView applies; other entries are marked Deleted.
                    if (contactInfo != null && contactInfo.New)
                    {
                        historicalContactInfoCollection.Remove(contactInfo);
                        return;
                    }

                    if (contactInfo != null && !contactInfo.New)
                    {
                        contactInfo.Deleted = true;
                    }

                }
            }
        }

        /// <summary>
        /// Makes a right-click select the row under the pointer. It climbs the visual tree to the
        /// enclosing cell and focuses it, then climbs to its row and selects that row's data item
        /// in Contact.
        /// </summary>
        private void Contact_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject myDependencyObject = (DependencyObject)e.OriginalSource;
            while (myDependencyObject != null && !(myDependencyObject is DataGridCell))
                myDependencyObject = VisualTreeHelper.GetParent(myDependencyObject);
            // Clicks outside any cell are ignored.
            if (myDependencyObject == null)
            {
                return;
            }

            if (myDependencyObject is DataGridCell)
            {
                DataGridCell cell = myDependencyObject as DataGridCell;
                cell.Focus();
                while (myDependencyObject != null && !(myDependencyObject is DataGridRow))
                    myDependencyObject = VisualTreeHelper.GetParent(myDependencyObject);
                DataGridRow row = myDependencyObject as DataGridRow;

                Contact.SelectedItem = row.DataContext;
            }
        }
    }

    #endregion
}
