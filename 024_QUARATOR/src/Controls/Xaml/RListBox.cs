/*
 * Keeps the list box selection in step with two bindable lists in both directions. SelectedValues
 * holds each item's value read through SelectedValuePath, and RSelectedItems holds the selected
 * items themselves. OnSelectionChanged copies the current selection out to both lists, while
 * SetSelectedItems goes the other way and selects the items whose value matches an entry of
 * SelectedValues. Both directions share the synchroniz flag, so the selection change one causes
 * does not start the other. When SelectedValues raises collection changes, SetSelectedItems runs
 * again on the UI dispatcher. A template button sets LoadPossibleValues to true for about one
 * second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;


namespace QUARATOR.Controls.Xaml {

    public class RListBox : RFiltredListBox {

        /// <summary>
        /// No change callback is registered; the property is raised only briefly by the fetch-all
        /// button and then reset by the timer.
        /// </summary>
        public static readonly DependencyProperty LoadPossibleValuesProperty = DependencyProperty.Register("LoadPossibleValues", typeof(bool), typeof(RListBox),
                                                                  new UIPropertyMetadata(false));

        /// <summary>
        /// Changing this value runs Registr, which looks up the fetch-all button and shows it when
        /// the value is true.
        /// </summary>
        public static readonly DependencyProperty ShowLoadAllPossibleValuesButtonProperty = DependencyProperty.Register("ShowLoadAllPossibleValuesButton",
                                                                typeof(bool), typeof(RListBox), new UIPropertyMetadata(false, OnShowLoadAllPossibleValuesButtonChanged));

        public static readonly DependencyProperty SelectedValuesProperty = DependencyProperty.Register("SelectedValues", typeof(IList), typeof(RListBox),
                                                                new FrameworkPropertyMetadata(null, OnSelectedValuesChanged));
        /// <summary>
        /// Its callback hands the list to the ListBox overload SetSelectedItems(IEnumerable) and
        /// scrolls to the first entry.
        /// </summary>
        protected static readonly DependencyProperty RSelectedItemsProperty = DependencyProperty.Register("RSelectedItems", typeof(IList), typeof(RListBox),
                                                               new FrameworkPropertyMetadata(null, OnSelectedItemsChanged));

        /// <summary>
        /// Re-entrancy guard shared by OnSelectionChanged and SetSelectedItems; while it is true,
        /// both skip their copying.
        /// </summary>
        protected bool synchroniz = false;

        public bool LoadPossibleValues
        {
            get { return (bool)GetValue(LoadPossibleValuesProperty); }
            set { SetValue(LoadPossibleValuesProperty, value); }
        }

        /// <summary>
        /// Отображать кнопку догрузки всех возможных значений
        /// </summary>
        public bool ShowLoadAllPossibleValuesButton
        {
            get { return (bool)GetValue(ShowLoadAllPossibleValuesButtonProperty); }
            set { SetValue(ShowLoadAllPossibleValuesButtonProperty, value); }
        }

        private static void OnShowLoadAllPossibleValuesButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RListBox cntr = d as RListBox;
            if (cntr != null)
            {
                cntr.Registr();
            }
        }

        public IList SelectedValues
        {
            get
            {
                return (IList)GetValue(SelectedValuesProperty);
            }
            set
            {
                SetValue(SelectedValuesProperty, value);
            }
        }

        public IList RSelectedItems
        {
            get
            {
                return (IList)GetValue(RSelectedItemsProperty);
            }
            set
            {
                SetValue(RSelectedItemsProperty, value);
            }
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RListBox box = (RListBox)d;
            // This calls the inherited ListBox overload that takes the items themselves, not the
            // value-matching SetSelectedItems() below.
            box.SetSelectedItems(box.RSelectedItems);
            if ((box.RSelectedItems != null) && (box.RSelectedItems.Count > 0))
            {
                box.ScrollIntoView(box.RSelectedItems[0]);
            }
        }

        public static void OnSelectedValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listBox = d as RListBox;
            if (listBox != null)
            {

                // First the selection is rebuilt from the new values; then the CollectionChanged
                // subscription moves from the old list to the new one.
                listBox.SetSelectedItems();
            }
            if (e.OldValue != null)
            {
                // changeViewer holds the collection currently subscribed to, so the handler can be
                // detached from exactly that list.
                listBox.changeViewer = e.OldValue as INotifyCollectionChanged;

                if (listBox.changeViewer != null)
                {
                    listBox.changeViewer.CollectionChanged -= listBox.cc_CollectionChanged;
                    listBox.changeViewer = null;
                }
            }


            if (e.NewValue != null)
            {
                listBox.changeViewer = e.NewValue as INotifyCollectionChanged;




                // Only lists that raise collection change notifications are tracked; for other
                // lists, only replacing the whole property updates the selection.
                if (listBox.changeViewer != null) listBox.changeViewer.CollectionChanged += listBox.cc_CollectionChanged;
            }
        }

        private Button _fetchAll_Button;

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            Registr();
        }

        /// <summary>
        /// Runs on every template application and on every change of
        /// ShowLoadAllPossibleValuesButton; it acts only when the value is true and the button part
        /// exists.
        /// </summary>
        private void Registr()
        {
            if (ShowLoadAllPossibleValuesButton)
            {
                _fetchAll_Button = GetFetchAll_Button();
                if (_fetchAll_Button != null)
                {
                    _fetchAll_Button.Visibility = Visibility.Visible;
                    _fetchAll_Button.Click +=
                        new RoutedEventHandler(_fetchAll_Button_Click);
                }
            }
        }

        /// <summary>
        /// Возвращает кнопку всех элементов
        /// </summary>
        /// <returns></returns>
        private Button GetFetchAll_Button() {
            ScrollViewer sv = _GetScrollViewer();
            if (sv != null) {
                sv.ApplyTemplate();
                // The button is looked up in the scroll viewer's template, like the parts used by
                // the base class.
                return (Button)sv.Template.FindName("PART_FetchAll_Button", sv);
            }
            return null;
        }

        private void _fetchAll_Button_Click(object sender, RoutedEventArgs e)
        {
            // LoadPossibleValues goes true here, and a one-second DispatcherTimer sets it back to
            // false.
            LoadPossibleValues = true;

            if (_fetchAll_Button != null)
            {
                var dt = new DispatcherTimer();
                dt.Interval = new TimeSpan(0, 0, 1);
                dt.Tick += new EventHandler(dt_Tick);
                dt.Start();
            }
        }
        private void dt_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            // The timer is stopped and detached on its first tick, so it fires once for each
            // click.
            dt.Stop();
            dt.Tick -= new EventHandler(dt_Tick);
            LoadPossibleValues = false;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (!synchroniz)
            {
                // The guard is raised before the lists change, so any selection updates triggered
                // by filling them do not copy back into the control.
                synchroniz = true;

                RValueCollection rValueCollection = null;
                if (SelectedValues != null)
                {
                    rValueCollection = SelectedValues as RValueCollection;
                    if (rValueCollection != null)
                    {
                        // Between BeginInit and EndInit(true) the RValueCollection is cleared and
                        // refilled in one batch.
                        rValueCollection.BeginInit();
                    }
                    // The existing list is cleared and reused rather than replaced, so a binding
                    // to it keeps the same instance; only a null property gets a new List<object>.
                    SelectedValues.Clear();
                }
                else
                {
                    SelectedValues = new List<object>();
                }
                if (SelectedItems != null)
                {
                    foreach (var item in SelectedItems)
                    {
                        var selectItem = item;
                        if (string.IsNullOrEmpty(SelectedValuePath) == false)
                        {
                            // With a SelectedValuePath, the stored value is that member of the
                            // item; otherwise the item itself is stored.
                            selectItem = ObjectHelper.GetSubItem(item, SelectedValuePath);
                        }
                        try
                        {
                            SelectedValues.Add(QUARATOR.View.Core.Helper.toNullable(selectItem));
                        }
                        catch(Exception ex)
                        {
                            // A value that cannot be added is logged and shown, and the loop
                            // carries on with the remaining items.
                            REnvironment.Current.Protocol.PutExceptionMessage(ex);
                            REnvironment.Current.ShowExceptionMessage(ex.Message, null);
                        }
                    }
                }
                // RSelectedItems is refilled only when a list has already been assigned; no list
                // is created for it.
                if (RSelectedItems != null)
                {
                    RSelectedItems.Clear();
                    foreach (var item in SelectedItems)
                    {
                        RSelectedItems.Add(item);
                    }
                }
                if (rValueCollection != null)
                {
                    rValueCollection.EndInit(true);
                }
                SetValue(SelectedValuesProperty, SelectedValues);
                SetValue(RSelectedItemsProperty, RSelectedItems);

                synchroniz = false;
            }
            // The base raises SelectionChanged after the lists are updated, so handlers of that
            // event see the new values.
            base.OnSelectionChanged(e);
        }

        public void SetSelectedItems() {
       
            if (!synchroniz)
            {
                synchroniz = true;
                if (SelectionMode == System.Windows.Controls.SelectionMode.Extended ||
                    SelectionMode == System.Windows.Controls.SelectionMode.Multiple)
                {
                    // In a multi-select mode an empty or null SelectedValues leaves the current
                    // selection unchanged.
                    if (SelectedValues != null && SelectedValues.Count > 0)
                    {
                        SelectedItems.Clear();
                        try
                        {
                            foreach (var item in Items)
                            {
                                Type currType = null;
                                object currValue;
                                // With a path, the item's member is compared; if that member is
                                // null, GetSubItem(item, 0) is used instead.
                                if (this.SelectedValuePath != null)
                                {
                                    currValue = ObjectHelper.
                                        GetSubItem(item, this.SelectedValuePath);
                                    if (currValue == null)
                                    {
                                        currValue = ObjectHelper.GetSubItem(item, 0);
                                    }
                                }
                                else
                                {
                                    currValue = item;
                                }

                                if (currValue != null)
                                    currType = currValue.GetType();

                                foreach (var sval in SelectedValues)
                                {
                                    var committed = false;
                                    if (currValue != null && sval != null)
                                    {
                                        // Each selected value is converted to the type of the
                                        // item's value, and the two are compared as strings. For
                                        // example, an item value of int 5 and a selected value of
                                        // "5" convert to 5, and "5" == "5" selects the item.
                                        object currAsOneType = Convert.ChangeType(sval, currType);
                                        if (currAsOneType.ToString() == currValue.ToString())
                                        {
                                            SelectedItems.Add(item);
                                            committed = true;
                                        }
                                    }
                                    else if (sval == null && currValue == null)
                                    {
                                        SelectedItems.Add(item);
                                        committed = true;
                                    }

                                    // Only the first item that gets selected is scrolled into
                                    // view.
                                    if (committed && SelectedItems.Count == 1)
                                    {
                                        ScrollIntoView(item);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed conversion ends the whole loop; items selected before the
                            // failure stay selected, and the error is only logged.
                            REnvironment.Current.Protocol.PutDebugMessage("sh RListBox  SetSelectedItems() ошибка \n" + ex);
                        }
                    }
                }
                else
                {
                    if (SelectedValues != null)
                    {
                        // In Single mode, zero values clear SelectedValue and one value sets it;
                        // more than one resets the guard and throws.
                        if (SelectedValues.Count == 0)
                            this.SelectedValue = null;
                        else
                            if (SelectedValues.Count == 1)

                            this.SelectedValue = SelectedValues[0];
                        else
                                    if (SelectedValues.Count > 1)
                            {
                                synchroniz = false;
                            throw new Exception("Элементу RListBox в режиме " +
                                "SelectionMode.Single нельзя присваивать больше одного выделенного значения");
                            }
                    }

                }
                synchroniz = false;
            }
        }

        INotifyCollectionChanged changeViewer;

        /// <summary>
        /// Only senders that are IList trigger a resync. On the UI thread it runs directly; from
        /// another thread it is run synchronously through Dispatcher.Invoke.
        /// </summary>
        private void cc_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var collection = sender as IList;
            if (collection != null)
            {
                if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                {
                    SetSelectedItems();
                }

                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => SetSelectedItems()));
                }
            }
        }
    }


}
