/*
 * Extends the list view with scrolling to the selected item and with sorting by clicking GridView
 * column headers. A header click picks a sort direction and sorts the default collection view of
 * ItemsSource by the column's SortPath. It also swaps arrow header templates taken from the
 * control's style and remembers the header, direction and path. When ItemsSource is replaced, the
 * remembered sort is applied to the new source. Setting IsBringIntoViewSelectedItem queues a
 * scroll to the selected item's container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using QUARATOR.Controls.Base;

namespace QUARATOR.View.Core
{
    public class ListViewEx : RBaseListView
    {
        public static readonly DependencyProperty IsBringIntoViewSelectedItemProperty;

        static ListViewEx()
        {
            IsBringIntoViewSelectedItemProperty = DependencyProperty.Register(
                "IsBringIntoViewSelectedItem",
                typeof(bool),
                typeof(ListViewEx),
                new FrameworkPropertyMetadata(false, OnIsBringIntoViewSelectedItemChanged));
        }

        public ListViewEx()
        {
            // GridViewColumnHeader derives from ButtonBase, so header clicks bubble up to this
            // handler through ClickEvent.
            AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(this.GridViewColumnHeaderClickedHandler));
        }

        public bool IsBringIntoViewSelectedItem
        {
            set { SetValue(ListViewEx.IsBringIntoViewSelectedItemProperty, value); }
            get { return (bool)GetValue(ListViewEx.IsBringIntoViewSelectedItemProperty); }
        }

        /// <summary>
        /// The scroll is queued at Background priority so it runs after pending layout and
        /// container generation. It only runs when this property changes, not on each selection
        /// change.
        /// </summary>
        private static void OnIsBringIntoViewSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ListViewEx)d).Dispatcher.BeginInvoke(new Action(((ListViewEx)d).BringIntoViewSelectedItem), DispatcherPriority.Background, null);
        }

        private void BringIntoViewSelectedItem()
        {
            if (IsBringIntoViewSelectedItem)
            {
                // Does nothing when the selected item has no generated container, for example when
                // nothing is selected or the item is scrolled out of a virtualized panel.
                FrameworkElement selectedElement = ItemContainerGenerator.ContainerFromItem(SelectedItem) as FrameworkElement;
                if (selectedElement != null)
                {
                    selectedElement.BringIntoView();
                }
            }
        }

        #region Автоматическая сортировка ColumnHeader - столбца объекта
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;

        private void GridViewColumnHeaderClickedHandler(Object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

            if (headerClicked != null)
            {
                // The Padding header fills the space right of the last column and belongs to no
                // column, so its clicks are ignored.
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;

                    SortableGridViewColumn sortableGridViewColumn = headerClicked.Column as SortableGridViewColumn;
                    // Only SortableGridViewColumn headers with a non-blank SortPath sort; other
                    // header clicks do nothing.
                    if ((sortableGridViewColumn != null) && (!String.IsNullOrWhiteSpace(sortableGridViewColumn.SortPath)))
                    {
                        // A first click on a header sorts ascending. Each further click on the
                        // same header flips the direction: Ascending, Descending, Ascending.
                        if (headerClicked != _lastHeaderClicked)
                        {
                            direction = ListSortDirection.Ascending;
                        }
                        else
                        {
                            if (_lastDirection == ListSortDirection.Ascending)
                            {
                                direction = ListSortDirection.Descending;
                            }
                            else
                            {
                                direction = ListSortDirection.Ascending;
                            }
                        }

                        if (Sort(sortableGridViewColumn.SortPath, direction))
                        {
                            // The arrow templates come from the Resources of the style found under
                            // this control's type; FindResource throws when no such style exists.
                            Style resource = (Style)FindResource(GetType());

                            if (direction == ListSortDirection.Ascending)
                            {
                                // Columns with a null Header keep their template.
                                if (headerClicked.Column.Header != null)
                                {
                                    headerClicked.Column.HeaderTemplate = resource.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                                }
                            }
                            else
                            {
                                if (headerClicked.Column.Header != null)
                                {
                                    headerClicked.Column.HeaderTemplate = resource.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                                }
                            }

                            // Remove arrow from previously sorted header 
                            if ((_lastHeaderClicked != null) && (_lastHeaderClicked != headerClicked))
                            {
                                if (_lastHeaderClicked.Column.Header != null)
                                {
                                    _lastHeaderClicked.Column.HeaderTemplate = null;
                                }
                            }
                        }
                        // The header, direction and path are stored even when Sort returned false,
                        // so the next click on that header toggles from this direction.
                        _lastHeaderClicked = headerClicked;
                        _lastDirection = direction;
                        m_lastSortPath = sortableGridViewColumn.SortPath;
                    }
                }
            }
        }
        #region OnItemsSourceChanged
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // A new source's default view starts without sort descriptions, so the last sort is
            // applied again. Nothing happens before the first click on a sortable header.
            if ((_lastHeaderClicked != null) &&
                (newValue != null) &&
                (!string.IsNullOrWhiteSpace(m_lastSortPath)))
            {
                Sort(m_lastSortPath, _lastDirection);
            }
        }
        #endregion

        private bool Sort(string sortBy, ListSortDirection direction)
        {
            bool result = false;
            // GetDefaultView returns null for a null ItemsSource, so Sort then returns false.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(ItemsSource);

            if (dataView != null)
            {
                if (dataView.CanSort)
                {
                    // Clearing first keeps a single sort key, so sorting by a new column replaces
                    // the previous one instead of adding a secondary key.
                    dataView.SortDescriptions.Clear();
                    SortDescription sd = new SortDescription(sortBy, direction);
                    dataView.SortDescriptions.Add(sd);
                    dataView.Refresh();

                    result = true;
                }
                else
                {
                    // A view over a CompositeCollection cannot sort, so each CollectionContainer's
                    // collection is sorted on its own. Items are ordered within each container
                    // only, and direct items of the composite keep their place.
                    CompositeCollection compositeCollection = dataView.SourceCollection as CompositeCollection;
                    if (compositeCollection != null)
                    {
                        foreach (var itemCollection in compositeCollection)
                        {
                            CollectionContainer collectionContainer = itemCollection as CollectionContainer;
                            if (collectionContainer == null)
                            {
                                continue;
                            }

                            ICollectionView collectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(collectionContainer.Collection);
                            if ((collectionView != null) && collectionView.CanSort)
                            {
                                collectionView.SortDescriptions.Clear();
                                SortDescription sd = new SortDescription(sortBy, direction);
                                collectionView.SortDescriptions.Add(sd);
                                collectionView.Refresh();

                                // True if at least one container view was sorted.
                                result = true;
                            }
                        }
                    }
                }
            }
            return result;
        }
        #endregion //Автоматическая сортировка ColumnHeader - столбца объекта

        /// <summary>
        /// Set on each sortable header click and read when ItemsSource changes.
        /// </summary>
        private string m_lastSortPath;
    }
}
