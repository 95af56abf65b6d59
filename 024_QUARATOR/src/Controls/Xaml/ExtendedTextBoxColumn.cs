/*
 * Makes a DataGrid text column whose display TextBlock and editing TextBox take the wrapping and
 * horizontal alignment set on the column. Both values are copied onto each cell's element when the
 * grid generates it.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Text column of the report grids whose cells wrap their text as TextWrap says and stand at
    /// the column's HorizontalAlignment.
    /// </summary>
    public class ExtendedTextBoxColumn : DataGridTextColumn
    {
        /// <summary>
        /// Defaults to NoWrap, the same as a plain text column, so cells stay on one line unless
        /// the column asks otherwise.
        /// </summary>
        public static readonly DependencyProperty TextWrapProperty =
            DependencyProperty.Register("TextWrap", typeof(TextWrapping), typeof(ExtendedTextBoxColumn), new FrameworkPropertyMetadata(TextWrapping.NoWrap));
        public static readonly DependencyProperty HorizontalAlignmentProperty =
            DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(ExtendedTextBoxColumn), new FrameworkPropertyMetadata(HorizontalAlignment.Stretch));

        public TextWrapping TextWrap
        {
            get { return (TextWrapping)GetValue(TextWrapProperty); }
            set { SetValue(TextWrapProperty, value); }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); }
            set { SetValue(HorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// Relies on the base column building a TextBlock for display. The values are read here
        /// once, so setting them later does not reach cells that were already generated.
        /// </summary>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            TextBlock block = (TextBlock)base.GenerateElement(cell, dataItem);
            block.TextWrapping = TextWrap;
            block.HorizontalAlignment = HorizontalAlignment;
            return block;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            TextBox box = (TextBox)base.GenerateEditingElement(cell, dataItem);
            box.TextWrapping = TextWrap;
            // The alignment goes on the box's content, so the text inside takes the column's
            // alignment while the box keeps its own layout in the cell.
            box.HorizontalContentAlignment = HorizontalAlignment;
            return box;
        }
    }
}
