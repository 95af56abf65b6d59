/*
 * A list box that can show a text search box from its template and filter its items with an
 * RTextSearchFilter, and that offers a context menu to select all items or clear the selection.
 * OnApplyTemplate finds the search box and the filter toggle button inside the template of the
 * PART_ScrollViewer part, wires their key and click handlers, and applies the current
 * FilterTextBoxState. That state controls whether the button is shown and whether ShowFilter or
 * HideFilter runs. HideFilter stores the typed text in _oldFilterText and ShowFilter writes it
 * back. When ItemsSource changes under state Show, the filter is shown at once, queued on the
 * dispatcher, or deferred until a loading CYDALIXCollection raises CollectionFilled. Any change to
 * the items or the source drops the filter and view, so the next ShowFilter builds them again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using QUARATOR.Collection;
using QUARATOR.Controls.Base;
using QUARATOR.Controls.Xaml.Search;
using QUARATOR.Core;

namespace QUARATOR.Controls.Xaml
{

    /// <summary>
    /// The search box, filter button and scroll viewer are found by PART_ names in the control
    /// template, so a style that lacks them leaves filtering inactive without an error.
    /// </summary>
    public class RFiltredListBox : RBaseListBox
    {

        /// <summary>
        /// Toggle button from the scroll viewer template; checked maps to FilterStates.Show and
        /// unchecked to FilterStates.ShowByRequest.
        /// </summary>
        private ToggleButton _FilterButton;
        /// <summary>
        /// Text saved by HideFilter and put back by ShowFilter; it starts empty, so the first
        /// ShowFilter leaves the search box empty.
        /// </summary>
        private string _oldFilterText = string.Empty;
        private RTextBox _SearchTextBox;
        /// <summary>
        /// Collection view the search filter works on; set to null whenever the items or the source
        /// change.
        /// </summary>
        private ICollectionView _view;


        /// <summary>
        /// Registered under the name "FilterTextBoxState" to match the CLR wrapper; the default is
        /// ShowByRequest, and every change goes through OnChangedFilterStateProperty to
        /// _ChangedFilterState.
        /// </summary>
        public static readonly DependencyProperty FilterStateProperty = DependencyProperty.Register("FilterTextBoxState",
            typeof(FilterStates),
            typeof(RFiltredListBox),
            new UIPropertyMetadata(FilterStates.ShowByRequest, OnChangedFilterStateProperty));

        /// <summary>
        /// Defaults to Auto; no change callback is registered, so the code here only stores the
        /// value.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
               DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(RFiltredListBox),
              new UIPropertyMetadata(ScrollBarVisibility.Auto));
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
               DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(RFiltredListBox),
               new UIPropertyMetadata(ScrollBarVisibility.Auto));

        /// <summary>
        /// Built on demand by ShowFilter; null means the next ShowFilter must create it again
        /// against the current view.
        /// </summary>
        private RTextSearchFilter textSearchFilter;

        static RFiltredListBox()
        {
            // Sends default style lookup to this type, so a theme style keyed on RFiltredListBox
            // supplies the template with the PART_ names used below.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RFiltredListBox), new FrameworkPropertyMetadata(typeof(RFiltredListBox)));
            // Makes Recycling the default virtualization mode for this type, so item containers
            // are reused while scrolling.
            VirtualizingStackPanel.VirtualizationModeProperty.OverrideMetadata(typeof(RFiltredListBox), new FrameworkPropertyMetadata(VirtualizationMode.Recycling));
        }

        public RFiltredListBox()
        {
            // The default menu is built only when ContextMenu is still null at construction time.
            if (ContextMenu == null)
            {
                ContextMenu cm = new ContextMenu();
                MenuItem mi = new MenuItem();
                mi.Header = "Выделить всё";
                // Each read of SelectAllCommand creates a new RDelegateCommand, so the menu item
                // holds its own command instance.
                mi.Command = SelectAllCommand;
                cm.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = "Убрать выделение";
                mi.Command = DeSelectAllCommand;
                cm.Items.Add(mi);

                ContextMenu = cm;
            }
        }

        /// <summary>
        /// The search box and button must be looked up before _ChangedFilterState runs, because
        /// that method returns early while either one is null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _SearchTextBox = _GetSearchTextBox();
            if (_SearchTextBox != null)
            {
                _SearchTextBox.PreviewKeyDown += new KeyEventHandler(txtSearchBox_PreviewKeyDown);
            }
            _FilterButton = _GetFilterButton();
            if (_FilterButton != null)
            {
                _FilterButton.Click += new RoutedEventHandler(_FilterButton_Click);
            }
            _ChangedFilterState(FilterTextBoxState);
            this.PreviewKeyDown += new KeyEventHandler(RFiltredListBox_PreviewKeyDown);
        }

        /// <summary>
        /// Set true while ShowFilter runs; a nested call made during that time returns at once.
        /// </summary>
        bool _show = false;

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // Without a source there is nothing to filter, so the view and filter are dropped and
            // no filter is shown.
            if (newValue == null)
            {
                _view = null;
                textSearchFilter = null;
                return;
            }
            // Only a source that is itself a CollectionView has its filter inspected here; for
            // other sources _view becomes null.
            _view = ItemsSource as CollectionView;
            // глупое сброс фильтра
            if (_view != null)
                if (_view.Filter != null)
                 if (_view.Filter.Method.Name == "FilterRegMetod")
                { 
                    // Only a filter delegate whose method is named "FilterRegMetod" is removed, so
                    // the new source starts unfiltered; any other filter is kept.
                    _view.Filter = null;
                 }
            if (FilterTextBoxState == FilterStates.Show)
            {
                if (_SearchTextBox == null)
                {
                    // Applying the template runs OnApplyTemplate, which fills _SearchTextBox;
                    // ShowFilter needs it and returns without it.
                    this.ApplyTemplate();
                }

                CYDALIXCollection sql = ItemsSource as CYDALIXCollection;
                // While an CYDALIXCollection is still loading, showing the filter waits for
                // CollectionFilled.
                if (sql != null && sql.State != RAsyncCollectionState.Filled)
                {
                    //показать фильтр, по факту завершения загрузки данных
                    sql.CollectionFilled += sql_CollectionFilled;
                }
                else
                {
                    // For an already-loaded CYDALIXCollection, showing the filter is queued at
                    // Background priority, after pending dispatcher work. Other sources show it at
                    // once.
                    if (sql != null)
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                            new System.Threading.ThreadStart(ShowFilter));
                    else
                        ShowFilter();
                }
            }
        }

        /// <summary>
        /// The handler detaches itself before showing the filter, so each subscription shows the
        /// filter once.
        /// </summary>
        private void sql_CollectionFilled(object sender, EventArgs e)
        {
            CYDALIXCollection sql = sender as CYDALIXCollection;
            sql.CollectionFilled -= sql_CollectionFilled;
            ShowFilter();
        }

        /// <summary>
        /// This DependencyProperty gets or sets the current state of the filter text box visibbility.
        /// 
        /// Possible values:
        ///     FilterStates.DontShow -- Nevershow the filter text box.
        ///     FilterStates.ShowByRequest -- Show the filter box on user request.
        ///     FilterStates.Show -- Always show the filter text box.
        /// </summary>
        public FilterStates FilterTextBoxState
        {
            get { return (FilterStates)GetValue(FilterStateProperty); }
            set { SetValue(FilterStateProperty, value); }
        }

        private static void OnChangedFilterStateProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static callback: it casts the owner and hands the new state to the instance method.
            RFiltredListBox TheObj = (RFiltredListBox)d;
            TheObj._ChangedFilterState((FilterStates)e.NewValue);
        }

        /// <summary>
        /// This Property gets or sets the horizontal scroll bar visibility in the List Box
        /// </summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// This Property gets or sets the vertical scroll bar in the List Box
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Occurs when the user presses the down arrow or tab key while the search text box has focus.
        /// </summary>
        private void txtSearchBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down or Tab moves focus to the list and selects the first item if there is one.
            // e.Handled stays false, so the key still goes on to its default handling.
            if (e.Key == Key.Down || e.Key == Key.Tab)
            {
                this.Focus();
                if (this.Items.Count > 0)
                    this.SelectedItem = this.Items[0];
            }
        }

        private void RFiltredListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up on the first item moves focus back to the search box, but only while the box is
            // visible; it mirrors txtSearchBox_PreviewKeyDown.
            if (e.Key == Key.Up && this.Items.Count > 0)
                if (this.SelectedItem == this.Items[0])
                    if (_SearchTextBox != null)
                        if(_SearchTextBox.Visibility == Visibility.Visible)
                        _SearchTextBox.Focus();
        }

        /// <summary>
        /// Occurs when user clicks on the filter button.
        /// Changes the filter box visibility property
        /// </summary>
        private void _FilterButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton BT = (ToggleButton)sender;
            // A three-state button in its indeterminate state is ignored; setting
            // FilterTextBoxState below runs _ChangedFilterState through the property callback.
            if (BT.IsChecked == null) return;
            if (BT.IsChecked.Value == true)
                FilterTextBoxState = FilterStates.Show;
            else
                FilterTextBoxState = FilterStates.ShowByRequest;
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The filter and view are dropped before the base handles the change, so the next
            // ShowFilter builds a filter for the current view.
            textSearchFilter = null;
            _view = null;
            base.OnItemsChanged(e);
        }

        private void ShowFilter()
        {
            // All three guards must pass: no run already in progress, a source present, and a
            // search box found in the template.
            if (_show)
                return;
            if (ItemsSource == null)
                return;
            if (_SearchTextBox == null)
                return;
            _show = true;

            if (textSearchFilter == null)
            {
                // A source that is already a CollectionView is filtered directly. For example, a
                // plain List<T> has no view of its own, so WPF's default view for that collection
                // is used instead.
                _view = ItemsSource as CollectionView;
                if (_view == null)
                {
                    _view = CollectionViewSource.GetDefaultView(ItemsSource);
                }

                this.textSearchFilter =
                    new RTextSearchFilter(_view, _SearchTextBox, DisplayMemberPath, true);

            // Focus moves to the search box only when a new filter was just created; a repeated
            // show with an existing filter leaves focus where it is.
            _SearchTextBox.Focus();
            }
            // Restores the text that HideFilter saved, so text typed before hiding comes back when
            // the filter is shown again.
            _SearchTextBox.Text = _oldFilterText;
            _show = false;
        }

        private void HideFilter()
        {
            if (_SearchTextBox != null)
            {
                // The filter object is kept. Only the text is saved and cleared, so ShowFilter can
                // restore it.
                _oldFilterText = _SearchTextBox.Text;
                _SearchTextBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Changes the way that the filter button and filter text box appears based on the new
        /// filter state.
        /// </summary>
        /// <param name="newState">This is the new value of the filter text box that is about to be set. This value will determine the outlook of the filter box</param>
        private void _ChangedFilterState(FilterStates newState)
        {
            // Before the template is applied both parts are null and nothing happens;
            // OnApplyTemplate calls this again once they are found.
            if (_FilterButton == null || _SearchTextBox == null) return;
            switch (newState)
            {
                case FilterStates.DontShow: _FilterButton.IsChecked = false;
                    // Hidden rather than Collapsed, so the button keeps its layout space while it
                    // cannot be seen.
                    _FilterButton.Visibility = Visibility.Hidden;
                    HideFilter();
                    break;
                case FilterStates.Show: _FilterButton.Visibility = Visibility.Visible;
                    _FilterButton.IsChecked = true;
                    // Without a source the filter is not built here; OnItemsSourceChanged shows it
                    // when a source arrives while the state is still Show.
                    if (ItemsSource != null)
                        ShowFilter();
                    break;
                case FilterStates.ShowByRequest: _FilterButton.Visibility = Visibility.Visible;
                    _FilterButton.IsChecked = false;
                    HideFilter();
                    break;
                default:
                    break;
            }
        }

        protected ScrollViewer _GetScrollViewer()
        {
            if (Template != null)
            {
                // Returns null when no template is set; the cast throws if the template's
                // PART_ScrollViewer is not a ScrollViewer.
                return (ScrollViewer)Template.FindName("PART_ScrollViewer", this);
            }
            return null;
        }

        private RTextBox _GetSearchTextBox()
        {
            ScrollViewer sv = _GetScrollViewer();
            if (sv != null)
            {
                // The scroll viewer's template is applied first so its parts exist. PART_SearchBox
                // is searched in the scroll viewer's template, not in the list box's.
                sv.ApplyTemplate();
                return (RTextBox)sv.Template.FindName("PART_SearchBox", sv);
            }
            return null;
        }

        private ToggleButton _GetFilterButton()
        {
            ScrollViewer sv = _GetScrollViewer();
            if (sv != null)
            {
                sv.ApplyTemplate();
                // Same lookup as _GetSearchTextBox, for PART_FilterButton.
                return (ToggleButton)sv.Template.FindName("PART_FilterButton", sv);
            }
            return null;
        }

        public ICommand SelectAllCommand
        {
            get
            {
                return new RDelegateCommand(o =>
                {
                    SelectAllExecute(o);
                },
                o => SelectAllIsCan(o)
                );
            }
        }

        void SelectAllExecute(object obj)
        {
            SelectAll();
        }

        bool SelectAllIsCan(object obj)
        {
            // Select all is unavailable in Single mode and when every item is already selected.
            // For example, with 5 items and 5 selected it returns false.
            if (SelectionMode == System.Windows.Controls.SelectionMode.Single)
                return false;
            if (SelectedItems.Count == Items.Count)
                return false;
            return true;
        }

        public ICommand DeSelectAllCommand
        {
            get
            {
                return new RDelegateCommand(o =>
                {
                    DeSelectAllExecute();
                },
                o => DeSelectAllIsCan()
                );
            }
        }

        void DeSelectAllExecute()
        {
            // Setting SelectedIndex to -1 clears the whole selection, including multiple selected
            // items.
            SelectedIndex = -1;
        }

        bool DeSelectAllIsCan()
        {
            // Enabled as soon as any item is selected, whatever the selection mode.
            if (SelectedItems.Count > 0 || SelectedIndex > -1)
                return true;
            return false;
        }

    }


}
