using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using QUARATOR.Controls.Base;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Report grid of the screens: a data grid that runs a command on a row double click, fills its
    /// context menu from a dynamic source, selects rows from a collection and hands its column
    /// layout to the user settings as XML.
    /// </summary>
    public partial class RDataGrid : RBaseDataGrid
    {
        public static readonly DependencyProperty RowDoubleClickCommandProperty =
            DependencyProperty.Register("RowDoubleClickCommand", typeof(ICommand), typeof(RDataGrid));
        public static readonly DependencyProperty SqlCollectionBehaviorProperty =
            DependencyProperty.Register("SqlCollectionBehavior", typeof(CollectionBehavior), typeof(RDataGrid), new FrameworkPropertyMetadata(CollectionBehavior.ShowFilterBeforeFull));
        public static readonly DependencyProperty ShowFilterProperty =
            DependencyProperty.Register("ShowFilter", typeof(bool), typeof(RDataGrid), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty ShowContextMenuProperty =
            DependencyProperty.Register("ShowContextMenu", typeof(bool), typeof(RDataGrid), new FrameworkPropertyMetadata(true, OnShowContextMenuChanged));
        public static readonly DependencyProperty ShowRefreshProperty =
            DependencyProperty.Register("ShowRefresh", typeof(bool), typeof(RDataGrid), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty ShowToolBarProperty =
            DependencyProperty.Register("ShowToolBar", typeof(bool), typeof(RDataGrid), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty ShowStatusBarProperty =
            DependencyProperty.Register("ShowStatusBar", typeof(bool), typeof(RDataGrid), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty ShowInnerToolBarItemsProperty =
            DependencyProperty.Register("ShowInnerToolBarItems", typeof(bool), typeof(RDataGrid), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty ExternalToolBarSourceProperty =
            DependencyProperty.Register("ExternalToolBarSource", typeof(ObservableCollection<object>), typeof(RDataGrid));
        public static readonly DependencyProperty DynamicContextMenuSourceProperty =
            DependencyProperty.Register("DynamicContextMenuSource", typeof(ObservableCollection<object>), typeof(RDataGrid), new FrameworkPropertyMetadata(null, OnDynamicContextMenuSourceChanged));
        public static readonly DependencyProperty FilterFormProperty =
            DependencyProperty.Register("FilterForm", typeof(FrameworkElement), typeof(RDataGrid));

        public ICommand RowDoubleClickCommand
        {
            get { return (ICommand)GetValue(RowDoubleClickCommandProperty); }
            set { SetValue(RowDoubleClickCommandProperty, value); }
        }

        public CollectionBehavior SqlCollectionBehavior
        {
            get { return (CollectionBehavior)GetValue(SqlCollectionBehaviorProperty); }
            set { SetValue(SqlCollectionBehaviorProperty, value); }
        }

        public bool ShowFilter
        {
            get { return (bool)GetValue(ShowFilterProperty); }
            set { SetValue(ShowFilterProperty, value); }
        }

        public bool ShowContextMenu
        {
            get { return (bool)GetValue(ShowContextMenuProperty); }
            set { SetValue(ShowContextMenuProperty, value); }
        }

        public bool ShowRefresh
        {
            get { return (bool)GetValue(ShowRefreshProperty); }
            set { SetValue(ShowRefreshProperty, value); }
        }

        public bool ShowToolBar
        {
            get { return (bool)GetValue(ShowToolBarProperty); }
            set { SetValue(ShowToolBarProperty, value); }
        }

        public bool ShowStatusBar
        {
            get { return (bool)GetValue(ShowStatusBarProperty); }
            set { SetValue(ShowStatusBarProperty, value); }
        }

        public bool ShowInnerToolBarItems
        {
            get { return (bool)GetValue(ShowInnerToolBarItemsProperty); }
            set { SetValue(ShowInnerToolBarItemsProperty, value); }
        }

        public ObservableCollection<object> ExternalToolBarSource
        {
            get { return (ObservableCollection<object>)GetValue(ExternalToolBarSourceProperty); }
            set { SetValue(ExternalToolBarSourceProperty, value); }
        }

        /// <summary>
        /// Items of the context menu. They reach the menu when they are set, so the items that a
        /// screen builds while the menu opens are the ones it shows; a grid with no menu gets one.
        /// </summary>
        public ObservableCollection<object> DynamicContextMenuSource
        {
            get { return (ObservableCollection<object>)GetValue(DynamicContextMenuSourceProperty); }
            set { SetValue(DynamicContextMenuSourceProperty, value); }
        }

        /// <summary>The filter area shown with the grid while ShowFilter is set.</summary>
        public FrameworkElement FilterForm
        {
            get { return (FrameworkElement)GetValue(FilterFormProperty); }
            set { SetValue(FilterFormProperty, value); }
        }

        /// <summary>Milliseconds between scroll steps while the vertical scroll bar is held.</summary>
        public int VerticalScrollBarInterval { get; set; }

        /// <summary>Milliseconds before a held vertical scroll bar starts repeating.</summary>
        public int VerticalScrollBarDelay { get; set; }

        /// <summary>
        /// Selects every row of the given items that the grid shows; null clears the selection.
        /// </summary>
        public IEnumerable SelectedItems2
        {
            get { return SelectedItems; }
            set
            {
                if (value == null)
                {
                    UnselectAll();
                    return;
                }
                if (SelectionMode == DataGridSelectionMode.Single)
                {
                    foreach (object item in value)
                    {
                        SelectedItem = item;
                        return;
                    }
                    return;
                }
                SelectedItems.Clear();
                foreach (object item in value)
                    SelectedItems.Add(item);
            }
        }

        static RDataGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RDataGrid), new FrameworkPropertyMetadata(typeof(RDataGrid)));
        }

        public RDataGrid()
        {
            VerticalScrollBarInterval = 33;
            VerticalScrollBarDelay = 500;
            ContextMenuOpening += RDataGrid_ContextMenuOpening;
        }

        static void OnShowContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContextMenuService.SetIsEnabled(d, (bool)e.NewValue);
        }

        static void OnDynamicContextMenuSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RDataGrid grid = (RDataGrid)d;
            if (grid.ContextMenu == null && e.NewValue != null)
                grid.ContextMenu = new ContextMenu();
            // The menu that shows the former items, or has none of its own, shows the new ones.
            ContextMenu menu = grid.ContextMenu;
            if (menu != null && (menu.ItemsSource != null ? menu.ItemsSource == e.OldValue : menu.Items.Count == 0))
                menu.ItemsSource = (ObservableCollection<object>)e.NewValue;
        }

        void RDataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // A menu with items of its own from the markup keeps them.
            if (ContextMenu != null && DynamicContextMenuSource != null && (ContextMenu.ItemsSource != null || ContextMenu.Items.Count == 0))
                ContextMenu.ItemsSource = DynamicContextMenuSource;
        }

        /// <summary>
        /// A double click on a row runs RowDoubleClickCommand with the row's item; clicks on the
        /// headers or the empty area run nothing.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            DependencyObject source = e.OriginalSource as DependencyObject;
            DataGridRow row = source == null ? null : ItemsControl.ContainerFromElement(this, source) as DataGridRow;
            if (row == null)
                return;
            ExecuteRowCommand(row.Item);
        }

        /// <summary>Runs RowDoubleClickCommand for an item when the command allows it.</summary>
        public bool ExecuteRowCommand(object item)
        {
            ICommand command = RowDoubleClickCommand;
            if (command == null || !command.CanExecute(item))
                return false;
            command.Execute(item);
            return true;
        }

        /// <summary>
        /// The column layout as XML: one Column element a column, in display order, with its
        /// header, width, visibility and sort direction.
        /// </summary>
        public XmlElement GetSetting()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("DataGrid");
            document.AppendChild(root);
            DataGridColumn[] columns = new DataGridColumn[Columns.Count];
            foreach (DataGridColumn column in Columns)
            {
                int index = column.DisplayIndex >= 0 && column.DisplayIndex < columns.Length && columns[column.DisplayIndex] == null
                    ? column.DisplayIndex : System.Array.IndexOf(columns, null);
                columns[index] = column;
            }
            foreach (DataGridColumn column in columns)
            {
                XmlElement element = document.CreateElement("Column");
                element.SetAttribute("Header", column.Header == null ? string.Empty : column.Header.ToString());
                element.SetAttribute("SortMemberPath", column.SortMemberPath ?? string.Empty);
                element.SetAttribute("Width", column.ActualWidth.ToString(CultureInfo.InvariantCulture));
                element.SetAttribute("Visibility", column.Visibility.ToString());
                if (column.SortDirection != null)
                    element.SetAttribute("SortDirection", column.SortDirection.Value.ToString());
                root.AppendChild(element);
            }
            return root;
        }
    }
}
