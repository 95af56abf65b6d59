/*
 * Defines the items of a diagram editor's toolbox and how they are dragged onto a canvas.
 * ToolboxItemDefinition holds each entry's templates, tooltip, resize mode and view-model type as
 * dependency properties. ToolboxItem shows the definition's ItemTemplate and starts a copy drag
 * whose payload is a DragObject holding that definition and, where it can be worked out, a scaled
 * size. OnPreviewMouseDown must record a point before OnMouseMove will start a drag.
 * ToolboxItemDefinitionCollection looks up a definition by its view-model type.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

namespace QUARATOR.Controls.Diagram
{
    internal class ToolboxItem : ContentControl
    {
        static ToolboxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolboxItem),
                new FrameworkPropertyMetadata(typeof(ToolboxItem)));

        }

        public ToolboxItem()
        {
        }

        /// <summary>
        /// The definition is dereferenced at once, so it must not be null. It is kept for later
        /// drags, and only its tooltip and ItemTemplate are used here.
        /// </summary>
        internal ToolboxItem(ToolboxItemDefinition toolboxItemDefinition)
        {
            m_ToolboxItemDefinition = toolboxItemDefinition;
            this.ToolTip = toolboxItemDefinition.Tooltip;
            // A plain Control is created so that the definition's ControlTemplate can render the
            // toolbox picture, centered within the item.
            Control control = new Control();
            control.VerticalAlignment = VerticalAlignment.Center;
            control.HorizontalAlignment = HorizontalAlignment.Center;
            control.Template = toolboxItemDefinition.ItemTemplate;
            this.Content = control;
        }

        ToolboxItemDefinition m_ToolboxItemDefinition;
        private ToolboxItemDefinition ToolboxItemDefinition
        {
            get { return m_ToolboxItemDefinition; }
        }

        /// <summary>
        /// Set by any mouse-button press and cleared once the left button is seen released. While
        /// it has a value, mouse moves start a drag.
        /// </summary>
        private Point? dragStartPoint = null;

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // Uses the preview (tunnelling) event, so the point is recorded even if a child
            // element handles the press.
            dragStartPoint = new Point?(e.GetPosition(this));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Clearing here means a move after the button is released, or while only another
            // button is down, starts no drag. Because OnPreviewMouseDown runs for every button,
            // this check is what limits drags to the left button.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                dragStartPoint = null;
            }

            // Only whether a point was stored is checked, not how far the mouse has moved. The
            // first move with the left button held therefore starts the drag.
            if (dragStartPoint.HasValue)
            {
                // This is the Control set by the definition constructor. Its ActualWidth and
                // ActualHeight give the rendered size.
                FrameworkElement toolBoxElement = this.Content as FrameworkElement;
                DesignerItemResizeMode resizeMode = this.ToolboxItemDefinition.ResizeMode;
                // Create the drag object and drag effect.
                DragObject dragObject = new DragObject();
                dragObject.ToolboxItemDefinition = this.ToolboxItemDefinition;

                //try to find out the current size so when dropping a new DesignerItem on the DesignerCanvas the size is correctly shown.
                WrapPanel parent = VisualTreeHelper.GetParent(this) as WrapPanel;

                // The size is computed only when the item's direct visual parent is a WrapPanel.
                // Otherwise DesiredSize stays null in the payload.
                if (parent != null)
                {
                    // Each dimension the toolbox supplies is enlarged by this factor. For example,
                    // a 40 by 30 element with WidthAndHeight gives a DesiredSize of 52 by 39.
                    double scaleSize = 1.3;

                    if (resizeMode == DesignerItemResizeMode.WidthAndHeight)
                    {
                        dragObject.DesiredSize = new Size(toolBoxElement.ActualWidth * scaleSize, toolBoxElement.ActualHeight * scaleSize);
                    }
                    else if (resizeMode == DesignerItemResizeMode.WidthOnly)
                    {
                        // WrapPanel.ItemHeight defaults to NaN when it is not set, and the height
                        // becomes NaN as well.
                        dragObject.DesiredSize = new Size(toolBoxElement.ActualWidth * scaleSize, parent.ItemHeight * scaleSize);
                    }
                    else if (resizeMode == DesignerItemResizeMode.HeightOnly)
                    {
                        // Like ItemHeight above, ItemWidth is NaN unless the panel sets it, and
                        // NaN times 1.3 stays NaN.
                        dragObject.DesiredSize = new Size(parent.ItemWidth * scaleSize, toolBoxElement.ActualHeight * scaleSize);
                    }
                    else
                    {
                        // This branch covers any resize mode other than the three named ones, and
                        // uses the panel's fixed item cell for both dimensions.
                        dragObject.DesiredSize = new Size(parent.ItemWidth * scaleSize, parent.ItemHeight * scaleSize);
                    }
                }

                // DoDragDrop does not return until the drop completes or is cancelled. Only the
                // Copy effect is offered.
                DragDrop.DoDragDrop(this, dragObject, DragDropEffects.Copy);

                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// The drag-and-drop payload. DesiredSize is null when the item's parent was not a WrapPanel.
    /// </summary>
    internal class DragObject
    {
        public ToolboxItemDefinition ToolboxItemDefinition { get; set; }
        public Size? DesiredSize { get; set; }
    }

    /// <summary>
    /// Because these are dependency properties, their values can come from WPF binding, styles or
    /// resources rather than only from direct assignment.
    /// </summary>
    public class ToolboxItemDefinition : DependencyObject
    {
        public static readonly DependencyProperty NameProperty;
        public static readonly DependencyProperty ItemTemplateProperty;
        public static readonly DependencyProperty ItemEditorTemplateProperty;
        public static readonly DependencyProperty DesignerItemTemplateProperty;
        public static readonly DependencyProperty TooltipProperty;

        public static readonly DependencyProperty ResizeModeProperty;
        public static readonly DependencyProperty ConnectorDecoratorTemplateProperty;
        public static readonly DependencyProperty ViewModelTypeProperty;

        public static readonly DependencyProperty VisibleProperty;

        static ToolboxItemDefinition()
        {
            ToolboxItemDefinition.ItemTemplateProperty =
                DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate), typeof(ToolboxItemDefinition));

            ToolboxItemDefinition.ItemEditorTemplateProperty = 
                DependencyProperty.Register("ItemEditorTemplate", typeof(ControlTemplate), typeof(ToolboxItemDefinition));

            ToolboxItemDefinition.DesignerItemTemplateProperty =
                DependencyProperty.Register("DesignerItemTemplate", typeof(ControlTemplate), typeof(ToolboxItemDefinition));

            ToolboxItemDefinition.ConnectorDecoratorTemplateProperty =
                DependencyProperty.Register("ConnectorDecoratorTemplate", typeof(ControlTemplate), typeof(ToolboxItemDefinition));

            ToolboxItemDefinition.NameProperty =
                DependencyProperty.Register("Name", typeof(string), typeof(ToolboxItemDefinition));

            ToolboxItemDefinition.TooltipProperty =
                DependencyProperty.Register("Tooltip", typeof(string), typeof(ToolboxItemDefinition));

            // When ResizeMode is not set, it defaults to WidthAndHeight, so a drag then scales
            // both rendered dimensions.
            ToolboxItemDefinition.ResizeModeProperty =
                DependencyProperty.Register("ResizeMode", typeof(DesignerItemResizeMode), typeof(ToolboxItemDefinition),
                    new FrameworkPropertyMetadata(DesignerItemResizeMode.WidthAndHeight));

            ToolboxItemDefinition.ViewModelTypeProperty =
                DependencyProperty.Register("ViewModelType", typeof(Type), typeof(ToolboxItemDefinition));

            // Visible defaults to true. The other properties registered here have no metadata and
            // default to null.
            ToolboxItemDefinition.VisibleProperty =
                DependencyProperty.Register("Visible", typeof(Boolean), typeof(ToolboxItemDefinition),
                    new FrameworkPropertyMetadata(true));
        }

        public Type ViewModelType
        {
            get { return (Type)GetValue(ViewModelTypeProperty); }
            set { SetValue(ViewModelTypeProperty, value); }
        }

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        public DesignerItemResizeMode ResizeMode
        {
            get { return (DesignerItemResizeMode)GetValue(ResizeModeProperty); }
            set { SetValue(ResizeModeProperty, value); }
        }

        public System.Windows.Controls.ControlTemplate ItemTemplate
        {
            get { return (System.Windows.Controls.ControlTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public System.Windows.Controls.ControlTemplate ItemEditorTemplate
        {
            get { return (System.Windows.Controls.ControlTemplate)GetValue(ItemEditorTemplateProperty); }
            set { SetValue(ItemEditorTemplateProperty, value); }
        }

        public System.Windows.Controls.ControlTemplate DesignerItemTemplate
        {
            get { return (System.Windows.Controls.ControlTemplate)GetValue(DesignerItemTemplateProperty); }
            set { SetValue(DesignerItemTemplateProperty, value); }
        }

        public System.Windows.Controls.ControlTemplate ConnectorDecoratorTemplate
        {
            get { return (System.Windows.Controls.ControlTemplate)GetValue(ConnectorDecoratorTemplateProperty); }
            set { SetValue(ConnectorDecoratorTemplateProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string Tooltip
        {
            get { return (string)GetValue(TooltipProperty); }
            set { SetValue(TooltipProperty, value); }
        }
    }

    public class ToolboxItemDefinitionCollection : System.Collections.Generic.List<ToolboxItemDefinition>
    {
        /// <summary>
        /// Scans the list in order and returns the first definition whose ViewModelType is exactly
        /// the given Type. A subclass or base class does not match. If no definition matches, the
        /// result is null. Passing null returns the first definition that has no ViewModelType set.
        /// </summary>
        public ToolboxItemDefinition FindByType(Type type)
        {
            ToolboxItemDefinition toolboxItemDefinition = null;
            foreach (var tiDef in this)
            {
                if (tiDef.ViewModelType == type)
                {
                    toolboxItemDefinition = tiDef;
                    break;
                }
            }
            return toolboxItemDefinition;
        }
    }
}
