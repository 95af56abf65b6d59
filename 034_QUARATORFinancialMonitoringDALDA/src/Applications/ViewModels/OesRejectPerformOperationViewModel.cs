/*
 * Edits a report on refusing to perform an operation, keeping every value in the Oes object held
 * by the base class and exposing its RejectInfo fields as bindable properties. Setters that affect
 * validity write the value, run CheckProperty and then raise the change. Suspect, unusual and
 * bank-criteria codes are edited in lazily built collections copied from Oes, and SaveOES copies
 * them back before the base save. FillOesParametersByOperationalDocumentID either loads an
 * existing report for the document or fills a new one from operation data in the order reject
 * info, client, codes, stopping at the first failure.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Money;
using QUARATOR.Business.Operation;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.ConfigAccess;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.FinancialMonitoring.Oes.Services;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
	public class OesRejectPerformOperationViewModel : OesRejectEventEditViewModel
	{
		#region REGION Private Fields

		ICommand m_CheckPropertyCommand;
		ICurrencyCollection m_ServicingCurrencies;
		/// <summary>
		/// Caches the code collections; null means the next getter read rebuilds them from Oes,
		/// which ResetSuspectCodesInnerFields relies on.
		/// </summary>
		ObservableCollection<ISuspectOperationRefCodeBase> m_SuspectCodes;
		ObservableCollection<ISuspectOperationRefCodeBase> m_BankCriterias;
		ObservableCollection<ISuspectOperationRefCodeBase> m_UnusualCodes;
		ICommand m_FillParametersCommand;

		#endregion

		#region REGION Constructors

		public OesRejectPerformOperationViewModel(IActivity activity)
			: base(activity)
		{
		}

		#endregion

		/// <summary>
		/// Narrows the base OesRejectBase with an as-cast, so it returns null if the base holds a
		/// different report type.
		/// </summary>
		public new ROesRejectPerformOperation Oes
		{
			get { return OesRejectBase as ROesRejectPerformOperation; }
			set { OesRejectBase = value; }
		}

		#region REGION Commands

		#region CheckPropertyCommand

		/// <summary>
		/// Created once on first read and reused afterwards; running it only re-runs validation.
		/// </summary>
		public ICommand CheckPropertyCommand
		{
			get
			{
				if (m_CheckPropertyCommand == null)
				{
					m_CheckPropertyCommand = new RDelegateCommand(() =>
					{
						CheckPropertyCommandExecute();
					});
				}
				return m_CheckPropertyCommand;
			}
		}

		void CheckPropertyCommandExecute()
		{
			CheckProperty();
		}

		#endregion

		#endregion

		#region REGION Overrides

		/// <summary>
		/// Base creation runs first, then OesRejectBase is replaced with an instance of this view
		/// model's own report type.
		/// </summary>
		protected override void CreateNewOes()
		{
			base.CreateNewOes();

			Oes = new ROesRejectPerformOperation(true);
		}

		protected override void OnConstructorLoadParamsByOperationalDocumentID()
		{
			// The "0" format writes the number with no fractional digits, for example 12345 as
			// "12345", the text form the loader expects.
			FillOesParametersByOperationalDocumentID(PhaseActivity.OperationalDocumentId.Value.ToString("0"));
		}

		protected override RObjectStandardTypes OnGetOesType()
		{
			return RObjectStandardTypes.OesRejectPerformOperation;
		}

		/// <summary>
		/// Each rule either adds or removes its own error key, so calling this after every edit
		/// leaves exactly the current errors; a zero amount counts as missing, like null.
		/// </summary>
		protected override void CheckProperty()
		{
			base.CheckProperty();

			if (SelectedRejectReason == RejectPerformOperationReason.NotSet)
				AddError("SelectedRejectReason", new RError("TEXT", "Причина отказа должна быть задана"));
			else RemoveError("SelectedRejectReason");

			if (OperationSumAmount == null || OperationSumAmount == 0)
				AddError("OperationSumAmount", new RError("TEXT", "Сумма операции не задана"));
			else RemoveError("OperationSumAmount");

			if (OperationCurrency == null)
				AddError("OperationCurrency", new RError("TEXT", "Валюта операции не задана"));
			else RemoveError("OperationCurrency");

			if (OperationSumAmountInRubEquivalent == null || OperationSumAmountInRubEquivalent.Value == 0)
				AddError("OperationSumInRubEquivalent", new RError("TEXT", "Сумма операции в рублевом эквиваленте не задана"));
			else RemoveError("OperationSumInRubEquivalent");

			// Suspect codes are required only for Reason2; for any other reason their error is
			// cleared.
			if (SelectedRejectReason == RejectPerformOperationReason.Reason2 && SuspectCodes.Count() == 0)
				AddError("SuspectCodes", new RError("TEXT", "Код подозрительности не задан"));
			else RemoveError("SuspectCodes");
		}

		/// <summary>
		/// Codes must be copied into Oes first, because edits live only in the view-model
		/// collections until then.
		/// </summary>
		protected override void SaveOES(IRSaveProvider provider)
		{
			SynchronizeCodes();
			base.SaveOES(provider);
		}
		
		void SynchronizeCodes()
		{
			// Each item is cast with as, so an item not implementing the target interface becomes
			// a null entry; reading the getters here builds the collections from Oes if they were
			// never opened, so unchanged codes are written back as they were.
			Oes.SuspectCodes = SuspectCodes.Select(baseCode => baseCode as ISuspectOperationRefCode).ToList();
			Oes.UnusualCodes = UnusualCodes.Select(baseCode => baseCode as IUnusualOperationRefCode).ToList();
			Oes.BankCriterias = BankCriterias.Select(baseCode => baseCode as ISuspectOperationRefBankCriteria).ToList();
		}

		#endregion

		#region REGION Public Properties

		#region REGION Reject Event Info

		public DateTime RejectDate
		{
			get { return Oes.RejectInfo.RejectDate; }
			set
			{
				Oes.RejectInfo.RejectDate = value;

				CheckProperty();
				RaisePropertyChanged(() => RejectDate);
			}
		}

		/// <summary>
		/// Список причин отказа от проведения операции
		/// </summary>
		public IDictionary<RejectPerformOperationReason, string> RejectMakeAgreementReasonList
		{
			get { return EnumUtility.GetDictionary<RejectPerformOperationReason>(); }
		}

		/// <summary>
		/// Текущая выбранная причина отказа от проведения операции
		/// </summary>
		public RejectPerformOperationReason SelectedRejectReason
		{
			get { return Oes.RejectInfo.Reason; }
			set
			{
				Oes.RejectInfo.Reason = value;

				CheckProperty();
				RaisePropertyChanged(() => SelectedRejectReason);
			}
		}

		/// <summary>
		/// Дополнительная информация
		/// </summary>
		public string AdditionalInformation
		{
			get { return ((IRejectEventInfo)Oes.RejectInfo).AdditionalInformation; }
			set
			{
				((IRejectEventInfo)Oes.RejectInfo).AdditionalInformation = value;
				RaisePropertyChanged(() => AdditionalInformation);
			}
		}

		/// <summary>
		/// Бэк-офисная система, формирующая сообщение
		/// </summary>
		public string TransactionSystemName
		{
			get { return "Retail"; }
		}

		/// <summary>
		/// Номер операционного документа
		/// </summary>
		public string OperationalDocumentID
		{
			get { return Oes.RejectInfo.OperationalDocumentID; }
			set
			{
				Oes.RejectInfo.OperationalDocumentID = value;
				RaisePropertyChanged(() => OperationalDocumentID);
			}
		}

		/// <summary>
		/// Дата операции
		/// </summary>
		public DateTime OperationDate
		{
			get { return Oes.RejectInfo.OperationDate; }
			set
			{
				Oes.RejectInfo.OperationDate = value;
				RaisePropertyChanged(() => OperationDate);
			}
		}

		/// <summary>
		/// Сумма операции
		/// </summary>
		public decimal? OperationSumAmount
		{
			// The sum is read, changed and assigned back as a whole, so the change reaches
			// RejectInfo even if OperationSum returns a copy.
			get { return Oes.RejectInfo.OperationSum.Amount; }
			set
			{
				var sum = Oes.RejectInfo.OperationSum;
				sum.Amount = value;
				Oes.RejectInfo.OperationSum = sum;

				// In the resident currency, the rouble equivalent mirrors the amount, for example
				// 1500 becomes 1500; that setter runs validation too.
				if (sum.Currency == CurrencyManager.ResidentCurrency)
				{
					OperationSumAmountInRubEquivalent = sum.Amount;
				}

				CheckProperty();
				RaisePropertyChanged(() => OperationSumAmount);
			}
		}

		/// <summary>
		/// Валюта операции
		/// </summary>
		public ICurrency OperationCurrency
		{
			get { return Oes.RejectInfo.OperationSum.Currency; }
			set
			{
				var sum = Oes.RejectInfo.OperationSum;
				sum.Currency = value;
				Oes.RejectInfo.OperationSum = sum;

				// The equivalent is copied only when switching to the resident currency; switching
				// away keeps the last copied value.
				if (sum.Currency == CurrencyManager.ResidentCurrency)
				{
					OperationSumAmountInRubEquivalent = sum.Amount;
				}

				CheckProperty();
				RaisePropertyChanged(() => OperationCurrency);
				// The read-only flag depends on the currency, so it has to be raised together with
				// it.
				RaisePropertyChanged(() => IsOperationSumAmountInRubEquivalentReadOnly);
			}
		}

		/// <summary>
		/// Сумма операции в рублевом эквиваленте
		/// </summary>
		public decimal? OperationSumAmountInRubEquivalent
		{
			get { return Oes.RejectInfo.OperationSumInRubEquivalent.Amount; }
			set
			{
				var sum = Oes.RejectInfo.OperationSumInRubEquivalent;
				sum.Amount = value;
				Oes.RejectInfo.OperationSumInRubEquivalent = sum;

				CheckProperty();
				RaisePropertyChanged(() => OperationSumAmountInRubEquivalent);
			}
		}

		/// <summary>
		/// Список доступных для приема платежей валют
		/// </summary>
		public ICurrencyCollection ServicingCurrencies
		{
			get
			{
				// Fetched from CurrencyManager on first read and kept for the life of the view
				// model.
				if (m_ServicingCurrencies == null)
					m_ServicingCurrencies = CurrencyManager.CurrencyServicingCollection;

				return m_ServicingCurrencies;
			}
		}

		/// <summary>
		/// Назначение платежа
		/// </summary>
		public string Assignment
		{
			get { return Oes.RejectInfo.Assignment; }
			set
			{
				Oes.RejectInfo.Assignment = value;
				RaisePropertyChanged(() => Assignment);
			}
		}

		/// <summary>
		/// Список кодов, характеризующих операцию по признакам подозрительности
		/// </summary>
		public ObservableCollection<ISuspectOperationRefCodeBase> SuspectCodes
		{
			get
			{
				// Built from Oes on first read; later changes to Oes are not seen until
				// ResetSuspectCodesInnerFields clears the cache.
				if (m_SuspectCodes == null)
				{
					m_SuspectCodes = new ObservableCollection<ISuspectOperationRefCodeBase>(Oes.SuspectCodes);
				}

				return m_SuspectCodes;
			}
		}

		/// <summary>
		/// Список кодов дополнительных критериев отнесения операции к подозрительной по версии Банка
		/// </summary>
		public ObservableCollection<ISuspectOperationRefCodeBase> BankCriterias
		{
			get
			{
				if (m_BankCriterias == null)
				{
					m_BankCriterias = new ObservableCollection<ISuspectOperationRefCodeBase>(Oes.BankCriterias);
				}

				return m_BankCriterias;
			}
		}

		/// <summary>
		/// Список кодов необычных операций
		/// </summary>
		public ObservableCollection<ISuspectOperationRefCodeBase> UnusualCodes
		{
			get
			{
				if (m_UnusualCodes == null)
				{
					m_UnusualCodes = new ObservableCollection<ISuspectOperationRefCodeBase>(Oes.UnusualCodes);
				}

				return m_UnusualCodes;
			}
		}

		#endregion

		#region REGION ReadOnly Fields

		public bool IsSuspectCodesReadOnly
		{
			get { return IsReadOnly; }
		}

		public bool IsUnusualCodesReadOnly
		{
			// Unusual codes can be edited only when the view is editable and Code_6001 is among
			// the suspect codes; the same rule applies to bank criteria below.
			get { return IsReadOnly || !SuspectCodes.Contains(SuspectOperationCodesReference.Code_6001); }
		}

		public bool IsBankCriteriasReadOnly
		{
			get { return IsReadOnly || !SuspectCodes.Contains(SuspectOperationCodesReference.Code_6001); }
		}

		public bool IsOperationSumAmountInRubEquivalentReadOnly
		{
			// The equivalent is derived from the amount in the resident currency, so it is locked
			// for that currency.
			get { return IsReadOnly || OperationCurrency == CurrencyManager.ResidentCurrency; }
		}

		#endregion

		#endregion

		#region REGION Command

		#region FillParametersCommand

		void FillParametersCommandExecute()
		{
			FillOesParametersByOperationalDocumentID(OperationalDocumentID);
		}

		bool FillParametersCommandCanExecute()
		{
			// Disables the command when the view is disabled or the document ID is empty or
			// whitespace.
			return IsEnabled && !string.IsNullOrWhiteSpace(OperationalDocumentID);
		}

		public ICommand FillParametersCommand
		{
			get
			{
				if (m_FillParametersCommand == null)
				{
					m_FillParametersCommand = new RDelegateCommand(
						() => FillParametersCommandExecute(),
						() => FillParametersCommandCanExecute());
				}
				return m_FillParametersCommand;
			}
		}

		#endregion

		#endregion

		#region REGION Загрузка из операции

		/// <summary>
		/// A blank ID is rejected with a warning before any lookup.
		/// </summary>
		void FillOesParametersByOperationalDocumentID(string sOperationalDocumentID)
		{
			if (string.IsNullOrWhiteSpace(sOperationalDocumentID))
			{
				MessageBox.Show("Не заполнен ИД операционного документа", "Предупреждение", MessageBoxServiceButton.OK, MessageBoxServiceImage.Exclamation);
				return;
			}

			var isExisted = false;
			var hasSevealExisted = false;
			var hasUnknownException = false;

			// The lookup has three outcomes: a single report found, none found, or too many; any
			// other exception aborts the load with an error.
			var oesIdService = new OesIDGetter(sOperationalDocumentID, RObjectStandardTypes.OesRejectPerformOperation);
			try
			{
				oesIdService.Execute();
				isExisted = true;
			}
			catch (RDBNotFoundException) { isExisted = false; }
			catch (RDBTooManyRowsException) { hasSevealExisted = true; }
			catch (Exception) { hasUnknownException = true; }

			if (hasUnknownException)
			{
				MessageBox.Show("Ошибка загрузки информации по операционному документу", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
				return;
			}

			if (hasSevealExisted)
			{
				MessageBox.Show("Обнаружено несколько ОЭС по указанному операционному документу. Загрузка не произведена", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
				return;
			}

			if (isExisted)
			{
				var result = MessageBox.Show("В базе уже находится сообщение ОЭС с таким номером документа, загрузить его?", "Предупреждение", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
				if (result == MessageBoxServiceResult.Yes)
				{
					// A fresh instance is loaded by the found ID so that no data from the report
					// being edited carries over.
					Oes = new ROesRejectPerformOperation();
					Oes.ID = oesIdService.Result;
					Oes.Load();

					//инициализация клиента
					InitExistingClient();
					// The cached collections still hold the old report's codes, so they are
					// dropped to be rebuilt from the loaded one.
					ResetSuspectCodesInnerFields();

					RefreshAllProperties();
					CheckProperty();
				}
			}
			else
			{
				// Reject info is built for the current Oes and assigned only after Load succeeds,
				// so a failed load keeps the previous info.
				var rejectInfo = new RRejectPerformOperationInfo(Oes, true);
				rejectInfo.OperationalDocumentID = sOperationalDocumentID;
				try
				{
					rejectInfo.Load();
					Oes.RejectInfo = rejectInfo;
					RefreshAllProperties();
				}
				catch
				{
					hasUnknownException = true;
				}
				if (hasUnknownException)
				{
					MessageBox.Show("При загрузке информации об ОПЕРАЦИИ произошла ошибка, проверьте правильность ввода, либо настройку правил начитки информации по операции в соответствующем именованном списке", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
				}

				if (!hasUnknownException)
				{
					// After the assignment above, OperationalDocumentID returns the ID just
					// loaded, so it is parsed here as the operation key.
					ROesMemberFromOperationCollection partyCollection = new ROesMemberFromOperationCollection(Decimal.Parse(OperationalDocumentID));
					try
					{
						partyCollection.Load();
						// The first participant becomes the natural-person client; an empty result
						// or a client that is not INatural is reported as a client load error.
						if (partyCollection.Count > 0)
						{
							NaturalClient = (INatural)partyCollection[0].Client;
							SelectedOesClientType = OesMemberType.Natural;
						}
						else
						{
							hasUnknownException = true;
						}						
					}
					catch
					{
						hasUnknownException = true;
					}
					if (hasUnknownException)
					{
						MessageBox.Show("При загрузке информации о КЛИЕНТЕ произошла ошибка, проверьте правильность ввода, либо настройку правил начитки информации по плательщику в соответствующем именованном списке", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
					}
				}

				if (!hasUnknownException)
				{
					try
					{
						// Codes are loaded into Oes, then the caches are dropped and the change
						// raised so bindings pick up the rebuilt collections.
						Oes.LoadSuspectCodes(decimal.Parse(OperationalDocumentID));
						ResetSuspectCodesInnerFields();
						
						RaisePropertyChanged(() => SuspectCodes);
						RaisePropertyChanged(() => UnusualCodes);
						RaisePropertyChanged(() => BankCriterias);
					}
					catch
					{
						hasUnknownException = true;
					}
					if (hasUnknownException)
					{
						MessageBox.Show("При загрузке информации о КЛИЕНТЕ произошла ошибка, проверьте правильность ввода, либо настройку правил начитки информации по плательщику в соответствующем именованном списке", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
					}
				}

				// Validation runs even after a failed step, so fields that were not filled show
				// their errors.
				CheckProperty();
			}
		}

		private void ResetSuspectCodesInnerFields()
		{
			m_BankCriterias = null;
			m_SuspectCodes = null;
			m_UnusualCodes = null;
		}

		#endregion

		/// <summary>
		/// The child dialog's result object is read as the type of code list that was edited.
		/// </summary>
		protected override void OnChildModalActivityTerminate(IActivity activity)
		{
			SuspectOperationCodeType type = (SuspectOperationCodeType)activity.Result.ResultObject;

			if (type == SuspectOperationCodeType.BankCriteria)
			{
				foreach (var code in BankCriterias)
				{
					// Contains is a substring test, so a description already inside the text is
					// not added again.
					if (!AdditionalInformation.Contains(code.Description))
					{
						// Appends with a ";" separator and strips a leading one, so "" plus A
						// becomes "A" and then "A" plus B becomes "A;B".
						AdditionalInformation += ";" + code.Description;
						AdditionalInformation = AdditionalInformation.TrimStart(';');
					}
				}
			}

			// The suspect codes may now include or lack Code_6001, which both read-only flags
			// depend on.
			RaisePropertyChanged(() => IsBankCriteriasReadOnly);
			RaisePropertyChanged(() => IsUnusualCodesReadOnly);

			base.OnChildModalActivityTerminate(activity);
		}
	}
}
