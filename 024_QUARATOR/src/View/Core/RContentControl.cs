using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using QUARATOR.View.Core.Mdi;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Base of the activities' WPF views: an MDI child window whose data context is the view model.
    /// </summary>
    public class RContentControl : RMdiChild, IView, INotifyPropertyChanged
    {
        public static readonly DependencyProperty IsLongActionProperty = DependencyProperty.Register("IsLongAction", typeof(bool), typeof(RContentControl),
            new FrameworkPropertyMetadata(false, OnViewPropertyChanged));

        public static readonly DependencyProperty LongActionTextProperty = DependencyProperty.Register("LongActionText", typeof(string), typeof(RContentControl),
            new FrameworkPropertyMetadata(string.Empty, OnViewPropertyChanged));

        private IAddChild m_ViewContainer;

        public RContentControl()
        {
            DataContextChanged += (s, e) => RaisePropertyChanged("DataContext");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// While true the view shows its busy state with LongActionText as the message.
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

        private static void OnViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RContentControl)d).RaisePropertyChanged(e.Property.Name);
        }
    }
}
