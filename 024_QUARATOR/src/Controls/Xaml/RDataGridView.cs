using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Report;
using QUARATOR.ViewModel.Core;
using WpfBinding = System.Windows.Data.Binding;
using WpfDataGridBoundColumn = System.Windows.Controls.DataGridBoundColumn;
using WpfDataGridColumn = System.Windows.Controls.DataGridColumn;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Windows Forms report grid: hosts an rDataGridView bound to the report's rows, builds its
    /// columns from the report's table form or from WPF column descriptions, keeps SelectedItems
    /// and SelectedItem in step with the selected rows, runs RowDoubleClickCommand on a row
    /// double click and hands its column layout to the user settings as XML. Over the rows stands
    /// a toolbar of the items, refresh and filter commands handed in; the context menu shows the
    /// items handed in, which the screen's view model (the DataContext) builds anew as it opens.
    /// </summary>
    public class RDataGridView : UserControl
    {
        public rDataGridView dataGridView;

        private IEnumerable m_ItemsSource;
        private ObservableCollectionAdv<object> m_SelectedItems = new ObservableCollectionAdv<object>();
        private bool m_InnerSelect;
        private readonly ToolStrip m_ToolBar = new ToolStrip { Dock = DockStyle.Top, Visible = false };

        public RDataGridView()
        {
            dataGridView = new rDataGridView();
            dataGridView.Dock = DockStyle.Fill;
            dataGridView.AutoGenerateColumns = false;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.ReadOnly = true;
            dataGridView.SelectionChanged += dataGridView_SelectionChanged;
            dataGridView.CellDoubleClick += dataGridView_CellDoubleClick;
            dataGridView.ContextMenuStrip = new ContextMenuStrip();
            dataGridView.ContextMenuStrip.Opening += ContextMenu_Opening;
            dataGridView.ContextMenuStrip.Closed += ContextMenu_Closed;
            Controls.Add(dataGridView);
            Controls.Add(m_ToolBar);
        }

        /// <summary>
        /// The toolbar of what the screen has handed in by the time the grid is shown: its toolbar
        /// items, then the refresh command and, where the filter is shown, the filter command.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            m_ToolBar.Items.Clear();
            if (ExternalToolBarSource != null)
                m_ToolBar.Items.AddRange(CreateItems(ExternalToolBarSource));
            AddButton("Обновить", RefreshCommand);
            AddButton("Фильтр", ShowFilter ? ShowFilterCommand ?? new RDelegateCommand(x => OpenFilter()) : null);
            m_ToolBar.Visible = m_ToolBar.Items.Count > 0;
        }

        /// <summary>
        /// Opens the report's filter over FilterViewModel (made from the rows' collection where none is
        /// handed in) in the filter activity kept in FilterFormAcivity; an activity starts once, so a
        /// filter shown before is made anew. Its OK reloads the rows.
        /// </summary>
        private void OpenFilter()
        {
            // A filter already open stays the one the grid waits for.
            if (FilterFormAcivity != null && (FilterFormAcivity.State == ActivityState.Starting || FilterFormAcivity.State == ActivityState.Started))
                return;
            CYDALIXCollection collection = ItemsSource as CYDALIXCollection;
            if (FilterViewModel == null)
                FilterViewModel = ParameterViewModelHelper.MadeViewModel_(ParentActivity, collection);
            if (FilterFormAcivity == null || FilterFormAcivity.State != ActivityState.Created)
            {
                FilterFormAcivity = new FilterActivity(collection == null ? null : collection.Report, null, collection, null) { FilterElement = FilterForm };
                FilterFormAcivity.ParameterViewModel = FilterViewModel;
                FilterFormAcivity.Terminated += FilterActivity_Terminated;
            }
            FilterFormAcivity.Start(new ActivityParameters(), ParentActivity as IVisualActivity, "Фильтр");
        }

        void FilterActivity_Terminated(IActivity sender)
        {
            sender.Terminated -= FilterActivity_Terminated;
            FilterActivity filter = (FilterActivity)sender;
            if (sender.Result != null && sender.Result.Status == ActivityResultStatus.Ok && filter.SqlCollection != null)
                filter.SqlCollection.AsyncFill();
        }

        private void AddButton(string text, RDelegateCommand command)
        {
            if (command != null)
                m_ToolBar.Items.Add(text, null, (s, e) => { if (command.CanExecute(null)) command.Execute(null); });
        }

        /// <summary>
        /// Strip items of the view model's menu items: a separator, or the caption (the hint where
        /// there is none) with the items under it, enabled as the item is, that runs its command.
        /// </summary>
        private static ToolStripItem[] CreateItems(IEnumerable items)
        {
            List<ToolStripItem> result = new List<ToolStripItem>();
            foreach (IViewModelMenuItem item in items.OfType<IViewModelMenuItem>())
            {
                if (item.IsSeparator)
                {
                    result.Add(new ToolStripSeparator());
                    continue;
                }
                ToolStripMenuItem stripItem = new ToolStripMenuItem(string.IsNullOrEmpty(item.Header) ? item.ToolTip : item.Header);
                stripItem.ToolTipText = item.ToolTip;
                stripItem.Checked = item.Checked;
                stripItem.Enabled = item.Enabled;
                stripItem.Tag = item;
                ICommand command = item.ItemCommand;
                object parameter = item.ItemCommandParameter;
                if (command != null)
                    stripItem.Click += (s, e) => { if (command.CanExecute(parameter)) command.Execute(parameter); };
                if (item.ChildrenItems != null)
                    stripItem.DropDownItems.AddRange(CreateItems(item.ChildrenItems));
                result.Add(stripItem);
            }
            return result.ToArray();
        }

        /// <summary>
        /// The view model builds the menu for the rows selected now, as the screen's WPF grid has
        /// it built while its menu opens; an empty menu does not open.
        /// </summary>
        void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            DataGridViewModelBase model = DataContext as DataGridViewModelBase;
            if (model != null)
            {
                model.ReSetContextMenu();
                DynamicContextMenuSource = model.ContextMenu;
            }
            ContextMenuStrip menu = (ContextMenuStrip)sender;
            menu.Items.Clear();
            if (DynamicContextMenuSource != null)
                menu.Items.AddRange(CreateItems(DynamicContextMenuSource));
            e.Cancel = menu.Items.Count == 0;
        }

        void ContextMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            DataGridViewModelBase model = DataContext as DataGridViewModelBase;
            if (model != null)
                model.ContextMenuClosed();
        }

        /// <summary>The rows shown; a list is bound as it is, any other sequence as a copy.</summary>
        public IEnumerable ItemsSource
        {
            get { return m_ItemsSource; }
            set
            {
                m_ItemsSource = value;
                dataGridView.DataSource = value == null ? null : (value as IList ?? value.Cast<object>().ToList());
            }
        }

        public bool ReadOnly
        {
            get { return dataGridView.ReadOnly; }
            set { dataGridView.ReadOnly = value; }
        }

        public CollectionBehavior SqlCollectionBehavior { get; set; }

        public bool ShowFilter { get; set; }

        public RDelegateCommand ShowFilterCommand { get; set; }

        public RDelegateCommand RefreshCommand { get; set; }

        public ICommand RowDoubleClickCommand { get; set; }

        /// <summary>Set while the grid serves to pick an object rather than to open it.</summary>
        public bool SelectObjectMode { get; set; }

        public object DataContext { get; set; }

        public ParameterViewModelBase FilterViewModel { get; set; }

        public FilterActivity FilterFormAcivity { get; set; }

        /// <summary>The report's filter form that the filter activity shows.</summary>
        public System.Windows.FrameworkElement FilterForm { get; set; }

        public RBaseActivity ParentActivity { get; set; }

        public ObservableCollection<object> ExternalToolBarSource { get; set; }

        public ObservableCollection<object> DynamicContextMenuSource { get; set; }

        /// <summary>The items of the selected rows, in row order; setting it selects their rows.</summary>
        public ObservableCollectionAdv<object> SelectedItems
        {
            get { return m_SelectedItems; }
            set
            {
                m_SelectedItems = value ?? new ObservableCollectionAdv<object>();
                SelectRows(m_SelectedItems.Cast<object>().ToList());
            }
        }

        /// <summary>The item of the current row; setting it selects that row alone.</summary>
        public object SelectedItem
        {
            get { return dataGridView.CurrentRow == null ? null : dataGridView.CurrentRow.DataBoundItem; }
            set { SelectRows(value == null ? new List<object>() : new List<object> { value }); }
        }

        private void SelectRows(List<object> items)
        {
            m_InnerSelect = true;
            try
            {
                List<DataGridViewRow> rows = dataGridView.Rows.Cast<DataGridViewRow>()
                    .Where(row => items.Contains(row.DataBoundItem)).ToList();
                DataGridViewCell firstCell = rows.Count == 0 ? null
                    : rows[0].Cells.Cast<DataGridViewCell>().FirstOrDefault(cell => cell.Visible);
                if (firstCell != null)
                    dataGridView.CurrentCell = firstCell;
                dataGridView.ClearSelection();
                foreach (DataGridViewRow row in rows)
                    row.Selected = true;
            }
            finally
            {
                m_InnerSelect = false;
            }
            ReadSelection();
        }

        void dataGridView_SelectionChanged(object sender, System.EventArgs e)
        {
            if (!m_InnerSelect)
                ReadSelection();
            // The toolbar's items are enabled as the view model's are for the rows selected now.
            foreach (ToolStripItem item in m_ToolBar.Items)
                if (item.Tag is IViewModelMenuItem)
                    item.Enabled = ((IViewModelMenuItem)item.Tag).Enabled;
        }

        private void ReadSelection()
        {
            List<object> items = dataGridView.SelectedRows.Cast<DataGridViewRow>()
                .OrderBy(row => row.Index).Select(row => row.DataBoundItem).Where(item => item != null).ToList();
            m_SelectedItems.Clear();
            foreach (object item in items)
                m_SelectedItems.Add(item);
        }

        void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;
            object item = dataGridView.Rows[e.RowIndex].DataBoundItem;
            ICommand command = RowDoubleClickCommand;
            if (command != null && command.CanExecute(item))
                command.Execute(item);
        }

        /// <summary>
        /// One column a used, not deleted report column of the table form, bound to its upper-cased
        /// name, with the form's header, width, visibility, format and alignment.
        /// </summary>
        public void CreateColumns(RReportTableForm tableForm)
        {
            dataGridView.Columns.Clear();
            if (tableForm == null)
                return;
            RColumnXamlBildingInstructionCollection instructions = string.IsNullOrWhiteSpace(tableForm.Xml)
                ? tableForm.GetDefaultInstruction() : tableForm.InstructionCollection;
            foreach (RColumnXamlBildingInstruction instruction in instructions)
            {
                RReportColumn column = instruction.RefObject;
                if (string.IsNullOrEmpty(column.Name) || column.Deleted || !instruction.Using)
                    continue;
                DataGridViewTextBoxColumn gridColumn = AddColumn(column.Name.ToUpper(),
                    string.IsNullOrEmpty(instruction.Header) ? column.Name : instruction.Header,
                    instruction.IsVisible, instruction.Width);
                gridColumn.ReadOnly = !instruction.IsEditable;
                if (!string.IsNullOrWhiteSpace(column.Format))
                    gridColumn.DefaultCellStyle.Format = column.Format;
                if (instruction.WrapWithOverflow)
                    gridColumn.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                switch (column.Alignment)
                {
                    case RReportColumnAlignment.Center:
                        gridColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                        break;
                    case RReportColumnAlignment.Right:
                        gridColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                        break;
                    default:
                        gridColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                        break;
                }
            }
        }

        /// <summary>
        /// One column a WPF column of the wrapper, bound to the path of its binding, with its
        /// header, visibility and fixed width.
        /// </summary>
        public void CreateColumns(RDataColumnCollection columns, RDataGridWrapper wrapper)
        {
            dataGridView.Columns.Clear();
            if (columns == null)
                return;
            foreach (WpfDataGridColumn column in columns)
            {
                WpfDataGridBoundColumn bound = column as WpfDataGridBoundColumn;
                WpfBinding binding = bound == null ? null : bound.Binding as WpfBinding;
                string path = binding == null || binding.Path == null ? column.SortMemberPath : binding.Path.Path;
                DataGridViewTextBoxColumn gridColumn = AddColumn(path,
                    column.Header == null ? path : column.Header.ToString(),
                    column.Visibility == System.Windows.Visibility.Visible,
                    column.Width.IsAbsolute ? (int)column.Width.Value : 0);
                gridColumn.ReadOnly = column.IsReadOnly || (wrapper != null && wrapper.IsReadOnly);
            }
        }

        private DataGridViewTextBoxColumn AddColumn(string dataPropertyName, string header, bool visible, int width)
        {
            DataGridViewTextBoxColumn gridColumn = new DataGridViewTextBoxColumn();
            gridColumn.Name = dataPropertyName;
            gridColumn.DataPropertyName = dataPropertyName;
            gridColumn.HeaderText = header;
            gridColumn.Visible = visible;
            if (width > 0)
                gridColumn.Width = width;
            dataGridView.Columns.Add(gridColumn);
            return gridColumn;
        }

        /// <summary>
        /// The column layout as XML: one Column element a column, in display order, with its
        /// name, header, width and visibility.
        /// </summary>
        public XmlElement GetSetting()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("DataGrid");
            document.AppendChild(root);
            foreach (DataGridViewColumn column in dataGridView.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex))
            {
                XmlElement element = document.CreateElement("Column");
                element.SetAttribute("Name", column.Name ?? string.Empty);
                element.SetAttribute("Header", column.HeaderText ?? string.Empty);
                element.SetAttribute("Width", column.Width.ToString(CultureInfo.InvariantCulture));
                element.SetAttribute("Visible", column.Visible ? "1" : "0");
                root.AppendChild(element);
            }
            return root;
        }
    }
}
