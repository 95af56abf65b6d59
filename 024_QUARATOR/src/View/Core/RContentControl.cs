using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using QUARATOR.View.Core.Mdi;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Base of the activities' WPF views: an MDI child window whose data context is the view model.
    /// The window takes the view model's title and visibility, and shows the view model's long
    /// action as well as its own.
    /// </summary>
    public class RContentControl : RMdiChild, IView, INotifyPropertyChanged
    {
        public static readonly DependencyProperty IsLongActionProperty = DependencyProperty.Register("IsLongAction", typeof(bool), typeof(RContentControl),
            new FrameworkPropertyMetadata(false, OnLongActionChanged));

        public static readonly DependencyProperty LongActionTextProperty = DependencyProperty.Register("LongActionText", typeof(string), typeof(RContentControl),
            new FrameworkPropertyMetadata(string.Empty, OnLongActionChanged));

        private static readonly DependencyProperty ModelIsLongActionProperty = DependencyProperty.Register("ModelIsLongAction", typeof(bool), typeof(RContentControl),
            new FrameworkPropertyMetadata(false, OnLongActionChanged));

        private static readonly DependencyProperty ModelLongActionTextProperty = DependencyProperty.Register("ModelLongActionText", typeof(string), typeof(RContentControl),
            new FrameworkPropertyMetadata(string.Empty, OnLongActionChanged));

        /// <summary>
        /// The view model's visibility; null while there is no view model, which leaves the view as it is.
        /// </summary>
        private static readonly DependencyProperty ModelVisibilityProperty = DependencyProperty.Register("ModelVisibility", typeof(object), typeof(RContentControl),
            new FrameworkPropertyMetadata(null, (d, e) => { if (e.NewValue is Visibility) ((UIElement)d).Visibility = (Visibility)e.NewValue; }));

        private IAddChild m_ViewContainer;
        private LongActionAdorner m_LongActionAdorner;

        public RContentControl()
        {
            DataContextChanged += (s, e) => RaisePropertyChanged("DataContext");
            SetBinding(TitleProperty, new System.Windows.Data.Binding("Title") { TargetNullValue = string.Empty });
            SetBinding(ModelVisibilityProperty, "Visibility");
            SetBinding(ModelIsLongActionProperty, "IsLongAction");
            SetBinding(ModelLongActionTextProperty, "LongActionText");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// While true the view shows its busy state with LongActionText as the message; the view
        /// model's long action, with its own text, shows the same.
        /// </summary>
        public bool IsLongAction
        {
            get { return (bool)GetValue(IsLongActionProperty); }
            set { SetValue(IsLongActionProperty, value); }
        }

        public string LongActionText
        {
            get { return (string)GetValue(LongActionTextProperty); }
            set { SetValue(LongActionTextProperty, value); }
        }

        IViewModel IView.DataContext
        {
            get { return DataContext as IViewModel; }
            set
            {
                if (CheckAccess())
                    DataContext = value;
                else
                    Dispatcher.Invoke(new System.Action(() => DataContext = value));
            }
        }

        public IAddChild ViewContainer
        {
            get { return m_ViewContainer ?? Parent as IAddChild; }
            set
            {
                m_ViewContainer = value;
                RaisePropertyChanged("ViewContainer");
            }
        }

        public string GetXAML()
        {
            return XamlWriter.Save(this);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// While a long action runs the view takes no input, shows the wait cursor and covers its
        /// content with the action's text.
        /// </summary>
        private static void OnLongActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RContentControl view = (RContentControl)d;
            view.UpdateLongActionState();
            view.RaisePropertyChanged(e.Property.Name);
        }

        private void UpdateLongActionState()
        {
            bool busy = IsLongAction || (bool)GetValue(ModelIsLongActionProperty);
            Cursor = busy ? Cursors.Wait : null;
            IsHitTestVisible = !busy;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (busy && m_LongActionAdorner == null && layer != null)
            {
                m_LongActionAdorner = new LongActionAdorner(this);
                layer.Add(m_LongActionAdorner);
            }
            else if (!busy && m_LongActionAdorner != null)
            {
                if (layer != null)
                    layer.Remove(m_LongActionAdorner);
                m_LongActionAdorner = null;
            }
            if (m_LongActionAdorner != null)
                m_LongActionAdorner.InvalidateVisual();
        }

        /// <summary>
        /// Half-transparent cover of a view with the text of its long action in the middle.
        /// </summary>
        private sealed class LongActionAdorner : Adorner
        {
            private readonly RContentControl m_View;

            public LongActionAdorner(RContentControl view)
                : base(view)
            {
                m_View = view;
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                Rect bounds = new Rect(m_View.RenderSize);
                drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF)), null, bounds);
                string text = (bool)m_View.GetValue(ModelIsLongActionProperty) ? (string)m_View.GetValue(ModelLongActionTextProperty) : m_View.LongActionText;
                if (string.IsNullOrEmpty(text))
                    return;
                FormattedText formatted = new FormattedText(text, CultureInfo.CurrentUICulture, m_View.FlowDirection,
                    new Typeface(m_View.FontFamily, m_View.FontStyle, FontWeights.Bold, m_View.FontStretch), m_View.FontSize * 1.5, Brushes.Black);
                drawingContext.DrawText(formatted, new Point((bounds.Width - formatted.Width) / 2, (bounds.Height - formatted.Height) / 2));
            }
        }
    }
}
