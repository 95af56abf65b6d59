/*
 * Provides a WPF user control that edits one account-type element, passed in through the Element
 * dependency property, and exposes computed, bindable flags and lists for its fields. When Element
 * is replaced, the change callback moves this control's PropertyChanged subscription from the old
 * element to the new one and re-raises notifications for the computed properties. Later changes on
 * the element are routed through ElemOnPropertyChanged to the computed properties that depend on
 * them. The IsReadOnlyMode and ListMBST callbacks likewise re-raise the enable flags and the
 * filtered object-type list. A command opens a metric view activity, and typical-operation
 * properties supply operations together with freshly built parameter lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.AccountPlan.Applications.ViewModels;
using QUARATOR.AccountPlan.Models;
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Core.Select;
using QUARATOR.Interfaces;
using QUARATOR.Translation;
using QUARATOR.Unity.Core;

namespace QUARATOR.AccountPlan.DALDAVEL.Controls
{
	/// <summary>
	/// Логика взаимодействия для AcgnCommonControl.xaml
	/// </summary>
	public partial class AcgnCommonControl : UserControl, INotifyPropertyChanged, IDataErrorInfo
	{
		#region DependencyProperties

		/// <summary>
		/// Every computed property reads Element, and the callback rewires the element subscription
		/// whenever Element changes; the default is null.
		/// </summary>
		public static readonly DependencyProperty ElementProperty =
			DependencyProperty.Register("Element", typeof (RAccountType), typeof (AcgnCommonControl),
			                            new PropertyMetadata(null, ElementPropertyChangedCallback));

		public static readonly DependencyProperty IsDebugModeProperty =
			DependencyProperty.Register("IsDebugMode", typeof (bool), typeof (AcgnCommonControl), new PropertyMetadata(false));

		/// <summary>
		/// Defaults to true, so every edit flag stays false until the host clears it; the callback
		/// re-raises the enable flags.
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyModeProperty =
			DependencyProperty.Register("IsReadOnlyMode", typeof (bool), typeof (AcgnCommonControl), new PropertyMetadata(true, PropertyChangedCallback));

		/// <summary>
		/// The callback fires only when a different list is assigned, so adding IDs to the current
		/// list does not re-notify MbstCollection.
		/// </summary>
		public static readonly DependencyProperty ListMBSTProperty =
			DependencyProperty.Register("ListMBST", typeof (List<long>), typeof (AcgnCommonControl), new PropertyMetadata(new List<long>(), ListMBSTPropertyChangedCallback));

		public static readonly DependencyProperty IsSelectedMbstTypeProperty =
			DependencyProperty.Register("IsSelectedMbstType", typeof (bool), typeof (AcgnCommonControl), new PropertyMetadata(false));

		/// <summary>
		/// Элемент Плана счетов с типом "Бухгалтерский счет"
		/// </summary>
		public RAccountType Element
		{
			get { return (RAccountType) GetValue(ElementProperty); }
			set { SetValue(ElementProperty, value); }
		}

		public bool IsDebugMode
		{
			get { return (bool) GetValue(IsDebugModeProperty); }
			set { SetValue(IsDebugModeProperty, value); }
		}

		public bool IsReadOnlyMode
		{
			get { return (bool) GetValue(IsReadOnlyModeProperty); }
			set { SetValue(IsReadOnlyModeProperty, value); }
		}

		public List<long> ListMBST
		{
			get { return (List<long>) GetValue(ListMBSTProperty); }
			set { SetValue(ListMBSTProperty, value); }
		}

		public bool IsSelectedMbstType
		{
			get { return (bool) GetValue(IsSelectedMbstTypeProperty); }
			set { SetValue(IsSelectedMbstTypeProperty, value); }
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Broken rules

		/// <summary>
		/// Текст ошибки в объекте см. IDataErrorInfo
		/// </summary>
		public string Error
		{
			// The object-level error is always empty; validation is done per property through the
			// indexer.
			get { return ""; }
		}

		/// <summary>
		/// Текст ошибки в свойстве columnName объекта см. IDataErrorInfo
		/// </summary>
		/// <param name="columnName">имя свойства</param>
		/// <returns>пустая строка или текст ошибки</returns>
		public string this[string columnName]
		{
			get
			{
				var result = String.Empty;

				// Only SelectedMBST is validated, and any other name yields an empty string,
				// meaning no error. Example: a set Element with MemberType 0 gives the message,
				// while a null Element gives no error.
				switch (columnName)
				{
						// Тип объекта
					case "SelectedMBST":
						if ((Element != null) && (Element.MemberType <= 0))
							result = "Необходимо задать 'Тип объекта учёта'.";
						break;
				}

				return result;
			}
		}

		#endregion

		/// <summary>
		/// Holds the full list of object types; MbstCollection narrows it by ListMBST.
		/// </summary>
		private StdObjectWithAccountCollection _mbstCollection = new StdObjectWithAccountCollection();
		private bool _IsSaldoEnable;
		/// <summary>
		/// Caches the balance account looked up for Element.BalanceAccountNumber, so the cache
		/// stays valid while its Name equals that number.
		/// </summary>
		private RAccountingPlanAccount _balanceAccount;
		private StdObjectWithAccount _selectedMBST;
		/// <summary>
		/// Loaded on the first ParentAccountTypeCollection read that has an Element, and loaded
		/// again on any read while it is still empty.
		/// </summary>
		private RAccountTypeCollection _accountTypeCollection;

		/// <summary>
		/// Resolved once on first read; the parameter fields, by contrast, are rebuilt on every
		/// read.
		/// </summary>
		private ITypicalOperation _getSecondAccountTypicalOperation;
		private RNamedNullableValueListBase _getSecondAccountTypicalOperationParameters;

		private ITypicalOperation _getMetricTypicalOperation;
		private RNamedNullableValueListBase _getMetricTypicalOperationParameters;
		/// <summary>
		/// Holds the activity that was last started, so it can be terminated before the next one
		/// starts.
		/// </summary>
		private IMetricViewActivity _metricActivity;

		#region Constructors

		public AcgnCommonControl()
		{
			InitializeComponent();
		}

		#endregion

		#region Events

		/// <summary>
		/// The old element is unsubscribed first; otherwise it would keep calling
		/// ElemOnPropertyChanged on this control after being replaced.
		/// </summary>
		private static void ElementPropertyChangedCallback(DependencyObject dependencyObject,
		                                                   DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			var control = dependencyObject as AcgnCommonControl;
			if (control != null)
			{
				if (dependencyPropertyChangedEventArgs.OldValue != null)
				{
					var oldAccPlan = dependencyPropertyChangedEventArgs.OldValue as RAccountType;
					oldAccPlan.PropertyChanged -= control.ElemOnPropertyChanged;
				}

				if (dependencyPropertyChangedEventArgs.NewValue != null)
				{
					var newAccPlan = dependencyPropertyChangedEventArgs.NewValue as RAccountType;
					newAccPlan.PropertyChanged += control.ElemOnPropertyChanged;
					var newMBST = new StdObjectWithAccount(Convert.ToInt32(newAccPlan.MemberType));
				}

				// Raised even when the new value is null, so bindings re-read the computed
				// properties and fall back to their element-less defaults.
				control.OnPropertyChanged("VisibleCanCash");
				control.OnPropertyChanged("IsSaldoEnable");
				control.OnPropertyChanged("IsValidateResiduesEnable");
				control.OnPropertyChanged("IsOpenAutoEnable");
				control.OnPropertyChanged("IsOpenAlterEnable");
				control.OnPropertyChanged("Cathegory");
				control.OnPropertyChanged("ParentAccountTypeCollection");
				control.OnPropertyChanged("BalanceAccount");
				control.OnPropertyChanged("IsEnableBalanceAccount");
				control.OnPropertyChanged("BalanceAccountPattern");
				control.OnPropertyChanged("SelectedMBST");
			}
		}

		/// <summary>
		/// Maps element property names to the computed properties that read them, and ignores any
		/// other name. Example: a MemberType change refreshes the visibility, the enable flags, the
		/// parent list and the selected type.
		/// </summary>
		private void ElemOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			switch ((propertyChangedEventArgs.PropertyName))
			{
				case "IsKeepBilling":
					OnPropertyChanged("IsSaldoEnable");
					OnPropertyChanged("IsValidateResiduesEnable");
					break;
				case "MemberType":
					OnPropertyChanged("VisibleCanCash");
					OnPropertyChanged("IsSaldoEnable");
					OnPropertyChanged("IsValidateResiduesEnable");
					OnPropertyChanged("ParentAccountTypeCollection");
					OnPropertyChanged("IsOpenAutoEnable");
					OnPropertyChanged("IsOpenAlterEnable");
					OnPropertyChanged("SelectedMBST");
					break;
				case "BalanceAccountNumber":
					OnPropertyChanged("IsOpenAutoEnable");
					OnPropertyChanged("BalanceAccount");
					OnPropertyChanged("BalanceAccountPattern");
					break;
				case "IdCathegory":
					OnPropertyChanged("Cathegory");
					break;
				case "IsSaldo":
					OnPropertyChanged("IsValidateResiduesEnable");
					OnPropertyChanged("IsEnableBalanceAccount");
					break;
			}
		}

		/// <summary>
		/// Registered for IsReadOnlyMode, so it re-raises only the flags that start from
		/// !IsReadOnlyMode.
		/// </summary>
		private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var control = dependencyObject as AcgnCommonControl;
			if (control != null)
			{
				control.OnPropertyChanged("IsSaldoEnable");
				control.OnPropertyChanged("IsValidateResiduesEnable");
				control.OnPropertyChanged("IsOpenAutoEnable");
				control.OnPropertyChanged("IsOpenAlterEnable");
				control.OnPropertyChanged("IsEnableBalanceAccount");
			}
		}

		private static void ListMBSTPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var control = dependencyObject as AcgnCommonControl;
			if (control != null)
			{
				control.OnPropertyChanged("MbstCollection");
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Visible only for the listed MemberType codes, and collapsed when Element is null.
		/// Example: 131 gives Visible, while 101 gives Collapsed.
		/// </summary>
		public Visibility VisibleCanCash
		{
			get
			{
				var result = Visibility.Collapsed;

				if (Element != null)
				{
					switch (Convert.ToInt32(Element.MemberType))
					{
						case 100:
						case 110:
						case 120:
						case 130:
						case 131:
						case 132:
						case 133:
						case 135:
						case 136:
						case 138:
							result = Visibility.Visible;
							break;
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Флаг возможности редактирования 'Сохраняется остаток'
		/// </summary>
		public bool IsSaldoEnable
		{
			// Read-only mode gives false. In edit mode with no Element, the result stays true.
			// Otherwise MemberType 300 gives false, and any other type gives the element's
			// IsKeepBilling.
			get
			{
				bool result = !IsReadOnlyMode;
				if (result && (Element != null))
				{
					result = Element.MemberType != 300;
					if (result)
					{
						result = Element.IsKeepBilling;
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Флаг возможности редактирования 'Валидировать остаток'
		/// </summary>
		public bool IsValidateResiduesEnable
		{
			// Depends on IsKeepBilling, IsSaldo, MemberType and read-only mode, which matches the
			// notifications raised for it.
			get { return IsSaldoEnable && (Element != null) && (Element.IsSaldo); }
		}

		/// <summary>
		/// Возвращает флаг возможности редактирования 'Открывать авто' в зависимости от вида БС
		/// </summary>
		public bool IsOpenAutoEnable
		{
			// The listed codes and 200 need a non-empty BalanceAccountNumber, 101 and 109 are
			// always editable, 300 never is, and other codes keep true. Example: MemberType 110
			// with an empty number gives false.
			get
			{
				bool result = !IsReadOnlyMode;
				if (result && (Element != null))
				{
					switch (Convert.ToInt32(Element.MemberType))
					{
						case 100:
						case 110:
						case 120:
						case 130:
						case 131:
						case 132:
						case 133:
						case 135:
						case 136:
						case 138:
						case 200:
							result = !string.IsNullOrEmpty(Element.BalanceAccountNumber);
							break;
						case 101:
						case 109:
							result = true;
							break;
						case 300:
							result = false;
							break;
					}

					// Reading the getter has a side effect: whenever the flag is false, it clears
					// Element.OpenAuto. This runs only in edit mode with an Element, so read-only
					// mode leaves OpenAuto untouched.
					if (!result)
					{
						Element.OpenAuto = false;
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Флаг возможности редактирования 'Открывать из альтернативного ПС'
		/// </summary>
		public bool IsOpenAlterEnable
		{
			get
			{
				// Only MemberType 101 is editable; with no Element, the flag simply mirrors edit
				// mode.
				bool result = !IsReadOnlyMode;
				if (result && (Element != null))
				{
					switch (Convert.ToInt32(Element.MemberType))
					{
						case 101:
							result = true;
							break;
						default:
							result = false;
							break;
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Флаг возможности редактирования 'Бухгалтерский счет баланса'
		/// </summary>
		public bool IsEnableBalanceAccount
		{
			get
			{
				return (!IsReadOnlyMode) && (Element != null);
			}
		}

		/// <summary>
		/// Возвращает или задает категорию
		/// </summary>
		public RStandardCollectionItem Cathegory
		{
			get
			{
				// With no Element, category ID 0 is looked up.
				var cathegoryID = 0;
				if (Element != null)
				{
					cathegoryID = Convert.ToInt32(Element.IdCathegory);
				}

				return CathegoryCollection.FindByID(cathegoryID);
			}
			set
			{
				Element.IdCathegory = value.ID;
			}
		}

		/// <summary>
		/// Возвращает или задает "Бухгалтерский счет баланса"
		/// </summary>
		public RAccountingPlanAccount BalanceAccount
		{
			get
			{
				// The lookup through GetIIAccountFromNumber runs only when the cache is empty or
				// its Name differs from the number. Example: a number that changes from "A" to "B"
				// mismatches the cached "A" and triggers a lookup.
				if ((Element == null) || string.IsNullOrEmpty(Element.BalanceAccountNumber))
				{
					_balanceAccount = null;
				}
				else
				{
					if ((_balanceAccount == null) || _balanceAccount.Name != Element.BalanceAccountNumber)
					{
						var number = Element.BalanceAccountNumber;
						_balanceAccount = RAccountingPlanAccount.GetIIAccountFromNumber(number);
					}
				}

				return _balanceAccount;
			}
			set
			{
				// Writes the account Name, or an empty string for null, back into
				// BalanceAccountNumber, so the getter's cache check matches without another
				// lookup. With no Element, only the cache is cleared.
				if (_balanceAccount != value)
				{
					if (Element == null)
					{
						_balanceAccount = null;
						return;
					}

					_balanceAccount = value;
					if (_balanceAccount == null)
					{
						Element.BalanceAccountNumber = string.Empty;
					}
					else
					{
						Element.BalanceAccountNumber = _balanceAccount.Name;
					}
				}
			}
		}

		/// <summary>
		/// Возвращает или задает шаблон бухгалтерского счета баланса
		/// </summary>
		public string BalanceAccountPattern
		{
			get
			{
				// Goes through the BalanceAccount getter, which may perform the lookup, and
				// returns empty when no account is found.
				if (BalanceAccount != null)
				{
					return BalanceAccount.AccountNodeNumberPattern;
				}

				return string.Empty;
			}
		}

		public StdObjectWithAccount SelectedMBST
		{
			get
			{
				// Returns the entry in the filtered collection whose ID equals MemberType. It
				// returns null when there is no Element, the collection is empty, or the type is
				// filtered out by ListMBST.
				if ((Element != null) && (MbstCollection != null) && (MbstCollection.Count > 0))
				{
					var mbst = (int) Element.MemberType;
					return MbstCollection.FirstOrDefault(itm => itm.ID == mbst);
				}

				return null;
			}
			set
			{
				if (Element != null)
				{
					// Clearing the selection sets MemberType to 0, which the indexer then reports
					// as an error; the ID comparison below skips writes that would change nothing.
					if (value == null)
					{
						Element.MemberType = 0;
						return;
					}

					if (Element.MemberType != value.ID)
					{
						Element.MemberType = value.ID;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Коллекция видов категорий бухгалтерских счетов
		/// </summary>
		public static RStandardCollection CathegoryCollection
		{
			// Static and shared by all instances; it is fetched from the pool on every read.
			get { return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AccountCategory); }
		}

		/// <summary>
		/// Коллекция родительских бухгалтерских счетов
		/// </summary>
		public List<IAccountType> ParentAccountTypeCollection
		{
			// RAccountType.Empty is always first, so the list offers a no-parent entry even when
			// Element is null.
			get
			{
				var parentAccountTypes = new List<IAccountType>();
				parentAccountTypes.Add(RAccountType.Empty);
				if (Element != null)
				{
					if ((_accountTypeCollection == null) || (_accountTypeCollection.Count < 1))
					{
						_accountTypeCollection = new RAccountTypeCollection();
						_accountTypeCollection.Load();
					}

					// Keeps types with the same MemberType and an ID up to 100, excluding the
					// element itself. Example: for Element ID 5 of type 110, this yields type-110
					// entries with IDs 1 to 100 other than 5.
					var collection = _accountTypeCollection.Where(itm => itm.MemberType == Element.MemberType && itm.ID <= 100 && itm.ID != Element.ID);
					parentAccountTypes.AddRange(collection);
				}

				return parentAccountTypes;
			}
		}

		/// <summary>
		/// Коллекция видов объектов учёта
		/// </summary>
		public List<StdObjectWithAccount> MbstCollection
		{
			get
			{
				// A non-empty ListMBST gives a new filtered list on each read, while a null or
				// empty ListMBST returns the full list instance itself.
				if ((ListMBST != null) && (ListMBST.Count > 0))
				{
					return _mbstCollection.Where(itm => ListMBST.Contains(itm.ID)).ToList();
				}

				return _mbstCollection;
			}
		}

		public ITypicalOperation GetSecondAccountTypicalOperation
		{
			get
			{
				if (_getSecondAccountTypicalOperation == null)
				{
					_getSecondAccountTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.secSelectClientBankAccount2);
				}

				return _getSecondAccountTypicalOperation;
			}
		}

		/// <summary>
		/// Builds a new one-entry list on every read, with the flag set to true.
		/// </summary>
		public RNamedNullableValueListBase GetSecondAccountTypicalOperationParameters
		{
			get
			{
				_getSecondAccountTypicalOperationParameters = new RNamedNullableValueList();
				var param = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
				_getSecondAccountTypicalOperationParameters.Add(param);

				return _getSecondAccountTypicalOperationParameters;
			}
		}

		public ITypicalOperation GetMetricTypicalOperation
		{
			get
			{
				if (_getMetricTypicalOperation == null)
				{
					_getMetricTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.ViewMetric); // "ViewMetric"
				}

				return _getMetricTypicalOperation;
			}
		}

		/// <summary>
		/// Builds a new list on every read holding three entries: the formatted report-parameter
		/// string, a false filter flag and a numeric selection value of 1.
		/// </summary>
		public RNamedNullableValueListBase GetMetricTypicalOperationParameters
		{
			get
			{
				_getMetricTypicalOperationParameters = new RNamedNullableValueList();
				var param = new RNamedNullableValue("ПараметрыОтчета", new StringWrapper(string.Format(@"Тип метрики={0}^Hidden", 921)));
				_getMetricTypicalOperationParameters.Add(param);

				param = new RNamedNullableValue("ПоказыватьФильтр", new BoolWrapper(false));
				_getMetricTypicalOperationParameters.Add(param);

				param = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1));
				_getMetricTypicalOperationParameters.Add(param);

				return _getMetricTypicalOperationParameters;
			}
		}

		/// <summary>
		/// Returns a new command on each read; it can execute only when Element has a Metric.
		/// </summary>
		public ICommand ViewMetricCommand
		{
			get
			{
				return new RDelegateCommand(ViewMetricExecute, CanViewMetricExecute);
			}
		}

		private bool CanViewMetricExecute()
		{
			return (Element != null) && (Element.Metric != null);
		}

		/// <summary>
		/// Terminates the previous activity so this control drives one metric view at a time, then
		/// resolves a fresh activity, passes the metric ID and starts it with empty parameters. It
		/// relies on CanViewMetricExecute having already checked Element.Metric.
		/// </summary>
		private void ViewMetricExecute()
		{
			if (_metricActivity != null)
			{
				_metricActivity.Terminate();
			}
			_metricActivity = ServiceLocator.Instance.Resolve<IMetricViewActivity>();

			var param = new ActivityParameters();
			_metricActivity.IdViewMetric = Element.Metric.ID;
			_metricActivity.Start(param);
		}

		protected void OnPropertyChanged(string name)
		{
			// Copying to a local keeps the null check and the call on the same delegate, even if a
			// handler is removed in between.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
