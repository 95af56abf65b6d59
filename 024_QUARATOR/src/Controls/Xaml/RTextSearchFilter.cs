using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Controls;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Filters a collection view by the text typed in a text box: while the filter is on, only
    /// the items whose displayed value contains the text are shown. It is on from the start.
    /// </summary>
    public class RTextSearchFilter
    {
        private readonly ICollectionView m_View;
        private readonly TextBox m_TextBox;
        private readonly string m_DisplayMemberPath;
        private readonly StringComparison m_Comparison;
        private bool m_IsFiltered;

        public RTextSearchFilter(ICollectionView view, TextBox textBox, string displayMemberPath, bool ignoreCase)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            if (textBox == null)
                throw new ArgumentNullException("textBox");
            m_View = view;
            m_TextBox = textBox;
            m_DisplayMemberPath = displayMemberPath;
            m_Comparison = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            m_TextBox.TextChanged += TextBox_TextChanged;
            IsFiltered = true;
        }

        /// <summary>
        /// Turns the filter on the view on or off; typing narrows the view again once it is back on.
        /// </summary>
        public bool IsFiltered
        {
            get { return m_IsFiltered; }
            set
            {
                if (m_IsFiltered == value)
                    return;
                m_IsFiltered = value;
                if (value)
                {
                    m_View.Filter = FilterRegMetod;
                }
                else
                {
                    if (m_View.Filter != null && m_View.Filter.Method.Name == "FilterRegMetod")
                        m_View.Filter = null;
                }
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_IsFiltered)
                m_View.Refresh();
        }

        /// <summary>
        /// The filter of the view: an empty text shows every item.
        /// </summary>
        private bool FilterRegMetod(object item)
        {
            string text = m_TextBox.Text;
            if (string.IsNullOrEmpty(text))
                return true;
            object value = GetDisplayValue(item, m_DisplayMemberPath);
            return value != null && value.ToString().IndexOf(text, m_Comparison) >= 0;
        }

        /// <summary>
        /// The value that the path names in the item (properties separated by dots, or a column of
        /// a data row); the item itself when the path is empty.
        /// </summary>
        internal static object GetDisplayValue(object item, string path)
        {
            if (string.IsNullOrEmpty(path))
                return item;
            object value = item;
            foreach (string name in path.Split('.'))
            {
                if (value == null)
                    return null;
                DataRowView rowView = value as DataRowView;
                if (rowView != null && rowView.Row.Table.Columns.Contains(name))
                {
                    value = rowView[name];
                    continue;
                }
                PropertyDescriptor property = TypeDescriptor.GetProperties(value)[name];
                if (property == null)
                    return null;
                value = property.GetValue(value);
            }
            return value is DBNull ? null : value;
        }
    }
}
