/*
 * Shows a contact collection as an editable list with one row per readable contact type, and
 * writes edits in that list back into the bound collection. Setting ContactCollection runs
 * ContactUpdated, which first detaches handlers from the previous list. It then builds a fresh
 * list from the readable existing entries plus new empty entries for readable types the collection
 * lacks, sorts it by type sort order and exposes it as ContactCollectionView. Each row's
 * PropertyChanged goes to ContactCollectionItemView_PropertyChanged, which adds, revives, removes
 * or marks deleted the matching entry in the bound collection. Changes made to the bound
 * collection from elsewhere rebuild the list by resetting the property, and internalChange keeps
 * the handler's own additions and removals from doing so.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QUARATOR.Business.Address;
using QUARATOR.View.Core;
using QUARATOR.Controls.Xaml;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using QUARATOR.Controls;
using QUARATOR.Business.Core;
using System.Windows.Input;
using System.Collections.Specialized;


namespace QUARATOR.Address.DALDAVEL
{
    #region contact control
    /// <summary>
    /// Interaction logic for RContactView.xaml
    /// </summary>
    public partial class RContactView : RObservableContentControl
    {
        /// <summary>
        /// Registered without a change callback; ContactUpdated re-raises its name after each
        /// rebuild.
        /// </summary>
        public static readonly DependencyProperty ContactIsEnabledProperty = DependencyProperty.Register("ContactIsEnabled", typeof(bool), typeof(RContactView));

        /// <summary>
        /// ContactUpdated rebuilds the displayed list whenever a different collection instance is
        /// assigned; assigning the same instance again does not call it.
        /// </summary>
        public static readonly DependencyProperty ContactCollectionProperty = System.Windows.DependencyProperty.Register
           ("ContactCollection", typeof(RContactInfoCollection), typeof(RContactView), new System.Windows.PropertyMetadata(new PropertyChangedCallback(ContactUpdated)));

        /// <summary>
        /// Binds two-way by default, so a selection made in the view flows back to the bound source
        /// without setting the mode in XAML.
        /// </summary>
        public static readonly DependencyProperty ContactSelectedContactProperty = DependencyProperty.Register("ContactSelectedContact", typeof(IContactInfo),
            typeof(RContactView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        /// <summary>
        /// Display list built by ContactUpdated; it holds the same item objects as the bound
        /// collection for existing entries, plus newly created empty entries for missing types, and
        /// is null until a non-null collection is set.
        /// </summary>
        private RContactInfoCollection contactCollectionView = null;
        /// <summary>
        /// Contact types for the owner's type ID, reloaded only when the owner type differs from
        /// the cached one.
        /// </summary>
        private RContactInfoTypeCollection contacInfoTypes = null;
        /// <summary>
        /// Set first in ContactUpdated to the new property value; this is the collection the item
        /// handler writes into.
        /// </summary>
        private RContactInfoCollection contactInfoCollection;
        private RContactInfoCollection ContactInfoCollection
        {
            get { return contactInfoCollection; }
            set { contactInfoCollection = value; }
        }

        public RContactView()
        {
            InitializeComponent();
        }

        public bool ContactIsEnabled
        {
            get { return (bool)GetValue(ContactIsEnabledProperty); }
            set { SetValue(ContactIsEnabledProperty, value); }
        }

        public RContactInfoCollection ContactCollection
        {
            get { return (RContactInfoCollection)GetValue(ContactCollectionProperty); }
            set { SetValue(ContactCollectionProperty, value); }
        }

        public IContactInfo ContactSelectedContact
        {
            get { return (IContactInfo)GetValue(ContactSelectedContactProperty); }
            set { SetValue(ContactSelectedContactProperty, value); }
        }

        public RContactInfoCollection ContactCollectionView
        {
            get { return contactCollectionView; }
        }

        private static void ContactUpdated(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The property is registered on RContactView, so d is always one.
            RContactView contactView = d as RContactView;
            contactView.ContactInfoCollection = (RContactInfoCollection)e.NewValue;

            // Without removing these handlers, rows of the old list would keep writing into
            // whichever collection is bound now.
            if (contactView.contactCollectionView != null)
            {
                foreach (RContactInfo contactInfo in contactView.contactCollectionView)
                {
                    contactInfo.PropertyChanged -= contactView.ContactCollectionItemView_PropertyChanged;
                }

                contactView.contactCollectionView = null;

                // The previously bound collection must lose its CollectionChanged handler, or its
                // changes would keep rebuilding this view.
                RContactInfoCollection oldCollection = e.OldValue as RContactInfoCollection;
                if (oldCollection != null)
                {
                    oldCollection.CollectionChanged -= contactView.ContactCollection_CollectionChanged;
                }
            }

            if (contactView.ContactCollection != null)
            {
                // Types load on first use or when the owner type changes; two owners that both
                // have TypeID 1 in a row reuse the cache.
                if (contactView.contacInfoTypes == null || contactView.contacInfoTypes.OwnerType != contactView.ContactCollection.Owner.TypeID)
                {
                    contactView.contacInfoTypes = RAddressCollectionPull.GetContactInfoTypeCollection(contactView.ContactCollection.Owner.TypeID);
                }

                contactView.contactCollectionView = new RContactInfoCollection(contactView.ContactCollection.Owner, false);

                // Items are gathered in a temporary list first so they can be sorted before
                // entering the display list.
                RContactInfoCollection tempContactCollection = new RContactInfoCollection(contactView.ContactCollection.Owner, false);
                // Existing entries are kept only if the user can read their type and that type is
                // among the owner type's contact types.
                foreach (RContactInfo contactInfo in contactView.ContactCollection.Where(entry => entry.ContactInfoType.HasUserReadAccess))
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
                    // Each readable type with no entry in the bound collection gets a new empty
                    // entry, added only to the display list until the handler sees a value or
                    // comment in it.
                    if (contactView.ContactCollection.FindByContactInfoType(contactInfoType) == null)
                    {
                        RContactInfo contactInfo = new RContactInfo(
                            contactView.ContactCollection.Owner,
                            contactInfoType);
                        tempContactCollection.Add(contactInfo);
                        contactInfo.PropertyChanged += contactView.ContactCollectionItemView_PropertyChanged;
                    }
                }

                // The default comparer puts a null SortOrder before any number, so sort orders 2,
                // null, 1 come out as null, 1, 2; equal keys keep their gathering order.
                IOrderedEnumerable<IContactInfo> ordered = tempContactCollection.OrderBy<IContactInfo, decimal?>(item => item.ContactInfoType.SortOrder);
                foreach (RContactInfo item in ordered)
                {
                    contactView.contactCollectionView.Add(item);
                }
                // Clearing the temporary list leaves the items in the display list.
                tempContactCollection.Clear();

                // Subscribed after the build, so later outside changes to the bound collection
                // trigger a full rebuild.
                contactView.ContactCollection.CollectionChanged += contactView.ContactCollection_CollectionChanged;
            }

            // Tells bindings the display list was replaced; the other two names are raised so
            // their bindings refresh as well.
            contactView.RaisePropertyChanged("ContactCollectionView");
            contactView.RaisePropertyChanged("ContactSelectedContact");
            contactView.RaisePropertyChanged("ContactIsEnabled");
        }


        /// <summary>
        /// Set around the handler's own Add and Remove calls on the bound collection, so those
        /// changes do not rebuild and replace the list the user is editing.
        /// </summary>
        bool internalChange = false;
        private void ContactCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!internalChange)
            {
                // Setting null and then the same instance runs ContactUpdated twice: once to tear
                // down and once to rebuild. Assigning the identical instance alone would not
                // change the value, so no callback would fire.
                RContactInfoCollection tmp = ContactCollection;
                ContactCollection = null;
                ContactCollection = tmp;
            }

        }

        /// <summary>
        /// Keeps the bound collection in step with one row: a row with text is added or revived,
        /// and a row with neither value nor comment is removed or marked deleted.
        /// </summary>
        private void ContactCollectionItemView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RContactInfo contactInfoView = sender as RContactInfo;

            if (contactInfoView != null)
            {
                // A row counts as filled when either its value or its comment is non-empty.
                if (!string.IsNullOrEmpty(contactInfoView.Value) || !string.IsNullOrEmpty(contactInfoView.Comment))
                {
                    IContactInfo contactInfo = ContactInfoCollection.FindByContactInfoType(contactInfoView.ContactInfoType);

                    if (contactInfo == null)
                    {
                        //добавить в исходную коллекцию
                        internalChange = true;
                        // The display row itself becomes the new entry, so later edits to it act
                        // directly on the bound collection's item.
                        ContactInfoCollection.Add(contactInfoView);
                        internalChange = false;
                        return;
                    }

                    contactInfo.Deleted = false;

                    // A revived entry whose ID is still 0 is flagged New.
                    if (contactInfo.ID == 0)
                    {
                        contactInfo.New = true;
                    }
                }
                else
                {
                    IContactInfo contactInfo = ContactInfoCollection.FindByContactInfoType(contactInfoView.ContactInfoType);

                    // An entry that is New and not loaded is removed outright; any other entry
                    // stays in the collection and is marked Deleted.
                    if (contactInfo != null && contactInfo.New && !contactInfo.IsLoaded)
                    {
                        internalChange = true;
                        ContactInfoCollection.Remove(contactInfo);
                        internalChange = false;
                        return;
                    }

                    if (contactInfo != null)
                    {
                        contactInfo.Deleted = true;
                    }
                }
            }
        }

        /// <summary>
        /// Makes a right-click select the row under the pointer. It walks up the visual tree from
        /// the clicked element to the enclosing cell and focuses it, then walks on to the row and
        /// selects that row's data item in Contact.
        /// </summary>
        private void Contact_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject myDependencyObject = (DependencyObject)e.OriginalSource;
            while (myDependencyObject != null && !(myDependencyObject is DataGridCell))
                myDependencyObject = VisualTreeHelper.GetParent(myDependencyObject);
            // A click outside any cell leaves the selection unchanged.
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
