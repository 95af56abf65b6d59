/*
 * Shows the card-file documents of one account and controls which accept actions the user may
 * start on them. The constructor reads the operating date, the account and a day-count threshold
 * from CardFileAcceptActivity. The threshold goes into a static field that
 * PayRequestAcceptEndDateMultiValueConverter also reads, so the converter only sees a real
 * threshold after a view model has been built. The CardFile list is loaded lazily from a report.
 * The context menu is filtered by date, by account restriction and by the selected document.
 * Incoming events reload the list, the account or the account's rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.CoreActivities.Document.Activities;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.ViewModel.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Collection;
using System.Windows.Data;
using System.Globalization;
using System.Collections.ObjectModel;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// Модель представления для формы "Список дебетовых документов"
	/// </summary>
	public class CardFileAcceptViewModel : ContextMenuViewModel
	{
		private DateTime operDate;
		private decimal m_AccountID;
		private RAccount m_Account;
		private RCardFile m_CardFile;
		private RCardFileDocument m_CurrentCardFile;
		private IList<RCardFileDocument> m_CurrentCardFileDocuments;
		private string m_Flag = "1";
		public static decimal WarningAcceptEnabledDateDayCount;

		/// <summary>
		/// Конструктор формы
		/// </summary>
		/// <param name="activity"></param>
		public CardFileAcceptViewModel(IActivity activity)
			: base(
		   activity)
		{
			CardFileAcceptActivity act = (CardFileAcceptActivity)activity;

			// If the activity's OperDate holds no value, the environment's current operating date
			// is used, and the context menu then stays enabled.
			operDate = act.OperDate.Value.GetValueOrDefault(REnvironment.Current.OperDate);

			// This field is static, so the last view model built sets it for every instance and
			// for the converter. A missing parameter or value becomes -1, so the converter's
			// "dayCount < threshold" test fails for every non-negative day count.
			WarningAcceptEnabledDateDayCount = act.WarningAcceptEnabledDateDayCount == null || null == act.WarningAcceptEnabledDateDayCount.Value ? -1 : act.WarningAcceptEnabledDateDayCount.Value.Value;

			// Without an account ID, m_AccountID stays zero, m_Account stays null and Title is not
			// set.
			if (act != null && act.AccountID != null && act.AccountID.Value != null)
			{
				m_AccountID = act.AccountID.Value.Value;
				m_Account = RBusinessObjectFactory.Current.GetObject(m_AccountID, typeof(RAccount)) as RAccount;
				Title = "Картотека 1 по счету № " + m_Account.Name;
			}
			ErrorCollection.Clear();
		}

		/// <summary>
		/// Коллекция дебетовых документов, выбранных счетом
		/// </summary>
		public RCardFile CardFile
		{
			get
			{
				// The list is built and loaded on the first read only, and later reads reuse it
				// until the setter replaces it. The ACC and U01STAT parameters must be added
				// before Load runs.
				if (m_CardFile == null)
				{
					m_CardFile =
						new RCardFile(m_AccountID, m_Flag, CydaLixReport.GetReport("CardFile1DocumentsList"));
					m_CardFile.Parameters["ACC"].Values.Add(m_AccountID);
					m_CardFile.Parameters["U01STAT"].Values.Add(1L);
					m_CardFile.Load();
				}
				return m_CardFile;
			}
			set
			{
				// The setter assigns the value without raising PropertyChanged.
				m_CardFile = value;
			}
		}

		public IList<RCardFileDocument> CurrentCardFileDocuments
		{
			get
			{
				return m_CurrentCardFileDocuments;
			}
			set
			{
				m_CurrentCardFileDocuments = value;
				RaisePropertyChanged(() => CurrentCardFileDocuments);
			}
		}

		/// <summary>
		/// Выбранный в списке объект дебетового документа
		/// </summary>
		public RCardFileDocument CurrentCardFile
		{
			get
			{
				return m_CurrentCardFile;
			}
			set
			{
				// Clears CurrentPayDocument on the document being deselected, so it does not keep
				// its pay-document choice after the selection moves.
				if (m_CurrentCardFile != null)
				{
					m_CurrentCardFile.CurrentPayDocument = null;
				}
				m_CurrentCardFile = value;
				RaisePropertyChanged(() => CurrentCardFile);
			}
		}

		/// <summary>
		/// Счет в дебетовом дкоументе
		/// </summary>
		public RAccount Account
		{
			get
			{
				return m_Account;
			}
			set
			{
				m_Account = value;
				RaisePropertyChanged(() => Account);
			}
		}

		public decimal? AccountRestAmount
		{
			get
			{
				// Computed again on every read from the Second rest type at this view model's
				// operDate; nothing is cached.
				return Account.AccountRest(AccountRestTypes.Second, operDate).Amount;
			}
			set
			{
				// The assigned value is ignored and only PropertyChanged is raised, so assigning
				// the property to itself makes bindings re-read a freshly computed rest.
				RaisePropertyChanged(() => AccountRestAmount);
			}
		}

		/// <summary>
		/// Обработчик команды закрытия формы
		/// </summary>
		public ICommand СloseFormCommand
		{
			get
			{
				// Each read of the property creates a new command instance.
				return new RDelegateCommand(() =>
												{
													closeForm();
												});
			}
		}

		/// <summary>
		/// Формирование контекстного меню формы
		/// </summary>
		/// <returns></returns>
		protected override System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> GetBusinessObjectTransitionsContextMenuItems()
		{
			ObservableCollection<IViewModelMenuItem> contextMenuItems = new ObservableCollection<IViewModelMenuItem>();

			// The menu is empty when the form's date differs from the environment's current
			// operating date or when the account has restrictions.
			if (this.operDate != REnvironment.Current.OperDate)
			{
				contextMenuItems.Clear();
				return contextMenuItems;
			}

			if (Account.IsAccountRestrictionExists)
			{
				contextMenuItems.Clear();
				return contextMenuItems;
			}

			// The base items are copied and then unwanted ones are removed by exact header text,
			// including one whose header is empty. Only the first item matching each header is
			// removed.
			contextMenuItems.AddRange(base.GetBusinessObjectTransitionsContextMenuItems());

			IViewModelMenuItem mi = contextMenuItems.FirstOrDefault(cur => cur.Header == "Редактирование");
			if (mi != null)
			{
				contextMenuItems.Remove(mi);
			}

			mi = contextMenuItems.FirstOrDefault(cur => cur.Header == "Просмотр");
			if (mi != null)
			{
				contextMenuItems.Remove(mi);
			}
			mi = contextMenuItems.FirstOrDefault(cur => cur.Header == "Удалить");
			if (mi != null)
			{
				contextMenuItems.Remove(mi);
			}
			mi = contextMenuItems.FirstOrDefault(cur => cur.Header == "");
			if (mi != null)
			{
				contextMenuItems.Remove(mi);
			}
			mi = contextMenuItems.FirstOrDefault(cur => cur.Header == "Платежный ордер");
			if (mi != null)
			{
				contextMenuItems.Remove(mi);
			}
			mi = contextMenuItems.FirstOrDefault(cur => cur.Header == "Дебетовое платежное поручение");
			if (mi != null)
			{
				contextMenuItems.Remove(mi);
			}
			if (CurrentCardFile != null)
			{
				// Accept and partial accept are removed when OPDT minus RETD is zero or more days.
				// For example, OPDT on the 10th and RETD on the 10th give 0 days, so both are
				// removed; RETD on the 11th gives -1, so both stay.
				if (CurrentCardFile.Document.RETD != null && CurrentCardFile.Document.RETD != null && (ScriptState.OPDT - CurrentCardFile.Document.RETD).Value.Days >= 0)
				{
					mi = contextMenuItems.FirstOrDefault(cur => cur.Header == "Операции с выбранными объектами");
					if (mi != null)
					{
						IViewModelMenuItem acceptItem = mi.ChildrenItems.FirstOrDefault(cur => cur.Header == "Акцепт");
						if (acceptItem != null)
						{
							mi.ChildrenItems.Remove(acceptItem);
						}
						acceptItem = mi.ChildrenItems.FirstOrDefault(cur => cur.Header == "Частичный акцепт");
						if (acceptItem != null)
						{
							mi.ChildrenItems.Remove(acceptItem);
						}
					}
				}
			}

			return contextMenuItems;
		}

		/// <summary>
		/// Инициализация и получение параметров для вызываемой при создании операции
		/// </summary>
		/// <returns></returns>
		protected override ActivityParameters InitializeParametersForExecutingConstructorChildOperation()
		{
			ActivityParameters parameters = new ActivityParameters();
			// Параметр необходимости вызова диалогового окна
			RNamedNullableValue parameter = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
			parameters.Add(parameter);
			// Счет
			parameter = new RNamedNullableValue("DebitAccountID", new NumberWrapper(m_AccountID));
			parameters.Add(parameter);
			// Заголовок отчета
			parameter = new RNamedNullableValue("ReportTitle", new StringWrapper("Документы для постановки на картотеку по счету №" + m_Account.Name));
			parameters.Add(parameter);
			return parameters;
		}

		/// <summary>
		/// Инициализация и получение параметров для вызываемой операции формы
		/// </summary>
		/// <returns></returns>
		protected override ActivityParameters InitializeParametersForExecutingChildOperation()
		{
			ActivityParameters parameters = new ActivityParameters();
			// Only the accept transitions get parameters, and they are all read from
			// CurrentCardFile, so a document must be selected. Any other transition gets an empty
			// parameter set.
			if (m_currentTransition == "Частичный акцепт" || m_currentTransition == "Акцепт")
			{
				// Идентификатор выбранной запроса
				RNamedNullableValue parameter = new RNamedNullableValue("SEID", new NumberWrapper(CurrentCardFile.ID));
				parameters.Add(parameter);
				// Тип выбранной запроса
				parameter = new RNamedNullableValue("TYPE", new NumberWrapper(CurrentCardFile.Document.TypeID));
				parameters.Add(parameter);
				// Идентификатор договора получателя дебетового документа
				parameter = new RNamedNullableValue("AGID", new NumberWrapper(CurrentCardFile.Document.Payer.AgreeID));
				parameters.Add(parameter);
				// Тип договора получателя дебетового документа(Тип - ЭПС)
				parameter = new RNamedNullableValue("AGTP", new NumberWrapper(109));
				parameters.Add(parameter);
			}
			return parameters;
		}

		/// <summary>
		/// Обработчик события нажатия в контекстном меню формы
		/// </summary>
		/// <param name="e"></param>
		protected override void ContextMenuOnEvent(IEvent e)
		{
			// For type 790 events, each object is reloaded and then handled according to its Flag
			// value.
			if ((long)e.ObjectType == 790L)
			{
				RCardFileDocument ocard;
				RBaseExternalPayment pay;
				foreach (IEventObject eobj in e.Objects)
				{
					ocard = RBusinessObjectFactory.Current.GetObject(eobj.ObjectID, typeof(RCardFileDocument)) as RCardFileDocument;
					ocard.Load();
					if (ocard.Flag == "1")
					{
						// The payment is fetched with the same ID as the card-file document.
						pay = RBusinessObjectFactory.Current.GetObject(ocard.ID, typeof(RBaseExternalPayment)) as RBaseExternalPayment;
						// The list, the account and the displayed rest are refreshed only when the
						// payment's payer account equals this account's name.
						if (pay.Payer.Acc == Account.Name)
						{
							CardFile.Load();
							CardFile = CardFile;
							Account.Load();
							// Assigning the property to itself raises PropertyChanged, so the rest
							// is recomputed from the reloaded account.
							AccountRestAmount = AccountRestAmount;
						}
					}
					// A Flag "2" document is removed only when an item with its ID is already in
					// the list.
					if (ocard.Flag == "2" && CardFile.FirstOrDefault(cur => cur.ID == ocard.ID) != null)
					{
						CardFile.Remove(ocard);
					}
				}
			}
			if ((long)e.ObjectType == 894L || (long)e.ObjectType == 804L)//894L-Требование, 804L-Ограничения на Счетах
			{
				CardFile.Load();
				CardFile = CardFile;
			}
			if (e.ObjectType == RObjectStandardTypes.Transaction_RestartedOperationEnd)
			{
				foreach (IEventObject eobj in e.Objects)
				{
					// The account is reloaded only when the event lists this account's ID.
					// Assigning Account to itself then raises PropertyChanged.
					if (eobj.ObjectID == Account.ID)
					{
						Account.Load();
						Account = Account;
					}
				}
			}
		}

		/// <summary>
		/// Закрытие формы
		/// </summary>
		private void closeForm()
		{
			OnCloseCommand();
		}
	}
	/// <summary>
	/// Returns "2" when value[0] is earlier than value[1]. It returns "1" when the whole-day
	/// difference is at least 0 and below WarningAcceptEnabledDateDayCount, and "0" otherwise or
	/// when either input is not a DateTime. For example, with a threshold of 3: a 1-day difference
	/// gives "1", 5 days gives "0" and -1 gives "2".
	/// </summary>
	public class PayRequestAcceptEndDateMultiValueConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		public object Convert(object[] value, System.Type targetType, object parameter, CultureInfo culture)
		{
			decimal dayCount = 0; string result = "0";
			// The value array must hold at least two entries; the is checks alone also reject
			// null.
			if (value[0] != null && value[1] != null && value[0] is DateTime && value[1] is DateTime)
			{
				// TimeSpan.Days counts whole days and drops the fractional part, so a 12-hour
				// difference counts as 0.
				dayCount = ((DateTime)value[0] - (DateTime)value[1]).Days;
				if (dayCount >= 0)
				{
					if (dayCount < CardFileAcceptViewModel.WarningAcceptEnabledDateDayCount)
					{
						result = "1";
					}
				}
				else
				{
					result = "2";
				}
			}
			return result;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			// Returns null, so the converter supports only source-to-target bindings.
			return null;
		}
		#endregion
	}

}
