using System.Windows;

namespace QUARATOR.Controls.RMessageBox
{
    /// <summary>
    /// Provides functionality for the message box interaction window.
    /// </summary>
    public partial class RMessageBoxWindow : Window
    {
        /// <summary>
        /// Both flags start false and stay false when Cancel, Escape or the title bar closes the
        /// window, so a caller must treat both false as cancelled.
        /// </summary>
        internal bool Ok;
        internal bool No;

        /// <summary>
        /// Creates an instance of the RMessageBoxWindow.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="header">The header.</param>
        public RMessageBoxWindow(string message, string header)
        {
            InitializeComponent();
            Title = header;
            TextBox.Text = message;
            WindowStyle = WindowStyle.ToolWindow;
            Width = 350;
        }

        private void OK_OnClick(object sender, RoutedEventArgs e)
        {
            // Set before Close so the caller sees it once the window returns.
            Ok = true;
            this.Close();
        }

        private void NoButton_OnClick_OnClick(object sender, RoutedEventArgs e)
        {
            No = true;
            Close();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Escape also reaches here through IsCancel, leaving Ok and No unset.
            Close();
        }
    }
}
