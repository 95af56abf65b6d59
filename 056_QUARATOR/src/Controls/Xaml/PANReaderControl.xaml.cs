/*
 * Reads a card number through a PANReaderActivity and writes it to the two-way CardNumber
 * property. DoReaderCommand calls DoReader, which starts a fresh activity, subscribes to its
 * termination and sets IsParentFormDisable to true. The Terminated handler copies an Ok result
 * into CardNumber and clears the flag in every case. Both setters go through the Dispatcher when
 * called off the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Card.DALDAVEL;
using QUARATOR.Activity.Core;
using QUARATOR.SmartUIRendering;
using QUARATOR.Collection;
using System.Windows.Controls.Primitives;


namespace QUARATOR.Controls.Xaml
{
	/// <summary>
	/// Interaction logic for PANReaderControl.xaml
	/// </summary>
	public partial class PANReaderControl : RObservableContentControl
	{
		/// <summary>
		/// Backing field for ReaderActivity; DoReader sets it to null so that each run gets a new
		/// activity.
		/// </summary>
		private PANReaderActivity readerActivity = null;
		#region Constructor

		public PANReaderControl()
		{
			this.InitializeComponent();
		}

		#endregion

		#region DependencyProperty IsParentFormDisable

		public Boolean IsParentFormDisable
		{
			get
			{
				return (Boolean)GetValue(IsParentFormDisableProperty);
			}
			set
			{
				SetValue(IsParentFormDisableProperty, value);
			}
		}

		/// <summary>
		/// Two-way by default, so bindings push the flag back to their source without an explicit
		/// Mode; the default is false.
		/// </summary>
		public static readonly DependencyProperty IsParentFormDisableProperty
			= DependencyProperty.Register("IsParentFormDisable", typeof(Boolean), typeof(PANReaderControl),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		#endregion

		#region DependencyProperty CardNumber

		public String CardNumber
		{
			get
			{
				return (String)GetValue(CardNumberProperty);
			}
			set
			{
				SetValue(CardNumberProperty, value);
			}
		}

		/// <summary>
		/// The default is an empty string; two-way binding writes the number read back to the bound
		/// source.
		/// </summary>
		public static readonly DependencyProperty CardNumberProperty
			= DependencyProperty.Register("CardNumber", typeof(String), typeof(PANReaderControl),
				new FrameworkPropertyMetadata(String.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		
		#endregion

		#region Property ReaderActivity
		PANReaderActivity ReaderActivity
		{
			get
			{
				if (readerActivity == null)
				{
					readerActivity = new PANReaderActivity();
				}
				return readerActivity;
			}
			set
			{
				readerActivity = value;
			}
		}
		#endregion

		#region Methode DoReader()
		private void DoReader()
		{
			readerActivity = null;
			// The handler is attached and the form disabled before Start; if Start throws, the
			// form is re-enabled and the exception rethrown, so the flag is not left set.
			ReaderActivity.Terminated += ReaderActivity_Terminated;
			SetIsParentFormDisable(true);
			try
			{
				ReaderActivity.Start();
			}
			catch
			{
				SetIsParentFormDisable(false);
				throw;
			}
		} 
		#endregion

		#region EventHandler ReaderActivity_Terminated()
		private void ReaderActivity_Terminated(IActivity sender)
		{
			// ReaderActivity returns the current field, which is the activity this handler was
			// attached to unless DoReader has run again since.
			ReaderActivity.Terminated -= ReaderActivity_Terminated;
			try
			{
				if (sender.Result.Status == ActivityResultStatus.Ok)
				{
					// ResultObject becomes text through ToString; only an Ok status updates
					// CardNumber, and the finally block clears the disable flag in every case.
					String val = sender.Result.ResultObject.ToString();
					SetCardNumber(val);
				}
			}
			finally
			{
				SetIsParentFormDisable(false);
			}
		}
		#endregion

		#region Methode SetIsParentFormDisable()
		public delegate void SetIsParentFormDisableHandler(Boolean val);
		private void SetIsParentFormDisable(Boolean val)
		{
			// Off the UI thread the call is sent again through a synchronous Dispatcher.Invoke
			// with the same argument.
			if (this.CheckAccess())
			{
				this.IsParentFormDisable = val;
			}
			else
			{
				SetIsParentFormDisableHandler d = new SetIsParentFormDisableHandler(SetIsParentFormDisable);
				this.Dispatcher.Invoke(DispatcherPriority.Normal, d, val);
			}
		} 
		#endregion

		#region Methode SetCardNumber()
		public delegate void SetCardNumberHandler(String val);
		private void SetCardNumber(String val)
		{
			if (this.CheckAccess())
			{
				this.CardNumber = val;
			}
			else
			{
				SetCardNumberHandler d = new SetCardNumberHandler(SetCardNumber);
				this.Dispatcher.Invoke(DispatcherPriority.Normal, d, val);
			}
		}
		#endregion

		#region DoReaderCommand
		public ICommand DoReaderCommand
		{
			get
			{
				// Each read creates a new command, and executing it starts a new reading run.
				return new RDelegateCommand(
					() => DoReader()
					);
			}
		}
		#endregion
	}//cls
}//nmsp
