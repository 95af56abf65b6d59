/*
 * Edits a suspicious-operation report object (ROesSuspectOperation) inside an
 * OesSuspectOperationEditActivity phase, for new, modify, view and delete modes. The Oes property
 * loads the object lazily on first access, and most bound properties read and write straight
 * through Oes.SuspectOperationInfo. Code lists are copied from Oes into observable collections on
 * first access, kept consistent by a change handler, and written back by SynchronizeCodes just
 * before saving in a transaction. OnInitialize may first fill the report from an operational
 * document, then reads the threshold sums that OnValidate uses to raise errors and warnings.
 * Filling from a document either loads a report already stored for that document or builds one
 * through the controller in a transaction that is always rolled back.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Address;
using QUARATOR.Business;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.DataMediator;
using QUARATOR.Core.DataSelector;
using QUARATOR.View.Core;
using QUARATOR.XamlControls.FilterObjectWindow;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.FinancialMonitoring.Oes.Services;
using QUARATOR.Unity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Filters;
using QUARATOR.Business.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
	public class OesSuspectOperationEditViewModel : RBaseEditablePhaseViewModel
	{
		/// <summary>
		/// Threshold that OnValidate compares with the rouble amount for codes other than 4007,
		/// 8001, 9001 and 6001; set in OnInitialize, and 0 when no configuration entry exists.
		/// </summary>
		private decimal mandatoryControlOperationSum;
		/// <summary>
		/// Per-code thresholds for codes 4007, 8001 and 9001, read in OnInitialize the same way as
		/// the sum above and passed to checkMandatoryOperation.
		/// </summary>
		private decimal mandatoryControlOperation4007Sum;
		private decimal mandatoryControlOperation8001Sum;
		private decimal mandatoryControlOperation9001Sum;
		/// <summary>
		/// Records IsHandMade as it was when the Oes getter first loaded the object.
		/// </summary>
		private bool m_SaveIsHandMade;
		private ISuspectOperationController m_SuspectOperationController;
		private ICurrencyManager m_CurrencyManager;
		private ROesSuspectOperation m_Oes;
		/// <summary>
		/// Pool of every code currently chosen as main or additional; SuspectCode_CollectionChanged
		/// adds to it and removes from it.
		/// </summary>
		private ObservableCollection<ISuspectOperationRefCodeBase> m_SuspectCodes;
		private ObservableCollection<ISuspectOperationRefCodeBase> m_MainSuspectCode;
		private ObservableCollection<ISuspectOperationRefCodeBase> m_AdditionalSuspectCodes;
		private ObservableCollection<ISuspectOperationRefCodeBase> m_SuspectCodesForPayer;
		private ObservableCollection<ISuspectOperationRefCodeBase> m_SuspectCodesForPayerRepresentative;
		private ObservableCollection<ISuspectOperationRefCodeBase> m_SuspectCodesForReceiverRepresentative;
		private ObservableCollection<ISuspectOperationRefCodeBase> m_SuspectCodesForReceiver;
		private ObservableCollection<ISuspectOperationRefCodeBase> m_SuspectCodesForChargePerson;
		private ObservableCollection<ISuspectOperationRefCodeBase> m_AdditionalBankCriterias;
		private ObservableCollection<ISuspectOperationRefCodeBase> m_AdditionalUnusualCodes;
		private ICurrencyCollection m_ServicingCurrencies;
		private ICurrencyCollection m_PreciousMetals;
		/// <summary>
		/// Kept in a field so ValidateCommands can raise CanExecuteChanged once the command exists.
		/// </summary>
		private RDelegateCommand m_FillParametersCommand;
		/// <summary>
		/// Reference codes that OnValidate compares with == against the chosen codes.
		/// </summary>
		private readonly ISuspectOperationRefCode suspectCode_4007 = SuspectOperationCodesReference.Code_4007;
		private readonly ISuspectOperationRefCode suspectCode_5003 = SuspectOperationCodesReference.Code_5003;
		private readonly ISuspectOperationRefCode suspectCode_5007 = SuspectOperationCodesReference.Code_5007;
		private readonly ISuspectOperationRefCode suspectCode_6001 = SuspectOperationCodesReference.Code_6001;
		private readonly ISuspectOperationRefCode suspectCode_7001 = SuspectOperationCodesReference.Code_7001;
		private readonly ISuspectOperationRefCode suspectCode_8001 = SuspectOperationCodesReference.Code_8001;
		private readonly ISuspectOperationRefCode suspectCode_9001 = SuspectOperationCodesReference.Code_9001;

		/// <summary>
		/// EditMode comes from the phase activity, so the activity must be an
		/// OesSuspectOperationEditActivity. In NEW mode Oes is assigned before IsWithOperDoc
		/// because that setter writes Oes.IsHandMade, and the lazy getter assigns no object in NEW
		/// mode. An operationID of 0 means no document, so OperationID is left empty.
		/// </summary>
		public OesSuspectOperationEditViewModel(IActivity activity, long operationID) : base(activity)
		{
			EditMode = PhaseActivity.WorkingMode;
			if (EditMode == ViewModelEditMode.NEW)
			{
				Oes = new ROesSuspectOperation(true);
				IsWithOperDoc = true;
				if (operationID != 0)
				{
					OperationID = operationID.ToString();
				}
			}
		}

		/// <summary>
		/// Метод начального заполнения атрибутов при инициализации ViewModel. Выполняется при открытии фазы.
		/// </summary>
		protected override void OnInitialize()
		{
			// A failure while filling from the document replaces the script errors with that
			// exception and terminates the activity; the configuration reads below still run
			// afterwards.
			try
			{
				if (EditMode == ViewModelEditMode.NEW)
				{
					if (!string.IsNullOrEmpty(OperationID))
					{
						FillParametersCommandExecute();
					}
				}
			}
			catch (Exception ex)
			{
				ScriptState.ErrorCollection.Clear();
				ScriptState.ErrorCollection.Add(ex);
				Activity.Terminate();
			}

			// A missing entry yields 0, so with the default the amount checks in OnValidate warn
			// only when the amount is negative. Text that does not parse throws here, outside the
			// try block above.
			readConfigParam(RUserCollectionTypes.SuspectOperation_MandatoryControl_Reserve, out mandatoryControlOperationSum);
			readConfigParam(RUserCollectionTypes.SuspectOperation_MandatoryControl_Code4007, out mandatoryControlOperation4007Sum);
			readConfigParam(RUserCollectionTypes.SuspectOperation_MandatoryControl_Code8001, out mandatoryControlOperation8001Sum);
			readConfigParam(RUserCollectionTypes.SuspectOperation_MandatoryControl_Code9001, out mandatoryControlOperation9001Sum);

			base.OnInitialize();
		}

		/// <summary>
		/// Resolved from the service locator on first use and cached.
		/// </summary>
		private ISuspectOperationController SuspectOperationController
		{
			get
			{
				if (m_SuspectOperationController == null)
				{
					m_SuspectOperationController = ServiceLocator.Instance.Resolve<ISuspectOperationController>();
				}

				return m_SuspectOperationController;
			}
		}

		/// <summary>
		/// Используемый менеджер валют.
		/// </summary>
		protected ICurrencyManager CurrencyManager
		{
			get
			{
				if (m_CurrencyManager == null)
				{
					m_CurrencyManager = ServiceLocator.Instance.Resolve<ICurrencyManager>();
				}

				return m_CurrencyManager;
			}
		}

		/// <summary>
		/// MessageBox.
		/// </summary>
		protected IMessageBoxService MessageBox
		{
			// Resolved again on each access rather than cached.
			get
			{
				return ServiceLocator.Instance.Resolve<IMessageBoxService>();
			}
		}

		/// <summary>
		/// IsEnabled and IsReadOnly are complementary views of IsCanEditObject for binding.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return IsCanEditObject;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return !IsCanEditObject;
			}
		}

		/// <summary>
		/// The delete and OK buttons are mutually exclusive: only DELETE mode shows the delete
		/// button.
		/// </summary>
		public bool IsDeleteButtonVisible
		{
			get { return EditMode == ViewModelEditMode.DELETE; }
		}

		public bool IsOkButtonVisible
		{
			get { return !(EditMode == ViewModelEditMode.DELETE); }
		}

		protected OesSuspectOperationEditActivity PhaseActivity
		{
			get
			{
				// The as cast gives null if the activity has another type.
				return Activity as OesSuspectOperationEditActivity;
			}
		}

		public ROesSuspectOperation Oes
		{
			get
			{
				// Loads once. With exactly one operation document, its primary object must be a
				// suspect-operation report or this throws. MODIFY and DELETE create and Load a
				// fresh object, while VIEW asks the factory for it. The id is stored in the
				// activity so later loads without a document can find it. Without a document,
				// MODIFY and VIEW use that stored OesId.
				if (m_Oes == null)
				{
					if (ScriptState.OperationDocuments.Count == 1)
					{
						// The primary object id is read through the IDraftOperationDocument
						// interface; the type id is read from the document directly.
						decimal primaryObjectId = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
						long primaryObjectTypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

						if (primaryObjectTypeID != (long)RObjectStandardTypes.OesSuspectOperation)
						{
							throw new RGeneralException("Неверный тип объекта в основном элементе: " + primaryObjectTypeID);
						}

						if (EditMode == ViewModelEditMode.DELETE || EditMode == ViewModelEditMode.MODIFY)
						{
							m_Oes = RBusinessObjectFactory.Current.CreateObject(RObjectStandardTypes.OesSuspectOperation) as ROesSuspectOperation;
							m_Oes.ID = primaryObjectId;
							m_Oes.Load();
						}
						else if (EditMode == ViewModelEditMode.VIEW)
						{
							m_Oes = RBusinessObjectFactory.Current.GetObject(primaryObjectId, primaryObjectTypeID) as ROesSuspectOperation;
						}

						((OesSuspectOperationEditActivity)Activity).OesId = primaryObjectId;
					}
					else
					{
						if (EditMode == ViewModelEditMode.MODIFY)
						{
							m_Oes = RBusinessObjectFactory.Current.CreateObject(RObjectStandardTypes.OesSuspectOperation) as ROesSuspectOperation;
							m_Oes.ID = ((OesSuspectOperationEditActivity)Activity).OesId.Value;
							m_Oes.Load();
						}
						else if (EditMode == ViewModelEditMode.VIEW)
						{
							m_Oes = RBusinessObjectFactory.Current.GetObject(((OesSuspectOperationEditActivity)Activity).OesId.Value, RObjectStandardTypes.OesSuspectOperation) as ROesSuspectOperation;
						}
					}

					m_SaveIsHandMade = m_Oes.IsHandMade;
				}

				return m_Oes;
			}

			// The constructor and the fill-from-document paths replace the object; afterwards
			// RefreshAllProperties must clear the collections copied from the old object.
			protected set
			{
				m_Oes = value;
			}
		}

		protected override void OnOkCommand(object param)
		{
			string q = "Сохранить?";
			// Saving starts only after the user confirms with OK; Cancel leaves everything
			// unchanged.
			MessageBoxServiceResult result = MessageBox.Show(q, "Подтверждение операции", MessageBoxServiceButton.OKCancel, MessageBoxServiceImage.Question);

			if (result == MessageBoxServiceResult.OK)
			{
				using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					// Locks the provider object for the whole transaction; CreateOES locks its
					// provider the same way.
					lock (saveProvider)
					{
						try
						{
							// First attempt: synchronize codes, save, commit, then let the base
							// class finish the command.
							saveProvider.BeginTransaction(ScriptState);
							SaveSuspectOperationInfo(saveProvider);
							saveProvider.Commit();
							base.OnOkCommand(param);
						}
						catch (RGeneralException ex)
						{
							// On a business exception the first transaction is rolled back, and
							// ShowErrors reports whether the user may continue; only then is the
							// whole save repeated in a new transaction.
							if (saveProvider.IsTransactionActive)
							{
								saveProvider.Rollback();
							}

							bool saveAllowed = ShowErrors(ex.ErrorCollection);
							if (saveAllowed)
							{
								try
								{
									saveProvider.BeginTransaction(ScriptState);
									SaveSuspectOperationInfo(saveProvider);
									saveProvider.Commit();
									base.OnOkCommand(param);
								}
								catch (RGeneralException iex)
								{
									// In the second attempt, an exception that carries only
									// warnings (its error-only collection is empty) still leads to
									// commit and completion, provided the transaction is still
									// active.
									if (iex.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
									{
										if (saveProvider.IsTransactionActive)
										{
											saveProvider.Rollback();
										}

										ScriptState.ErrorCollection.Add(iex);
										ShowErrors(iex.ErrorCollection);
									}
									else
									{
										if (saveProvider.IsTransactionActive)
										{
											saveProvider.Commit();
											base.OnOkCommand(param);
										}
									}
								}
								catch (Exception oex)
								{
									// Any other failure in the retry is rolled back, recorded in
									// the script errors and shown, and the phase stays open.
									if (saveProvider.IsTransactionActive)
									{
										saveProvider.Rollback();
									}

									ScriptState.ErrorCollection.Add(oex);
									ShowErrors(oex);
								}
							}
						}
						catch (Exception ex)
						{
							// Non-business failures in the first attempt are never retried.
							if (saveProvider.IsTransactionActive)
							{
								saveProvider.Rollback();
							}

							ScriptState.ErrorCollection.Add(ex);
							ShowErrors(ex);
						}
					}
				}
			}
		}

		protected override bool OnCanOkCommand(object param)
		{
			// OK is enabled only when the base allows it, no temporary errors remain and the
			// object reports that it needs saving.
			bool canOkCommand = base.OnCanOkCommand(param)
				&& (GetTemporaryErrors.Count() == 0)
				&& Oes.NeedToSave;

			return canOkCommand;
		}

		protected override void OnCloseCommand()
		{
			// Leaves USER_CANCEL as the only error so the caller can tell the phase was cancelled.
			ScriptState.ErrorCollection.Clear();
			ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
			base.OnCloseCommand();
		}

		/// <summary>
		/// Метод читает доп.параметры из базы
		/// </summary>
		/// <param name="value">Возвращаемое дробное значение, если успех выполнения</param>
		protected void readConfigParam(RUserCollectionTypes parameterType, out decimal value)
		{
			// Only the first entry of the user collection counts; its Name holds the number as
			// text, e.g. "600000" gives 600000. An empty collection gives 0, and text that does
			// not parse throws, with the parameter type cast to decimal in the message.
			var sumstr = RUserCollectionPull.GetUserCollection(parameterType).FirstOrDefault();

			if (sumstr == null)
			{
				value = 0;
				return;
			}

			String mcSum = sumstr.Name;
			if (!decimal.TryParse(mcSum, out value))
			{
				throw new RGeneralException(string.Format("Некорректное значение параметра {0}", (decimal)parameterType));
			}
		}

		/// <summary>
		/// Валидация входных данных.
		/// </summary>
		/// <param name="param">Ошибки валидации.</param>
		protected override void OnValidate(object param)
		{
			// Main and additional codes are checked together, so a rule triggered by a code
			// applies wherever that code was chosen. Rules that block saving add RError; rules
			// that only advise add RWarning.
			IErrorCollection ec = new RErrorCollection();
			var suspectCodes = new List<ISuspectOperationRefCodeBase>();
			suspectCodes.AddRange(this.MainSuspectCode);
			suspectCodes.AddRange(this.AdditionalSuspectCodes);

			// An operation ID is required only when the report is tied to an operational document.
			if (IsWithOperDoc && string.IsNullOrWhiteSpace(Oes.SuspectOperationInfo.OperationID))
			{
				ec.Add(new RError("TEXT", "Не задан ИД операционного документа"));
			}

			if (MainSuspectCode.Count == 0)
			{
				ec.Add(new RError("TEXT", "Не задан код подозрительной операции"));
			}

			// Code 7001 requires TerrorSign to be set.
			if (suspectCodes.Count(code => code == suspectCode_7001) > 0)
			{
				if (!Oes.SuspectOperationInfo.TerrorSign.HasValue)
				{
					ec.Add(new RError("TEXT", "Не задано действие по операции, связанной с финансированием терроризма"));
				}
			}

			if (!Oes.SuspectOperationInfo.OperationDate.HasValue)
			{
				ec.Add(new RError("TEXT", "Не задана дата совершения операции"));
			}

			if (Oes.SuspectOperationInfo.OperationSum == null)
			{
				ec.Add(new RError("TEXT", "Не задана сумма операции"));
			}

			if (Oes.SuspectOperationInfo.OperationSum.Currency == null)
			{
				ec.Add(new RError("TEXT", "Не задана валюта операции"));
			}

			if (Oes.SuspectOperationInfo.OperationSumInRubEquivalent == null)
			{
				ec.Add(new RError("TEXT", "Не задана сумма операции в рублевом эквиваленте"));
			}

			// Codes 6001, 5003, 5007 and 8001 each require a reveal date.
			if (suspectCodes.Count(code => (code == suspectCode_6001 || code == suspectCode_5003 || code == suspectCode_5007 || code == suspectCode_8001)) > 0)
			{
				if (!RevealDate.HasValue)
				{
					ec.Add(new RError("TEXT", "Не задана дата выявления"));
				}
			}

			// Code 6001 needs at least one clarifying unusual-operation code.
			if (suspectCodes.Count(code => code == suspectCode_6001) > 0 && AdditionalUnusualCodes.Count() == 0)
			{
				ec.Add(new RError("TEXT", "Код 6001 предполагает указание уточняющего кода необычной операции"));
			}

			// Amount checks run only when the mandatory-control flag is set and a rouble amount
			// exists. Each yields a warning, not an error. Example: with code 8001 chosen, an 8001
			// threshold of 600000 and an amount of 500000, checkMandatoryOperation adds one
			// warning naming 600000 and 8001.
			if (Oes.SuspectOperationInfo.IsMandatoryControl)
			{
				if ((OperationSumInRubAmount).HasValue)
				{
					if (suspectCodes.Count(code => code == suspectCode_4007) > 0)
					{
						checkMandatoryOperation(suspectCode_4007, mandatoryControlOperation4007Sum, ec);
					}
					if (suspectCodes.Count(code => code == suspectCode_8001) > 0)
					{
						checkMandatoryOperation(suspectCode_8001, mandatoryControlOperation8001Sum, ec);
					}
					if (suspectCodes.Count(code => code == suspectCode_9001) > 0)
					{
						checkMandatoryOperation(suspectCode_9001, mandatoryControlOperation9001Sum, ec);
					}
					// A single warning covers every code that has no threshold of its own (6001 is
					// excluded); these codes are checked against the reserve threshold.
					if (suspectCodes.Count(code => code != suspectCode_4007 && code != suspectCode_8001 && code != suspectCode_9001 && code != suspectCode_6001) > 0)
					{
						if (this.OperationSumInRubAmount.Value < mandatoryControlOperationSum)
						{
							ec.Add(new RWarning("TEXT", string.Format("Флаг Обязательный контроль не соответствует минимальной сумме {0} операции, подлежащей обязательному", mandatoryControlOperationSum)));
						}
					}

				}
			}

			if (Oes.SuspectOperationInfo.IsUnusualOperation
				&& AdditionalUnusualCodes.Count() == 0)
			{
				ec.Add(new RWarning("TEXT", "Флаг Необычная сделка не соответствует набору кодов необычных операций"));
			}

			// The reverse of the 6001 rule: unusual codes or bank criteria without code 6001 is an
			// error.
			if (suspectCodes.Count(code => code == suspectCode_6001) == 0)
			{
				if (AdditionalUnusualCodes.Count() > 0 || AdditionalBankCriterias.Count() > 0)
				{
					ec.Add(new RError("TEXT", "При указании кодов необычных операций или банковских критериев необходимо задавать код 6001"));
				}
			}

			// Local findings are added to ErrorCollection before the base validation runs.
			ErrorCollection.AddRange(ec);

			base.OnValidate(param);
		}

		/// <summary>
		/// Callers first make sure OperationSumInRubAmount has a value, because Value is read
		/// unguarded.
		/// </summary>
		private void checkMandatoryOperation(ISuspectOperationRefCode code, decimal sum, IErrorCollection ec)
		{
			if (this.OperationSumInRubAmount.Value < sum)
			{
				ec.Add(new RWarning("TEXT", string.Format("Флаг Обязательный контроль не соответствует минимальной сумме {0} для кода {1} подозрительной операций", sum, code.Code)));
			}
		}

		/// <summary>
		/// Метод сохранения информации о подозрительной сделке.
		/// </summary>
		private void SaveSuspectOperationInfo(IRSaveProvider provider)
		{
			// Codes must be pushed into Oes before Save, because list edits live only in the view
			// model's collections until then. Both steps run inside the caller's open transaction.
			SynchronizeCodes();
			Oes.Save(provider);
		}

		/// <summary>
		/// Проверка возможности выполнения команд.
		/// </summary>
		protected override void ValidateCommands()
		{
			base.ValidateCommands();
			// The command is created lazily on first binding, so it may not exist yet.
			if (m_FillParametersCommand != null)
			{
				m_FillParametersCommand.RaiseCanExecuteChanged();
			}
		}

		private void SynchronizeCodes()
		{
			// Each list on Oes is replaced outright. Only the first main code is kept, and items
			// that are not of the target interface become null entries through the as casts.
			Oes.MainCode = MainSuspectCode.FirstOrDefault() as ISuspectOperationRefCode;
			Oes.AdditionalSuspectCodes = AdditionalSuspectCodes.Select(baseCode => baseCode as ISuspectOperationRefCode).ToList();
			Oes.SuspectCodesForPayer = SuspectCodesForPayer.Select(baseCode => baseCode as ISuspectOperationRefCode).ToList();
			Oes.SuspectCodesForPayerRepresentative = SuspectCodesForPayerRepresentative.Select(baseCode => baseCode as ISuspectOperationRefCode).ToList();
			Oes.SuspectCodesForReceiverRepresentative = SuspectCodesForReceiverRepresentative.Select(baseCode => baseCode as ISuspectOperationRefCode).ToList();
			Oes.SuspectCodesForReceiver = SuspectCodesForReceiver.Select(baseCode => baseCode as ISuspectOperationRefCode).ToList();
			Oes.SuspectCodesForChargePerson = SuspectCodesForChargePerson.Select(baseCode => baseCode as ISuspectOperationRefCode).ToList();
			Oes.AdditionalUnusualCodes = AdditionalUnusualCodes.Select(baseCode => baseCode as IUnusualOperationRefCode).ToList();
			Oes.AdditionalBankCriterias = AdditionalBankCriterias.Select(baseCode => baseCode as ISuspectOperationRefBankCriteria).ToList();
		}

		public string TransactionSystemName
		{
			get
			{
				// Constant value, independent of the loaded report.
				return "Retail";
			}
		}

		public string OperationID
		{
			get
			{
				// Hand-made reports always show an empty ID, whatever is stored; the setter writes
				// the value regardless of the source.
				string operationID = string.Empty;
				if (IsWithOperDoc)
				{
					operationID = Oes.SuspectOperationInfo.OperationID;
				}
				return operationID;

			}
			set
			{
				Oes.SuspectOperationInfo.OperationID = value;
				RaisePropertyChanged(() => OperationID);
			}
		}

		public bool IsOperationIdReadOnly
		{
			get
			{
				// The ID is editable whenever the report comes from a document; a hand-made
				// report's ID is editable only for a new, editable object.
				return (IsReadOnly || EditMode != ViewModelEditMode.NEW) && !IsWithOperDoc;
			}
		}

		public ObservableCollection<ISuspectOperationRefCodeBase> SuspectCodes
		{
			get
			{
				if (m_SuspectCodes == null)
				{
					// Built once from Oes and then maintained only by
					// SuspectCode_CollectionChanged.
					m_SuspectCodes = new ObservableCollection<ISuspectOperationRefCodeBase>(Oes.SuspectCodes);
				}
				return m_SuspectCodes;
			}
		}

		public ObservableCollection<ISuspectOperationRefCodeBase> MainSuspectCode
		{
			get
			{
				// Starts with the stored main code, if any. The change handler is attached once,
				// when the collection is created, so recreating it after ResetCachedProperties
				// attaches it again.
				if (m_MainSuspectCode == null)
				{
					m_MainSuspectCode = new ObservableCollection<ISuspectOperationRefCodeBase>();
					if (Oes.MainCode != null)
					{
						m_MainSuspectCode.Add(Oes.MainCode);
					}
					m_MainSuspectCode.CollectionChanged += SuspectCode_CollectionChanged;
				}
				return m_MainSuspectCode;
			}
		}

		public ObservableCollection<ISuspectOperationRefCodeBase> AdditionalSuspectCodes
		{
			get
			{
				if (m_AdditionalSuspectCodes == null)
				{
					// Copied from the stored additional codes on first access.
					m_AdditionalSuspectCodes = new ObservableCollection<ISuspectOperationRefCodeBase>(Oes.AdditionalSuspectCodes);
				}
				m_AdditionalSuspectCodes.CollectionChanged += SuspectCode_CollectionChanged;
				return m_AdditionalSuspectCodes;
			}
		}

		private void SuspectCode_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			// Added main or additional codes join the pool once each. Removed codes are taken out
			// of every per-party list and out of the pool, so no party keeps a code that is no
			// longer chosen. Only additions raise PropertyChanged for SuspectCodes.
			if (args.NewItems != null)
			{
				foreach (ISuspectOperationRefCodeBase newCode in args.NewItems)
				{
					if (!SuspectCodes.Exist(newCode))
					{
						SuspectCodes.Add(newCode);
					}
				}
				RaisePropertyChanged(() => SuspectCodes);
			}

			if (args.OldItems != null)
			{
				foreach (ISuspectOperationRefCodeBase oldCode in args.OldItems)
				{
					SuspectCodesForPayer.Remove(oldCode);
					SuspectCodesForPayerRepresentative.Remove(oldCode);
					SuspectCodesForReceiverRepresentative.Remove(oldCode);
					SuspectCodesForReceiver.Remove(oldCode);
					SuspectCodesForChargePerson.Remove(oldCode);

					SuspectCodes.Remove(oldCode);
				}
			}
		}

		public ObservableCollection<ISuspectOperationRefCodeBase> SuspectCodesForPayer
		{
			get
			{
				// The per-party and additional lists below are copied from Oes on first access;
				// edits reach Oes only through SynchronizeCodes.
				if (m_SuspectCodesForPayer == null)
				{
					m_SuspectCodesForPayer = new ObservableCollection<ISuspectOperationRefCodeBase>(Oes.SuspectCodesForPayer);
				}
				return m_SuspectCodesForPayer;
			}
		}

		public ObservableCollection<ISuspectOperationRefCodeBase> SuspectCodesForPayerRepresentative
		{
			get
			{
				if (m_SuspectCodesForPayerRepresentative == null)
				{
					m_SuspectCodesForPayerRepresentative = new ObservableCollection<ISuspectOperationRefCodeBase>(Oes.SuspectCodesForPayerRepresentative);
				}
				return m_SuspectCodesForPayerRepresentative;
			}
		}

		public ObservableCollection<ISuspectOperationRefCodeBase> SuspectCodesForReceiverRepresentative
		{
			get
			{
				if (m_SuspectCodesForReceiverRepresentative == null)
				{
					m_SuspectCodesForReceiverRepresentative = new ObservableCollection<ISuspectOperationRefCodeBase>(Oes.SuspectCodesForReceiverRepresentative);
				}
				return m_SuspectCodesForReceiverRepresentative;
			}
		}

		public ObservableCollection<ISuspectOperationRefCodeBase> SuspectCodesForReceiver
		{
			get
			{
				if (m_SuspectCodesForReceiver == null)
				{
					m_SuspectCodesForReceiver = new ObservableCollection<ISuspectOperationRefCodeBase>(Oes.SuspectCodesForReceiver);
				}
				return m_SuspectCodesForReceiver;
			}
		}

		public ObservableCollection<ISuspectOperationRefCodeBase> SuspectCodesForChargePerson
		{
			get
			{
				if (m_SuspectCodesForChargePerson == null)
				{
					m_SuspectCodesForChargePerson = new ObservableCollection<ISuspectOperationRefCodeBase>(Oes.SuspectCodesForChargePerson);
				}
				return m_SuspectCodesForChargePerson;
			}
		}

		public ObservableCollection<ISuspectOperationRefCodeBase> AdditionalBankCriterias
		{
			get
			{
				if (m_AdditionalBankCriterias == null)
				{
					m_AdditionalBankCriterias = new ObservableCollection<ISuspectOperationRefCodeBase>(Oes.AdditionalBankCriterias);
				}
				return m_AdditionalBankCriterias;
			}
		}

		public ObservableCollection<ISuspectOperationRefCodeBase> AdditionalUnusualCodes
		{
			get
			{
				if (m_AdditionalUnusualCodes == null)
				{
					m_AdditionalUnusualCodes = new ObservableCollection<ISuspectOperationRefCodeBase>(Oes.AdditionalUnusualCodes);
				}
				return m_AdditionalUnusualCodes;
			}
		}

		public bool IsAdditionalCodesReadOnly
		{
			get
			{
				return IsReadOnly;
			}
		}

		public bool IsAdditionalUnusualCodesReadOnly
		{
			get
			{
				// && binds tighter than ||, so this reads as: read-only, or code 6001 in neither
				// the main nor the additional codes. The bank-criteria flag below uses the same
				// rule.
				return IsReadOnly || !MainSuspectCode.Contains(SuspectOperationCodesReference.Code_6001) && !AdditionalSuspectCodes.Contains(SuspectOperationCodesReference.Code_6001);
			}
		}

		public bool IsAdditionalBankCriteriasReadOnly
		{
			get
			{
				return IsReadOnly || !MainSuspectCode.Contains(SuspectOperationCodesReference.Code_6001) && !AdditionalSuspectCodes.Contains(SuspectOperationCodesReference.Code_6001);
			}
		}

		public IDictionary<SuspectOperationTerrorismFinancing, string> TerrorismFinancingAttitudeOptions
		{
			get
			{
				// Enum values mapped to display strings for the drop-down list.
				return EnumUtility.GetDictionary<SuspectOperationTerrorismFinancing>();
			}
		}

		public SuspectOperationTerrorismFinancing? TerrorSign
		{
			get
			{
				return Oes.SuspectOperationInfo.TerrorSign;
			}
			set
			{
				Oes.SuspectOperationInfo.TerrorSign = value;
				RaisePropertyChanged(() => TerrorSign);
			}
		}

		public bool IsCashAssetsOperation
		{
			get
			{
				return Oes.SuspectOperationInfo.CashSign == SuspectOperationCashSign.CashOperation;
			}
			set
			{
				// false maps to OtherOperation; no change notification is raised.
				Oes.SuspectOperationInfo.CashSign = value ? SuspectOperationCashSign.CashOperation : SuspectOperationCashSign.OtherOperation;
			}
		}

		public bool IsConversionOperation
		{
			get
			{
				// A conversion needs both sums and different currencies; a missing selling sum
				// means it is not a conversion. Currency1Label switches its text on this.
				bool isConversionOperation = Oes.SuspectOperationInfo.OperationSum != null && Oes.SuspectOperationInfo.ClientSellingSum != null;
				if (isConversionOperation == true)
				{
					isConversionOperation = !(Oes.SuspectOperationInfo.OperationSum.Currency == Oes.SuspectOperationInfo.ClientSellingSum.Currency);
				}
				return isConversionOperation;
			}
		}

		public string Currency1Label
		{
			get
			{
				if (IsConversionOperation)
				{
					return "Куплено клиентом";
				}
				else
				{
					return "Сумма операции";
				}
			}
		}

		public string MetalCode
		{
			get
			{
				return Oes.SuspectOperationInfo.MetalCode;
			}
			set
			{
				Oes.SuspectOperationInfo.MetalCode = value;
			}
		}

		public decimal? OperationSumAmount
		{
			get
			{
				return Oes.SuspectOperationInfo.OperationSum.Amount;
			}
			set
			{
				// Read-modify-write of the sum object. When the currency is the resident currency,
				// the rouble equivalent follows the amount: 1500 in that currency sets
				// OperationSumInRubAmount to 1500. Otherwise the rouble equivalent is left
				// unchanged.
				ISum operationSum = Oes.SuspectOperationInfo.OperationSum;
				operationSum.Amount = value;
				Oes.SuspectOperationInfo.OperationSum = operationSum;
				if (operationSum.Currency == CurrencyManager.ResidentCurrency)
				{
					OperationSumInRubAmount = operationSum.Amount;
				}
				RaisePropertyChanged(() => OperationSumAmount);
			}
		}

		public ICurrency OperationCurrency
		{
			get
			{
				return Oes.SuspectOperationInfo.OperationSum.Currency;
			}
			set
			{
				// Switching to the resident currency copies the current amount into the rouble
				// equivalent.
				ISum operationSum = Oes.SuspectOperationInfo.OperationSum;
				operationSum.Currency = value;
				Oes.SuspectOperationInfo.OperationSum = operationSum;
				if (operationSum.Currency == CurrencyManager.ResidentCurrency)
				{
					OperationSumInRubAmount = operationSum.Amount;
				}
				RaisePropertyChanged(() => OperationCurrency);
			}
		}

		public ICurrencyCollection ServicingCurrencies
		{
			get
			{
				if (m_ServicingCurrencies == null)
				{
					// Cached from the currency manager on first access; PreciousMetals below works
					// the same way.
					m_ServicingCurrencies = CurrencyManager.CurrencyServicingCollection;
				}

				return m_ServicingCurrencies;
			}
		}

		public ICurrencyCollection PreciousMetals
		{
			get
			{
				if (m_PreciousMetals == null)
				{
					m_PreciousMetals = CurrencyManager.PreciousMetalCollection;
				}

				return m_PreciousMetals;
			}
		}

		public decimal? OperationSumInRubAmount
		{
			get
			{
				// This value drives the mandatory-control amount checks in OnValidate.
				return Oes.SuspectOperationInfo.OperationSumInRubEquivalent.Amount;
			}
			set
			{
				ISum sum = Oes.SuspectOperationInfo.OperationSumInRubEquivalent;
				sum.Amount = value;
				Oes.SuspectOperationInfo.OperationSumInRubEquivalent = sum;
				RaisePropertyChanged(() => OperationSumInRubAmount);
			}
		}

		public decimal? ClientSellingSumAmount
		{
			get
			{
				// Returns null when there is no selling sum.
				if (Oes.SuspectOperationInfo.ClientSellingSum == null) return null;
				return Oes.SuspectOperationInfo.ClientSellingSum.Amount;
			}
			set
			{
				ISum operationSum = Oes.SuspectOperationInfo.ClientSellingSum;
				operationSum.Amount = value;
				Oes.SuspectOperationInfo.ClientSellingSum = operationSum;
				RaisePropertyChanged(() => ClientSellingSumAmount);
			}
		}

		public ICurrency ClientSellingCurrency
		{
			get
			{
				if (Oes.SuspectOperationInfo.ClientSellingSum == null) return null;
				return Oes.SuspectOperationInfo.ClientSellingSum.Currency;
			}
			set
			{
				ISum operationSum = Oes.SuspectOperationInfo.ClientSellingSum;
				operationSum.Currency = value;
				Oes.SuspectOperationInfo.ClientSellingSum = operationSum;
				RaisePropertyChanged(() => ClientSellingCurrency);
			}
		}

		public DateTime? OperationDate
		{
			get
			{
				// This and the simple pass-through properties below raise no PropertyChanged; they
				// only read and write the info object.
				return Oes.SuspectOperationInfo.OperationDate;
			}
			set
			{
				Oes.SuspectOperationInfo.OperationDate = value;
			}
		}

		public DateTime? RevealDate
		{
			get
			{
				return Oes.SuspectOperationInfo.RevealDate;
			}
			set
			{
				Oes.SuspectOperationInfo.RevealDate = value;
			}
		}

		public DateTime? ResumptionDate
		{
			get
			{
				return Oes.SuspectOperationInfo.ResumptionDate;
			}
			set
			{
				Oes.SuspectOperationInfo.ResumptionDate = value;
			}
		}

		public decimal? PaymentDocumentNumber
		{
			get
			{
				return Oes.SuspectOperationInfo.PaymentDocumentNumber;
			}
			set
			{
				Oes.SuspectOperationInfo.PaymentDocumentNumber = value;
			}
		}

		public DateTime? PaymentDocumentDate
		{
			get
			{
				return Oes.SuspectOperationInfo.PaymentDocumentDate;
			}
			set
			{
				Oes.SuspectOperationInfo.PaymentDocumentDate = value;
			}
		}

		public string Assignment
		{
			get
			{
				return Oes.SuspectOperationInfo.Assignment;
			}
			set
			{
				Oes.SuspectOperationInfo.Assignment = value;
			}
		}

		public IDictionary<SuspectOperationMemebrBankSign, string> SuspectOperationMemebrBankSignList
		{
			get
			{
				return EnumUtility.GetDictionary<SuspectOperationMemebrBankSign>();
			}
		}

		public SuspectOperationMemebrBankSign PayerBankSign
		{
			get
			{
				return Oes.SuspectOperationInfo.PayerBankSign;
			}
			set
			{
				Oes.SuspectOperationInfo.PayerBankSign = value;
			}
		}

		public SuspectOperationMemebrBankSign ReceiverBankSign
		{
			get
			{
				return Oes.SuspectOperationInfo.ReceiverBankSign;
			}
			set
			{
				Oes.SuspectOperationInfo.ReceiverBankSign = value;
			}
		}

		public IDictionary<SuspectOperationThirdPartySign, string> SuspectOperationThirdPartySignList
		{
			get
			{
				return EnumUtility.GetDictionary<SuspectOperationThirdPartySign>();
			}
		}

		public SuspectOperationThirdPartySign ThirdPartySign
		{
			get
			{
				return Oes.SuspectOperationInfo.ThirdPartySign;
			}
			set
			{
				Oes.SuspectOperationInfo.ThirdPartySign = value;
			}
		}

		public string AdditionalInformation
		{
			get
			{
				return Oes.SuspectOperationInfo.AdditionalInformation;
			}
			set
			{
				Oes.SuspectOperationInfo.AdditionalInformation = value;
			}
		}

		public bool IsMandatoryControl
		{
			get
			{
				return Oes.SuspectOperationInfo.IsMandatoryControl;
			}
			set
			{
				// Switches on the threshold checks in OnValidate.
				Oes.SuspectOperationInfo.IsMandatoryControl = value;
				RaisePropertyChanged(() => IsMandatoryControl);
			}
		}

		public bool IsUnusualOperation
		{
			get
			{
				return Oes.SuspectOperationInfo.IsUnusualOperation;
			}
			set
			{
				Oes.SuspectOperationInfo.IsUnusualOperation = value;
				RaisePropertyChanged(() => IsUnusualOperation);
			}
		}

		public bool IsWithOperDoc
		{
			get
			{
				//Если операция с операц.документом, значит ручного ввода нет и наоборот
				return !Oes.IsHandMade;
			}
			set
			{
				// The source decides which ID and which party members apply, so every property
				// that depends on it is re-raised.
				Oes.IsHandMade = !value;
				RaisePropertyChanged(() => IsWithOperDoc);
				RaisePropertyChanged(() => OperationID);
				RaisePropertyChanged(() => IsPayerEmpty);
				RaisePropertyChanged(() => Payer);
				RaisePropertyChanged(() => IsPayerRepresentativeEmpty);
				RaisePropertyChanged(() => PayerRepresentative);
				RaisePropertyChanged(() => IsReceiverEmpty);
				RaisePropertyChanged(() => Receiver);
				RaisePropertyChanged(() => IsReceiverRepresentativeEmpty);
				RaisePropertyChanged(() => ReceiverRepresentative);
				RaisePropertyChanged(() => IsChargePersonEmpty);
				RaisePropertyChanged(() => ChargePerson);
			}
		}

		/// <summary>
		/// Свойство доступности выпадающего списка с выбором источника сделки
		/// </summary>
		public bool IsWithOperDocEnabled
		{
			get
			{
				// The source can be chosen only for a new object.
				return IsNewObject;
			}
		}
		#region Работа с ОД

		private void FillParametersCommandExecute()
		{
			// Gives the same answer as the command's CanExecute, so a direct call from
			// OnInitialize is subject to the same conditions as the button.
			if (FillParametersCommandCanExecute())
			{
				if (string.IsNullOrWhiteSpace(OperationID))
				{
					MessageBox.Show("Не заполнен ИД операционного документа", "Предупреждение", MessageBoxServiceButton.OK, MessageBoxServiceImage.Warning);
					return;
				}

				bool isExist = false;
				bool multipleExist = false;
				bool isError = false;
				// The lookup result is inferred from exceptions: no row means no stored report,
				// several rows block loading, and any other failure is reported as a load error.
				OesIDGetter idGetter = new OesIDGetter(OperationID, RObjectStandardTypes.OesSuspectOperation);
				try
				{
					idGetter.Execute();
					isExist = true;
				}
				catch (RDBNotFoundException)
				{
					isExist = false;
				}
				catch (RDBTooManyRowsException)
				{
					multipleExist = true;
				}
				catch (Exception)
				{
					isError = true;
				}

				if (isError)
				{
					MessageBox.Show("Ошибка загрузки информации по операционному документу", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
					return;
				}

				if (multipleExist)
				{
					MessageBox.Show("Обнаружено несколько ОЭС по указанному операционному документу. Загрузка не произведена", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
					return;
				}

				// An existing report is loaded only if the user agrees; it replaces Oes, and the
				// cached collections are rebuilt.
				if (isExist)
				{
					MessageBoxServiceResult result = MessageBox.Show(
						"В базе уже находится сообщение ОЭС с таким номером документа, загрузить его?",
						"Предупреждение",
						MessageBoxServiceButton.YesNo,
						MessageBoxServiceImage.Information);
					if (result == MessageBoxServiceResult.Yes)
					{
						Oes = new ROesSuspectOperation();
						Oes.ID = idGetter.Result;
						Oes.Load();
						RefreshAllProperties();
					}
				}
				else
				{
					OperationalDocumentExistenceChecker odChecker = new OperationalDocumentExistenceChecker();
					// decimal.Parse throws on text that is not a number and is not caught here;
					// when called from OnInitialize, that terminates the activity.
					bool exist = odChecker.CheckExistence(decimal.Parse(OperationID));
					if (exist)
					{
						try
						{
							CreateOES();
							RefreshAllProperties();
						}
						catch
						{
							MessageBox.Show("Ошибка начитки информаци об операции", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
						}
					}
					else
					{
						MessageBox.Show("Указанный операционный документ отсутствует в БД, проверьте правильность ввода", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Warning);
					}
				}
			}
		}

		private bool FillParametersCommandCanExecute()
		{
			// Requires an editable form, a document-based report and a non-blank ID.
			return IsEnabled && IsWithOperDoc && !string.IsNullOrWhiteSpace(OperationID);
		}

		public ICommand FillParametersCommand
		{
			get
			{
				if (m_FillParametersCommand == null)
				{
					m_FillParametersCommand = new RDelegateCommand(() =>
					{
						FillParametersCommandExecute();
					},
					() =>
					{
						return FillParametersCommandCanExecute();
					});
				}

				return m_FillParametersCommand;
			}
		}

		#endregion

		private void ResetCachedProperties()
		{
			// Clears the collections built from the replaced object so their getters rebuild them
			// from the new Oes.
			m_AdditionalBankCriterias = null;
			m_AdditionalSuspectCodes = null;
			m_AdditionalUnusualCodes = null;
			m_MainSuspectCode = null;
		}

		private void RefreshAllProperties()
		{
			ResetCachedProperties();

			// A null property name signals that every property changed, so all bindings read the
			// new object.
			RaisePropertyChanged(null);
		}

		#region Методы получения информации об операционном документе
		/// <summary>
		/// The controller builds the report inside a transaction, and Oes is set up from the
		/// returned id while that transaction is still open. The finally block always rolls back
		/// whatever the controller wrote. A result with only warnings is accepted. Failures are
		/// shown after the lock is released and are not rethrown, so the caller goes on to refresh.
		/// </summary>
		private void CreateOES()
		{
			Exception lastException = null;
			decimal OESId = 0;
			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				lock (provider)
				{
					try
					{
						provider.BeginTransaction(ScriptState);
						var controller = ServiceLocator.Instance.Resolve<ISuspectOperationController>();
						var errColl = controller.CreateOES(ScriptState, OperationID, false, out OESId, provider);
						if (errColl.Count > 0 && !errColl.ContainsOnlyWarnings)
						{
							throw new RGeneralException(errColl);
						}
						Oes = new ROesSuspectOperation();
						Oes.ID = OESId;
						Oes.CreateNewAsCopy();
						// The creation date is set from ScriptState.ODDT.
						Oes.CreateDate = ScriptState.ODDT;
					}
					catch (Exception ex)
					{
						lastException = ex;
					}
					finally
					{
						provider.Rollback();
					}
				}
			}

			if (lastException != null)
			{
				ShowErrors(lastException);
			}
		}
		#endregion

		protected override void OnChildModalActivityTerminate(IActivity activity)
		{
			if (activity.Result.ResultObject != null)
			{
				// The child activity's result says which kind of code was picked. For bank
				// criteria, each description not already present is appended with ';' separators.
				// Example: "" becomes ";A", trimmed to "A", then "A;B". The text is cut to 510
				// characters.
				SuspectOperationCodeType codeType = (SuspectOperationCodeType)activity.Result.ResultObject;
				if (codeType == SuspectOperationCodeType.BankCriteria)
				{
					foreach (ISuspectOperationRefBankCriteria criteria in AdditionalBankCriterias)
					{
						if (!AdditionalInformation.Contains(criteria.Description))
						{
							AdditionalInformation += ";" + criteria.Description;
							AdditionalInformation = AdditionalInformation.TrimStart(new char[] { ';' });
							AdditionalInformation = AdditionalInformation.Substring(0, Math.Min(AdditionalInformation.Length, 510));
						}

					}
				}
				RaisePropertyChanged(() => AdditionalInformation);
				// Code choices may have added or removed 6001, so the read-only flags are
				// re-raised.
				RaisePropertyChanged(() => IsAdditionalBankCriteriasReadOnly);
				RaisePropertyChanged(() => IsAdditionalUnusualCodesReadOnly);

			}
			base.OnChildModalActivityTerminate(activity);
		}

		/// <summary>
		/// Party members and their empty flags are read-only pass-throughs that the IsWithOperDoc
		/// setter re-raises.
		/// </summary>
		public ROesMemberBase Payer
		{
			get
			{
				return Oes.Payer;
			}
		}

		public bool IsPayerEmpty
		{
			get
			{
				return Oes.IsPayerEmpty;
			}
		}

		public ROesMemberBase PayerRepresentative
		{
			get
			{
				return Oes.PayerRepresentative;
			}
		}

		public bool IsPayerRepresentativeEmpty
		{
			get
			{
				return Oes.IsPayerRepresentativeEmpty;
			}
		}

		public ROesMemberBase ReceiverRepresentative
		{
			get
			{
				return Oes.ReceiverRepresentative;
			}
		}

		public bool IsReceiverRepresentativeEmpty
		{
			get
			{
				return Oes.IsReceiverRepresentativeEmpty;
			}
		}

		public ROesMemberBase Receiver
		{
			get
			{
				return Oes.Receiver;
			}
		}

		public bool IsReceiverEmpty
		{
			get
			{
				return Oes.IsReceiverEmpty;
			}
		}

		public ROesMemberBase ChargePerson
		{
			get
			{
				return Oes.ChargePerson;
			}
		}

		public bool IsChargePersonEmpty
		{
			get
			{
				return Oes.IsChargePersonEmpty;
			}
		}

		public string ResponsibleEmployeePhone
		{
			get
			{
				return Oes.ResponsibleEmployeePhone;
			}
			set
			{
				Oes.ResponsibleEmployeePhone = value;
				RaisePropertyChanged(() => ResponsibleEmployeePhone);
			}
		}

		private IDictionary<SuspectOperationDecision, string> SuspectOperationDecisions
		{
			get
			{
				return EnumUtility.GetDictionary<SuspectOperationDecision>();
			}
		}

		public string Decision
		{
			get
			{
				// Looks up the display text of the stored decision; an unknown value yields the
				// default pair, whose Value is null.
				return SuspectOperationDecisions
					.Where(decision => decision.Key == Oes.SuspectOperationInfo.Decision)
					.FirstOrDefault()
					.Value;
			}
		}

		public IUserCollection OpinionList
		{
			get
			{
				// Loaded once from the user collection of opinion texts.
				if (m_OpinionList == null)
				{
					m_OpinionList = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.SuspiciousOperationOpinions);
				}
				return m_OpinionList;
			}
		}

		/// <summary>
		/// The selected opinion is kept only here until it is added to the history.
		/// </summary>
		private string m_sSelectedOpinion;
		public string SelectedOpinion
		{
			get
			{
				return m_sSelectedOpinion;
			}
			set
			{
				m_sSelectedOpinion = value;
				RaisePropertyChanged(() => SelectedOpinion);
			}
		}

		public string OpinionHistory
		{
			get
			{
				return Oes.SuspectOperationInfo.OpinionHistory;
			}
			set
			{
				Oes.SuspectOperationInfo.OpinionHistory = value;
				RaisePropertyChanged(() => OpinionHistory);
			}
		}

		private ICommand m_AddOpinionCommand;

		private IUserCollection m_OpinionList;

		private void AddOpinionCommandExecute()
		{
			// Appends the selected opinion on a new line unless it is blank or already appears as
			// a substring of the history. Example: history "A" with selection "B" gives "A\r\nB".
			if (!string.IsNullOrWhiteSpace(SelectedOpinion) &&
				!OpinionHistory.Contains(SelectedOpinion))
			{
				OpinionHistory += string.Format("{0}{1}",
												string.IsNullOrWhiteSpace(OpinionHistory) ? string.Empty : "\r\n",
												SelectedOpinion);
			}
		}

		private bool AddOpinionCommandCanExecute()
		{
			// Available whenever the form is editable, even before an opinion is selected.
			return IsEnabled;
		}

		public ICommand AddOpinionCommand
		{
			get
			{
				if (m_AddOpinionCommand == null)
				{
					m_AddOpinionCommand = new RDelegateCommand(() =>
					{
						AddOpinionCommandExecute();
					},
					() =>
					{
						return AddOpinionCommandCanExecute();
					});
				}
				return m_AddOpinionCommand;
			}
		}
	}
}
