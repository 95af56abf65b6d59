/*
 * Exposes a text block for callers to write progress into, raises StopProgress on a click and
 * switches its own visibility through Show and Hide.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Interaction logic for _ProgressBar.xaml
    /// </summary>
    public partial class _ProgressBar : UserControl
    {
        #region Events ✅
        public event EventHandler StopProgress;
        #endregion Events ✅
        #region Properties ✅
        public TextBlock ValueTextBlock { get { return val; } set { val = value; } }
        #endregion Properties ✅
        #region Constructors / Destructors ✅
        public _ProgressBar() { InitializeComponent(); }
        #endregion Constructors / Destructors ✅
        #region Event handling ✅
        /// <summary>
        /// The null check skips raising the event when nothing has subscribed, and the control
        /// itself is passed as sender.
        /// </summary>
        private void Stop_Click(object sender, RoutedEventArgs e) { if (this.StopProgress != null) this.StopProgress(this, EventArgs.Empty); }
        #endregion Event handling ✅
        #region Interface methods ✅
        public void Show()
        {
            this.Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            // Hidden, not Collapsed, keeps the control's layout space reserved, so nearby elements
            // do not shift when it hides.
            this.Visibility = Visibility.Hidden;
        }
        #endregion Interface methods ✅
    }
}
