using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace QUARATOR.Wpf.DragDrop
{
    /// <summary>
    /// The adorners a drop target can ask for in DropInfo.DropTargetAdorner.
    /// </summary>
    public static class DropTargetAdorners
    {
        /// <summary>A line at the insert position.</summary>
        public static Type Insert
        {
            get { return typeof(DropTargetInsertionAdorner); }
        }
    }

    /// <summary>
    /// Draws a line along the top edge of the item container that the data would be inserted before.
    /// </summary>
    public class DropTargetInsertionAdorner : Adorner
    {
        public DropTargetInsertionAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Pen pen = new Pen(Brushes.Gray, 2);
            drawingContext.DrawLine(pen, new Point(0, 0), new Point(AdornedElement.RenderSize.Width, 0));
        }
    }
}
