/*
 * Wraps one loaded authorisation message for an editable form. The constructor loads the message
 * by id and picks the edit mode, and each bound property reads or writes a field of that message
 * directly, then raises change notification. Time of day is edited through separate hour, minute
 * and second pickers whose setters rebuild the message's transaction date-time. Lazily built lists
 * feed those pickers and the transaction type, currency and card program choices. OnCanOkCommand
 * runs the validation that records per-field errors, and OnOkCommand saves the message inside one
 * save-provider transaction, committing or rolling back depending on the outcome.
 */
namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using QUARATOR.Activity.Core;
    using QUARATOR.Business;
    using QUARATOR.Business.Card;
    using QUARATOR.Business.Money;
    using QUARATOR.Card.Model.Implementation;
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Модель представления авторизационного сообщения
    /// </summary>
    public class RAuthoriseMessageViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Код категории корректный
        /// </summary>
        private bool b_P026Correct;

        /// <summary>
        /// Часы
        /// </summary>
        private ObservableCollection<int> _hours;

        /// <summary>
        /// Минуты
        /// </summary>
        private ObservableCollection<int> _minutes;

        /// <summary>
        /// Секунды
        /// </summary>
        private ObservableCollection<int> _seconds;

        /// <summary>
        /// Года
        /// </summary>
        private ObservableCollection<int> _years;

        /// <summary>
        /// Месяца
        /// </summary>
        private ObservableCollection<int> _monthes;

        /// <summary>
        /// Вибранные значения часы
        /// </summary>
        private int? _hour;

        /// <summary>
        /// Вибранные значения минуты
        /// </summary>
        private int? _minute;

        /// <summary>
        /// Вибранные значения секунды
        /// </summary>
        private int? _second;

        /// <summary>
        /// Коллекция типов транзакций
        /// </summary>
        private List<ExtProcCode> _b79Collection;

        /// <summary>
        /// Коллекция валют
        /// </summary>
        private RCurrencyCollection col_currencyColl;

        /// <summary>
        /// Коллекция до системы гейтл 
        /// </summary>
        private RCardProgrammCollection _b73cardProgramWrappersCol;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Активность</param>
        /// <param name="modeOfWork">Режим редактирования</param>
        /// <param name="s52Id">Id объекта авторизационного сообщения</param>
        public RAuthoriseMessageViewModel(IActivity activity, decimal modeOfWork, decimal s52Id) : base(activity)
        {
            // b_P026Correct starts true and is reset from the loaded message once loading succeeds.
            b_P026Correct = true;
            try
            {
                // Both exception handlers below rethrow, so a failed load never leaves a view model
                // with a null or partly loaded AuthorizeMessage.
                AuthorizeMessage = REnvironment.Current.BusinessObjectFactory.GetObject<IAuthorizeMessage>(s52Id);
                AuthorizeMessage.New = false;
                AuthorizeMessage.Load();
                // The decimal mode is truncated to an int, so 1.7 becomes 1 and gives edit mode. 0
                // is add, 1 is edit, 3 depends on the loaded state code and 4 is read-only. Any
                // other value, 2 included, falls to edit.
                switch (decimal.ToInt32(modeOfWork))
                {
                    case 0:
                        SetEditMode(ViewModelEditMode.eAdd);
                        break;
                    case 1:
                        SetEditMode(ViewModelEditMode.eEdit);
                        break;
                    case 3: 
                        // In mode 3 a message that has no state code opens for viewing only, while
                        // one that has a state code opens in add mode.
                        SetEditMode(!AuthorizeMessage.StateCode.HasValue ? ViewModelEditMode.eView : ViewModelEditMode.eAdd);
                        break;
                    case 4:
                        SetEditMode(ViewModelEditMode.eReadOnly);
                        break;
                    default:
                        SetEditMode(ViewModelEditMode.eEdit);
                        break;
                }
              
                // The flag mirrors whether the loaded message already has a category code, so a
                // message loaded without one keeps OK disabled until P026 is given a value.
                this.b_P026Correct = this.AuthorizeMessage.CardAccBusinessCode.HasValue;
                // Raised only after the object is loaded and the mode is chosen, so bindings read
                // a fully loaded message.
                this.RaisePropertyChanged(() => this.AuthorizeMessage);
            }
            catch (RGeneralException)
            {
                throw;
                
            }
            catch (System.Exception)
            {
                throw;

            }
        }

        /// <summary>
        /// Авторизационное сообщение
        /// </summary>
        public IAuthorizeMessage AuthorizeMessage { get; private set; }
        
        /// <summary>
        /// Код авторизации
        /// </summary>
        public string P038
        {
            get
            {
                return this.AuthorizeMessage.ApprovalCode;
            }
            set
            {
                this.AuthorizeMessage.ApprovalCode = value;
                this.RaisePropertyChanged(() => P038);
            }
        }

        /// <summary>
        /// Номер карты
        /// </summary>
        public string P002
        {
            get
            {
                return this.AuthorizeMessage.PAN;
            }
            set
            {
                this.AuthorizeMessage.PAN = value;
                this.RaisePropertyChanged(() => P002);
            }
        }

        /// <summary>
        /// ИД терминала
        /// </summary>
        public string P041
        {
            get
            {
                return this.AuthorizeMessage.CardAccTermId;
            }
            set
            {
                this.AuthorizeMessage.CardAccTermId = value;
                this.RaisePropertyChanged(() => this.P041);
            }
        }

        /// <summary>
        /// Код категории
        /// </summary>
        public int? P026
        {
            get
            {
                return this.AuthorizeMessage.CardAccBusinessCode;
            }
            set
            {
                this.AuthorizeMessage.CardAccBusinessCode = value;
                // The check runs on the value just stored. Null records an error under the key
                // "P026" and clears the flag that OnCanOkCommand tests first, and any value
                // removes that error and sets the flag again.
                if (!this.AuthorizeMessage.CardAccBusinessCode.HasValue)
                {
                    this.AddError("P026", "Не задан код категории фирмы");
                    b_P026Correct = false;
                }
                else
                {
                    this.RemoveError("P026");
                    b_P026Correct = true;
                }
                this.RaisePropertyChanged(() => this.P026);
            }
        }

        /// <summary>
        /// Режим карты
        /// </summary>
        public string P022
        {
            get
            {
                return this.AuthorizeMessage.POSDataCode;
            }
            set
            {
                this.AuthorizeMessage.POSDataCode = value;
                this.RaisePropertyChanged(() => this.P022);
            }
        }

        /// <summary>
        /// Название терминала
        /// </summary>
        public string P043
        {
            get
            {
                return this.AuthorizeMessage.CardAccNameLocation;
            }
            set
            {
                this.AuthorizeMessage.CardAccNameLocation = value;
                this.RaisePropertyChanged(() => this.P043);
            }
        }

        /// <summary>
        /// Сумма операции
        /// </summary>
        public decimal? OperationSumm
        {
            get
            {
                // The amount lives on a separate money object, which may be absent. Without it the
                // getter returns null.
                if (this.AuthorizeMessage.OperationSumm != null)
                {
                    return this.AuthorizeMessage.OperationSumm.Amount;
                }

                return null;                
            }
            set
            {
                // With no money object the incoming value is not stored anywhere, and no change
                // notification is raised by this setter in either case.
                if (this.AuthorizeMessage.OperationSumm != null)
                {
                    this.AuthorizeMessage.OperationSumm.Amount = value;
                }
                
            }
        }
        
        /// <summary>
        /// Часы
        /// </summary>
        public ObservableCollection<int> Hours
        {
            get
            {
                // Built once on first read with the values 0 to 23, then the same collection is
                // returned on every later read.
                if (this._hours == null)
                {
                    this._hours = new ObservableCollection<int>();
                    for (int i = 0; i < 24; i++)
                    {
                        this._hours.Add(i);
                    }
                }
                return this._hours;
            }

        }

        /// <summary>
        /// Минуты
        /// </summary>
        public ObservableCollection<int> Minutes
        {
            get
            {
                if (this._minutes == null)
                {
                    // Holds 0 to 59, built on first read and reused.
                    this._minutes = new ObservableCollection<int>();
                    for (int i = 0; i < 60; i++)
                    {
                        this._minutes.Add(i);
                    }
                }
                return this._minutes;
            }
        }

        /// <summary>
        /// Секунды
        /// </summary>
        public ObservableCollection<int> Seconds
        {
            get
            {
                if (_seconds == null)
                {
                    // Holds 0 to 59, built on first read and reused, like the minutes.
                    _seconds = new ObservableCollection<int>();
                    for (int i = 0; i < 60; i++)
                    {
                        _seconds.Add(i);
                    }
                }
                return _seconds;
            }
        }

        /// <summary>
        /// Года
        /// </summary>
        public ObservableCollection<int> Years
        {
            get
            {
                if (_years == null)
                {
                    _years = new ObservableCollection<int>();
                    // The upper bound is exclusive, so the list runs from 1900 to 2099, which is
                    // 200 entries.
                    for (int i = 1900; i < 2100; i++)
                    {
                        _years.Add(i);
                    }
                }
                return _years;
            }
        }

        /// <summary>
        /// Месяца
        /// </summary>
        public ObservableCollection<int> Monthes
        {
            get
            {
                
                if (_monthes == null)
                {
                    _monthes = new ObservableCollection<int>();
                    // Holds 1 to 12, matching the month numbers DateTime uses.
                    for (int i = 1; i < 13; i++)
                    {
                        _monthes.Add(i);
                    }
                }
                return _monthes;
            }
        }

        /// <summary>
        /// Выбранный час
        /// </summary>
        public int? Hour 
        {
            get
            {
                // Reads straight from the message's date-time, so the picker shows the stored hour
                // rather than the _hour field.
                if (this.AuthorizeMessage.TrDateTime != null)
                {
                    return this.AuthorizeMessage.TrDateTime.Value.Hour;
                }
                return null;
            }
            set
            {
                if (this.AuthorizeMessage.TrDateTime != null)
                {
                    // Only the hour is replaced and the date, minute and second are kept. For
                    // example 14:05:30 with Hour set to 9 becomes 09:05:30 on the same day. With
                    // no date-time nothing is stored, yet the notification below still fires and
                    // the picker re-reads null.
                    var dateTime = new System.DateTime(this.AuthorizeMessage.TrDateTime.Value.Year, this.AuthorizeMessage.TrDateTime.Value.Month, this.AuthorizeMessage.TrDateTime.Value.Day, value.Value, this.AuthorizeMessage.TrDateTime.Value.Minute, this.AuthorizeMessage.TrDateTime.Value.Second);
                    this.AuthorizeMessage.TrDateTime = dateTime;
                    this._hour = value;
                }
                this.RaisePropertyChanged(() => this.Hour);
            }
        }

        /// <summary>
        /// Выбранная минута
        /// </summary>
        public int? Minute
        {
            get
            {
                if (this.AuthorizeMessage.TrDateTime != null)
                {
                    return this.AuthorizeMessage.TrDateTime.Value.Minute;
                }
                return null;                
            }
            set
            {
                if (this.AuthorizeMessage.TrDateTime != null)
                {
                    // Same rebuild as Hour with only the minute replaced, so 14:05:30 with Minute
                    // set to 45 becomes 14:45:30.
                    var dateTime = new System.DateTime(this.AuthorizeMessage.TrDateTime.Value.Year, this.AuthorizeMessage.TrDateTime.Value.Month, this.AuthorizeMessage.TrDateTime.Value.Day, this.AuthorizeMessage.TrDateTime.Value.Hour, value.Value, this.AuthorizeMessage.TrDateTime.Value.Second);
                    this.AuthorizeMessage.TrDateTime = dateTime;
                    this._minute = value;
                }
                this.RaisePropertyChanged(() => this.Minute);
            }
        }

        /// <summary>
        /// Выбранная секунда
        /// </summary>
        public int? Second
        {
            get
            {
                if (this.AuthorizeMessage.TrDateTime != null)
                {
                    return this.AuthorizeMessage.TrDateTime.Value.Second;
                }
                return null;
            }
            set
            {
                if (this.AuthorizeMessage.TrDateTime != null)
                {
                    // Same rebuild with only the second replaced, so 14:05:30 with Second set to 0
                    // becomes 14:05:00.
                    var dateTime = new System.DateTime(this.AuthorizeMessage.TrDateTime.Value.Year, this.AuthorizeMessage.TrDateTime.Value.Month, this.AuthorizeMessage.TrDateTime.Value.Day, this.AuthorizeMessage.TrDateTime.Value.Hour, this.AuthorizeMessage.TrDateTime.Value.Minute, value.Value);
                    this.AuthorizeMessage.TrDateTime = dateTime;
                    this._second = value;
                }
                this.RaisePropertyChanged(() => this.Second);
            }
        }

        /// <summary>
        /// Дата авторизации
        /// </summary>
        public System.DateTime? TrDateTime
        {
            get
            {
                return this.AuthorizeMessage.TrDateTime;
            }
            set
            {
                // Assigning the date replaces the whole stored value, including its time part.
                // Hour, Minute and Second all read from this same value.
                this.AuthorizeMessage.TrDateTime = value;
                this.RaisePropertyChanged(() => TrDateTime);
            }
        }

        /// <summary>
        /// Коллекция типов транзакций
        /// </summary>
        public List<ExtProcCode> B79ProcCodeCollection
        {
            get
            {
                // Built on first read from the processing-code pool, with each code wrapped in
                // ExtProcCode so the list can display FullName. The list is cached afterwards.
                if (_b79Collection == null)
                {
                    _b79Collection = new List<ExtProcCode>();
                    foreach (RProcessingCode procrCode in RProcessingCodeCollectionPull.AllProcessingCodes)
                    {
                        _b79Collection.Add(new ExtProcCode(procrCode));
                    }
                }
                return _b79Collection;
            }
        }

        /// <summary>
        /// Выбранный тип транзакции
        /// </summary>
        public decimal? SelectedB79ProcessingCode
        {
            get
            {
                return this.AuthorizeMessage.ProcCode;
            }
            set
            {
                // Stores the chosen code on the message. pr_canSave later checks this code against
                // the category code P026.
                this.AuthorizeMessage.ProcCode = value;
                this.NotifyPropertyChanged(() => SelectedB79ProcessingCode);
            }
        }

        /// <summary>
        /// Коллекция валют
        /// </summary>
        public RCurrencyCollection CurrencyCollection
        {
            get
            {
                if (col_currencyColl == null)
                {
                    // Fetched from the currency servicing collection on first read and kept in the
                    // field for later reads.
                    col_currencyColl = RCurrencyCollection.CurrencyServicingCollection;
                }
                return col_currencyColl;
            }

        }

        /// <summary>
        /// Коллекция до системы гейтл 
        /// </summary>
        public RCardProgrammCollection B73cardProgramWrappersCollection
        {
            get
            {
                if (_b73cardProgramWrappersCol == null)
                {
                    // Fetched from the card program pool on first read and kept in the field for
                    // later reads.
                    _b73cardProgramWrappersCol = RCardProgramCollectionPull.AllCardPrograms;
                }
                return _b73cardProgramWrappersCol;
            }
        }

        /// <summary>
        /// Выбранная до с гейтл
        /// </summary>
        public string SelectedB73CardProgram
        {
            get
            {
                return this.AuthorizeMessage.ProcessingClass;
            }
            set
            {
                this.AuthorizeMessage.ProcessingClass = value;
                this.NotifyPropertyChanged(() => SelectedB73CardProgram);
            }
        }

        /// <summary>
        /// RRN операции
        /// </summary>
        public string P037
        {
            get
            {
                return this.AuthorizeMessage.RetrievalRefNum;
            }
            set
            {
                this.AuthorizeMessage.RetrievalRefNum = value;
                this.RaisePropertyChanged(() => P037);
            }
        }

        /// <summary>
        /// Сохранение объекта
        /// </summary>
        protected override void OnOkCommand()
        {
            // The provider is disposed when the using block ends, after any commit or rollback
            // below. The transaction is opened with the view model's ScriptState.
            using (IRSaveProvider con = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                con.BeginTransaction(this.ScriptState);
                try
                {
                    // The message is saved through the provider inside the open transaction.
                    // Commit runs only after a successful save, and the base OK handling runs only
                    // after the commit.
                    this.pr_save(con);
                    con.Commit();
                    base.OnOkCommand();
                }
                catch (RGeneralException ex)
                {
                    // The error is shown through ShowErrors. When ShowErrors returns true, the
                    // work done so far is committed and the command completes as on success.
                    // Otherwise any still-active transaction is rolled back and the base OK
                    // handling is skipped.
                    if (ShowErrors(ex))
                    {
                        con.Commit();
                        base.OnOkCommand();
                    }
                    else
                    {
                        if (con.IsTransactionActive)
                        {
                            con.Rollback();
                        }
                    }
                }
                catch (System.Exception generalException)
                {
                    // Any other exception always rolls back an active transaction before the error
                    // is shown, and base.OnOkCommand is not reached.
                    if (con.IsTransactionActive)
                    {
                        con.Rollback();
                    }
                    this.ShowErrors(generalException);
                }
            }
        }

        /// <summary>
        /// Сохранение объекта
        /// </summary>
        /// <param name="pCon">Провайдер сохранения</param>
        private void pr_save(IRSaveProvider pCon)
        {
            try
            {
                // Saving through the given provider makes the write part of the transaction that
                // OnOkCommand opened. Both handlers below rethrow, so OnOkCommand decides between
                // commit and rollback.
                this.AuthorizeMessage.Save(pCon);
            }
            catch (RGeneralException generalException)
            {
                throw generalException;
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Признак сохранения объекта
        /// </summary>
        /// <returns>true - если можно сохранить, иначе false</returns>
        private bool pr_canSave()
        {
            // Every check runs even after an earlier one fails, so all field errors are refreshed
            // in one pass. Each check either adds an error under its key or removes the old one.
            bool result = true;
            if (string.IsNullOrEmpty(this.P041))
            {
                this.AddError("P041", "Не задан код терминала");
                result = false;
            }
            else
            {
                this.RemoveError("P041");
            }

            // The currency is read from the money object. The error goes under the key
            // "CurrencyCollection" so it appears on the currency picker rather than on the amount.
            if (this.AuthorizeMessage.OperationSumm == null || this.AuthorizeMessage.OperationSumm.Currency == null)
            {
                this.AddError("CurrencyCollection", "Не задана валюта авторизации");
                result = false;
            }
            else
            {
                this.RemoveError("CurrencyCollection");
            }

            if (!this.TrDateTime.HasValue)
            {
                this.AddError("TrDateTime", "Не задана дата операции");
                result = false;
            }
            else
            {
                this.RemoveError("TrDateTime");
            }

            // Hour, Minute and Second are all derived from TrDateTime, so these three checks fail
            // exactly when the date is missing. Each reports under the key of its own picker
            // collection.
            if (!this.Hour.HasValue)
            {
                this.AddError("Hours", "Не задано время операции");
                result = false;
            }
            else
            {
                this.RemoveError("Hours");
            }

            if (!this.Minute.HasValue)
            {
                this.AddError("Minutes", "Не задано время операции");
                result = false;
            }
            else
            {
                this.RemoveError("Minutes");
            }

            if (!this.Second.HasValue)
            {
                this.AddError("Seconds", "Не задано время операции");
                result = false;
            }
            else
            {
                this.RemoveError("Seconds");
            }

            // Zero passes and only a missing or negative amount fails. For example 0 is accepted
            // and -5 is rejected.
            if (!this.OperationSumm.HasValue || this.OperationSumm < 0)
            {
                this.AddError("OperationSumm", "Не задана авторизуемая сумма");
                result = false;
            }
            else
            {
                this.RemoveError("OperationSumm");
            }
            
            // && binds tighter than ||, so the error fires in two cases. The first is ProcCode
            // 10000 with a category other than 6010 or 6011, for example 5411. The second is
            // ProcCode 0 or 200000 with category 6010 or 6011. ProcCode 10000 with 6011 passes.
            if (this.AuthorizeMessage.ProcCode == 10000 && (this.P026 != 6010 && this.P026 != 6011) ||
                (this.AuthorizeMessage.ProcCode == 0 || this.AuthorizeMessage.ProcCode == 200000) && (this.P026 == 6010 || this.P026 == 6011))
            {
                // The message text includes the current code and category so the user sees which
                // pair was rejected.
                this.AddError("B79ProcCodeCollection", "Не верный тип операции " + this.AuthorizeMessage.ProcCode + " для категории " + this.P026);
                result = false;
            }
            else
            {
                this.RemoveError("B79ProcCodeCollection");
            }

            if (string.IsNullOrEmpty(this.P002))
            {
                this.AddError("P002", "Не задан номер карты");
                result = false;
            }
            else
            {
                this.RemoveError("P002");
            }
            return result;
        }

        /// <summary>
        /// Признак возможности OK комманды
        /// </summary>
        /// <returns>true - если можно выполнить OK, иначе false</returns>
        protected override bool OnCanOkCommand()
        {
            // Evaluation short-circuits left to right. When the category flag is false, pr_canSave
            // is not called, so the other field errors are not refreshed on that call, and the
            // base check runs only when both earlier parts are true.
            return b_P026Correct && this.pr_canSave() && base.OnCanOkCommand();
        }
    }

    /// <summary>
    /// Код обработки транзакции с полным наименованием для отображения
    /// </summary>
    public class ExtProcCode : RProcessingCode
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public ExtProcCode()
        {

        }
        /// <summary>
        /// Конструктор
        /// </summary>
        public ExtProcCode(RProcessingCode prCode) : this()
        {
            // Only the code and its description are copied from the source object.
            this.ProcessingCode = prCode.ProcessingCode;
            this.ProcCodeDescription = prCode.ProcCodeDescription;
        }
        /// <summary>
        /// Полное наименование
        /// </summary>
        public string FullName
        {
            get
            {
                // Gives bindings a property to display, since the same text otherwise comes only
                // from ToString.
                return ToString();
            }
        }
        /// <summary>
        /// Наименование
        /// </summary>
        public override string ToString()
        {
            // Builds the display text from the code in brackets followed by the description. For
            // example, code 10000 with description "X" gives "(10000) X".
            return "(" + ProcessingCode + ") " + ProcCodeDescription;
        }
    }
}
