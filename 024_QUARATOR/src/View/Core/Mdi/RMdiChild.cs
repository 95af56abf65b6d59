using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUARATOR.View.Core.Mdi
{
    /// <summary>
    /// WPF content that behaves as a window of the MDI host: it has a title, a resize mode, a
    /// window state and a dialog result, and is shown in a Windows Forms host form
    /// (<see cref="XAMLHostForm"/> as an MDI child, <see cref="XAMLHostFormModal"/> as a dialog).
    /// </summary>
    public class RMdiChild : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(RMdiChild),
            new FrameworkPropertyMetadata(string.Empty, OnTitleChanged));

        public static readonly DependencyProperty ResizeModeProperty = DependencyProperty.Register("ResizeMode", typeof(ResizeMode), typeof(RMdiChild),
            new FrameworkPropertyMetadata(ResizeMode.CanResize));

        public static readonly DependencyProperty SizeToContentProperty = DependencyProperty.Register("SizeToContent", typeof(SizeToContent), typeof(RMdiChild),
            new FrameworkPropertyMetadata(SizeToContent.Manual));

        public static readonly DependencyProperty WindowStateProperty = DependencyProperty.Register("WindowState", typeof(WindowState), typeof(RMdiChild),
            new FrameworkPropertyMetadata(WindowState.Normal, OnWindowStateChanged));

        public static readonly DependencyProperty MaximizeBoxProperty = DependencyProperty.Register("MaximizeBox", typeof(bool), typeof(RMdiChild),
            new FrameworkPropertyMetadata(true, OnMaximizeBoxChanged));

        public static readonly DependencyProperty HorizontalSizeToContentOnlyOnceProperty = DependencyProperty.Register("HorizontalSizeToContentOnlyOnce", typeof(bool), typeof(RMdiChild),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty VerticalSizeToContentOnlyOnceProperty = DependencyProperty.Register("VerticalSizeToContentOnlyOnce", typeof(bool), typeof(RMdiChild),
            new FrameworkPropertyMetadata(false));

        private System.Windows.Forms.Form m_HostForm;
        private bool? m_DialogResult;
        private bool m_IsClosing;

        static RMdiChild()
        {
            FocusableProperty.OverrideMetadata(typeof(RMdiChild), new FrameworkPropertyMetadata(false));
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(RMdiChild), new FrameworkPropertyMetadata(KeyboardNavigationMode.Cycle));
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
                System.Windows.Forms.Form form = m_HostForm;
                if (form != null && form.Modal && value.HasValue)
                    form.DialogResult = value.Value ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
            }
        }

        /// <summary>
        /// The form that hosts the child while it is shown, or null.
        /// </summary>
        protected System.Windows.Forms.Form HostForm
        {
            get { return m_HostForm; }
        }

        /// <summary>
        /// Shows the child in an MDI host form.
        /// </summary>
        public void Show()
        {
            if (m_HostForm == null)
                Attach(new XAMLHostForm(this));
            m_HostForm.Show();
        }

        /// <summary>
        /// Shows the child as a modal dialog and returns its dialog result.
        /// </summary>
        public bool? ShowDialog()
        {
            if (m_HostForm != null)
                throw new InvalidOperationException("Окно уже отображено");
            m_DialogResult = null;
            using (XAMLHostFormModal form = new XAMLHostFormModal(this))
            {
                Attach(form);
                form.ShowDialog();
            }
            return m_DialogResult;
        }

        public void Hide()
        {
            if (m_HostForm != null)
                m_HostForm.Hide();
        }

        public void Activate()
        {
            if (m_HostForm != null)
                m_HostForm.Activate();
            if (PreFocusedElement != null)
                PreFocusedElement.Focus();
        }

        /// <summary>
        /// Closes the child: Closing may cancel it, then the host form closes and Closed is raised.
        /// </summary>
        public void Close()
        {
            if (m_HostForm != null)
            {
                m_HostForm.Close();
                return;
            }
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
        /// Clears the width and height that the markup set, before the child is put in its host
        /// (the host has taken them as its client size).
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

        private void Attach(System.Windows.Forms.Form form)
        {
            m_HostForm = form;
            form.Text = Title;
            form.MaximizeBox = form.MaximizeBox && MaximizeBox;
            form.FormClosing += HostForm_FormClosing;
            form.FormClosed += HostForm_FormClosed;
            form.Activated += HostForm_Activated;
        }

        private void HostForm_Activated(object sender, EventArgs e)
        {
            if (PreFocusedElement != null)
                PreFocusedElement.Focus();
        }

        private void HostForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (!RaiseClosing())
                e.Cancel = true;
        }

        private void HostForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            System.Windows.Forms.Form form = m_HostForm;
            m_HostForm = null;
            if (form != null)
            {
                form.FormClosing -= HostForm_FormClosing;
                form.FormClosed -= HostForm_FormClosed;
                form.Activated -= HostForm_Activated;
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
            if (child.m_HostForm != null)
                child.m_HostForm.Text = (string)e.NewValue;
        }

        private static void OnMaximizeBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RMdiChild child = (RMdiChild)d;
            if (child.m_HostForm != null)
                child.m_HostForm.MaximizeBox = (bool)e.NewValue;
        }

        private static void OnWindowStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RMdiChild child = (RMdiChild)d;
            System.Windows.Forms.Form form = child.m_HostForm;
            if (form == null)
                return;
            System.Windows.Forms.FormWindowState state = System.Windows.Forms.FormWindowState.Normal;
            if ((WindowState)e.NewValue == WindowState.Maximized)
                state = System.Windows.Forms.FormWindowState.Maximized;
            else if ((WindowState)e.NewValue == WindowState.Minimized)
                state = System.Windows.Forms.FormWindowState.Minimized;
            if (form.WindowState != state)
                form.WindowState = state;
        }
    }
}
