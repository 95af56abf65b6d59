/*
 * Moves every selected designer item together when the thumb inside a selected item is dragged,
 * keeping the group from crossing the canvas's left or top edge. The thumb finds its item through
 * DataContext and the canvas as that item's visual parent, so it does nothing when the item is
 * unselected or not directly on a DesignerCanvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace QUARATOR.Controls.Diagram
{
    internal class DragThumb : Thumb
    {
        static DragThumb()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DragThumb),
                new FrameworkPropertyMetadata(typeof(DragThumb)));
        }

        public DragThumb()
        {
            DragDelta += new DragDeltaEventHandler(DragThumb_DragDelta);
        }

        void DragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DesignerItem designerItem = this.DataContext as DesignerItem;
            DesignerCanvas canvas = designerItem != null ? VisualTreeHelper.GetParent(designerItem) as DesignerCanvas : null;

            if (designerItem != null
                && canvas != null
                && designerItem.IsSelected)
            {
                // These hold the leftmost and topmost positions among the selected items, with
                // unset (NaN) positions counted as 0.
                double minLeft = double.MaxValue;
                double minTop = double.MaxValue;

                IEnumerable<ISelectable> selectedItems = canvas.SelectedItems.Where(item => item is DesignerItem);
                foreach (DesignerItem item in selectedItems)
                {
                    double left = Canvas.GetLeft(item);
                    double top = Canvas.GetTop(item);

                    minLeft = double.IsNaN(left) ? 0 : Math.Min(left, minLeft);
                    minTop = double.IsNaN(top) ? 0 : Math.Min(top, minTop);
                }

                // The move is clamped so the leftmost item stops at 0. Items at left 30 and 80
                // dragged by -50 move by only -30, landing at 0 and 50.
                double deltaHorizontal = Math.Max(-minLeft, e.HorizontalChange);
                double deltaVertical = Math.Max(-minTop, e.VerticalChange);

                foreach (DesignerItem item in selectedItems)
                {
                    double left = Canvas.GetLeft(item);
                    double top = Canvas.GetTop(item);

                    if (double.IsNaN(left))
                    {
                        left = 0;
                    }
                    if (double.IsNaN(top))
                    {
                        top = 0;
                    }

                    Canvas.SetLeft(item, left + deltaHorizontal);
                    Canvas.SetTop(item, top + deltaVertical);
                }

                // The canvas is measured again after its children have moved, and the drag is
                // marked handled.
                canvas.InvalidateMeasure();
                e.Handled = true;
            }
        }
    }
}
