/*
 * A WPF list box that splits its items into a source list and a destination list, each an
 * ObservableCollection in an internal dependency property with its own selected-values collection.
 * Items arriving through ItemsSource or the Items collection are copied into the source list, and
 * the two move commands shift chosen or all elements between the lists. Each change to the
 * destination list is copied into RSelectedItems. With ShowEditField on, the items must be
 * strings, and the add, delete and edit commands change the bound ItemsSource, whose notifications
 * come back through OnItemsChanged. OnInitialized attaches the collection handlers and applies the
 * optional sort, so the constructor must create the collections first.
 */
namespace QUARATOR.Controls.Xaml
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    using QUARATOR.Common;
    using QUARATOR.Core;


    public class RTwoSideListBox : RListBox
    {
        #region Ctors

        /// <summary>
        /// Points the default style key at this type, so WPF looks up a style defined for
        /// RTwoSideListBox rather than the one for the base list box.
        /// </summary>
        static RTwoSideListBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RTwoSideListBox),
                                                                      new FrameworkPropertyMetadata(typeof(RTwoSideListBox)));
        }

        /// <summary>
        /// The four collections are created before OnInitialized subscribes to two of them;
        /// assigning a new instance later leaves those handlers attached to the old one.
        /// </summary>
        public RTwoSideListBox()
        {
            Source_ItemsSource = new ObservableCollection<object>();
            Source_SelectedValues = new ObservableCollection<object>();
            
            Destination_ItemsSource = new ObservableCollection<object>();
            Destination_SelectedValues = new ObservableCollection<object>();
        }

        #endregion

        #region DependencyProperty

        /// <summary>
        /// Defaults to false; switching it on is checked against the current first item by
        /// OnShowEditFieldChanged.
        /// </summary>
        public static readonly DependencyProperty ShowEditFieldProperty =
            DependencyProperty.Register(
                name: "ShowEditField",
                propertyType: typeof(Boolean),
                ownerType: typeof(RTwoSideListBox),
                typeMetadata: new UIPropertyMetadata(false, (d, e) => OnShowEditFieldChanged(d, e))
            );

        public bool ShowEditField
        {
            get { return (Boolean)GetValue(ShowEditFieldProperty); }
            set { SetValue(ShowEditFieldProperty, value); }
        }

        /// <summary>
        /// Only the first item is inspected: with items present and the first not a string,
        /// enabling ShowEditField throws, while turning it off or an empty list passes unchecked.
        /// </summary>
        static private void OnShowEditFieldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var twoSideListBox = d as RTwoSideListBox;
            if (twoSideListBox != null && twoSideListBox.HasItems)
                if (twoSideListBox.ShowEditField && !(twoSideListBox.Items[0] is string))
                    throw new RGeneralException("Параметр ShowEditField = true предполагает, что список состоит из строковых значений");
        }


        /// <summary>
        /// Read by Sort, which runs from OnInitialized, so changing it afterwards neither adds nor
        /// removes sorting.
        /// </summary>
        public static readonly DependencyProperty DoSortListsProperty =
            DependencyProperty.Register(
                name: "DoSortLists",
                propertyType: typeof(Boolean),
                ownerType: typeof(RTwoSideListBox),
                typeMetadata: new UIPropertyMetadata(false)
            );

        public bool DoSortLists
        {
            get { return (Boolean)GetValue(DoSortListsProperty); }
            set { SetValue(DoSortListsProperty, value); }
        }


        /// <summary>
        /// Items shown on the source side, filled from ItemsSource and Items changes and from
        /// elements moved back from the destination.
        /// </summary>
        public static readonly DependencyProperty Source_ItemsSourceProperty =
            DependencyProperty.Register(
                name: "Source_ItemsSource",
                propertyType: typeof(ObservableCollection<Object>),
                ownerType: typeof(RTwoSideListBox),
                typeMetadata: new UIPropertyMetadata(null)
            );

        internal ObservableCollection<object> Source_ItemsSource
        {
            get { return (ObservableCollection<Object>)GetValue(Source_ItemsSourceProperty); }
            set { SetValue(Source_ItemsSourceProperty,value); }
        }

        
        /// <summary>
        /// Selected source items; adding to it sets EditFieldValue, and the delete, edit and move
        /// commands read from it.
        /// </summary>
        public static readonly DependencyProperty Source_SelectedValuesProperty =
            DependencyProperty.Register(
                name: "Source_SelectedValues",
                propertyType: typeof(ObservableCollection<Object>),
                ownerType: typeof(RTwoSideListBox),
                typeMetadata: new UIPropertyMetadata(null)
            );

        internal ObservableCollection<object> Source_SelectedValues
        {
            get { return (ObservableCollection<Object>)GetValue(Source_SelectedValuesProperty); }
            set { SetValue(Source_SelectedValuesProperty,value); }
        }


        /// <summary>
        /// Items moved to the destination side; Destination_ItemsSource_CollectionChanged copies
        /// its contents into RSelectedItems after each change.
        /// </summary>
        public static readonly DependencyProperty Destination_ItemsSourceProperty =
            DependencyProperty.Register(
                name: "Destination_ItemsSource",
                propertyType: typeof(ObservableCollection<Object>),
                ownerType: typeof(RTwoSideListBox),
                typeMetadata: new UIPropertyMetadata(null)
            );

        internal ObservableCollection<object> Destination_ItemsSource
        {
            get { return (ObservableCollection<Object>)GetValue(Destination_ItemsSourceProperty); }
            set { SetValue(Destination_ItemsSourceProperty, value); }
        }


        public static readonly DependencyProperty Destination_SelectedValuesProperty =
            DependencyProperty.Register(
                name: "Destination_SelectedValues",
                propertyType: typeof(ObservableCollection<Object>),
                ownerType: typeof(RTwoSideListBox),
                typeMetadata: new UIPropertyMetadata(null, (d, e) => OnDestinationSelectedValuesChanged(d, e))
            );

        internal ObservableCollection<object> Destination_SelectedValues
        {
            get { return (ObservableCollection<Object>)GetValue(Destination_SelectedValuesProperty); }
            set { SetValue(Destination_SelectedValuesProperty, value); }
        }

        /// <summary>
        /// Runs when a new collection instance is assigned, including the constructor's assignment,
        /// not when its contents change; when RSelectedItems exists it is rebuilt from the
        /// destination items.
        /// </summary>
        private static void OnDestinationSelectedValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var twoSideListBox = d as RTwoSideListBox;
            if (d != null && twoSideListBox.RSelectedItems != null)
            {
                twoSideListBox.RSelectedItems.Clear();
                foreach (var elem in twoSideListBox.Destination_ItemsSource)
                {
                    twoSideListBox.RSelectedItems.Add(elem);
                }
            }
        }


        /// <summary>
        /// Text of the edit field: set from a newly selected string item, cleared on other
        /// selection changes, and read by the add and edit commands.
        /// </summary>
        public static readonly DependencyProperty EditFieldValueProperty =
            DependencyProperty.Register(
                name: "EditFieldValue",
                propertyType: typeof(String),
                ownerType: typeof(RTwoSideListBox),
                typeMetadata: new UIPropertyMetadata(string.Empty)
            );

        public String EditFieldValue
        {
            get { return (String)GetValue(EditFieldValueProperty); }
            set { SetValue(EditFieldValueProperty, value); }
        }

        #endregion

        #region private methods

        /// <summary>
        /// The default view of an ObservableCollection is a ListCollectionView, so this cast holds
        /// for the collections the constructor creates.
        /// </summary>
        private ListCollectionView GetSourceListCollectionView()
        {
            return (ListCollectionView)CollectionViewSource.GetDefaultView(Source_ItemsSource);
        }

        private ListCollectionView GetDestinationListCollectionView()
        {
            return (ListCollectionView)CollectionViewSource.GetDefaultView(Destination_ItemsSource);
        }

        /// <summary>
        /// Sort runs before the base call, so any sort is already in place when Initialized is
        /// raised.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            Source_SelectedValues.CollectionChanged += Source_SelectedValues_CollectionChanged;
            Destination_ItemsSource.CollectionChanged += Destination_ItemsSource_CollectionChanged;

            Sort();
            base.OnInitialized(e);
        }

        /// <summary>
        /// An empty property name sorts by the items themselves, so with DoSortLists set the items
        /// must be comparable, such as strings.
        /// </summary>
        private void Sort()
        {
            if (DoSortLists)
            {
                GetSourceListCollectionView().SortDescriptions.Add(new System.ComponentModel.SortDescription("", System.ComponentModel.ListSortDirection.Ascending));
                GetDestinationListCollectionView().SortDescriptions.Add(new System.ComponentModel.SortDescription("", System.ComponentModel.ListSortDirection.Ascending));
            }

        }

        /// <summary>
        /// Rebuilds RSelectedItems from scratch on every add, remove or reset of the destination
        /// list, so after each change it holds the destination contents in their order.
        /// </summary>
        private void Destination_ItemsSource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (RSelectedItems != null)
            {
                RSelectedItems.Clear();
                foreach (var destinationItem in Destination_ItemsSource)
                {
                    RSelectedItems.Add(destinationItem);
                }
            }
        }
        
        /// <summary>
        /// Keeps the source list in step with Items: a Reset that leaves no items empties both
        /// lists, added items are appended to the source, and removed ones are taken out of it.
        /// Replace and Move actions, and a Reset that leaves items, change neither list.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                if (Items.Count == 0)
                {
                    Source_ItemsSource.Clear();
                    Destination_ItemsSource.Clear();
                }
            }

            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems != null)
                {
                    Source_ItemsSource.AddRange(e.NewItems.Cast<object>());
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                    foreach (object oldItem in e.OldItems)
                    {
                        Source_ItemsSource.Remove(oldItem);
                    }
            }
            base.OnItemsChanged(e);
        }

        /// <summary>
        /// Only an Add whose first new item is non-null sets the field, using that item as a string
        /// (null if it is not one); every other change clears it. Example: selecting "abc" fills
        /// the field with "abc", and deselecting it empties the field.
        /// </summary>
        private void Source_SelectedValues_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && e.NewItems[0] != null)
                EditFieldValue = e.NewItems[0] as string;
            else
                EditFieldValue = string.Empty;
        }
        
        /// <summary>
        /// With ShowEditField on, only the first element of the new source is checked, and a
        /// non-string throws before either list changes. A non-null source replaces the contents of
        /// the source list, and the destination list is emptied whether or not the new source is
        /// null.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (newValue != null)
            {
                if (ShowEditField)
                {
                    string item = string.Empty;
                    var enumerator = newValue.GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        item = enumerator.Current as string;
                        if (item == null)
                        {
                            throw new RGeneralException("Параметр ShowEditField = true предполагает, что список состоит из строковых значений");

                        }
                    }
                }
                Source_ItemsSource.Clear();
                Source_ItemsSource.AddRange(newValue.Cast<object>());
                
            }
            Destination_ItemsSource.Clear();
            base.OnItemsSourceChanged(oldValue, newValue);
        }
        
        /// <summary>
        /// Adds every element to the destination before removing any from the source. The caller
        /// passes a new list rather than a selection collection, so selection changes during the
        /// moves cannot disturb these loops. Each Add rebuilds RSelectedItems: moving three
        /// elements rebuilds it three times.
        /// </summary>
        private void ElementsToDestination(List<Object> list)
        {
            foreach (var elem in list)
            {
                Destination_ItemsSource.Add(elem);
            }
            foreach (var elem in list)
            {
                Source_ItemsSource.Remove(elem);
            }
        }

        /// <summary>
        /// Mirror of ElementsToDestination; each removal from the destination list triggers one
        /// RSelectedItems rebuild.
        /// </summary>
        private void ElementsToSource(List<Object> list)
        {
            foreach (var elem in list)
            {
                Source_ItemsSource.Add(elem);
            }
            foreach (var elem in list)
            {
                Destination_ItemsSource.Remove(elem);
            }
        }

        #endregion

        #region Commands

        #region Команда "Добавить новый элемент"

        /// <summary>
        /// Created on the first read of AddNewEntryCommand and reused on later reads.
        /// </summary>
        public ICommand m_AddNewEntryCommand;
        public ICommand AddNewEntryCommand
        {
            get
            {
                if (m_AddNewEntryCommand == null)
                {
                    {
                        m_AddNewEntryCommand = new RDelegateCommand(() => AddNewEntryCommandExecute(),
                                                                    () => AddNewEntryCommandCanExecute());
                    }
                }
                return m_AddNewEntryCommand;
            }
        }

        /// <summary>
        /// Adds the typed text to the bound ItemsSource as an IList&lt;String&gt;; the source list
        /// gains the item through OnItemsChanged when that collection raises change notifications,
        /// as an ObservableCollection&lt;string&gt; does.
        /// </summary>
        private void AddNewEntryCommandExecute()
        {
            var newList = ItemsSource as IList<String>;
            newList.Add(EditFieldValue);

            EditFieldValue = string.Empty;
        }

        /// <summary>
        /// Enabled in edit mode when the text is not blank and matches no selected source item by
        /// ToString. Example: with "abc" selected, typing "abc" disables it and typing "abd"
        /// enables it.
        /// </summary>
        private bool AddNewEntryCommandCanExecute()
        {
            return ShowEditField && !string.IsNullOrWhiteSpace(EditFieldValue) &&
                   Source_SelectedValues.Count(curVal => curVal.ToString() == EditFieldValue) == 0;
        }

        #endregion

        #region Команда "Удалить выбранный элемент"

        public ICommand DeleteEntryCommand
        {
            get
            {
                if (m_DeleteEntryCommand == null)
                {
                    {
                        m_DeleteEntryCommand = new RDelegateCommand(() => DeleteEntryCommandExecute(),
                                                                    () => DeleteEntryCommandCanExecute());
                    }
                }
                return m_DeleteEntryCommand;
            }
        }
        /// <summary>
        /// Created on the first read of DeleteEntryCommand and reused after that.
        /// </summary>
        public ICommand m_DeleteEntryCommand;

        /// <summary>
        /// Works on a copy of the selection so the loop still runs if the removals change
        /// Source_SelectedValues; each item is removed from ItemsSource by its string form.
        /// </summary>
        private void DeleteEntryCommandExecute()
        {
            var items = Source_SelectedValues.ToList();
            var newList = ItemsSource as IList<String>;

            foreach (var val in items)
            {
                newList.Remove(val.ToString());
            }
        }

        /// <summary>
        /// Enabled in edit mode while at least one source item is selected.
        /// </summary>
        private bool DeleteEntryCommandCanExecute()
        {
            return ShowEditField && Source_SelectedValues.Count() > 0;
        }

        #endregion

        #region Команда "Редактировать выбранный элемент"

        public ICommand EditEntryCommand
        {
            get
            {
                if (m_EditEntryCommand == null)
                {
                    {
                        m_EditEntryCommand = new RDelegateCommand(() => EditEntryCommandExecute(),
                                                                  () => EditEntryCommandCanExecute());
                    }
                }
                return m_EditEntryCommand;
            }
        }
        /// <summary>
        /// Created on the first read of EditEntryCommand and reused after that.
        /// </summary>
        public ICommand m_EditEntryCommand;

        /// <summary>
        /// The selected item is found separately in Items and in the source list because moved
        /// elements leave the source. Example: with Items [a,b,c] and a moved to the destination,
        /// editing c writes index 2 of ItemsSource and index 1 of the source list. The source list
        /// is set directly because the Replace raised by ItemsSource is not mirrored in
        /// OnItemsChanged. Clearing the selection also empties EditFieldValue.
        /// </summary>
        private void EditEntryCommandExecute()
        {
            var elem = Source_SelectedValues[0];

            int sourceId = Source_ItemsSource.IndexOf(elem);
            int curId = Items.IndexOf(elem);

            var newList = ItemsSource as IList<String>;
            newList[curId] = EditFieldValue;
            Source_ItemsSource[sourceId] = EditFieldValue;

            Source_SelectedValues.Clear();
        }

        /// <summary>
        /// Enabled in edit mode when exactly one source item is selected and the field text differs
        /// from it.
        /// </summary>
        private bool EditEntryCommandCanExecute()
        {
            return ShowEditField && Source_SelectedValues.Count() == 1 &&
                   Source_SelectedValues[0].ToString() != EditFieldValue;
        }

        #endregion

        #region Команда "Переместить выбранные элементы из первого списка во второй"

        private ICommand m_ChosenElements_SourceToDestinationCommand;
        public ICommand ChosenElements_SourceToDestinationCommand
        {
            get
            {
                if (m_ChosenElements_SourceToDestinationCommand == null)
                {
                    {
                        m_ChosenElements_SourceToDestinationCommand = new RDelegateCommand(
                            (param) => ChosenElements_SourceToDestinationCommandExecute(param),
                            (param) => ChosenElements_SourceToDestinationCommandCanExecute(param));
                    }
                }
                return m_ChosenElements_SourceToDestinationCommand;
            }
        }

        /// <summary>
        /// The parameter goes through Convert.ToBoolean: true, or the string "True", means every
        /// element, and false or null means only the selected ones. Each mode is enabled only when
        /// its collection is non-empty.
        /// </summary>
        private bool ChosenElements_SourceToDestinationCommandCanExecute(object param)
        {
            bool isForAll = Convert.ToBoolean(param);
            if (isForAll)
                return Source_ItemsSource.Count > 0;

            return Source_SelectedValues.Count > 0;
        }

        /// <summary>
        /// Elements are copied into a new list first, because the move edits Source_ItemsSource,
        /// which the all-elements branch would otherwise still be enumerating.
        /// </summary>
        private void ChosenElements_SourceToDestinationCommandExecute(object param)
        {
            bool isForAll = Convert.ToBoolean(param);

            var elements = new List<Object>();
            if (isForAll)
            {
                foreach (var elem in Source_ItemsSource)
                {
                    elements.Add(elem);
                }
            }
            else
            {
                elements.AddRange(Source_SelectedValues);
            }

            ElementsToDestination(elements);
        }

        #endregion

        #region Команда "Переместить выбранные элементы из второго списка в первый"

        private ICommand m_ChosenElements_DestinationToSourceCommand;
        public ICommand ChosenElements_DestinationToSourceCommand
        {
            get
            {
                if (m_ChosenElements_DestinationToSourceCommand == null)
                {
                    {
                        m_ChosenElements_DestinationToSourceCommand = new RDelegateCommand(
                            (param) => ChosenElements_DestinationToSourceCommandExecute(param),
                            (param) => ChosenElements_DestinationToSourceCommandCanExecute(param));
                    }
                }
                return m_ChosenElements_DestinationToSourceCommand;
            }
        }

        /// <summary>
        /// Uses the same parameter rule as the source-to-destination command, applied to the
        /// destination collections.
        /// </summary>
        private bool ChosenElements_DestinationToSourceCommandCanExecute(object param)
        {
            bool isForAll = Convert.ToBoolean(param);
            if (isForAll)
                return Destination_ItemsSource.Count > 0;

            return Destination_SelectedValues.Count > 0;
        }

        /// <summary>
        /// Copies the destination items or its selection before the move, for the same reason as
        /// the source-to-destination command.
        /// </summary>
        private void ChosenElements_DestinationToSourceCommandExecute(object param)
        {
            bool isForAll = Convert.ToBoolean(param);
            var elements = new List<Object>();

            if (isForAll)
            {
                foreach (var elem in Destination_ItemsSource)
                {
                    elements.Add(elem);
                }
            }
            else
            {
                elements.AddRange(Destination_SelectedValues);
            }

            ElementsToSource(elements);
        }

        #endregion

        #endregion
    }
}
