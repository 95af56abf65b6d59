/*
 * Backs the window that edits one card transaction (a slip) inside a register. The constructor
 * reads the message id, register id and work mode from the parent activity, then picks the edit
 * mode. It then loads, copies or builds the transaction and its register, and calls initialise()
 * to derive the expiry year and month, the certificate mode, the enabled flags and the time of
 * day. Most bound properties read and write straight through to fields of CardTransaction, so
 * these properties need that object to exist. Picking an authorization runs a DataGridActivity
 * child, and the chosen message's fields are copied into the transaction when that child ends. OK
 * validates every rule in VirtCheckValue, then saves the transaction inside one provider
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Card.Model.Transactions;
using QUARATOR.Card.DALDAVEL.Application.Activities;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Protocol.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
  /// <summary>
  /// ViewModel редактирования финансового сообщения (слипа) в реестре.
  /// </summary>
  public class RFinMessageEditViewModel : RBaseEditablePhaseViewModel
  {
    /// <summary>
    /// Register that owns the slip. The constructor sets it, and it feeds the window title, the
    /// terminal list and the rule that locks the currency.
    /// </summary>
    ICardTransactionRegister _c14Register;
    ExternalCardTransaction _cardTransaction;
    IAuthorizeMessage _authMessage;
    /// <summary>
    /// Selects the source of AuthCode: 0 is the authorization code (P038), 1 is the certificate
    /// (SmartExtension.PurseRecord). These match the keys of ListAppSumm.
    /// </summary>
    decimal _selectedAppSumm;
    /// <summary>
    /// Input length limit for the code field. SetSmart switches it between 100 for a certificate
    /// and 6 for an authorization code.
    /// </summary>
    private decimal _maxLengthAuthCode = 100;
    ICurrency _selectedCurrency;
    /// <summary>
    /// Time-of-day part of P012, kept apart so the date picker and the time box can be bound
    /// separately.
    /// </summary>
    TimeSpan _timeOperationDate;
    /// <summary>
    /// Year and month of the card expiry, kept in step with P014 (YYMM) by their setters.
    /// </summary>
    decimal? _selectedYear;
    decimal? _selectedMonth;
    TerminalsByBatchCode _listTerminals;
    ListProcessingCode _listProcessingCode;
    Dictionary<decimal, string> _listAppSums;
    bool _isEnabledTerminal;
    bool _isEnabledAppSm;
    bool _isEnabledProcessingCode;
    bool _isEnabledAuthCode;
    bool _isEnabledCardNumber;
    bool _isEnabledSummOperation;
    bool _isEnabledCurrency;
    bool _isEnabledOperationDate;
    bool _isEnabledCardFinishDate;
    bool _isEnabledSumCommission;
    bool _isEnabledInfo;
    bool _isVisibleOkButton;
    bool _isEnabledSearchAuthBut;
    bool _withOutAuth;
    bool _withOutAuthVisibility;
    /// <summary>
    /// Created lazily and replaced once terminated; see SearchAuthActivity.
    /// </summary>
    private DataGridActivity _searchAuthActivity;
    #region Constructor
    /// <summary>
    /// Констркутор класса, принимающий в своей константе ссылку на родительскую активность класса,
    /// а также параметры, определяющие, что именно редактируется.
    /// </summary>
    /// <param name="activity">Родительская активность</param>
    public RFinMessageEditViewModel(IActivity activity)
      : base(activity)
    {

      #region Установка режима работы с объектом (редактирование, заведение нового, просмотр)
      // The parent activity must be an RFinMessageEditActivity, or this cast throws.
      RFinMessageEditActivity parentActivity = (RFinMessageEditActivity)base.Activity;

      // A mode from the activity is applied only together with a positive message id; without one
      // the form always opens in Create mode.
      if (parentActivity.S01MessageId != null && parentActivity.S01MessageId.Value != null && parentActivity.S01MessageId.Value > 0 &&
        parentActivity.ModeOfWork_ != null && parentActivity.ModeOfWork_.Value != null)
      {
        int ModeOfWork = 0; int.TryParse(parentActivity.ModeOfWork_.Value.ToString(), out ModeOfWork);
        ModeOfWork = (int)parentActivity.ModeOfWork_.Value.Value;
        // Maps the mode number: 0 gives Edit, 4 gives Copy, 3 gives View, and any other value (for
        // example 2) gives Create.
        this.SetEditMode(ModeOfWork == 0 ? ViewModelEditMode.Edit : (ModeOfWork == 4 ? ViewModelEditMode.Copy : (ModeOfWork == 3 ? ViewModelEditMode.View : ViewModelEditMode.Create)));
      }
      else
      { this.SetEditMode(ViewModelEditMode.Create); }
      #endregion

      #region создание, загрузка или копирование объекта
      // With a message id, the stored transaction is loaded. For Edit, View and Copy it becomes
      // the edited object. In Create mode only its register (BTCH) is used, and a new slip is
      // built in that register.
      if (parentActivity.S01MessageId != null && parentActivity.S01MessageId.Value != null && parentActivity.S01MessageId.Value > 0)
      {
        RCardTransaction cardFinMes = REnvironment.Current.BusinessObjectFactory.GetObject<RCardTransaction>((int)parentActivity.S01MessageId.Value);
        cardFinMes.New = false;
        if ((!this.IsNewObject) || (EditMode == ViewModelEditMode.Copy))
        {
          this.CardTransaction = new ExternalCardTransaction(cardFinMes);
          C14Register = CardTransaction.RegisterCardTransaction;
          SelectedTerminal = CardTransaction.Terminal;
          SelectedCurrency = CardTransaction.TransactionSum.Currency;
          // A copy is flagged new with ID 0, so that saving it creates a separate record instead
          // of overwriting the source message.
          if (EditMode == ViewModelEditMode.Copy)
          {
            CardTransaction.New = true;
            CardTransaction.ID = 0;
          }
        }
        else
        {
          C14Register = REnvironment.Current.BusinessObjectFactory.GetObject<ICardTransactionRegister>((int)cardFinMes.BTCH.Value);
          C14Register.New = false;
          CardTransaction = new ExternalCardTransaction(true);
          // Fixed starting values for a new slip. The register-id branch below sets the same
          // values, so keep the two branches identical.
          CardTransaction.MTID = 1240;
          CardTransaction.P024 = 200;
          CardTransaction.RegisterCardTransaction = C14Register;
          CardTransaction.TPRF = 1;
          // A new slip takes the register's currency; the currency field stays locked unless the
          // register has none (see initialise).
          SelectedCurrency = C14Register.SumCurency;
        }
      }
      else if (parentActivity.C14PacketId != null && parentActivity.C14PacketId.Value != null && parentActivity.C14PacketId.Value > 0)
      {
        // With no message id but a register id, a new slip is created in that register.
        C14Register = REnvironment.Current.BusinessObjectFactory.GetObject<ICardTransactionRegister>((int)parentActivity.C14PacketId.Value);
        C14Register.New = false;
        CardTransaction = new ExternalCardTransaction(true);
        CardTransaction.MTID = 1240;
        CardTransaction.P024 = 200;
        CardTransaction.RegisterCardTransaction = C14Register;
        CardTransaction.TPRF = 1;
        SelectedCurrency = C14Register.SumCurency;
      }
      else
      {
        // With neither id there is no register to attach to, so the activity is terminated.
        // CardTransaction stays null, the title is skipped and initialise only hides the OK
        // button.
        MessageBox.Show("Номер реестра не определен! Создание новой транзакции вне реестра невозможно!", "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Stop);
        Activity.Terminate();
      }

      if (C14Register != null)
      {
        // The title shows the register id and, except for a new slip, the slip id.
        if (IsNewObject)
        { this.Title = "Заведение нового слипа в реестре " + C14Register.ID; }
        else if (IsEditObject)
        { this.Title = "Редактирование слипа " + CardTransaction.ID + " в реестре " + C14Register.ID; }
        else
        { this.Title = "Просмотр слипа " + CardTransaction.ID + " в реестре " + C14Register.ID; }
      }
      #endregion

      // Must run last, because it reads CardTransaction, C14Register and the edit mode set above.
      initialise();



    }
    #endregion

    #region Свойства вьюмодели

    public ICardTransactionRegister C14Register
    {
      get { return _c14Register; }
      set
      {
        _c14Register = value;
        NotifyPropertyChanged(() => this.C14Register);
      }
    }

    /// <summary>
    /// Данные для редактирования.
    /// </summary>
    [RValidateProperty]
    public ExternalCardTransaction CardTransaction
    {
      get { return _cardTransaction; }
      set
      {
        _cardTransaction = value;
        NotifyPropertyChanged(() => this.CardTransaction);
      }
    }

    /// <summary>
    /// The getter lazily loads the authorization linked through Link.AuthMessageId, and only when
    /// that id is positive; the result is cached. The setter copies the message's fields into the
    /// transaction and stores its id in Link, so both the value and Link must be non-null.
    /// </summary>
    public IAuthorizeMessage AuthMessage
    {
      get
      {
        if ((_authMessage == null) && (Link != null) && (Link.AuthMessageId > 0))
        {
          _authMessage = RBusinessObjectFactory.Current.GetObject<IAuthorizeMessage>(Link.AuthMessageId); ;
          _authMessage.Load();
        }
        return _authMessage;
      }
      set
      {
        _authMessage = value;
        NotifyPropertyChanged(() => this.AuthMessage);
        NotifyPropertyChanged(() => this.AuthID);
        WriteAuthParamInFin(_authMessage);
        Link.AuthMessageId = _authMessage.ID;
        NotifyPropertyChanged(() => this.Link);


      }
    }

    public string AuthID
    {
      // Empty when no authorization is linked or its ID is 0.
      get { return (AuthMessage != null) && (AuthMessage.ID > 0) ? AuthMessage.ID.ToString() : string.Empty; }
    }

    [RValidateProperty]
    public RTerminal SelectedTerminal
    {
      // No backing field: the terminal lives on CardTransaction, and setting it also refreshes the
      // FirmTerminal caption.
      get { return CardTransaction.Terminal; }
      set
      {
        CardTransaction.Terminal = value;
        NotifyPropertyChanged(() => this.SelectedTerminal);
        NotifyPropertyChanged(() => this.FirmTerminal);
      }
    }

    /// <summary>
    /// Needs SelectedTerminal and its Firm to be non-null.
    /// </summary>
    public string FirmTerminal
    { get { return SelectedTerminal.TerminalId + " - " + SelectedTerminal.Firm.Name; } }

    [RValidateProperty]
    public decimal? SelectedProcessingCode
    {
      get { return CardTransaction.P003; }
      set
      {
        CardTransaction.P003 = value;
        NotifyPropertyChanged(() => this.SelectedProcessingCode);
      }
    }

    /// <summary>
    /// Setting 1 creates or restores the smart extension through SetSmart(true); any other value
    /// drops or marks it deleted through SetSmart(false). AuthCode is re-notified because its
    /// source field changes.
    /// </summary>
    public decimal SelectedAppSumm
    {
      get { return _selectedAppSumm; }
      set
      {
        _selectedAppSumm = value;
        SetSmart(_selectedAppSumm == 1);
        NotifyPropertyChanged(() => this.SelectedAppSumm);
        NotifyPropertyChanged(() => this.AuthCode);
      }
    }

    [RValidateProperty]
    public string AuthCode
    {
      // Value 0 reads P038; any other value reads PurseRecord, which needs SmartExtension to
      // exist.
      get { return SelectedAppSumm == 0 ? CardTransaction.P038 : CardTransaction.SmartExtension.PurseRecord; }
      set
      {
        // In certificate mode the no-authorization option is hidden. Otherwise that option is
        // shown only while P038 is empty, and typing a code clears a set WithOutAuth, so the code
        // and the option never hold together.
        if (SelectedAppSumm == 1)
        {
          CardTransaction.SmartExtension.PurseRecord = value;
          this.WithOutAuthVisibility = false;
        }
        else
        {
          CardTransaction.P038 = value;
          this.WithOutAuthVisibility = string.IsNullOrEmpty(CardTransaction.P038);
          if ((WithOutAuth) && (!string.IsNullOrEmpty(CardTransaction.P038)))
          {
            WithOutAuth = false;
          }
        }
        NotifyPropertyChanged(() => this.AuthCode);
      }
    }

    public decimal MaxLengthAuthCode
    {
      get
      {
        return _maxLengthAuthCode;
      }
      set
      {
        _maxLengthAuthCode = value;
        NotifyPropertyChanged(() => this.MaxLengthAuthCode);
      }
    }

    [RValidateProperty]
    public string CardNumber
    {
      get { return CardTransaction.P002; }
      set
      {
        CardTransaction.P002 = value;
        NotifyPropertyChanged(() => CardNumber);
      }
    }

    [RValidateProperty]
    public string SelectedCardProgramm
    {
      get { return CardTransaction.ESH9; }
      set
      {
        CardTransaction.ESH9 = value;
        NotifyPropertyChanged(() => SelectedCardProgramm);
      }
    }

    [RValidateProperty]
    public decimal? OperationSum
    {
      // Null when there is no TransactionSum. The setter writes both TransactionSum and
      // SubmissionTransactionSum so the two amounts stay equal, and it re-notifies SumCommission
      // because the commission rule compares against this sum.
      get { return CardTransaction.TransactionSum == null ? null : CardTransaction.TransactionSum.Amount; }
      set
      {
        CardTransaction.TransactionSum.Amount = value;
        CardTransaction.SubmissionTransactionSum.Amount = value;
        NotifyPropertyChanged(() => OperationSum);
        NotifyPropertyChanged(() => SumCommission);
      }
    }  // сумма транзакции

    [RValidateProperty]
    public ICurrency SelectedCurrency
    {
      get { return _selectedCurrency; }
      set
      {
        // A null value records an error but is still stored and pushed into all three money
        // objects (sum, submission sum, commission).
        if (value == null)
        { this.AddError("SelectedCurrency", "Не выбраная валюта транзакции!"); }
        else
        { this.RemoveError("SelectedCurrency"); }

        _selectedCurrency = value;
        CardTransaction.TransactionSum.Currency = _selectedCurrency;
        CardTransaction.SubmissionTransactionSum.Currency = _selectedCurrency;
        CardTransaction.TCCA.Currency = _selectedCurrency;
        NotifyPropertyChanged(() => SelectedCurrency);
      }
    }

    [RValidateProperty]
    public DateTime? OperationDate
    {
      get { return CardTransaction.P012; } // P012  дата  транзакции
      set
      {
        CardTransaction.P012 = value;
        NotifyPropertyChanged(() => this.OperationDate);
      }
    }

    /// <summary>
    /// Replaces only the time of P012. For example, a P012 at 09:00 with a new value of 14:30:15
    /// becomes the same day at 14:30:15, dropping milliseconds. With P012 null, the time is kept
    /// only in the field.
    /// </summary>
    [RValidateProperty]
    public TimeSpan TimeOperationDate
    {
      get { return _timeOperationDate; }
      set
      {
        _timeOperationDate = value;
        DateTime date;

        if (CardTransaction.P012 != null)
        {
          date = new DateTime(CardTransaction.P012.Value.Year, CardTransaction.P012.Value.Month, CardTransaction.P012.Value.Day, _timeOperationDate.Hours, _timeOperationDate.Minutes, _timeOperationDate.Seconds);
          CardTransaction.P012 = date;
        }
        else
        {
          CardTransaction.P012 = null;
        }

        NotifyPropertyChanged(() => this.TimeOperationDate);
      }
    }

    [RValidateProperty]
    public decimal? SelectedYear
    {
      get { return _selectedYear; }
      set
      {
        // Keeps the month part of P014 and replaces the year part. For example, P014 2507 with
        // year 27 gives floor 25, then 2507 - 2500 + 2700 = 2707. A null year counts as 0.
        _selectedYear = value;
        // P014 дата  окончания срока действия карты (YYMM).
        decimal Ended = Decimal.Floor((CardTransaction.P014 ?? 0) / 100);
        Ended = (CardTransaction.P014 ?? 0) - (Ended * 100) + (_selectedYear ?? 0) * 100;
        CardTransaction.P014 = Ended;
        NotifyPropertyChanged(() => this.SelectedYear);
      }
    }

    [RValidateProperty]
    public decimal? SelectedMonth
    {
      get { return _selectedMonth; }
      set
      {
        // Keeps the year part of P014 and replaces the month part. For example, P014 2507 with
        // month 11 gives remainder 7, then 2507 - 7 + 11 = 2511.
        _selectedMonth = value;
        // P014 дата  окончания срока действия карты (YYMM).
        decimal Ended = Decimal.Remainder((CardTransaction.P014 ?? 0), 100);
        Ended = (CardTransaction.P014 ?? 0) - Ended + (_selectedMonth ?? 0);
        CardTransaction.P014 = Ended;
        NotifyPropertyChanged(() => this.SelectedMonth);
      }
    }

    [RValidateProperty]
    public decimal? SumCommission
    {
      get { return CardTransaction.TCCA == null ? null : CardTransaction.TCCA.Amount; }  // TCCA сумма комиссии с клиента
      set
      {
        CardTransaction.TCCA.Amount = value;
        NotifyPropertyChanged(() => SumCommission);
      }
    }

    public string Info
    {
      get { return CardTransaction.INFO; }
      set
      {
        CardTransaction.INFO = value;
        NotifyPropertyChanged(() => this.Info);
      }
    }

    /// <summary>
    /// Link record between this slip and its authorization message; AuthMessage reads and writes
    /// its AuthMessageId.
    /// </summary>
    public RConnectionAuthWithFinMes Link
    {
      get { return CardTransaction.ConnectionFinAuth; }
      set
      {
        CardTransaction.ConnectionFinAuth = value;
        NotifyPropertyChanged(() => this.Link);
      }
    }

    /// <summary>
    /// Коллекция терминалов пакета.
    /// </summary>
    public TerminalsByBatchCode ListTerminals
    {
      get
      {
        // Loaded once, and only for a register with a positive id; it needs C14Register to be
        // non-null.
        if (_listTerminals == null && C14Register.ID > 0)
        {
          _listTerminals = new TerminalsByBatchCode(C14Register.ID);
          _listTerminals.Load();
        }
        return _listTerminals;
      }
      set
      {
        _listTerminals = value;
        NotifyPropertyChanged(() => this.ListTerminals);
      }
    }

    public ListProcessingCode ListProcessingCode
    {
      get
      {
        if (_listProcessingCode == null)
        {
          _listProcessingCode = new ListProcessingCode();
          _listProcessingCode.Load();
        }
        return _listProcessingCode;
      }
      set
      {
        _listProcessingCode = value;
        NotifyPropertyChanged(() => this.ListProcessingCode);
      }
    }

    public Dictionary<decimal, string> ListAppSumm
    {
      get
      {
        // Keys 0 and 1 are the SelectedAppSumm values that switch between code and certificate.
        if (_listAppSums == null)
        {
          _listAppSums = new Dictionary<decimal, string>() {
                  {0, "Код авторизации"}, {1, "Сертификат" }
                };
        }
        return _listAppSums;
      }
    }

    public RCardProgrammCollection CardProgrammCollection
    { get { return RCardProgramCollectionPull.AllCardPrograms; } }

    public RCurrencyCollection CurrencyCollection
    { get { return RCurrencyCollection.CurrencyServicingCollection; } }

    public bool IsEnabledTerminal
    {
      get { return _isEnabledTerminal; }
      set
      {
        _isEnabledTerminal = value;
        NotifyPropertyChanged(() => this.IsEnabledTerminal);
      }
    }

    public bool IsEnabledAppSm
    {
      get { return _isEnabledAppSm; }
      set
      {
        _isEnabledAppSm = value;
        NotifyPropertyChanged(() => this.IsEnabledAppSm);
      }
    }

    public bool IsEnabledProcessingCode
    {
      get { return _isEnabledProcessingCode; }
      set
      {
        _isEnabledProcessingCode = value;
        NotifyPropertyChanged(() => this.IsEnabledProcessingCode);
      }
    }

    public bool IsEnabledAuthCode
    {
      get { return _isEnabledAuthCode; }
      set
      {
        _isEnabledAuthCode = value;
        NotifyPropertyChanged(() => this.IsEnabledAuthCode);
      }
    }

    public bool IsEnabledCardNumber
    {
      get { return _isEnabledCardNumber; }
      set
      {
        _isEnabledCardNumber = value;
        NotifyPropertyChanged(() => this.IsEnabledCardNumber);
      }
    }

    public bool IsEnabledSummOperation
    {
      get { return _isEnabledSummOperation; }
      set
      {
        _isEnabledSummOperation = value;
        NotifyPropertyChanged(() => this.IsEnabledSummOperation);
      }
    }

    public bool IsEnabledCurrency
    {
      get { return _isEnabledCurrency; }
      set
      {
        _isEnabledCurrency = value;
        NotifyPropertyChanged(() => this.IsEnabledCurrency);
      }
    }

    public bool IsEnabledOperationDate
    {
      get { return _isEnabledOperationDate; }
      set
      {
        _isEnabledOperationDate = value;
        NotifyPropertyChanged(() => this.IsEnabledOperationDate);
      }
    }

    public bool IsEnabledCardFinishDate
    {
      get { return _isEnabledCardFinishDate; }
      set
      {
        _isEnabledCardFinishDate = value;
        NotifyPropertyChanged(() => this.IsEnabledCardFinishDate);
      }
    }

    public bool IsEnabledSumCommission
    {
      get { return _isEnabledSumCommission; }
      set
      {
        _isEnabledSumCommission = value;
        NotifyPropertyChanged(() => this.IsEnabledSumCommission);
      }
    }

    public bool IsEnabledInfo
    {
      get { return _isEnabledInfo; }
      set
      {
        _isEnabledInfo = value;
        NotifyPropertyChanged(() => this.IsEnabledInfo);
      }
    }

    public bool IsVisibleOkButton
    {
      get { return _isVisibleOkButton; }
      set
      {
        _isVisibleOkButton = value;
        NotifyPropertyChanged(() => this.IsVisibleOkButton);
      }
    }

    public bool IsEnabledSearchAuthBut
    {
      get { return _isEnabledSearchAuthBut; }
      set
      {
        _isEnabledSearchAuthBut = value;
        NotifyPropertyChanged(() => this.IsEnabledSearchAuthBut);
      }
    }

    public bool WithOutAuth
    {
      get { return _withOutAuth; }
      set
      {
        _withOutAuth = value;
        NotifyPropertyChanged(() => this.WithOutAuth);
        NotifyPropertyChanged(() => this.AuthCode);
      }
    }

    public bool WithOutAuthVisibility
    {
      get { return _withOutAuthVisibility; }
      set
      {
        _withOutAuthVisibility = value;
        NotifyPropertyChanged(() => this.WithOutAuthVisibility);
      }
    }

    /// <summary>
    /// Активность для поиска и выбора авторизационного сообщения.
    /// </summary>
    public DataGridActivity SearchAuthActivity
    {
      get
      {
        // A terminated search activity is replaced, so each search starts from a new
        // DataGridActivity.
        if ((_searchAuthActivity == null) || (_searchAuthActivity.State == ActivityState.Terminated))
        {
          _searchAuthActivity = new DataGridActivity();
        }

        return _searchAuthActivity;
      }
      set
      {
        _searchAuthActivity = value;
      }
    }


    #endregion


    #region Приватные методы


    /// <summary>
    /// Splits YYMM through the decimal's text. With four digits, 2507 gives year 25 and month 7.
    /// With other lengths the year is one digit, so 507 gives year 5 and month 7. Values below 100
    /// give year 0 and the value as the month. Exactly 100 or null changes nothing. The year and
    /// month setters rewrite P014 from these parts.
    /// </summary>
    private void ParseP014(decimal? P014)
    {
      if (P014 > 100)
      {
        string decodeDate = P014.Value.ToString().Length != 4 ? P014.Value.ToString().Substring(0, 1) : P014.Value.ToString().Substring(0, 2);
        SelectedYear = (decimal)int.Parse(decodeDate);
        string decodeMonth = P014.Value.ToString().Length != 4 ? P014.Value.ToString().Substring(1, 2) : P014.Value.ToString().Substring(2, 2);
        SelectedMonth = (decimal)int.Parse(decodeMonth);
      }
      else if (P014 < 100)
      {
        SelectedYear = (decimal)(0);
        SelectedMonth = (decimal)int.Parse(P014.Value.ToString());
      }
    }

    private void initialise()
    {
      if (CardTransaction != null)
      {
        if (CardTransaction.P014 != null && CardTransaction.P014.Value > 0)
        {
          ParseP014(CardTransaction.P014);
        }
        else
        {
          // A new slip without an expiry defaults to the current two-digit year and the current
          // month; the Substring assumes a four-digit year.
          if (IsNewObject)
          {
            SelectedYear = (decimal)int.Parse(DateTime.Today.Year.ToString().Substring(2, 2));
            SelectedMonth = DateTime.Today.Month;
          }
        }

        // An existing smart extension means a certificate slip. Setting SelectedAppSumm here also
        // runs SetSmart, which sets the code length limit, WithOutAuthVisibility and the search
        // button.
        if (CardTransaction.SmartExtension != null)
        {
          SelectedAppSumm = 1;
          IsEnabledAppSm = IsCanEditObject;
        }
        else
        {
          SelectedAppSumm = 0;
          IsEnabledAppSm = false;
        }

        if (IsCanEditObject)
        {
          IsEnabledTerminal = true;
          IsEnabledProcessingCode = true;
          IsEnabledAuthCode = true;
          IsEnabledCardNumber = true;
          IsEnabledSummOperation = true;
          IsEnabledOperationDate = true;
          IsEnabledCardFinishDate = true;
          IsEnabledSumCommission = true;
          IsEnabledInfo = true;
          IsEnabledSearchAuthBut = true;
          // Currency is editable only when the register has no currency (null or ID 0).
          IsEnabledCurrency = (this.C14Register.SumCurency == null || this.C14Register.SumCurency.ID == 0);
          WithOutAuthVisibility = string.IsNullOrEmpty(CardTransaction.P038) && SelectedAppSumm == 0;
          // An already saved non-certificate slip with no authorization code reopens with the
          // no-authorization option ticked, so its empty code passes validation.
          WithOutAuth = (!CardTransaction.New) && string.IsNullOrEmpty(CardTransaction.P038) && SelectedAppSumm == 0;
        }
        else
        {
          WithOutAuthVisibility = false;
        }



        // Saved slips take the time from P012. New slips without a date get the current date and
        // time. The field is assigned directly, so the TimeOperationDate setter does not rewrite
        // P012 and no change is notified.
        if (CardTransaction != null && CardTransaction.ID > 0)  // P012  дата  транзакции
        {
          _timeOperationDate = ((CardTransaction.P012 != null) ? CardTransaction.P012.Value.TimeOfDay : new TimeSpan(0, 0, 0));
        }
        else if (IsNewObject && CardTransaction != null && CardTransaction.New)
        {
          if (CardTransaction.P012 == null)
          {
            CardTransaction.P012 = DateTime.Now;
            _timeOperationDate = (CardTransaction.P012).Value.TimeOfDay;
          }
        }
      }
      // The OK button is shown only when the object can be edited; this also runs when
      // CardTransaction is null.
      IsVisibleOkButton = IsCanEditObject;
    }

    protected override IErrorCollection VirtCheckValue(string propName, object propValue)
    {
      IErrorCollection Errors = base.VirtCheckValue(propName, propValue);
      switch (propName)
      {
        case nameof(CardTransaction):
          // Invalid when missing, when a non-new object has an ID of 0 or below, or when a new
          // object has a negative ID; a new object with ID 0 passes.
          if (CardTransaction == null || (CardTransaction.ID <= 0 && !CardTransaction.New) || (CardTransaction.ID < 0 && CardTransaction.New))
            Errors.Add(new RError("TEXT", "Финансовое сообщение определено неверно"));
          break;
        case nameof(SelectedTerminal):
          if (SelectedTerminal == null)
            Errors.Add(new RError("TEXT", "Не задан терминал операции"));
          break;
        case nameof(SelectedProcessingCode):
          if (SelectedProcessingCode == null || SelectedProcessingCode < 0)
            Errors.Add(new RError("TEXT", "Не задан processing code"));
          break;
        case nameof(AuthCode):
          // An empty code is allowed only while WithOutAuth is set.
          if ((string.IsNullOrEmpty(AuthCode)) && (!WithOutAuth))
            Errors.Add(new RError("TEXT", "Не задан код авторизации/сертификат"));
          break;
        case nameof(CardNumber):
          // The digit check runs on propValue, and the length limit is 19 characters.
          System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^\d+$");
          if (string.IsNullOrEmpty(CardNumber))
            Errors.Add(new RError("TEXT", "Не задан номер карты"));
          else if (!regex.IsMatch((string)propValue))
            Errors.Add(new RError("TEXT", "Номер карты должен состоять из цифр"));
          else if (CardNumber.Length > 19)
            Errors.Add(new RError("TEXT", "Номер карты должен содержать не более 19 символов"));
          break;
        case nameof(SelectedCardProgramm):
          if (string.IsNullOrEmpty(SelectedCardProgramm))
            Errors.Add(new RError("TEXT", "Не задан код карточной программы"));
          break;
        case nameof(OperationSum):
          if (OperationSum == null || OperationSum <= 0)
            Errors.Add(new RError("TEXT", "Не задана сумма операции"));
          break;
        case nameof(SelectedCurrency):
          if (SelectedCurrency == null)
            Errors.Add(new RError("TEXT", "Не задана валюта операции"));
          break;
        case nameof(OperationDate):
          if (OperationDate == null)
            Errors.Add(new RError("TEXT", "Не задана дата операции"));
          break;
        case nameof(SelectedMonth):
          if (SelectedMonth == null || SelectedMonth < 1 || SelectedMonth > 12)
            Errors.Add(new RError("TEXT", "Не задан месяц окончания срока действия карты"));
          break;
        case nameof(SelectedYear):
          // The year is two-digit YY, so 0 to 99 is accepted; the month must be 1 to 12.
          if (SelectedYear == null || SelectedYear < 0 || SelectedYear > 99)
            Errors.Add(new RError("TEXT", "Не задан год окончания срока действия карты"));
          break;
        case nameof(SumCommission):
          // Commission must be 0 or more, and a positive commission must be strictly below the
          // sum. Sum 100 with commission 100 fails; commission 0 always passes.
          if (SumCommission == null || SumCommission < 0)
            Errors.Add(new RError("TEXT", "Не задана сумма комиссии с клиента"));
          else if (SumCommission > 0 && (SumCommission >= OperationSum))
            Errors.Add(new RError("TEXT", "Сумма комиссии превышает суммы операции"));
          break;
      }
      return Errors;
    }

    /// <summary>
    /// Switches the slip between certificate and authorization-code entry.
    /// </summary>
    private void SetSmart(bool bSmart)
    {
      if (bSmart)
      {
        // Certificate mode clears P038, reuses or restores the smart extension, and turns off the
        // no-authorization option and the authorization search.
        this.MaxLengthAuthCode = 100;
        CardTransaction.P038 = string.Empty;
        if (CardTransaction.SmartExtension == null)
        {
          CardTransaction.SmartExtension = new RCardTransactionSmartExtention(CardTransaction.ID, 1, true);
        }
        else if (CardTransaction.SmartExtension.Deleted)
        {
          CardTransaction.SmartExtension.Deleted = false;
        }
        this.WithOutAuthVisibility = false;
        this.WithOutAuth = false;
        this.IsEnabledSearchAuthBut = false;
      }
      else
      {
        // In code mode, an extension that was never saved is dropped, while a stored one is
        // flagged Deleted with its record cleared and stays on the object.
        MaxLengthAuthCode = 6;
        if (CardTransaction.SmartExtension != null)
        {
          if (CardTransaction.SmartExtension.New)
          {
            CardTransaction.SmartExtension = null;
          }
          else
          {
            CardTransaction.SmartExtension.Deleted = true;
            CardTransaction.SmartExtension.PurseRecord = string.Empty;
          }
        }
        this.WithOutAuthVisibility = IsCanEditObject && string.IsNullOrEmpty(CardTransaction.P038);
        this.IsEnabledSearchAuthBut = IsCanEditObject;
      }
    }

    private void OnSearchAuthMessage()
    {
      // The search opens at once when no authorization is linked, its ID is 0 or its approval code
      // differs from AuthCode. Only when the linked authorization matches the current code is the
      // user asked to confirm, with No as the default.
      if (AuthMessage == null || ((AuthMessage != null) && (AuthMessage.ID == 0)) || ((AuthMessage != null) && !AuthMessage.ApprovalCode.Equals(AuthCode)) || ((MessageBox.Show(("Авторизация уже задана. Вы уверены что хотите продолжить?"), "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No))) == MessageBoxResult.Yes)
      {
        StartChildActivity();
      }
    }

    /// <summary>
    /// Builds a filter of key=value pairs joined by ';', such as AUTHCODE, CURRENCY^R and
    /// CARDNUMBER, adding each one only when its value is known.
    /// </summary>
    private void StartChildActivity()
    {
      IActivityParameters Parameters = new ActivityParameters();

      SearchAuthActivity.Report_Name = "tblAuthorisationList";
      string Filter = string.Empty;

      // With no authorization code the user must confirm (default No), or no search starts.
      if (string.IsNullOrEmpty(AuthCode) == false || MessageBox.Show("Код авторизации отсутствует. Вы хотите продолжить?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
      {
        if (!string.IsNullOrEmpty(AuthCode)) { Filter = "AUTHCODE=" + AuthCode; };
        if (SelectedCurrency != null && SelectedCurrency.ID > 0) { Filter = Filter.Length > 0 ? Filter + ";CURRENCY^R=" + SelectedCurrency.ID : "CURRENCY^R=" + SelectedCurrency.ID; };
        if (string.IsNullOrEmpty(this.CardNumber) == false && this.CardNumber.Length > 0) { Filter = Filter.Length > 0 ? Filter + ";CARDNUMBER=" + CardNumber : "CARDNUMBER=" + CardNumber; };
        // A terminal already stored in P041 narrows the search to the selected terminal. Otherwise
        // every terminal of the register is listed: terminals A and B give "TERMINAL^R=A,B" once
        // the trailing comma is removed.
        if (string.IsNullOrEmpty(CardTransaction.P041) == false && SelectedTerminal != null)
        { Filter = Filter.Length > 0 ? Filter + ";TERMINAL^R=" + SelectedTerminal.TerminalId : "TERMINAL^R=" + SelectedTerminal.TerminalId; }
        else
        {
          Filter = Filter.Length > 0 ? Filter + ";TERMINAL^R=" : "TERMINAL^R=";
          foreach (RTerminal findterm in ListTerminals)
          {
            Filter += findterm.TerminalId + ",";
          }
          Filter = Filter.Remove(Filter.Length - 1);
        }

        SearchAuthActivity.PhaseWindowHeader = new StringWrapper("Поиск авторизации");
        SearchAuthActivity.Report_Parameters = Filter;
        SearchAuthActivity.SelectObject = new BoolWrapper(true);

        SearchAuthActivity.FilterBehavior = new NumberWrapper(0);
        SearchAuthActivity.SelectOnlyOneObject = true;
        // Starts the search as a child of this view model's activity.
        // OnChildModalActivityTerminate reads the selection from a DataGridActivity child when it
        // ends.
        SearchAuthActivity.Start(Parameters, base.Activity as IVisualActivity, "Ожидание выбора авторизационного сообщения");
      }
    }

    /// <summary>
    /// Этот метод бдует при закрытие дочерней активности
    /// </summary>
    /// <param name="activity"></param>
    protected override void OnChildModalActivityTerminate(IActivity activity)
    {
      // Only DataGridActivity children are handled. The selected id is loaded as an authorization,
      // and a message that no longer exists (RDBNotFoundException) is ignored.
      DataGridActivity searchAuth = activity as DataGridActivity;

      if (searchAuth != null)
      {
        var selectedAuthId = searchAuth.IdSelectedObject;
        //Определяем IAuthorizeMessage по его Id и записываем в поля дополнит АУТ.
        if ((selectedAuthId != null) && (!selectedAuthId.IsNull))
        {
          decimal? indId = selectedAuthId.Value;
          if (indId != null)
          {
            IAuthorizeMessage indAuth = indId == null ? null : RBusinessObjectFactory.Current.GetObject<RAuthorizeMessage>(
              (decimal)indId);
            try
            {
              indAuth.Load();
            }
            catch (RDBNotFoundException)
            {
              indAuth = null;
            }
            if (indAuth != null)
            {
              // The AuthMessage setter copies the message's fields into the transaction and stores
              // its id in Link.
              AuthMessage = indAuth;
              WriteAuthParamInFin(AuthMessage);
            }
          }
        }
      }
      // Runs whether or not anything was selected.
      base.OnChildModalActivityTerminate(activity);
    }
    /// <summary>
    /// записывает данные из авторизационного сообщен. в доп. аут.
    /// </summary>
    /// <param name="authMes"></param>
    public void WriteAuthParamInFin(IAuthorizeMessage authMes)
    {
      // P038 is written directly, whatever the current SelectedAppSumm.
      CardTransaction.P038 = authMes.ApprovalCode;
      NotifyPropertyChanged(() => AuthCode);
      CardTransaction.P002 = authMes.PAN;
      NotifyPropertyChanged(() => CardNumber);
      CardTransaction.ESH9 = authMes.ProcessingClass;
      NotifyPropertyChanged(() => SelectedCardProgramm);
      OperationSum = authMes.OperationSumm.Amount;
      SelectedCurrency = authMes.OperationSumm.Currency;
      NotifyPropertyChanged(() => OperationSum);
      CardTransaction.TCCA.Amount = 0;
      NotifyPropertyChanged(() => SumCommission);
      CardTransaction.P003 = authMes.ProcCode;
      NotifyPropertyChanged(() => SelectedProcessingCode);
      CardTransaction.P012 = authMes.TrDateTime;
      NotifyPropertyChanged(() => OperationDate);
      CardTransaction.P014 = authMes.DateExpiration;
      // The expiry is parsed again so that the year and month fields match the new P014.
      ParseP014(authMes.DateExpiration);
      NotifyPropertyChanged(() => SelectedMonth);
      NotifyPropertyChanged(() => SelectedYear);
      CardTransaction.P041 = authMes.CardAccTermId;
      NotifyPropertyChanged(() => SelectedTerminal);
    }

    /// <summary>
    /// Formats the text as WARNING[*text*] or ERROR[*text*] and always logs it with the Information
    /// message type.
    /// </summary>
    public static void pr_putProtocolMessage(string Mess, bool warning = true)
    {
      string lt_Message_header = warning ? "WARNING" : "ERROR";

      string lt_Message = lt_Message_header + "[*" + Mess + "*]";
      REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information, lt_Message);
    }

    #endregion

    /// <summary>
    /// Событие при нажатии на кнопку закрытия.
    /// </summary>
    protected override void OnCloseCommand()
    {
      // Accumulated validation errors are cleared before the base close logic runs.
      this.ErrorCollection.Clear();
      base.OnCloseCommand();
    }

    /// <summary>
    /// Событие при нажатии на кнопку ОК. При этом производится 
    /// сохранение данных в базе данных.
    /// </summary>
    protected override void OnOkCommand()
    {
      // Any validation error is shown and stops the save, so nothing is written.
      this.OnValidate();
      IErrorCollection findingErrors = this.GetTemporaryErrors;
      if (findingErrors.Count > 0)
      {
        this.ShowErrors(this.GetTemporaryErrors);
        return;
      }
      using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        // The save runs in one database transaction. On any exception it is rolled back if still
        // active and the error is shown; base.OnOkCommand is skipped, so the window stays open.
        provider.BeginTransaction(base.ScriptState);
        try
        {
          CardTransaction.Save(provider);
          provider.Commit();
          base.OnOkCommand();
        }
        catch (RGeneralException e)
        {
          if (provider.IsTransactionActive)
            provider.Rollback();
          base.ShowErrors(e);
        }
        catch (Exception e)
        {
          if (provider.IsTransactionActive)
            provider.Rollback();
          base.ShowErrors(e);
        }
      }
    }

    /// <summary>
    /// Each read returns a new command that calls OnSearchAuthMessage.
    /// </summary>
    public ICommand SearchAuthMessage
    {
      get
      {
        return new RDelegateCommand(
               () =>
               {
                 OnSearchAuthMessage();
               }
           );
      }
    }


  }
}
