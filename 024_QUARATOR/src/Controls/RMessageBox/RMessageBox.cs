using System.Windows;

namespace QUARATOR.Controls.RMessageBox
{
    /// <summary>
    /// Shows a message in an RMessageBoxWindow and returns the button pressed: OK, No, or Cancel
    /// when the window is closed otherwise. The OK and No buttons may be given other captions;
    /// without a No caption only OK is offered.
    /// </summary>
    public static class RMessageBox
    {
        public static MessageBoxResult Show(string message)
        {
            return Show(message, string.Empty, null, null);
        }

        public static MessageBoxResult Show(string message, string header)
        {
            return Show(message, header, null, null);
        }

        public static MessageBoxResult Show(string message, string header, string okText, string noText)
        {
            RMessageBoxWindow window = new RMessageBoxWindow(message, header);
            if (okText != null)
            {
                window.OkButton.Content = okText;
            }
            if (noText != null)
            {
                window.NoButton.Content = noText;
            }
            else
            {
                window.NoButton.Visibility = Visibility.Collapsed;
                window.CancelButton.Visibility = Visibility.Collapsed;
            }
            window.ShowDialog();
            if (window.Ok)
            {
                return MessageBoxResult.OK;
            }
            return window.No ? MessageBoxResult.No : MessageBoxResult.Cancel;
        }
    }
}
