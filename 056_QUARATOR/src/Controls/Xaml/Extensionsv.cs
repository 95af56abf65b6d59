/*
 * Reads cell values from two kinds of grid into rows of RCellValue. For an RDataGridView,
 * GetCellsContent builds column descriptions (all visible columns in display order through
 * getOrderedColumnDescr, or a single column), commits any pending edit, and then reads each item's
 * properties through GetDataValues. For a WPF DataGrid, GetSelectedRowsValues makes sure each
 * selected row has a container, and GetRowValues reads the shown text of each cell through
 * GetCellText. When a cell does not exist, GetRowValues falls back to GetDataValues. GetCellText
 * walks the cell's visual tree, joins the text of its text, check and combo elements, and takes
 * the value type from a bound TextBlock.Text binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using QUARATOR.Common;
using System.Windows.Controls.Primitives;
using QUARATOR.View.Core;
using QUARATOR.Core;
using DataGridViewColumn = System.Windows.Forms.DataGridViewColumn;
using DataGridViewDataErrorContexts = System.Windows.Forms.DataGridViewDataErrorContexts;


namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Класс содержит расширения для контролов Xaml
    /// </summary>
    public static partial class Extensionsv
    {
 
        /// <summary>
        /// Метод получает значения внутри ячеек датагрида
        /// </summary>
        /// <param name="column">если -1, то берутся все столбцы</param>
        public static List<List<RCellValue>> GetCellsContent(RDataGridView dataGrid, bool selected, int column, out List<RCellValue> colDescr)
        {
            List<List<RCellValue>> CellsContent = new List<List<RCellValue>>();
            RCellValue coll;
            // A value of -1 selects every visible column that has a DataPropertyName, in on-screen
            // order. Any other value indexes dataGrid.dataGridView.Columns directly.
            if (column == -1)
            {
                colDescr = getOrderedColumnDescr(dataGrid);
            }
            else
            {
                colDescr = new List<RCellValue>();
                // May return null for a column with no DataPropertyName; that null is left out of
                // colDescr.
                coll = GetColumnDescr(dataGrid.dataGridView.Columns[column]);
                if (coll != null)
                    colDescr.Add(coll);
            }
            // Commits the edit in progress, so a value still being typed reaches its item before
            // the properties are read below.
            dataGrid.dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            // Reads every item from ItemsSource; each row holds one RCellValue per entry of
            // colDescr, in the same order.
            if (!selected)
            {
                foreach (object data in dataGrid.ItemsSource)
                {
                    List<RCellValue> dataValues = GetDataValues(data, colDescr);
                    CellsContent.Add(dataValues);
                }
            }
            else
            {
                // Reads only the items in SelectedItems, in that collection's order.
                for (int i = 0; i < dataGrid.SelectedItems.Count; i++)
                {
                    object data = dataGrid.SelectedItems[i];
                    List<RCellValue> dataValues = GetDataValues(data, colDescr);
                    CellsContent.Add(dataValues);
                }
            }
            return CellsContent;
        }

        /// <summary>
        /// Получить описание столбца для таблича, упорядоченное по отображаемому порядку
        /// </summary>
        private static List<RCellValue> getOrderedColumnDescr(RDataGridView dataGrid)
        {
            List<RCellValue> colDescr = new List<RCellValue>();
            List<DataGridViewColumn> colls = new List<DataGridViewColumn>();
            // Columns are copied into a generic list so that LINQ can sort them;
            // DataGridViewColumnCollection is not generic.
            foreach (DataGridViewColumn col in dataGrid.dataGridView.Columns)
            {
                colls.Add(col);
            }
            RCellValue coll;
            // Sorting by DisplayIndex gives the order the user sees: a column moved to the first
            // position comes first even if it was added last.
            var items = from p in colls
                        orderby p.DisplayIndex
                        select p;
            foreach (DataGridViewColumn col in items)
            {
                // Skips hidden columns, and also columns without a DataPropertyName, for which
                // GetColumnDescr returns null.
                if (col.Visible)
                {
                    coll =GetColumnDescr(col);
                    if(coll != null)
                        colDescr.Add(coll);
                }
            }
            return colDescr;
        }

        /// <summary>
        /// Получить описание столбца
        /// </summary>
        private static RCellValue GetColumnDescr(DataGridViewColumn coll)
        {
            string name = coll.DataPropertyName;
            string description = coll.HeaderText;
            // A column with no bound property name gives null, and callers drop it, so unbound
            // columns never appear in the output.
            if (String.IsNullOrWhiteSpace(name))
                return null;
            // The width is converted to int. The value is left empty because this object only
            // describes the column.
            return new RCellValue(name, description, Convert.ToInt32 (coll.Width), string.Empty);
        }

        /// <summary>
        /// Метод дает возможность для Xaml грида брать значение свойств объектов,отображаемых в выделенных строках
        /// </summary>
        public static  List<List<RCellValue>> GetSelectedRowsValues(DataGrid grid, int column, List<RCellValue> colDesct)
        {
            List<List<RCellValue>> GetSelectedRowsValues = new List<List<RCellValue>>();
            // ContainerFromItem returns null for a row that the virtualizing DataGrid has not
            // generated yet.
            for (int i = 0; i < grid.SelectedItems.Count; i++)
            {
                object item = grid.SelectedItems[i];
                DataGridRow row = grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                if (row == null)
                {
                    // Scrolling the item into view and forcing a layout pass makes the grid
                    // generate its row. If the row is still null, the item is skipped, so the
                    // result can hold fewer rows than SelectedItems.
                    grid.ScrollIntoView(item);
                    grid.UpdateLayout();
                    row = grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                }
                if (row  != null)
                {
                GetSelectedRowsValues.Add(GetRowValues(grid, row, column, item, colDesct));
                }
            }
            return GetSelectedRowsValues;
        }

        /// <summary>
        /// The values of a row: the text of its cell in each described column (the given column
        /// when column is not -1); a cell the grid has not made gives the item's property instead.
        /// </summary>
        private static List<RCellValue> GetRowValues(DataGrid grid, DataGridRow row, int column, object item, List<RCellValue> colDesct)
        {
            List<RCellValue> values = new List<RCellValue>();
            foreach (RCellValue coll in colDesct)
            {
                // With -1, each description is matched to the grid column whose SortMemberPath
                // equals its Name. Otherwise the single given column is used for every
                // description.
                DataGridColumn gridColumn = column == -1
                    ? grid.Columns.FirstOrDefault(c => c.SortMemberPath == coll.Name)
                    : grid.Columns[column];
                FrameworkElement content = gridColumn == null ? null : gridColumn.GetCellContent(row);
                // The cell is the parent of the column's generated content. If the column, the
                // content or the cell is missing, the item's property is read instead, so each
                // description still yields exactly one value.
                DataGridCell cell = content == null ? null : content.Parent as DataGridCell;
                if (cell != null)
                {
                    Type type;
                    string text = GetCellText(cell, out type);
                    values.Add(new RCellValue(coll.Name, text, type));
                }
                else
                {
                    values.AddRange(GetDataValues(item, new List<RCellValue> { coll }));
                }
            }
            return values;
        }

        /// <summary>
        /// Метод получает значения свойств объекта согласно DataGridColumn
        /// </summary>
        public static List<RCellValue> GetDataValues(object data, List<RCellValue> colDesct)
        {
            List<RCellValue> dataValues = new List<RCellValue>();
            Type type;
            object subItem;
            foreach (RCellValue coll in colDesct)
            {
                // GetSubItem resolves coll.Name on the object and reports the value's type.
                // String.Format turns a null value into an empty string.
                subItem = ObjectHelper.GetSubItem(data, coll.Name, out type);
                dataValues.Add(new RCellValue(coll.Name, String.Format("{0}", subItem), type));
            }
            return dataValues;
        }

        /// <summary>
        /// Получить текст ячейки
        /// </summary>
        public static string GetCellText(DataGridCell cell, out Type type)
        {
            string retVal = null;
            type = null;
            try
            {
                type = null;
                string txt = String.Empty;

                List<FrameworkElement> fElements =Helper.GetAllVisualChildren(cell);

                List<FrameworkElement> textElements = 
                    fElements.FindAll(delegate(FrameworkElement x)
                    { 
                        // Only these element kinds contribute text. CheckBox is included so that
                        // its checked state can be turned into words below.
                        return x is TextBlock ||  
                               x is TextBox || 
                               x is CheckBox ||  
                              (x as ComboBox) != null; 
                    });
                int countTextBlock = 0;
                // When the cell has no text elements, the text comes from the property named by
                // the column's SortMemberPath on the cell's DataContext. A read error is logged
                // and leaves the text empty.
                if (textElements.Count == 0)
                {
                    string path = cell.Column.SortMemberPath;
                    if (!String.IsNullOrWhiteSpace(path))
                    {
                        try
                        {
                            object subItem = ObjectHelper.GetSubItem(cell.DataContext, path, out type);
                            if (subItem != null)
                            {
                                txt = subItem.ToString();
                            }
                        }
                        catch(Exception ex)
                        {
                            REnvironment.Current.Protocol.PutExceptionMessage(new Exception(" ошибка чтения свойства  " + path, ex));
                        }
                    }
                }
                foreach (FrameworkElement fElement in textElements)
                {
                    CheckBox ch = fElement as CheckBox;
                    if (ch != null)
                    {
                        try
                        {
                            // IsChecked is null for an indeterminate box, so .Value throws and the
                            // catch appends the "undefined" word instead.
                            if (ch.IsChecked.Value)
                            {
                                txt += " Истина";
                            }
                            else
                            {
                                txt += " Ложь";
                            }
                        }
                        catch
                        {
                            txt += " Не определено";
                        }
                    }

                    // Each element's plain text is appended after a space, so a cell with several
                    // parts becomes their space-joined text. The leading space is removed by the
                    // final Trim.
                    txt = txt + " " + QUARATOR.View.Core.Helper.GetPlainText(fElement);

                    BindingExpression bindingExpr_TextBlock =
                        BindingOperations.GetBindingExpression(fElement, TextBlock.TextProperty);
                    // Only elements with a binding on TextBlock.TextProperty are counted. The
                    // bound property is read from the binding's DataItem to learn the real type of
                    // the value.
                    if(bindingExpr_TextBlock != null)
                    {
                        countTextBlock++;
                        string SourceProperty = bindingExpr_TextBlock.ParentBinding.Path.Path;
                        object subItem = null;
                        try
                        {
                            subItem = ObjectHelper.GetSubItem(bindingExpr_TextBlock.DataItem, SourceProperty);
                        }
                        catch (Exception ex)
                        {
                            REnvironment.Current.Protocol.PutExceptionMessage(new Exception(" ошибка чтения свойства  " + SourceProperty, ex));
                        }
                        if (subItem != null)
                        {
                            type = subItem.GetType();
                        }
                    }
                }

                // More than one bound text element means the cell shows combined text, so its type
                // is reported as string. With exactly one, the bound value's type stands, for
                // example int for a bound number.
                if(countTextBlock > 1)
                    type = typeof(string);
                retVal = txt.Trim();
            }
            catch(Exception ex)
            {
                // On any failure the error is logged, and its message is returned as the cell
                // text.
                REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Ошибка отображения текста в ячейке", ex));
                retVal = ex.Message;
            }
            return retVal;
        }
    }
}
