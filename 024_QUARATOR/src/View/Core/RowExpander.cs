/*
 * A lookless control whose static constructor makes WPF find its default template by the
 * RowExpander type key.
 */
using System.Windows.Controls;
using System.Windows;

namespace QUARATOR.View.Core
{
    public class RowExpander : Control
    {
        static RowExpander()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RowExpander), new FrameworkPropertyMetadata(typeof(RowExpander)));
        }

        public RowExpander()
        {
        }
    }
}
