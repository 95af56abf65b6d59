using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUARATOR.View.Core.Mdi
{
    /// <summary>
    /// WPF content that behaves as a child window: it has a title, a resize mode, a window state
    /// and a dialog result. Show and ShowDialog put it in a window of its own; the Windows Forms
    /// hosts of the MDI program (XAMLHostForm, XAMLHostFormModal) take its sizes from it.
    /// </summary>
    public class RMdiChild : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(RMdiChild),
            new FrameworkPropertyMetadata(string.Empty, OnTitleChanged));

        public static readonly DependencyProperty ResizeModeProperty = DependencyProperty.Register("ResizeMode", typeof(ResizeMode), typeof(RMdiChild),
            new FrameworkPropertyMetadata(ResizeMode.CanResize, OnResizeChanged));

        public static readonly DependencyProperty SizeToContentProperty = DependencyProperty.Register("SizeToContent", typeof(SizeToContent), typeof(RMdiChild),
            new FrameworkPropertyMetadata(SizeToContent.Manual));

        public static readonly DependencyProperty WindowStateProperty = DependencyProperty.Register("WindowState", typeof(WindowState), typeof(RMdiChild),
            new FrameworkPropertyMetadata(WindowState.Normal, OnWindowStateChanged));

        public static readonly DependencyProperty MaximizeBoxProperty = DependencyProperty.Register("MaximizeBox", typeof(bool), typeof(RMdiChild),
            new FrameworkPropertyMetadata(true, OnResizeChanged));

        public static readonly DependencyProperty HorizontalSizeToContentOnlyOnceProperty = DependencyProperty.Register("HorizontalSizeToContentOnlyOnce", typeof(bool), typeof(RMdiChild),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty VerticalSizeToContentOnlyOnceProperty = DependencyProperty.Register("VerticalSizeToContentOnlyOnce", typeof(bool), typeof(RMdiChild),
            new FrameworkPropertyMetadata(false));

        private Window m_HostWindow;
        private bool m_IsModal;
        private bool m_WasHosted;
        private bool? m_DialogResult;
        private bool m_IsClosing;

        static RMdiChild()
        {
            FocusableProperty.OverrideMetadata(typeof(RMdiChild), new FrameworkPropertyMetadata(false));
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(RMdiChild), new FrameworkPropertyMetadata(KeyboardNavigationMode.Cycle));
            VisibilityProperty.OverrideMetadata(typeof(RMdiChild), new FrameworkPropertyMetadata(Visibility.Visible, OnVisibilityChanged));
        }

        /// <summary>
        /// Raised before the child closes; setting Cancel keeps it open.
        /// </summary>
        public event CancelEventHandler Closing;

        /// <summary>
        /// Raised once the child has closed.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>Заголовок окна</summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ResizeMode ResizeMode
        {
            get { return (ResizeMode)GetValue(ResizeModeProperty); }
            set { SetValue(ResizeModeProperty, value); }
        }

        public SizeToContent SizeToContent
        {
            get { return (SizeToContent)GetValue(SizeToContentProperty); }
            set { SetValue(SizeToContentProperty, value); }
        }

        public WindowState WindowState
        {
            get { return (WindowState)GetValue(WindowStateProperty); }
            set { SetValue(WindowStateProperty, value); }
        }

        public bool MaximizeBox
        {
            get { return (bool)GetValue(MaximizeBoxProperty); }
            set { SetValue(MaximizeBoxProperty, value); }
        }

        /// <summary>
        /// When true the host sizes itself to the content's width only when it opens; afterwards
        /// the content follows the host's width.
        /// </summary>
        public bool HorizontalSizeToContentOnlyOnce
        {
            get { return (bool)GetValue(HorizontalSizeToContentOnlyOnceProperty); }
            set { SetValue(HorizontalSizeToContentOnlyOnceProperty, value); }
        }

        /// <summary>
        /// When true the host sizes itself to the content's height only when it opens.
        /// </summary>
        public bool VerticalSizeToContentOnlyOnce
        {
            get { return (bool)GetValue(VerticalSizeToContentOnlyOnceProperty); }
            set { SetValue(VerticalSizeToContentOnlyOnceProperty, value); }
        }

        /// <summary>
        /// Element that gets the keyboard focus when the child is activated, e.g. the field of an
        /// error the user selected.
        /// </summary>
        public UIElement PreFocusedElement { get; set; }

        /// <summary>
        /// Result of a dialog; setting it on a child shown by <see cref="ShowDialog"/> closes it.
        /// </summary>
        public bool? DialogResult
        {
            get { return m_DialogResult; }
            set
            {
                m_DialogResult = value;
                if (m_HostWindow != null && m_IsModal)
                    m_HostWindow.DialogResult = value;
            }
        }

        /// <summary>
        /// The window that hosts the child while it is shown, or null.
        /// </summary>
        protected Window HostWindow
        {
            get { return m_HostWindow; }
        }

        /// <summary>
        /// Shows the child in a window of its own; the window of a child that is not visible stays
        /// hidden until the child is.
        /// </summary>
        public void Show()
        {
            if (m_HostWindow == null)
                Attach(false);
            if (Visibility == Visibility.Visible)
                m_HostWindow.Show();
        }

        /// <summary>
        /// Shows the child as a modal dialog and returns its dialog result.
        /// </summary>
        public bool? ShowDialog()
        {
            if (m_HostWindow != null)
                throw new InvalidOperationException("Окно уже отображено");
            m_DialogResult = null;
            Attach(true);
            m_HostWindow.ShowDialog();
            return m_DialogResult;
        }

        public void Hide()
        {
            if (m_HostWindow != null)
                m_HostWindow.Hide();
        }

        public void Activate()
        {
            if (m_HostWindow != null)
                m_HostWindow.Activate();
            if (PreFocusedElement != null)
                PreFocusedElement.Focus();
        }

        /// <summary>
        /// Closes the child: Closing may cancel it, then the host window closes and Closed is
        /// raised.
        /// </summary>
        public void Close()
        {
            if (m_HostWindow != null)
            {
                m_HostWindow.Close();
                return;
            }
            // A child whose window has already closed (for example by its dialog result) is not
            // closed a second time.
            if (m_WasHosted)
                return;
            if (RaiseClosing())
                RaiseClosed();
        }

        /// <summary>
        /// Lets the content take the size of the host: the fixed width and height are cleared.
        /// </summary>
        public void ClearWidthAndHeightNew()
        {
            Width = double.NaN;
            Height = double.NaN;
        }

        /// <summary>
        /// Clears the width and height that the markup set, before the child is put in a host that
        /// has taken them as its client size.
        /// </summary>
        public void ClearWidthAndHeightNew2()
        {
            ClearValue(WidthProperty);
            ClearValue(HeightProperty);
        }

        /// <summary>
        /// Lays the child out again at the given size when the host was resized but WPF kept the
        /// previous render size.
        /// </summary>
        public void SetOuterSize(Size size)
        {
            InvalidateMeasure();
            Measure(size);
            Arrange(new Rect(size));
        }

        /// <summary>
        /// The resize mode of the host: without the maximize box a resizable child can only be
        /// minimised.
        /// </summary>
        internal ResizeMode HostResizeMode
        {
            get
            {
                if (MaximizeBox || ResizeMode == ResizeMode.NoResize)
                    return ResizeMode;
                return ResizeMode.CanMinimize;
            }
        }

        private void Attach(bool modal)
        {
            Window window = new Window();
            window.Title = Title;
            window.ResizeMode = HostResizeMode;
            window.SizeToContent = SizeToContent;
            // A manual size is taken from the content the first time, then the content follows
            // the window.
            if (SizeToContent == SizeToContent.Manual && !(double.IsNaN(Width) && double.IsNaN(Height)))
                window.SizeToContent = SizeToContent.WidthAndHeight;
            window.WindowState = WindowState;
            window.ShowInTaskbar = false;
            if (System.Windows.Application.Current != null && System.Windows.Application.Current.MainWindow != null && System.Windows.Application.Current.MainWindow != window && System.Windows.Application.Current.MainWindow.IsLoaded)
                window.Owner = System.Windows.Application.Current.MainWindow;
            window.WindowStartupLocation = window.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            window.Content = this;
            window.Closing += HostWindow_Closing;
            window.Closed += HostWindow_Closed;
            window.Activated += HostWindow_Activated;
            window.StateChanged += HostWindow_StateChanged;
            m_IsModal = modal;
            m_WasHosted = true;
            m_HostWindow = window;
        }

        private void HostWindow_Activated(object sender, EventArgs e)
        {
            if (PreFocusedElement != null)
                PreFocusedElement.Focus();
        }

        private void HostWindow_StateChanged(object sender, EventArgs e)
        {
            WindowState = ((Window)sender).WindowState;
        }

        private void HostWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!RaiseClosing())
                e.Cancel = true;
        }

        private void HostWindow_Closed(object sender, EventArgs e)
        {
            Window window = m_HostWindow;
            m_HostWindow = null;
            m_IsModal = false;
            if (window != null)
            {
                window.Closing -= HostWindow_Closing;
                window.Closed -= HostWindow_Closed;
                window.Activated -= HostWindow_Activated;
                window.StateChanged -= HostWindow_StateChanged;
                window.Content = null;
            }
            RaiseClosed();
        }

        /// <summary>
        /// Returns false when a Closing handler cancelled the close.
        /// </summary>
        private bool RaiseClosing()
        {
            if (m_IsClosing)
                return true;
            CancelEventArgs args = new CancelEventArgs();
            m_IsClosing = true;
            try
            {
                OnClosing(args);
            }
            finally
            {
                m_IsClosing = false;
            }
            return !args.Cancel;
        }

        private void RaiseClosed()
        {
            OnClosed(EventArgs.Empty);
        }

        protected virtual void OnClosing(CancelEventArgs e)
        {
            CancelEventHandler handler = Closing;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnClosed(EventArgs e)
        {
            EventHandler handler = Closed;
            if (handler != null)
                handler(this, e);
        }

        private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RMdiChild child = (RMdiChild)d;
            if (child.m_HostWindow != null)
                child.m_HostWindow.Title = (string)e.NewValue;
        }

        /// <summary>
        /// The window follows the child's visibility; a dialog's is left, as hiding it would end it.
        /// </summary>
        private static void OnVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RMdiChild child = (RMdiChild)d;
            if (child.m_HostWindow == null || child.m_IsModal)
                return;
            if ((Visibility)e.NewValue == Visibility.Visible)
                child.m_HostWindow.Show();
            else
                child.m_HostWindow.Hide();
        }

        private static void OnResizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RMdiChild child = (RMdiChild)d;
            if (child.m_HostWindow != null)
                child.m_HostWindow.ResizeMode = child.HostResizeMode;
        }

        private static void OnWindowStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RMdiChild child = (RMdiChild)d;
            if (child.m_HostWindow != null && child.m_HostWindow.WindowState != (WindowState)e.NewValue)
                child.m_HostWindow.WindowState = (WindowState)e.NewValue;
        }
    }
}
