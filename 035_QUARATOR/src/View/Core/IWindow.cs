using System;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Представляет контроллируемое окно Windows
    /// </summary>
    public interface IWindow : System.Windows.Forms.IWin32Window, System.Windows.Interop.IWin32Window
    {
        /// <summary>
        /// Returns true, false or null as set by the closed dialog.
        /// </summary>
        Nullable<bool> ShowDialog();
    }
}
