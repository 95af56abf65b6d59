/*
 * Shows Windows Forms message boxes owned by the Gupta MDI main window, converting the service's
 * enums to the Windows Forms enums by casting. The shorter overloads fill in defaults and pass
 * down the chain to the six-argument method. Off the WPF UI thread no box is shown. If a protocol
 * is available, a debug entry with a stack trace is written and None is returned. Otherwise
 * VerifyAccess throws.
 */
using System;
using System.Media;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;
using QUARATOR.Core;
using QUARATOR.Core.GuptaInterop;

namespace QUARATOR.View.Core.Services
{
	public class MessageBoxService : IMessageBoxService
	{
		public MessageBoxServiceResult Show(string messageBoxText, string caption, MessageBoxServiceButton button, MessageBoxServiceImage icon, MessageBoxServiceResult defaultResult, MessageBoxServiceOptions options)
		{
			MessageBoxServiceResult result = MessageBoxServiceResult.None;
			// CheckAccess is true only on the thread that owns the WPF application's dispatcher.
			if (System.Windows.Application.Current.CheckAccess())
			{
				IWin32Window owner = null;

				GuptaMDIContainerWindow mainWindow = GuptaMDIContainerWindow.GuptaMDIMainWindow;
				owner = mainWindow;
				// Restoring and activating is done only once the main window has a native handle.
				if (mainWindow.Handle != System.IntPtr.Zero)
				{
          mainWindow.RestoreWindowAndActivate();
				}
				
				// The casts copy numeric values, so each service enum value becomes the Windows
				// Forms member with the same number.
				result = (MessageBoxServiceResult)MessageBox.Show(owner, messageBoxText, caption, (MessageBoxButtons)button, (MessageBoxIcon)icon, MessageBoxDefaultButton.Button1, (MessageBoxOptions)options);
				return result;
			}
			IProtocol protocol = REnvironment.Current.Protocol;
			if (protocol != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Вызов метода IMessageBoxService.Show не в основном потоке");
				var st = new StackTrace(true);
				sb.Append(st.GetStackTrace());
				protocol.PutMessage(RProtocolMessageTypes.Debug, sb.ToString());
			}
			else
			{
				// This throws InvalidOperationException, because the current thread does not own
				// the dispatcher, so with no protocol the caller gets an exception instead of
				// None.
				System.Windows.Application.Current.VerifyAccess();
			}
			// Reached only after the debug entry is logged, and result is still None here.
			return result;
		}

		public MessageBoxServiceResult Show(string messageBoxText, string caption, MessageBoxServiceButton button, MessageBoxServiceImage icon, MessageBoxServiceResult defaultResult)
		{
			return Show(messageBoxText, caption, button, icon, defaultResult, MessageBoxServiceOptions.None);
		}

		public MessageBoxServiceResult Show(string messageBoxText, string caption, MessageBoxServiceButton button, MessageBoxServiceImage icon)
		{
			return Show(messageBoxText, caption, button, icon, MessageBoxServiceResult.No);
		}

		public MessageBoxServiceResult Show(string messageBoxText, string caption, MessageBoxServiceButton button)
		{
			return Show(messageBoxText, caption, button, MessageBoxServiceImage.Information);
		}

		public MessageBoxServiceResult Show(string messageBoxText, string caption)
		{
			return Show(messageBoxText, caption, MessageBoxServiceButton.OK);
		}

		public MessageBoxServiceResult Show(string messageBoxText)
		{
			return Show(messageBoxText, string.Empty);
		}
	}
}
