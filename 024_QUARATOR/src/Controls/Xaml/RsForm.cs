using QUARATOR.View.Core;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Root element of a form's XAML that a Windows Forms window hosts; it knows that window, so
    /// that the settings of the form are saved when the window closes.
    /// </summary>
    public class RsForm : RContentControl
    {
        /// <summary>
        /// The window that hosts the form.
        /// </summary>
        public RForm ParentWindow { get; set; }
    }
}
