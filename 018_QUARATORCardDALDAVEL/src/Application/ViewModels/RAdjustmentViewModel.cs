/*
 * A WPF view model that creates, edits or shows an adjustment message for a card transaction,
 * driven by an RAdjustmentActivity. The constructor reads the activity's mode and message id,
 * stores that id either as the original card transaction id (new message) or as the adjustment
 * message id (existing message), and then calls OnCreate to set the initial amounts, flags and
 * reason code. Most properties load their object on first read and cache it in a private field,
 * and many of them depend on CardTransaction. In create mode, CardTransaction must be read before
 * AdjustmentMessage, because the new message is copied from the cached _cardTransaction field. The
 * OK command checks BIN tables and the card number, derives the submission sum and P003, and then
 * Save commits the message and its script parameters in one database transaction, retrying once if
 * the user accepts warnings.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Card.DALDAVEL.Application.Activities;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Card;
using QUARATOR.Card.Model;
using QUARATOR.Interfaces.CORE;
using QUARATOR.Interfaces.DICT;
using QUARATOR.Interfaces.OPER;
using QUARATOR.ViewModel.Core;
using System.Linq.Expressions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using QUARATOR.Business.Address;
using QUARATOR.Interfaces.ADDR;
using QUARATOR.Business.BankTopology;
using QUARATOR.Interfaces.BNKTOP;
using QUARATOR.Core.Reports;
using QUARATOR.Business.FinMessage;
using QUARATOR.Business.Money;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    public class RAdjustmentViewModel : RBaseEditablePhaseViewModel
    {
        #region Constructors

        /// <summary>
        /// Chooses the edit mode and title from the activity, keeps the message id in the field
        /// that matches the mode, and then initializes state through OnCreate.
        /// </summary>
        public RAdjustmentViewModel(IActivity activity)
            :
            base(activity)
        {
            // -1 marks the merchant agreement id as not yet queried, and MerchantAgreeId runs its
            // query only while this value is still held.
            _nMerchantAgreeId = -1;

            var _activity = (RAdjustmentActivity)Activity;

            try
            {
                // ModeOfWork arrives as a nullable decimal and is truncated to int for the switch.
                // Any value other than Edit or Create opens the form read-only.
                switch (decimal.ToInt32(_activity.ModeOfWork.Value.Value))
                {
                    case (int)ModeOfWork.Edit:
                        // Only messages with SCDE below 2 can be edited; others open read-only.
                        // The id is taken first, so AdjustmentMessage is loaded by it here.
                        if (_activity.S01MessageId != null && _activity.S01MessageId.Value.HasValue)
                            _iDAdjustmentTransactionId = _activity.S01MessageId.Value.Value;
                        SetEditMode(AdjustmentMessage.SCDE < 2 ? ViewModelEditMode.Edit : ViewModelEditMode.View);
                        Title = @"Редактирование сообщения урегулирования карточной транзакции";
                        break;
                    case (int)ModeOfWork.Create:
                        SetEditMode(ViewModelEditMode.Create);
                        Title = @"Создание сообщения урегулирования карточной транзакции";
                        break;
                    default:
                        SetEditMode(ViewModelEditMode.View);
                        Title = @"Просмотр сообщения урегулирования карточной транзакции";
                        break;
                }

                // The same activity id has two meanings. For a new message it is the original card
                // transaction being adjusted, and otherwise it is the adjustment message itself.
                // It is also appended to the title with format F0, so 12345 shows as "12345".
                if (_activity.S01MessageId != null && _activity.S01MessageId.Value.HasValue)
                {
                    // IsNewObject is read after SetEditMode has run above, so the mode set there
                    // decides which id field is filled.
                    if (IsNewObject)
                    {
                        _iDCardTransactionId = _activity.S01MessageId.Value.Value;
                        Title += @" " + _iDCardTransactionId.ToString("F0");
                    }
                    else
                    {
                        _iDAdjustmentTransactionId = _activity.S01MessageId.Value.Value;
                        Title += @" " + _iDAdjustmentTransactionId.ToString("F0");
                    }
                }
                else
                {
                    // With no id, an error box names the missing id for the current mode, and the
                    // activity is ended.
                    MessageBox.Show((IsNewObject ? @"Отсутствует идентификатор оригинального сообщения!" : @"Отсутствует идентификатор сообщения отмены!"),
                                    @"Ошибка!",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error, MessageBoxResult.OK);
                    Activity.Terminate();
                }
                
                // OnCreate reads CardTransaction before AdjustmentMessage, so the original is
                // loaded into _cardTransaction before a new adjustment message is copied from it.
                OnCreate();

            }
            catch (RGeneralException)
            {
            }
            catch (Exception)
            {
            }
        }

        #endregion

               
        #region Properties

        /// <summary>
        /// The EMID value from the script state, passed to CopyFromOriginal when a new adjustment
        /// message is built.
        /// </summary>
        public decimal? nEMID
        {
            get
            {
                return ScriptState.EMID;
            }
        }

        private decimal _iDCardTransactionId;
        private RCardTransaction _cardTransaction;
        /// <summary>
        /// Loads the original card transaction by _iDCardTransactionId on first read. With no
        /// positive id, or after a failed load, it returns whatever is cached, which may be null.
        /// </summary>
        public RCardTransaction CardTransaction
        {
            get
            {
                if (_cardTransaction == null)
                {
                    if (_iDCardTransactionId > 0)
                    {
                        try
                        {
                            _cardTransaction = new RCardTransaction(_iDCardTransactionId);
                            _cardTransaction.Load();
                        }
                        catch (RGeneralException e)
                        {
                            // A failed load is only written to the protocol. The cached object
                            // stays as constructed, or null if the constructor itself threw.
                            RFinMessageEditViewModel.pr_putProtocolMessage((@"не удалось получить оригинальную транзакцию с Ид: " + _iDCardTransactionId.ToString("F0")) + e.Message, true);
                        }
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

        private ICardTransactionNotOriginal _nNotOriginalExtension;
        /// <summary>
        /// The extension record for the original transaction, loaded by the same id. It is passed
        /// to CopyFromOriginal and supplies the reason code when MTID is 1442.
        /// </summary>
        public ICardTransactionNotOriginal _NotOriginalExtension
        {
            get
            {
                if (_nNotOriginalExtension == null)
                {
                    if (_iDCardTransactionId > 0)
                    {
                        _nNotOriginalExtension = new RCardTransactionNotOriginal(_iDCardTransactionId, false);

                        try
                        {
                            _nNotOriginalExtension.Load();
                        }
                        catch (RDBNotFoundException)
                        {
                            // If no extension row exists, an object built with the true argument
                            // replaces the one that failed to load, so callers never see the
                            // unloaded instance.
                            _nNotOriginalExtension = new RCardTransactionNotOriginal(true);
                        }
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

        private decimal _iDAdjustmentTransactionId;
        private RAdjustmentCardTransaction _adjustmentMessage;
        [RValidateProperty]
        public RAdjustmentCardTransaction AdjustmentMessage
        {
            get
            {
                if (_adjustmentMessage == null)
                {
                    if (_iDAdjustmentTransactionId > 0)
                    {
                        try
                        {
                            _adjustmentMessage = new RAdjustmentCardTransaction(_iDAdjustmentTransactionId);
                            _adjustmentMessage.Load();
                        }
                        catch (RGeneralException e)
                        {
                            RFinMessageEditViewModel.pr_putProtocolMessage((@"не удалось получить сообщение отмены с Ид: " + _iDAdjustmentTransactionId.ToString("F0")) + e.Message, true);
                        }
                    }
                    else if (_cardTransaction != null)
                    {
                        _adjustmentMessage = new RAdjustmentCardTransaction(true);
                        _adjustmentMessage.CopyFromOriginal(_cardTransaction, _NotOriginalExtension, nEMID);
                        // When the original has a smart extension, the new message gets a clone of
                        // a freshly created extension object, not a copy of the original's
                        // extension data.
                        if (_cardTransaction.SmartExtension != null)
                        {
                            RCardTransactionSmartExtention _smartExtension = new RCardTransactionSmartExtention(true);
                            _adjustmentMessage.SmartExtension = (RCardTransactionSmartExtention)_smartExtension.Clone();
                        }
                    }
                }

                return _adjustmentMessage;
            }
            set
            {
                _adjustmentMessage = value;
                NotifyPropertyChanged(() => AdjustmentMessage);
            }
        }

        /// <summary>
        /// Reads and writes ERRS on the original card transaction, and every write also refreshes
        /// IsEnabledOkButton.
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

        private bool _createNewMessage;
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

        /// <summary>
        /// True only when the original transaction's ERRS code is non-empty.
        /// </summary>
        public bool IsEnabledOkButton
        {
            get
            {
                return !String.IsNullOrEmpty(CodeErrs);
            }
        }

        private RCardProgramm _cardProgram;
        /// <summary>
        /// The card program is keyed by ESH9 of the original transaction. A missing row falls back
        /// to an object built with the true argument, and an empty ESH9 leaves the result null.
        /// </summary>
        public RCardProgramm CardProgram
        {
            get
            {
                if (_cardProgram == null)
                {
                    if (!String.IsNullOrEmpty(CardTransaction.ESH9))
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
                }

                return _cardProgram;
            }
        }

        private RProcessingCode _processingCode;
        /// <summary>
        /// Looks up the processing code record for the original's P003. A missing row gives an
        /// object built with the true argument, and a null P003 leaves the result null.
        /// </summary>
        public RProcessingCode ProcessingCode
        {
            get
            {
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

        /// <summary>
        /// Visible when the acquirer country found for ACON differs from RCountry.Empty.
        /// </summary>
        public bool IsVisibleACON
        {
            get
            {
                return !ACONCountry.Equals(RCountry.Empty);
            }
        }

        private RCountry _aCONCountry;
        /// <summary>
        /// Resolves the original's ACON through RCountry.GetCountry. On a not-found error, the
        /// blank RCountry created just before the lookup is kept.
        /// </summary>
        public RCountry ACONCountry
        {
            get
            {
                if (_aCONCountry == null)
                {
                    if (CardTransaction.ACON != null)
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

        private RCountry _iCONCountry;
        /// <summary>
        /// Same lookup for ICON, except that a not-found error stores RCountry.Empty, which hides
        /// the ICON field.
        /// </summary>
        public RCountry ICONCountry
        {
            get
            {
                if (_iCONCountry == null)
                {
                    if (CardTransaction.ICON != null)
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
                }

                return _iCONCountry;
            }
        }

        private RFirmCategory _merchantCategoryCode;
        /// <summary>
        /// Loads the MCC description for P026 within the card program's payment system. It needs
        /// both values, and the outcome of the load also sets IsVisibleMCC.
        /// </summary>
        public RFirmCategory MerchantCategoryCode
        {
            get
            {
                if (_merchantCategoryCode == null)
                {
                    if ((CardTransaction.P026 != null) && !String.IsNullOrEmpty(CardProgram.PaymentSystem))
                    {
                        _merchantCategoryCode = new RFirmCategory();
                        // Auto-loading is turned off so that the explicit Load below, keyed by
                        // payment system and MCC, is the only load that runs.
                        _merchantCategoryCode.DisableAutoLoad = true;
                        try
                        {
                            _merchantCategoryCode.Load(CardProgram.PaymentSystem, CardTransaction.P026.Value);
                            IsVisibleMCC = true;
                            
                        }
                        catch (RGeneralException ex)
                        {
                            IsVisibleMCC = false;
                            RFinMessageEditViewModel.pr_putProtocolMessage(@"не удалось получить описание для MCC=" + CardTransaction.P026.ToString() + " для платежной системы " + CardProgram.PaymentSystem + " " + ex.Message, true);
                        }
                    }
                }

                return _merchantCategoryCode;
            }
        }

        /// <summary>
        /// The card number P002 of the original, masked by RCardBase.MakeMask for display in
        /// messages and dialogs.
        /// </summary>
        public string CardNumberMasked
        {
            get
            {
                return RCardBase.MakeMask(CardTransaction.P002);
            }
        }

        private bool _isVisibleMCC;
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

        private decimal _idTerminal;
        private RTerminal _terminal;
        /// <summary>
        /// Resolves the terminal for the original's P041 code and caches it until P041 no longer
        /// matches the cached terminal's TerminalId.
        /// </summary>
        public RTerminal Terminal
        {
            get
            {
                // A reload happens either when nothing is cached and P041 is set, or when the
                // cached terminal belongs to another code. For example, a cached terminal with
                // TerminalId "T1" is replaced once P041 becomes "T2".
                if ((_terminal == null && !String.IsNullOrEmpty(CardTransaction.P041)) || (_terminal != null && !_terminal.TerminalId.Equals(CardTransaction.P041)))
                {
                    RTerminalIdAdapter _terminalId = new RTerminalIdAdapter(CardTransaction.P041);
                    _terminalId.Execute();

                    // The adapter turns the P041 code into a numeric terminal id. If that id is
                    // not positive, no lookup is made and the previously cached terminal, if any,
                    // is returned.
                    _idTerminal = _terminalId.IdTerminal;

                    if (_idTerminal > 0)
                    {
                        try
                        {
                            _terminal = RTerminal.GetTerminal(_idTerminal);
                        }
                        catch (RGeneralException e)
                        {
                            RFinMessageEditViewModel.pr_putProtocolMessage(@"не удалось получить параметры терминала Ид=" + _idTerminal.ToString() + @" " + e.Message, true);
                        }
                    }
                }

                return _terminal;
            }
            set
            {
                _terminal = value;
                NotifyPropertyChanged<RTerminal>(() => Terminal);
            }
        }

        private decimal? _nMerchantAgreeId;
        /// <summary>
        /// Finds the merchant agreement for the original's terminal and currency, running the
        /// database query at most once per view model.
        /// </summary>
        public decimal? MerchantAgreeId
        {
            get
            {
                if(_nMerchantAgreeId == -1 && _nMerchantAgreeId != null)
                {
                    // Clearing the -1 marker before the query means that a failed or empty result
                    // stays null and the query is not repeated.
                    _nMerchantAgreeId = null;
                    try
                    {
                        // The query takes the largest N30AGID linked to the terminal code P041 and
                        // to the currency id of the transaction sum. Both values are bound as
                        // parameters.
                        RBaseCommand _sql = new RBaseCommand(@"SELECT MAX(N30AGID) AS agid FROM B54,B55,N30,T31 WHERE B54P041=:p041 AND B55MRBR=B54MRBR AND B55JPID=N30CLID AND N30CURC=:CurrCodeTr AND N30AGTP=T31AGRC AND T31BACP=4");
                        _sql.Parameters.Add(@"p041", CardTransaction.P041);
                        _sql.Parameters.Add(@"CurrCodeTr", CardTransaction.TransactionSum.Currency.ID);
                        using (IRSaveProvider _savePro = REnvironment.Current.SaveProviderPool.GetProvider())
                        using (IDataReader _reader = _savePro.ExecuteReader(_sql.SQL,
                                                                            _sql.Parameters))
                        {
                            if (_reader.Read())
                            {
                                object r = _reader[@"agid"];
                                if (r != DBNull.Value)
                                {
                                    _nMerchantAgreeId = Convert.ToDecimal(r);
                                }
                            }
                        }
                    }
                    catch (RGeneralException ex)
                    {
                        RFinMessageEditViewModel.pr_putProtocolMessage(@"не удалось получить идентификатор договора с ТСП: " + ex.Message, true);
                    }
                }

                return _nMerchantAgreeId;
            }
        }

        private bool _isEnabledReasonCode;
        public bool IsEnabledReasonCode
        {
            get
            {
                return _isEnabledReasonCode;
            }
            set
            {
                // When the object cannot be edited, any value written here is stored as false.
                _isEnabledReasonCode = IsCanEditObject ? value : false;
                RaisePropertyChanged(() => IsEnabledReasonCode);
            }
        }

        private int _rsnt;
        private RReasonCodeCollection _reasonCodes;
        /// <summary>
        /// Builds the reason code list on first read and pushes it into AdjustmentMessage. If any
        /// step fails, an empty collection is cached and the reason code stays disabled.
        /// </summary>
        public RReasonCodeCollection ReasonCodes
        {
            get
            {
                if (_reasonCodes == null)
                {
                    _reasonCodes = new RReasonCodeCollection();
                     
                    try
                    {
                        // _rsnt must be set before the first read. OnCreate assigns 9 just before
                        // it reads this property.
                        _reasonCodes = _reasonCodes.GetCodeCollection(_rsnt, CardProgram.PaymentSystem, CardTransaction.ESH9, CardTransaction.SRVI);

                        // A placeholder with code -1 is put at index 0, and its text becomes the
                        // message's initial selection.
                        _reasonCodes.Insert(0, new RReasonCode(-1, @"<не задано>"));
                        AdjustmentMessage.ReasonCodes = _reasonCodes;
                        AdjustmentMessage.SelectedItemText = _reasonCodes[0].ColDescriptionCRC;
                    }
                    catch (Exception)
                    {
                        // The backing field is set directly, so no change notification is raised
                        // and the IsCanEditObject check in the setter is skipped.
                        _isEnabledReasonCode = false;
                    }
                }

                return _reasonCodes;
            }
        }

        /// <summary>
        /// True when the DocIndicator enum has at least one member to offer.
        /// </summary>
        public bool IsVisibleDocIndicator
        {
            get
            {
                if (DocIndicatorList.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        private IDictionary<DocIndicator, string> _objDocIndicators;
        public IDictionary<DocIndicator, string> DocIndicatorList
        {
            get
            {
                if (_objDocIndicators == null)
                {
                    _objDocIndicators = EnumUtility.GetDictionary<DocIndicator>();
                }
                return _objDocIndicators;
            }
        }

        /// <summary>
        /// Maps the single-character DocIndicator of the message's extension to the enum. For
        /// example, '3' gives 3 through Char.GetNumericValue, and a null character gives -1. A
        /// value that the enum does not define returns the enum default.
        /// </summary>
        public DocIndicator DocIndicator
        {
            get
            {
                int iDocInd = AdjustmentMessage.NotOriginalExtension.DocIndicator.HasValue ? (int)Char.GetNumericValue(AdjustmentMessage.NotOriginalExtension.DocIndicator.Value) : -1;
                if (Enum.IsDefined(typeof(DocIndicator), iDocInd))
                {
                    return (DocIndicator)iDocInd;
                }
                return default(DocIndicator);
            }
            set
            {
                // Only the first character of the integer's decimal text is stored, so the round
                // trip with the getter holds for single-digit enum values; for example, 3 is
                // stored as '3'.
                string strDocIndicator = ((int)value).ToString();
                AdjustmentMessage.NotOriginalExtension.DocIndicator = (!String.IsNullOrEmpty(strDocIndicator) ? (char?)(strDocIndicator[0]) : null);
                RaisePropertyChanged(() => DocIndicator);
            }
        }

        private bool _isEnabledAdjustmentSumType;
        /// <summary>
        /// Set in OnCreate, where editability and the original's MTID and P024 decide whether the
        /// sum type can be changed.
        /// </summary>
        public bool IsEnabledAdjustmentSumType
        {
            get
            {
                return _isEnabledAdjustmentSumType;
            }
            set
            {
                _isEnabledAdjustmentSumType = value;
                RaisePropertyChanged(() => IsEnabledAdjustmentSumType);
            }
        }

        private IDictionary<AdjustmentSumType, string> _objAdjustmentTypes;
        private AdjustmentSumType _adjustmentSumType;
        public AdjustmentSumType AdjustmentSumType
        {
            get
            {
                return _adjustmentSumType;
            }
            set
            {
                _adjustmentSumType = value;
                RaisePropertyChanged(() => AdjustmentSumType);
            }
        }

        public IDictionary<AdjustmentSumType, string> AdjustmentSumTypeList
        {
            get
            {
                if (_objAdjustmentTypes == null)
                {
                    _objAdjustmentTypes = EnumUtility.GetDictionary<AdjustmentSumType>();
                }
                // Each read of the list resets the selected type to debit.
                AdjustmentSumType = AdjustmentSumType.Debet;
                return _objAdjustmentTypes;
            }
        }


        #endregion

        #region Methods

        /// <summary>
        /// Sets initial state in a fixed order: sum-type flag, amounts, reason code table, MCC
        /// visibility, reason code enablement, and finally the message's reason code.
        /// </summary>
        private void OnCreate()
        {
            // Enabled only for editable objects that are not MTID 1442 and not MTID 1240 with P024
            // 205 or 282. For example, MTID 1240 with P024 200 is enabled, while MTID 1240 with
            // P024 282 is not.
            IsEnabledAdjustmentSumType = IsCanEditObject && (CardTransaction.MTID != 1442 && (CardTransaction.MTID != 1240 || (CardTransaction.P024 != 205 && CardTransaction.P024 != 282)));

            // Reading CardTransaction here, and on the line above, caches the original before
            // AdjustmentMessage is first built from it. The original amount is then copied into
            // both amount fields.
            AdjustmentMessage.OrigAmount = CardTransaction.TransactionSum.Amount;
            AdjustmentMessage.Amount = CardTransaction.TransactionSum.Amount;

            // The reason code table used by ReasonCodes, which must be set before that property's
            // first read further down.
            _rsnt = 9;

            IsVisibleMCC = true;

            // A null P026 makes the lifted comparison false, so only a positive MCC enables the
            // reason code.
            if (CardTransaction.P026 > 0 && CardTransaction.P026 != null)
            {
                IsEnabledReasonCode = true;
            }
            else
                IsEnabledReasonCode = false;

            // For MTID 1442 the reason code comes from the original's extension, and for MTID 1240
            // with P024 205 or 282 it is 0. All other cases start on the first list entry and
            // enable selection.
            if (ReasonCodes.Count > 0)
            {
                if (CardTransaction.MTID == 1442)
                {
                    AdjustmentMessage.ReasonCode = _NotOriginalExtension.ReasonCode;
                }
                else if (CardTransaction.MTID == 1240 && (CardTransaction.P024 == 205 || CardTransaction.P024 == 282))
                {
                    AdjustmentMessage.ReasonCode = 0;
                }
                else
                {
                    // Index 0 is the placeholder inserted by ReasonCodes, so the message starts
                    // with the placeholder's code.
                    AdjustmentMessage.ReasonCode = ReasonCodes[0].ReasonCode;
                    IsEnabledReasonCode = true;
                }
                
            }
        }

        /// <summary>
        /// Adds a second condition to the base check: OK is allowed only while the adjustment
        /// message reports unsaved changes.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            bool retVal = base.OnCanOkCommand();

            retVal = retVal && _adjustmentMessage.NeedToSave;

            return retVal;
        }

        /// <summary>
        /// Confirms the action, checks BIN tables and the card number, derives the submission sum
        /// and P003, saves, and only on success runs the base OK handling.
        /// </summary>
        protected override void OnOkCommand()
        {
            bool saveOk = true;
            MessageBoxResult actionConfirm;
            // When NeedToSave is false, the confirmation and checks are skipped, saveOk stays
            // true, and the save below still runs.
            if (_adjustmentMessage.NeedToSave)
            {
                actionConfirm = MessageBox.Show(@"Урегулировать операцию по карте " + CardNumberMasked + " ?",
                                                            @"Подтверждение операции",
                                                            MessageBoxButton.YesNo,
                                                            MessageBoxImage.Question, MessageBoxResult.No);

                if (actionConfirm == MessageBoxResult.No)
                    saveOk = false;
                else
                {
                    string _NTWL;
                    string _acqReturl;
                    string _retCode;
                    decimal? _iiDCOM;
                    int? _intCOM_BINSTP;
                    int? _intCOM_BINSIDr;
                    int? _moneyTypeDr;
                    int? _issuerBINTyper;
                    // CheckBINTable returns its results only through out parameters. The return
                    // code, issuer id, BIN country and money type are the ones used below.
                    _adjustmentMessage.CheckBINTable(out _NTWL, out _acqReturl, out _iiDCOM, out _intCOM_BINSTP, out _retCode, out _intCOM_BINSIDr, out _moneyTypeDr, out _issuerBINTyper);
                    // An empty return code means the BIN check failed. The save is cancelled and
                    // an error box is shown.
                    if (String.IsNullOrEmpty(_retCode))
                    {
                        saveOk = false;
                        MessageBox.Show(@"Не прошла проверка по BIN-таблицам", @"Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        // The BIN results replace the issuer id IIDC, the issuer country ICON
                        // (only when a country is found) and the ADCI code on the message.
                        _adjustmentMessage.IIDC = _iiDCOM.Value;
                        RCountry country = RCountry.GetCountry(_intCOM_BINSTP.Value);
                        if (country != null)
                        {
                            _adjustmentMessage.ICON = country;
                        }
                        _adjustmentMessage.ADCI = _retCode;

                        // For money type 1, a non-empty card number that CheckLuhn rejects (result
                        // 0) needs an explicit Yes from the user before the save goes ahead.
                        if (_moneyTypeDr == 1 && !String.IsNullOrEmpty(_adjustmentMessage.P002) && RBaseCardTransaction.CheckLuhn(_adjustmentMessage.P002) == 0)
                        {
                            actionConfirm = MessageBox.Show(@"Сохранить некоррекный номер карты " + CardNumberMasked + "?",
                                                            @"Проверка номера карты",
                                                            MessageBoxButton.YesNo,
                                                            MessageBoxImage.Question, MessageBoxResult.No);
                            if (actionConfirm == MessageBoxResult.No)
                                saveOk = false;
                        }
                    }
                }
            }

            if (saveOk)
            {
                // The submission sum starts as a copy of the transaction sum, and is then rescaled
                // for the cases below.
                RSum summ = AdjustmentMessage.SubmissionTransactionSum as RSum;
                summ.CopyFromSum(AdjustmentMessage.TransactionSum);

                if (CardTransaction.MTID == 1442 || (CardTransaction.MTID == 1240 && CardTransaction.P024 == 205))
                {
                    // Keeps the original's submission-to-transaction ratio, multiplying before
                    // dividing. For example, an adjusted amount of 5000, an original submission of
                    // 7500 and an original amount of 10000 give 5000 * 7500 / 10000 = 3750.
                    if (CardTransaction.SubmissionTransactionSum.AmountInMinimalUnit > 0 && CardTransaction.TransactionSum.AmountInMinimalUnit > 0)
                    {
                        AdjustmentMessage.SubmissionTransactionSum.AmountInMinimalUnit = AdjustmentMessage.TransactionSum.AmountInMinimalUnit * CardTransaction.SubmissionTransactionSum.AmountInMinimalUnit / CardTransaction.TransactionSum.AmountInMinimalUnit;
                    }
                }

                // Only the credit type is saved as 220000; every other chosen type is saved as 20000.
                AdjustmentMessage.P003 = AdjustmentSumType == AdjustmentSumType.Credit ? 220000 : 20000;

               // The first save attempt does not ignore warnings. Save can still commit later if
               // the user accepts the warnings.
               saveOk = Save(false, AdjustmentMessage);
            }

            if (saveOk)
            {
                // Runs the base OK handling and shows the success message only after the database
                // commit succeeded.
                base.OnOkCommand();

                MessageBox.Show(@"Урегулирование операции по карте " + CardNumberMasked + " успешно сохранено!");
            }
        }
        
        /// <summary>
        /// Saves the transaction and writes TRANSACTION_ID, and CICLE_ID when a clearing cycle
        /// record exists, into the script parameters within one database transaction. It returns
        /// true only when a commit happened.
        /// </summary>
        private bool Save(bool saveIgnoreWarnings, RBaseCardNonOriginalTransaction pNonOriginalTransaction)
        {
            bool retVal = false;

            using (IRSaveProvider _savePro = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // The transaction is bound to ScriptState, so the parameter writes through
                    // SetN14 below share the commit or rollback with the message save.
                    _savePro.BeginTransaction(ScriptState);

                    pNonOriginalTransaction.Save(_savePro);

                    // The id is written after Save, which is the point where the message's ID is
                    // read for the parameter, formatted with F0.
                    ScriptState.SetN14(_savePro, @"TRANSACTION_ID", pNonOriginalTransaction.ID.ToString(@"F0"), TypeOfParameter.Number);

                    if(pNonOriginalTransaction.ClearinngCycleRecordObject != null)
                    {
                        ScriptState.SetN14(_savePro, @"CICLE_ID", pNonOriginalTransaction.ClearinngCycleRecordObject.GetCICLE_ID(), TypeOfParameter.String);
                    }

                    _savePro.Commit();

                    retVal = true;
                }
                catch (RGeneralException e)
                {
                    retVal = false;

                    // The retry pass: when every error is a warning, the parameters are written
                    // and the work is committed without a rollback. Any real error rolls back and
                    // is shown.
                    if (saveIgnoreWarnings)
                    {
                        if (e.ErrorCollection.ContainsOnlyWarnings)
                        {
                            ScriptState.SetN14(_savePro, @"TRANSACTION_ID", pNonOriginalTransaction.ID.ToString(@"F0"), TypeOfParameter.Number);

                            if (pNonOriginalTransaction.ClearinngCycleRecordObject != null)
                            {
                                ScriptState.SetN14(_savePro, @"CICLE_ID", pNonOriginalTransaction.ClearinngCycleRecordObject.GetCICLE_ID(), TypeOfParameter.String);
                            }

                            _savePro.Commit();

                            retVal = true;
                        }
                        else
                        {
                            _savePro.Rollback();

                            ShowErrors(e);
                        }
                    }
                    else
                    {
                        _savePro.Rollback();

                        // On the first pass, a warnings-only failure is rolled back and shown. If
                        // ShowErrors returns true, Save runs once more with saveIgnoreWarnings
                        // set, using a new provider and transaction.
                        if (e.ErrorCollection.ContainsOnlyWarnings)
                        {
                            if (ShowErrors(e))
                            {
                                // The retry cannot recurse again, because the ignore-warnings
                                // branch never calls Save.
                                retVal = Save(true, pNonOriginalTransaction);
                            }
                        }
                        else
                        {
                            ShowErrors(e.ErrorCollection);
                        }

                    }
                  
                }
            }

            return retVal;
        }
        #endregion
    }
}
