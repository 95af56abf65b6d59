using System.Windows;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// A small floating window that shows a hint (its Content) beside the mouse: no frame, no task bar
    /// button, sized to its content, and it never takes the focus from the window that shows it.
    /// </summary>
    public class ToolTipWindow : Window
    {
        public ToolTipWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            ShowActivated = false;
            Topmost = true;
        }
    }
}
