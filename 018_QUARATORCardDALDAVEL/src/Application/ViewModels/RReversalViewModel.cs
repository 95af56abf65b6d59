/*
 * Drives the screen that views, edits or creates a reversal message for a card transaction. The
 * constructor reads the activity's mode and message id, sets the edit mode and title, then calls
 * OnCreate. OnCreate warns about earlier chargebacks or reversals, sets which controls are
 * enabled, and seeds the amounts and the reason code. Most properties lazily load data tied to the
 * original transaction in CardTransaction (card program, processing code, countries, MCC,
 * terminal, merchant agreement) and cache it in fields. OnOkCommand confirms with the user, checks
 * the card against BIN tables, rescales the submission sum and calls Save, which may retry once
 * with warnings accepted.
 */
namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq.Expressions;
	using System.Windows;

	using QUARATOR.Activity.Core;
	using QUARATOR.Address.Model.Implementation;
	using QUARATOR.Business.Address;
	using QUARATOR.Business.BankTopology;
	using QUARATOR.Business.Card;
	using QUARATOR.Business.Client;
	using QUARATOR.Business.Core;
	using QUARATOR.Business.Money;
	using QUARATOR.Card.Model.Implementation;
	using QUARATOR.Card.DALDAVEL.Application.Activities;
	using QUARATOR.Common;
	using QUARATOR.Controls;
	using QUARATOR.Core;
	using QUARATOR.Core.Metadata.Reflection;
	using QUARATOR.Core.Security;
	using QUARATOR.ExternalSystem.Card.Terminal;
	using QUARATOR.MfoDialog.Model.Extensions;
	using QUARATOR.ViewModel.Core;

	/// <summary>
	/// Activity is cast to RReversalActivity in the constructor, so this view model works only with
	/// that activity type.
	/// </summary>
	public class RReversalViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
	{
		/// <summary>
		/// Id of the original transaction, set only in create mode. A value of 0 keeps
		/// CardTransaction and _NotOriginalExtension from loading anything.
		/// </summary>
		private decimal _idCardTransactionId;
		private RCardTransaction _cardTransaction;
		private ICardTransactionNotOriginal _nNotOriginalExtension;

		/// <summary>
		/// Id of a stored reversal. When it is greater than 0, ReversalMessage loads that record
		/// instead of building a new one from the original.
		/// </summary>
		private decimal _idReversalTransactionId;
		private RReversalCardTransaction _reversalMessage;
		private bool _createNewMessage;

		private RCardProgramm _cardProgram;
		private RProcessingCode _processingCode;

		private RCountry _aCONCountry;
		private RCountry _iCONCountry;
		private RFirmCategory _merchantCategoryCode;
		private bool _isVisibleMCC;

		private decimal _idTerminal;
		private RTerminal _terminal;
		/// <summary>
		/// The value -1 means "not yet queried". The MerchantAgreeId getter replaces it with null
		/// or the found id on the first read, so the query runs at most once.
		/// </summary>
		private decimal? _nMerchantAgreeId = -1;
		private bool _isEnabledReasonCode;
		/// <summary>
		/// Selects the reason-code set passed to GetCodeCollection. OnCreate sets it to 1, 2 or 3
		/// and must do so before ReasonCodes is first read.
		/// </summary>
		private int _rsnt;
		private RReasonCodeCollection _reasonCodes;

		private IDictionary<DocIndicator, string> _objDocIndicators;

		private bool _isEnabledReversalType;
		private IDictionary<ReversalType, string> _objReversalTypes;
		private ReversalType _reversalType;

		/// <summary>
		/// Null means "not queried yet, or the query failed". A query that returns a row with no
		/// value stores -1, which stops further queries.
		/// </summary>
		private decimal? _nPrevReversalSTRF;
		private decimal? _nChgBackSTRF;

		/// <summary>
		/// Mode 1 edits a stored reversal, mode 2 creates one, and any other mode views one.
		/// S01MessageId holds the original transaction id in create mode and the reversal id
		/// otherwise.
		/// </summary>
		public RReversalViewModel(IActivity activity) : base(activity)
		{
			RReversalActivity activityMy = (RReversalActivity)this.Activity;
			try
			{
				switch ((int)activityMy.ModeOfWork.Value)
				{
					case 1:
						// The id is stored before SetEditMode so that reading ReversalMessage.SCDE
						// loads the stored message. An SCDE below 2 locks the common fields.
						if (activityMy.S01MessageId != null && activityMy.S01MessageId.Value != null)
							_idReversalTransactionId = activityMy.S01MessageId.Value.Value;
						this.SetEditMode(ReversalMessage.SCDE < 2 ? ViewModelEditMode.EditButLockCommon : ViewModelEditMode.Edit);
						this.Title = "Редактирование сообщения отмены карточной транзакции";
						break;
					case 2:
						this.SetEditMode(ViewModelEditMode.CreateNew);
						this.Title = "Создание сообщения отмены карточной транзакции";
						break;
					default:
						this.SetEditMode(ViewModelEditMode.Edit);
						this.Title = "Просмотр сообщения отмены карточной транзакции";
						break;
				}

				if (activityMy.S01MessageId != null && activityMy.S01MessageId.Value != null)
				{
					// IsNewObject follows the edit mode set above, so the id goes to the
					// original-transaction field only in create mode.
					if (this.IsNewObject)
					{
						_idCardTransactionId = activityMy.S01MessageId.Value.Value;
						this.Title = this.Title + " " + _idCardTransactionId.ToString("F0");
					}
					else
					{
						_idReversalTransactionId = activityMy.S01MessageId.Value.Value;
						this.Title = this.Title + " " + _idReversalTransactionId.ToString("F0");
					}
				}
				else
				{
					MessageBox.Show("Отсутствует идентификатор " + (this.IsNewObject ? "оригинального сообщения!" : "сообщения отмены!"), "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Stop);
					this.Activity.Terminate();
				}

				// OnCreate reads CardTransaction and ReversalMessage, so it must run after the ids
				// above are assigned.
				OnCreate();
			}
			catch (RGeneralException)
			{
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Read from ScriptState and passed to CopyFromOriginal when a new reversal is built from
		/// the original.
		/// </summary>
		public decimal? nEMID
		{
			get
			{
				return ScriptState.EMID;
			}
		}

		public RCardTransaction CardTransaction
		{
			get
			{
				// Loads only when the id is positive. If Load throws, the error goes to the
				// protocol and the created but unloaded object stays cached, so the load is not
				// retried.
				if (_cardTransaction == null && _idCardTransactionId > 0)
				{
					try
					{
						_cardTransaction = new RCardTransaction(_idCardTransactionId);
						_cardTransaction.Load();
					}
					catch (RGeneralException e)
					{
						RFinMessageEditViewModel.pr_putProtocolMessage("не удалось получить оригинальную транзакцию с Ид: " + _idCardTransactionId.ToString("F0") + e.Message, true);
					}
				}
				return _cardTransaction;
			}

			set
			{
				_cardTransaction = value;
				NotifyPropertyChanged(() => CardTransaction);
			}
		}

		public ICardTransactionNotOriginal _NotOriginalExtension
		{
			get
			{
				// When no stored extension exists (RDBNotFoundException), a new extension built
				// with the true flag is cached. Once an original id is known, callers get an
				// object instead of null.
				if (_nNotOriginalExtension == null && _idCardTransactionId > 0)
				{
					_nNotOriginalExtension = new RCardTransactionNotOriginal(_idCardTransactionId, false);
					try
					{
						_nNotOriginalExtension.Load();
					}
					catch (RDBNotFoundException)
					{
						_nNotOriginalExtension = new RCardTransactionNotOriginal(true);
					}
				}
				return _nNotOriginalExtension;
			}

			set
			{
				_nNotOriginalExtension = value;
				NotifyPropertyChanged(() => _NotOriginalExtension);
			}
		}

		[RValidateProperty]
		public RReversalCardTransaction ReversalMessage
		{
			get
			{
				// Three paths: load the stored reversal when its id is positive; otherwise build a
				// new one from the original; otherwise return null. On a load failure the unloaded
				// object stays cached.
				if (_reversalMessage == null)
				{
					if (_idReversalTransactionId > 0)
					{
						try
						{
							_reversalMessage = new RReversalCardTransaction(_idReversalTransactionId);
							_reversalMessage.Load();
						}
						catch (RGeneralException e)
						{
							RFinMessageEditViewModel.pr_putProtocolMessage("не удалось получить сообщение отмены с Ид: " + _idReversalTransactionId.ToString("F0") + e.Message, true);
						}
					}
					else if (_cardTransaction != null)
					{
						// This branch reads the _cardTransaction field, not the CardTransaction
						// property, so the original must already have been loaded through the
						// property. OnCreate reads CardTransaction before it reads
						// ReversalMessage.
						_reversalMessage = new RReversalCardTransaction(true);

						_reversalMessage.CopyFromOriginal(_cardTransaction, _NotOriginalExtension, nEMID);

						if (_cardTransaction.SmartExtension != null)
						{
							RCardTransactionSmartExtention taccc = new RCardTransactionSmartExtention(true);
							// The reversal receives a clone of a freshly constructed extension,
							// not the original's extension data.
							_reversalMessage.SmartExtension = (RCardTransactionSmartExtention)((ObservableObject)taccc).Clone();
						}
					}
				}
				return _reversalMessage;
			}

			set
			{
				_reversalMessage = value;
				NotifyPropertyChanged(() => ReversalMessage);
			}
		}

		/// <summary>
		/// Reads and writes ERRS on the original transaction, not on the reversal. The setter also
		/// notifies IsEnabledOkButton, which depends on this value.
		/// </summary>
		public string CodeErrs
		{
			get
			{
				return CardTransaction.ERRS;
			}

			set
			{
				CardTransaction.ERRS = value;
				NotifyPropertyChanged(() => CodeErrs);
				NotifyPropertyChanged(() => IsEnabledOkButton);
			}
		}

		public bool CreateNewMessage
		{
			get
			{
				return _createNewMessage;
			}

			set
			{
				_createNewMessage = value;
				NotifyPropertyChanged(() => CreateNewMessage);
			}
		}

		public bool IsEnabledOkButton
		{
			get
			{
				// True only when CodeErrs holds text. Null or an empty string gives false.
				return !string.IsNullOrEmpty(CodeErrs);
			}
		}

		public RCardProgramm CardProgram
		{
			get
			{
				// Loaded by the original's ESH9. An unknown ESH9 yields a program built with the
				// true flag. An empty ESH9 leaves the field null, so the check repeats on every
				// read.
				if (_cardProgram == null && !string.IsNullOrEmpty(CardTransaction.ESH9))
				{
					_cardProgram = new RCardProgramm(CardTransaction.ESH9);
					try
					{
						_cardProgram.Load();
					}
					catch (RDBNotFoundException)
					{
						_cardProgram = new RCardProgramm(true);
					}
				}
				return _cardProgram;
			}
		}

		public RProcessingCode ProcessingCode
		{
			get
			{
				// Loaded from the original's P003 when it is present. A missing record is replaced
				// by a code built with the true flag. A null P003 leaves the field null.
				if (_processingCode == null)
				{
					if (CardTransaction.P003 != null)
					{
						_processingCode = new RProcessingCode(CardTransaction.P003.Value);
						try
						{
							_processingCode.Load();
						}
						catch (RDBNotFoundException)
						{
							_processingCode = new RProcessingCode(true);
						}
					}
				}
				return _processingCode;
			}
		}

		public bool IsVisibleACON
		{
			get
			{
				// The country is shown unless it equals RCountry.Empty.
				return !ACONCountry.Equals(RCountry.Empty);
			}
		}

		public RCountry ACONCountry
		{
			get
			{
				// A not-found lookup keeps the default new RCountry() in the field. ICONCountry
				// instead stores RCountry.Empty in that case.
				if (_aCONCountry == null && CardTransaction.ACON != null)
				{
					_aCONCountry = new RCountry();
					try
					{
						_aCONCountry = RCountry.GetCountry(CardTransaction.ACON.ID);
					}
					catch (RDBNotFoundException)
					{
					}
				}
				return _aCONCountry;
			}
		}

		public bool IsVisibleICON
		{
			get
			{
				return !ICONCountry.Equals(RCountry.Empty);
			}
		}

		public RCountry ICONCountry
		{
			get
			{
				if (_iCONCountry == null && CardTransaction.ICON != null)
				{
					_iCONCountry = new RCountry();
					try
					{
						_iCONCountry = RCountry.GetCountry(CardTransaction.ICON.ID);
					}
					catch (RDBNotFoundException)
					{
						_iCONCountry = RCountry.Empty;
					}
				}
				return _iCONCountry;
			}
		}

		public bool IsVisibleMCC
		{
			get
			{
				return _isVisibleMCC;
			}

			set
			{
				_isVisibleMCC = value;
				RaisePropertyChanged(() => IsVisibleMCC);
			}
		}

		public RFirmCategory MerchantCategoryCode
		{
			get
			{
				// Needs both P026 and the card program's payment system. Success shows the MCC;
				// failure hides it and writes to the protocol. The object is cached even after a
				// failure, so the lookup is not retried.
				if (_merchantCategoryCode == null)
				{
					if (CardTransaction.P026 != null && !string.IsNullOrEmpty(CardProgram.PaymentSystem))
					{
						_merchantCategoryCode = new RFirmCategory();
						_merchantCategoryCode.DisableAutoLoad = true;

						try
						{
							_merchantCategoryCode.Load(CardProgram.PaymentSystem, CardTransaction.P026.Value);
							IsVisibleMCC = true;
						}
						catch (RGeneralException e)
						{
							IsVisibleMCC = false;
							RFinMessageEditViewModel.pr_putProtocolMessage("не удалось получить описание для MCC=" + CardTransaction.P026 + " для платежной системы " + CardProgram.PaymentSystem + " " + e.Message, true);
						}
					}
				}
				return _merchantCategoryCode;
			}
		}

		public string CardNumberMasked
		{
			get
			{
				// The masked number appears in the confirmation and success messages of
				// OnOkCommand.
				return RCardBase.MakeMask(CardTransaction.P002);
			}
		}

		public RTerminal Terminal
		{
			get
			{
				// Also reloads whenever the cached terminal's TerminalId no longer equals P041, so
				// a changed P041 is picked up. The adapter turns P041 into a numeric id. An id of
				// 0 or less, or a failed fetch, leaves the previous terminal in place.
				if ((_terminal == null && !string.IsNullOrEmpty(CardTransaction.P041)) || (_terminal != null && !_terminal.TerminalId.Equals(CardTransaction.P041)))
				{
					RTerminalIdAdapter terminalIDAdapter = new RTerminalIdAdapter(CardTransaction.P041);
					terminalIDAdapter.Execute();
					_idTerminal = terminalIDAdapter.IdTerminal;

					if (_idTerminal > 0)
					{
						try
						{
							_terminal = RTerminal.GetTerminal(_idTerminal);
						}
						catch (RGeneralException e)
						{
							RFinMessageEditViewModel.pr_putProtocolMessage("не удалось получить параметры терминала Ид=" + _idTerminal.ToString() + " " + e.Message, true);
						}
					}
				}
				return _terminal;
			}

			set
			{
				_terminal = value;
				NotifyPropertyChanged(() => Terminal);
			}
		}

		public decimal? MerchantAgreeId
		{
			get
			{
				// The -1 sentinel is cleared to null before the query. A failure or an empty
				// result therefore leaves null and the query is never retried. The query takes the
				// highest agreement id linked to terminal P041 and the transaction currency,
				// filtered by T31BACP = 4.
				if (_nMerchantAgreeId == -1)
				{
					_nMerchantAgreeId = null;
					try
					{
						RBaseCommand command = new RBaseCommand("SELECT MAX(N30AGID) AS agid FROM B54,B55,N30,T31 WHERE B54P041=:p041 AND B55MRBR=B54MRBR AND B55JPID=N30CLID AND N30CURC=:CurrCodeTr AND N30AGTP=T31AGRC AND T31BACP=4");
						command.Parameters.Add("p041", CardTransaction.P041);
						command.Parameters.Add("CurrCodeTr", CardTransaction.TransactionSum.Currency.ID);

						using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
						{
							using (IDataReader reader = saveProvider.ExecuteReader(command.SQL, command.Parameters))
							{
								if (reader.Read())
								{
									Object o = reader["agid"];
									if (o != DBNull.Value)
									{
										_nMerchantAgreeId = Convert.ToDecimal(o);
									}
								}
							}
						}
					}
					catch (RGeneralException e)
					{
						RFinMessageEditViewModel.pr_putProtocolMessage("не удалось получить идентификатор договора с ТСП: " + e.Message, true);
					}
				}
				return _nMerchantAgreeId;
			}
		}

		public bool MerchanAccountingFlag
		{
			get
			{
				// Returns true when the terminal has an office. With no office, it returns true
				// only if a positive merchant agreement id exists. It returns false when there is
				// no terminal. Example: OfficeId null and MerchantAgreeId null gives null > 0,
				// which is false.
				if (Terminal != null)
				{
					if (Terminal.OfficeId == null)
					{
						decimal? merchantAgreeId = MerchantAgreeId;

						return merchantAgreeId > 0 && merchantAgreeId != null;
					}
					else return true;
				}
				return false;
			}
		}

		public bool IsEnabledReasonCode
		{
			get
			{
				return _isEnabledReasonCode;
			}

			set
			{
				// Forced to false when the object cannot be edited, so read-only modes never
				// enable the field.
				_isEnabledReasonCode = IsCanEditObject ? value : false;
				RaisePropertyChanged(() => IsEnabledReasonCode);
			}
		}

		public RReasonCodeCollection ReasonCodes
		{
			get
			{
				// Fetches the codes for _rsnt, the payment system, ESH9 and SRVI, then puts "<не
				// задано>" with code -1 first. A failure in the fetch caches an empty collection
				// and clears the backing flag without a change notification.
				if (_reasonCodes == null)
				{
					_reasonCodes = new RReasonCodeCollection();
					try
					{
						_reasonCodes = _reasonCodes.GetCodeCollection(this._rsnt, this.CardProgram.PaymentSystem, this.CardTransaction.ESH9, this.CardTransaction.SRVI);
						_reasonCodes.Insert(0, new Model.Implementation.RReasonCode(-1, "<не задано>"));
					}
					catch (Exception)
					{
						_isEnabledReasonCode = false;
					}
				}
				return _reasonCodes;
			}
		}

		public bool IsVisibleDocIndicator
		{
			get
			{
				if (DocIndicatorList.Count > 0)
					return true;
				else
					return false;
			}
		}

		public IDictionary<DocIndicator, string> DocIndicatorList
		{
			get
			{
				if (_objDocIndicators == null)
				{
					// The list comes from GetDictionary with false. IsVisibleDocIndicator shows
					// the field whenever this list has any entry.
					_objDocIndicators = QUARATOR.Core.EnumUtility.GetDictionary<DocIndicator>(false);
				}
				return _objDocIndicators;
			}
		}

		public DocIndicator DocIndicator
		{
			get
			{
				// The single-digit character is mapped to the enum value; null or an undefined
				// digit falls back to None. The setter stores only the first digit, so
				// the enum values are assumed to be 0-9.
				Int32 intTemp = (ReversalMessage.NotOriginalExtension.DocIndicator != null) ? (Int32)Char.GetNumericValue(ReversalMessage.NotOriginalExtension.DocIndicator.Value) : -1;

				if (Enum.IsDefined(typeof(DocIndicator), intTemp))
				{
					return (DocIndicator)intTemp;
				}
				else
					return DocIndicator.None;
			}

			set
			{
				// Example: value 3 becomes "3" and is stored as the char '3'. The getter turns '3'
				// back into 3 through Char.GetNumericValue.
				String tempValue = ((Int32)value).ToString();
				ReversalMessage.NotOriginalExtension.DocIndicator = (String.IsNullOrEmpty(tempValue)) ? null : (Char?)tempValue[0];
				RaisePropertyChanged(() => DocIndicator);
			}
		}

		public bool IsEnabledReversalType
		{
			get
			{
				return _isEnabledReversalType;
			}

			set
			{
				_isEnabledReversalType = value;
				RaisePropertyChanged(() => IsEnabledReversalType);
			}
		}

		public ReversalType ReversalType
		{
			get
			{
				return _reversalType;
			}

			set
			{
				_reversalType = value;
				RaisePropertyChanged(() => ReversalType);
			}
		}

		public IDictionary<ReversalType, string> ReversalTypeList
		{
			get
			{
				if (_objReversalTypes == null)
				{
					_objReversalTypes = QUARATOR.Core.EnumUtility.GetDictionary<ReversalType>();
				}

				// Reading the list resets ReversalType to Full every time, and raises a change
				// notification.
				ReversalType = ReversalType.Full;
				return _objReversalTypes;
			}
		}

		public bool IsVisibleP043
		{
			get
			{
				// Example: " 00 " trims to "00", so it counts as visible, as does a value made
				// only of spaces.
				return string.IsNullOrEmpty(CardTransaction.P043.Trim()) || CardTransaction.P043.Trim() == "00";
			}
		}

		public bool IsVisibleES20
		{
			get
			{
				// Always false, so ES20 is never shown.
				return false;
			}
		}

		public decimal? PrevReversalSTRF
		{
			get
			{
				// Takes the highest S01STRF among messages with MTID 1440, TPRF 1, 2, 4 or 5 and
				// the same P031 as the original. A row with no value stores -1. No row or an
				// exception leaves null, so the next read queries again.
				if (!_nPrevReversalSTRF.HasValue)
				{
					try
					{
						RBaseCommand command = new RBaseCommand("SELECT MAX(S01STRF) AS strf FROM S01 WHERE S01P031=:p031 AND S01MTID=1440 AND S01TPRF IN (1,2,4,5)");
						command.Parameters.Add("p031", CardTransaction.P031);

						using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
						{
							using (IDataReader reader = saveProvider.ExecuteReader(command.SQL, command.Parameters))
							{
								if (reader.Read())
								{
									Object o = reader["STRF"];
									if (o != DBNull.Value)
									{
										_nPrevReversalSTRF = Convert.ToDecimal(o);
									}
									else
									{
										_nPrevReversalSTRF = -1;
									}
								}
							}
						}
					}
					catch (RGeneralException e)
					{
						RFinMessageEditViewModel.pr_putProtocolMessage("не удалось получить идентификатор прешествовашей отмены по оригинальной транзакции: " + e.Message, true);
					}
				}
				return _nPrevReversalSTRF;
			}
		}

		public decimal? ChgBackSTRF
		{
			get
			{
				// Skipped entirely when the original itself has MTID 1442, which leaves null.
				// Otherwise it takes the highest MTID-1442 S01STRF with the same P031 whose P024
				// is 450 or 453, or 451 or 454 when the original's P024 is 205 or 282. The -1
				// convention is the same as in PrevReversalSTRF.
				if (!_nChgBackSTRF.HasValue && CardTransaction.MTID != 1442)
				{
					try
					{
						RBaseCommand command = new RBaseCommand("SELECT MAX(S01STRF) AS STRF FROM S01 WHERE S01MTID=1442 and S01P031=:p031 AND ((:p024 IN (205, 282) and S01P024 IN (451, 454)) OR S01P024 IN (450, 453))");
						command.Parameters.Add("p031", CardTransaction.P031);
						command.Parameters.Add("p024", CardTransaction.P024);

						using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
						{
							using (IDataReader reader = saveProvider.ExecuteReader(command.SQL, command.Parameters))
							{
								if (reader.Read())
								{
									Object o = reader["STRF"];
									if (o != DBNull.Value)
									{
										_nChgBackSTRF = Convert.ToDecimal(o);
									}
									else
									{
										_nChgBackSTRF = -1;
									}
								}
							}
						}
					}
					catch (RGeneralException e)
					{
						RFinMessageEditViewModel.pr_putProtocolMessage("не удалось получить идентификатор возврата платежа по оигинальной транзакции: " + e.Message, true);
					}
				}
				return _nChgBackSTRF;
			}
		}

		private void OnCreate()
		{
			// The warnings apply only to new reversals: first an existing chargeback, then an
			// earlier reversal. Answering No terminates the activity, but this method keeps
			// running and can still show the second prompt.
			if (this.IsNewObject)
			{
				// In C#, null > 0 is false, and -1 marks "no record", so only a real id triggers
				// the prompt.
				if (ChgBackSTRF > 0 && ChgBackSTRF != null)
				{
					if (MessageBox.Show("На данную операцию уже пришел возврат платежа (Ид: " + ChgBackSTRF.Value.ToString("F0") + ")! Отмена может быть недопустима! Сформировать отмену?", "Предупреждение", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
					{
						this.Activity.Terminate();
					}
				}

				if (PrevReversalSTRF > 0 && PrevReversalSTRF != null)
				{
					if (MessageBox.Show("По данной операции уже формировалась отмена (Ид: " + PrevReversalSTRF.Value.ToString("F0") + ")! Сформировать повторную отмену?", "Предупреждение", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
					{
						this.Activity.Terminate();
					}
				}
			}

			// Reversal type is editable only if the object is editable, the original's MTID is not
			// 1442, and either MTID is not 1240, or P024 is neither 205 nor 282, or the payment
			// system is "MCI". Example: MTID 1240, P024 205 and another payment system give false.
			IsEnabledReversalType = this.IsCanEditObject && ((this.CardTransaction.MTID != 1442) && (this.CardTransaction.MTID != 1240 || (this.CardTransaction.P024 != 205 && this.CardTransaction.P024 != 282 || this.CardProgram.PaymentSystem == "MCI")));

			// Runs in every mode, so an edited stored reversal also has both amounts reset to the
			// original's amount.
			ReversalMessage.OrigAmount = CardTransaction.TransactionSum.Amount;
			ReversalMessage.Amount = CardTransaction.TransactionSum.Amount;

			// Uses the same three-way split by MTID and P024 as the reason-code defaulting below:
			// 1 for MTID 1442, 3 for MTID 1240 with P024 205 or 282, and 2 otherwise.
			if (CardTransaction.MTID == 1442)
			{
				_rsnt = 1;
			}
			else if (CardTransaction.MTID == 1240 && (CardTransaction.P024 == 205 || CardTransaction.P024 == 282))
			{
				_rsnt = 3;
			}
			else
			{
				_rsnt = 2;
			}

			IsVisibleMCC = true;

			// Enabled only when the original has a positive P026. The setter still forces false
			// when editing is not allowed.
			if (CardTransaction.P026 > 0 && CardTransaction.P026 != null)
			{
				IsEnabledReasonCode = true;
			}
			else
			{
				IsEnabledReasonCode = false;
			}

			// This first read of ReasonCodes triggers the lookup with the _rsnt just set. A failed
			// fetch leaves the list empty and skips the defaulting. Otherwise entry 0 is the "<не
			// задано>" item with -1, and the last branch enables the field regardless of P026.
			if (ReasonCodes.Count > 0)
			{
				if (this.CardTransaction.MTID == 1442)
				{
					ReversalMessage.ReasonCode = this._NotOriginalExtension.ReasonCode;
				}
				else if (CardTransaction.MTID == 1240 && (CardTransaction.P024 == 205 || CardTransaction.P024 == 282))
				{
					ReversalMessage.ReasonCode = 0;
				}
				else
				{
					ReversalMessage.ReasonCode = ReasonCodes[0].ReasonCode;
					IsEnabledReasonCode = true;
				}
			}
		}

		protected override bool OnCanOkCommand()
		{
			// Reads the field directly, so ReversalMessage must already have been built. OK is
			// allowed only while the reversal has unsaved changes.
			bool result = base.OnCanOkCommand();
			result = result && _reversalMessage.NeedToSave;
			return result;
		}

		protected override void OnOkCommand()
		{
			// Stays true only if every confirmation and check passes. When the message has no
			// pending changes, all checks are skipped and the save still runs.
			bool isCancelChecks = true;

			if (_reversalMessage.NeedToSave)
			{
				// When BMTP is 1 and the original's MTID is not 1442, the prompt adds a note about
				// allowing settlements with the firm.
				MessageBoxResult result = MessageBox.Show("Отменить операцию по карте " + CardNumberMasked + ((_reversalMessage.BMTP == 1 && _cardTransaction.MTID != 1442) ? " и разрешить расчеты с фирмой" : "") + "?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
				if (result == MessageBoxResult.No)
				{
					isCancelChecks = false;
				}
				else
				{
					string binString1;
					string binString2;
					decimal? issuerId;
					int? issuerCountryId;
					string adci;
					int? binFlag1;
					int? checkLuhnFlag;
					int? binFlag2;

					// CheckBINTable returns the issuer data through out parameters. An empty ADCI
					// counts as a failed BIN check and stops the save.
					_reversalMessage.CheckBINTable(out binString1, out binString2, out issuerId, out issuerCountryId, out adci, out binFlag1, out checkLuhnFlag, out binFlag2);

					if (string.IsNullOrEmpty(adci))
					{
						isCancelChecks = false;
						MessageBox.Show("Не прошла проверка по BIN-таблицам", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Stop);
					}
					else
					{
						// Relies on issuerId and issuerCountryId both being non-null whenever ADCI
						// is set, because .Value throws on null.
						_reversalMessage.IIDC = issuerId.Value;

						RCountry issuerCountry = RCountry.GetCountry(issuerCountryId.Value);
						if (issuerCountry != null)
						{
							_reversalMessage.ICON = issuerCountry;
						}

						_reversalMessage.ADCI = adci;

						// With Luhn flag 1 and a card number present, a CheckLuhn result of 0 asks
						// whether to keep the number. Answering No cancels the save.
						if (checkLuhnFlag == 1 && !string.IsNullOrEmpty(_reversalMessage.P002) && RBaseCardTransaction.CheckLuhn(_reversalMessage.P002) == 0)
						{
							result = MessageBox.Show("Сохранить некоррекный номер карты " + CardNumberMasked + "?", "Проверка номера карты", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
							if (result == MessageBoxResult.No)
							{
								isCancelChecks = false;
							}
						}
					}
				}
			}

			if (isCancelChecks)
			{
				// The submission sum is first copied from the transaction sum. For MTID 1442, or
				// MTID 1240 with P024 205, it is then scaled by the original's
				// submission-to-transaction ratio. Example: reversal 5000 and original 10000 with
				// submission 8000 give 5000 * 8000 / 10000 = 4000 minimal units.
				RSum t = this.ReversalMessage.SubmissionTransactionSum as RSum;
				t.CopyFromSum(this.ReversalMessage.TransactionSum);

				if (this.CardTransaction.MTID == 1442 || (this.CardTransaction.MTID == 1240 && this.CardTransaction.P024 == 205))
				{
					if (this.CardTransaction.SubmissionTransactionSum.AmountInMinimalUnit > 0 && this.CardTransaction.SubmissionTransactionSum.AmountInMinimalUnit != null &&
						this.CardTransaction.TransactionSum.AmountInMinimalUnit > 0 && this.CardTransaction.TransactionSum.AmountInMinimalUnit != null)
					{
						this.ReversalMessage.SubmissionTransactionSum.AmountInMinimalUnit = this.ReversalMessage.TransactionSum.AmountInMinimalUnit * this.CardTransaction.SubmissionTransactionSum.AmountInMinimalUnit / this.CardTransaction.TransactionSum.AmountInMinimalUnit;
					}
				}

				// Called first without ignoring warnings. If only warnings occur, Save asks the
				// user and may retry with warnings accepted.
				Save(false, ReversalMessage);
			}



			if (isCancelChecks)
			{
				base.OnOkCommand();
				MessageBox.Show("Отмена операции по карте " + CardNumberMasked + " успешно сохранена!");
			}
		}

		/// <summary>
		/// Saves the message, then records TRANSACTION_ID and, when a clearing cycle record exists,
		/// CICLE_ID in the script state, all in one provider transaction. It returns true only
		/// after a commit.
		/// </summary>
		private bool Save(bool saveIgnoreWarnings, RBaseCardNonOriginalTransaction pNonOriginalTransaction)
		{
			bool result = false;

			using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				try
				{
					saveProvider.BeginTransaction(this.ScriptState);

					// Сохранение карточной транзакции
					pNonOriginalTransaction.Save(saveProvider);

					// Сохранение идентификатора карточной транзакции (так же в N14)
					this.ScriptState.SetN14(saveProvider, "TRANSACTION_ID", pNonOriginalTransaction.ID.ToString("F0"), TypeOfParameter.Number);

					// Сохранение идентификатора  цикла (так же в N14).
					if (pNonOriginalTransaction.ClearinngCycleRecordObject != null)
					{
						this.ScriptState.SetN14(saveProvider, "CICLE_ID", pNonOriginalTransaction.ClearinngCycleRecordObject.GetCICLE_ID(), TypeOfParameter.String);
					}

					saveProvider.Commit();
					result = true;
				}
				catch (RGeneralException error)
				{
					result = false;
					// Second pass: the save raises only warnings again, so the parameters are
					// written and the transaction is committed despite the exception. Accepted
					// warnings go through this way.
					if (saveIgnoreWarnings)
					{
						if (error.ErrorCollection.ContainsOnlyWarnings)
						{
							this.ScriptState.SetN14(saveProvider, "TRANSACTION_ID", pNonOriginalTransaction.ID.ToString("F0"), TypeOfParameter.Number);
							if (pNonOriginalTransaction.ClearinngCycleRecordObject != null)
							{
								this.ScriptState.SetN14(saveProvider, "CICLE_ID", pNonOriginalTransaction.ClearinngCycleRecordObject.GetCICLE_ID(), TypeOfParameter.String);
							}
							saveProvider.Commit();
							result = true;
						}
						else
						{
							saveProvider.Rollback();
							this.ShowErrors(error);
						}
					}
					else
					{
						// First pass: the transaction is rolled back before the user is asked. The
						// retry then runs on a new provider and transaction from the pool while
						// this one is still held.
						saveProvider.Rollback();
						if (error.ErrorCollection.ContainsOnlyWarnings)
						{
							if (this.ShowErrors(error))
							{
								result = Save(true, pNonOriginalTransaction);
							}
						}
						else
						{
							// Errors that are not all warnings are only shown. The method then
							// returns false without a retry.
							this.ShowErrors(error.ErrorCollection);
						}
					}
				}
			}
			return result;
		}
	}
}
