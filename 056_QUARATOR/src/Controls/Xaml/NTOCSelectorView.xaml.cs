/*
 * Lets the user enter or pick an NTOC code from the StaffCodeInfo user collection, shows the
 * item's name, and flags text that matches no item. The NTOC text and the NTOCCode dependency
 * property are kept in step both ways. The NTOC setter looks the text up and assigns NTOCCode, and
 * the property-changed callback refreshes the cached text and raises notifications for NTOC,
 * NTOCDesc and IsBadNTOC. FindNTOCCommand starts a selector operation through the operation engine
 * and disables the parent form while it runs. On successful termination the chosen code is fed
 * back through the NTOC setter on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using System.Windows.Controls.Primitives;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankOperation;
using QUARATOR.Unity.Core;

namespace QUARATOR.Controls.Xaml
{
	/// <summary>
	/// Interaction logic for NTOCSelectorView.xaml
	/// </summary>
	public partial class NTOCSelectorView : RObservableContentControl
	{
		/// <summary>
		/// Kept so the Terminated handler can unsubscribe from the same activity instance; it is
		/// replaced each time the search is opened.
		/// </summary>
		private IOperationEngineActivity activity;

		#region Constructor

		public NTOCSelectorView()
		{
			InitializeComponent();
		}

		#endregion

		#region Event OnInitialized()

		protected override void OnInitialized(EventArgs e)
		{
			// Gives bindings inside the tooltip this control as their source.
			toolTip.DataContext = this;
			base.OnInitialized(e);
		}
		#endregion

		#region DependencyProperty NTOCCode

		public IStandardCollectionItem NTOCCode
		{
			get
			{
				return (IStandardCollectionItem)GetValue(NTOCCodeProperty);
			}
			set
			{
				SetValue(NTOCCodeProperty, value);
			}
		}

		/// <summary>
		/// The callback keeps the cached NTOC text in step whenever NTOCCode changes, including
		/// changes made by a binding rather than by the NTOC setter.
		/// </summary>
		public static readonly DependencyProperty NTOCCodeProperty
			= DependencyProperty.Register("NTOCCode", typeof(IStandardCollectionItem), typeof(NTOCSelectorView),
				new PropertyMetadata(NTOCCodePropertyUpdated));

		#endregion

		#region DependencyProperty IsReadOnly

		public Boolean IsReadOnly
		{
			get
			{
				return (Boolean)GetValue(IsReadOnlyProperty);
			}
			set
			{
				SetValue(IsReadOnlyProperty, value);
			}
		}

		public static readonly DependencyProperty IsReadOnlyProperty
			= DependencyProperty.Register("IsReadOnly", typeof(Boolean), typeof(NTOCSelectorView), null);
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
		/// Set to true while the selector operation runs and back to false when it terminates.
		/// </summary>
		public static readonly DependencyProperty IsParentFormDisableProperty
			= DependencyProperty.Register("IsParentFormDisable", typeof(Boolean), typeof(NTOCSelectorView), null);
		#endregion

		#region DependencyProperty TextBlockStyle

		public Style TextBlockStyle
		{
			get
			{
				return (Style)GetValue(TextBlockStyleProperty);
			}
			set
			{
				SetValue(TextBlockStyleProperty, value);
			}
		}

		public static readonly DependencyProperty TextBlockStyleProperty
			= DependencyProperty.Register("TextBlockStyle", typeof(Style), typeof(NTOCSelectorView), null);
		#endregion

		#region Property NTOC

		private String sNTOC;

		public String NTOC
		{
			get
			{
				// Derived from NTOCCode only while the cache is null; after that the setter and
				// NTOCCodePropertyUpdated keep sNTOC current, and an empty string stands for no
				// item.
				if (sNTOC == null)
				{
					sNTOC = (this.NTOCCode != null) ? this.NTOCCode.StringID : String.Empty;
				}
				return sNTOC;
			}
			set
			{
				// Assigning NTOCCode runs NTOCCodePropertyUpdated only when the value actually
				// changes, and that callback overwrites sNTOC with the item's StringID, or with an
				// empty string when the item is null. A typed code that finds nothing is put back
				// afterwards, so it stays shown and is flagged as bad.
				sNTOC = value;
				if (String.IsNullOrEmpty(this.sNTOC))
				{
					this.NTOCCode = null;
					sNTOC = String.Empty;
				}
				else
				{
					this.NTOCCode = RUserCollectionPull
						.GetUserCollection(RUserCollectionTypes.StaffCodeInfo)
						.FindByID(this.sNTOC);
					// Example: typing "ABC" with no matching item leaves NTOCCode null and NTOC
					// "ABC", so NTOCDesc is empty and IsBadNTOC is true.
					if (this.NTOCCode == null)
						sNTOC = value;
				}
				// All three are raised here because the setter writes sNTOC directly, and the
				// callback does not run when NTOCCode stays null.
				this.RaisePropertyChanged(()=>this.NTOC);
				this.RaisePropertyChanged(()=>this.NTOCDesc);
				this.RaisePropertyChanged(()=>this.IsBadNTOC);
			}
		}
		#endregion

		#region Property NTOCDesc

		public String NTOCDesc
		{
			get
			{
				return (this.NTOCCode == null) ? String.Empty : this.NTOCCode.Name;
			}
		}
		#endregion

		#region Property IsBadNTOC

		/// <summary>
		/// True only when text has been entered but no collection item matches it; empty text with
		/// no item does not count as bad.
		/// </summary>
		public Boolean IsBadNTOC
		{
			get
			{
				return (this.NTOCCode == null && !String.IsNullOrEmpty(this.NTOC));
			}
		}
		#endregion

		#region Methode FindNTOC()
		/// <summary>
		/// Открытие окна поиска для выбора NTOC
		/// </summary>
		private void FindNTOC()
		{
			// The three parameters carry the collection type as its integer in string form, the
			// current NTOC text, and the ВыбиратьОбъект flag set to true.
			RNamedNullableValueListBase parameters = new RNamedNullableValueList();

			RNamedNullableValue parameter
				= new RNamedNullableValue("CTYP_T81", new StringWrapper(((int)RUserCollectionTypes.StaffCodeInfo).ToString()));
			parameters.Add(parameter);
			parameter
				= new RNamedNullableValue("CSTK_T81", new StringWrapper(this.NTOC));
			parameters.Add(parameter);
			parameter
				= new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
			parameters.Add(parameter);

			ITypicalOperation operation
				= RTypicalOperation.GetOperation(TypicalOperationSystemName.NTOCSelector);
			//Запускаем мастер
			activity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
			// Subscribing before Start puts the handler in place however soon the activity
			// terminates; the parent form stays disabled until FindNTOCActivity_Terminated
			// re-enables it.
			activity.Terminated += new TerminateEventHandler(FindNTOCActivity_Terminated);
			this.IsParentFormDisable = true;
			activity.Start(operation, parameters);
		}

		#endregion

		#region EventHandler FindNTOCActivity_Terminated()

		private void FindNTOCActivity_Terminated(IActivity sender)
		{
			// Unsubscribing first makes the handler run once for this activity; the finally block
			// re-enables the parent form even when the result cast or the lookup throws.
			activity.Terminated -= FindNTOCActivity_Terminated;
			try
			{
				if (sender.Result.Status == ActivityResultStatus.Ok)
				{
					var res = (IBankOperationResult)sender.Result.ResultObject;
					// Convert.ToString turns a null Value into an empty string, so an Ok result
					// without a value changes nothing.
					String ntoc = Convert.ToString(res.Value);
					if (!String.IsNullOrEmpty(ntoc))
					{
						this.SetSelectedNTOC(ntoc);
					}
				}
			}
			finally
			{
				this.EnableParentForm();
			}
		}

		#endregion

		#region Delegate EnableParentForm()
		public delegate void VoidHandler();
		private void EnableParentForm()
		{
			// Terminated may be raised off the UI thread, so in that case the flag is set through
			// a synchronous Dispatcher.Invoke.
			if (this.CheckAccess())
			{
				this.IsParentFormDisable = false;
			}
			else
			{
				VoidHandler d = new VoidHandler(EnableParentForm_);
				this.Dispatcher.Invoke(DispatcherPriority.Normal, d);
			}
		}

		private void EnableParentForm_()
		{
			this.IsParentFormDisable = false;
		}
		#endregion

		#region Methode SetSelectedNTOC()
		public delegate void SetSelectedObjectHandler(String ntoc);
		private void SetSelectedNTOC(String ntoc)
		{
			if (this.CheckAccess())
			{
				// The picked id is resolved to its item's StringID and passed through the NTOC
				// setter, which looks it up again, sets NTOCCode and raises the notifications; the
				// else branch sends the same call to the UI thread.
				this.NTOC = RUserCollectionPull
					.GetUserCollection(RUserCollectionTypes.StaffCodeInfo)
					.FindByID(ntoc).StringID;
			}
			else
			{
				SetSelectedObjectHandler d = new SetSelectedObjectHandler(SetSelectedNTOC);
				this.Dispatcher.Invoke(DispatcherPriority.Normal, d, ntoc);
			}
		}
		#endregion

		#region PropertyUpdated()

		static void NTOCCodePropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The cast guards against other owners; the cache is overwritten with the new item's
			// StringID, or with an empty string for null.
			NTOCSelectorView view = d as NTOCSelectorView;
			if (view != null)
			{
				view.sNTOC = (view.NTOCCode != null) ? view.NTOCCode.StringID : string.Empty;
				view.RaisePropertyChanged(()=> view.NTOC);
				view.RaisePropertyChanged(()=> view.NTOCDesc);
				view.RaisePropertyChanged(()=> view.IsBadNTOC);
			}
		}
		#endregion

		#region Methodes

		#region FindNTOCCommand
		public ICommand FindNTOCCommand
		{
			get
			{
				// A new command object is returned on each read, and every execution opens a new
				// search.
				return new RDelegateCommand(
					() => FindNTOC()
					);
			}
		} 
		#endregion
		#endregion


	}
}
