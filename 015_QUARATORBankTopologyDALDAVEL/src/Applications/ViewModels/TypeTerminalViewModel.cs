/*
 * Drives a dialog that views, creates, edits, blocks, unblocks or deletes one terminal type and
 * manages that type's list of currency exponents. WorkMode drives most of the behaviour: the state
 * code written to the object, the caption, the read-only flags, the OK button text and the
 * confirmation question. TypeTerm is built or loaded lazily on first read, and WorkMode decides
 * which, so WorkMode has to be set before anything reads TypeTerm. The currency and exponent lists
 * are recomputed from TypeTerm.ExpCurrCollection on every read. The add and delete commands edit
 * that collection, move both selections and then raise change notifications. On OK, deletion is
 * refused while terminals of this type exist; otherwise the base flow continues, and VirtOnSave
 * either deletes or saves the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using System.ComponentModel;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class TypeTerminalViewModel : RBaseEditablePhaseViewModel
    {
        #region                                                 Constructors
        public TypeTerminalViewModel(IActivity activity)
            : base(activity)
        {
            // The window title is the name of the typical operation held in the script state, and
            // errors from an earlier use of the error collection are dropped.
            Title = ScriptState.BankOperation.TypicalOperation.Name;
            ErrorCollection.Clear();

            // The confirmation flags are set here, and VirtGetQuestionTitleOnOk below builds the
            // question text for each mode.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;
        }
        #endregion                                              Constructors

        #region                                                 Working modes

        /// <summary>Возврат режима работы</summary>
        public Boolean IsDebugMode { get { return REnvironment.Current.IsDebug; } }

        /// <summary>Виды режимов работы с терминалом</summary>
        public enum WorkModesTypeTerminal
        {
            /// <summary>Просмотр</summary>
            [DisplayString("Просмотр")]
            Readed = 0,

            /// <summary>Создание</summary>
            [DisplayString("Создание")]
            Created = 1,

            /// <summary>Редактирование</summary>
            [DisplayString("Редактирование")]
            Edited = 2,

            /// <summary>Блокировка</summary>
            [DisplayString("Заблокировать")]
            Blocked = 3,

            /// <summary>Разблокировка</summary>
            [DisplayString("Разблокировать")]
            Unblocked = 4,

            /// <summary>Удаление</summary>
            [DisplayString("Удалить")]
            Deleted = 5,
        }

        /// <summary>Рабочий режим</summary>
        private WorkModesTypeTerminal _workMode;
        /// <summary>Возвращает или задает режим работы с терминалом</summary>
        public WorkModesTypeTerminal WorkMode
        {
            get
            {
                return _workMode;
            }

            set
            {
                // Only a real change does anything, so assigning the current mode again neither
                // rewrites SostId nor raises OkCaption.
                if (_workMode != value)
                {
                    // The field is stored before TypeTerm is touched below. If the object is not
                    // loaded yet, the lazy TypeTerm getter reads this new mode to choose between
                    // creating and loading.
                    _workMode = value;

                    // Blocked writes state 1, Unblocked 0 and Deleted -1. Readed, Created and
                    // Edited leave SostId as it is, and a new object already starts at 0 from
                    // _initNewTypeTerminal.
                    if (_workMode == WorkModesTypeTerminal.Blocked)
                        TypeTerm.SostId = 1;
                    else if (_workMode == WorkModesTypeTerminal.Unblocked)
                        TypeTerm.SostId = 0;
                    else if (_workMode == WorkModesTypeTerminal.Deleted)
                        TypeTerm.SostId = -1;

                    // чтобы обновить лэйбл с названием кнопки
                    NotifyPropertyChanged(() => OkCaption);
                }

            }
        }
        #endregion                                              Working modes
        #region                                                 Screen View modes
        /// <summary>Заголовок окна</summary>
        public String Caption
        {
            get
            {
                StringBuilder capt = new StringBuilder();

                // Deleted has no case, so its caption holds only the type part. For Edited with ID
                // 7 and name "ATM" the result is: Редактирование. Тип терминала 7 - "ATM".
                switch (WorkMode)
                {
                    case WorkModesTypeTerminal.Created:
                        {
                            capt.Append("Создание нового типа терминала. ");
                            break;
                        }
                    case WorkModesTypeTerminal.Edited:
                        {
                            capt.Append("Редактирование. ");
                            break;
                        }
                    case WorkModesTypeTerminal.Readed:
                        {
                            capt.Append("Просмотр. ");
                            break;
                        }
                    case WorkModesTypeTerminal.Blocked:
                        {
                            capt.Append("Заблокировать. ");
                            break;
                        }
                    case WorkModesTypeTerminal.Unblocked:
                        {
                            capt.Append("Разблокировать. ");
                            break;
                        }
                }

                // In Created mode the ID and name are left out. Reading TypeTerm here can trigger
                // the lazy load.
                if (this.TypeTerm != null && WorkMode != WorkModesTypeTerminal.Created)
                    capt.Append(String.Format("Тип терминала {0} - \"{1}\"", this.TypeTerm.ID, this.TypeTerm.Name));

                return capt.ToString();
            }
        }

        /// <summary>Признак запрета на редактирование</summary>
        public Boolean IsReadOnly
        {
            get
            {
                // Only Created and Edited allow editing; the other four modes are read-only.
                return WorkMode == WorkModesTypeTerminal.Readed || WorkMode == WorkModesTypeTerminal.Blocked ||
                    WorkMode == WorkModesTypeTerminal.Unblocked || WorkMode == WorkModesTypeTerminal.Deleted;
            }
        }

        /// <summary>Признак доступности и запрета на редактирование ИД</summary>
        public Boolean IsEnabledID
        {
            get
            {
                // True only for an object marked New, as _initNewTypeTerminal makes it, so the ID
                // can be typed when creating and is locked for a loaded type.
                return TypeTerm != null && TypeTerm.New;
            }
        }

        /// <summary>Имя кнопки Ок (текущей операции, которую должна сделать форма) в зависимости от режима работы (RWorkMode).</summary>
        public String OkCaption
        {
            get
            {
                // Readed has no case and keeps "OK", although OkVisibility hides the button in
                // that mode.
                String result = "OK";
                switch (_workMode)
                {
                    case WorkModesTypeTerminal.Created:
                        {
                            result = "Создать";
                            break;
                        }
                    case WorkModesTypeTerminal.Edited:
                        {
                            result = "Сохранить";
                            break;
                        }
                    case WorkModesTypeTerminal.Blocked:
                        {
                            result = "Заблокировать";
                            break;
                        }
                    case WorkModesTypeTerminal.Unblocked:
                        {
                            result = "Разблокировать";
                            break;
                        }
                    case WorkModesTypeTerminal.Deleted:
                        {
                            result = "Удалить";
                            break;
                        }
                }
                return result;
            }
        }

        /// <summary>Определяет видимость кнопки Ок (скрыта в режиме просмотра).</summary>
        public Visibility OkVisibility
        {
            get
            {
                // The button is shown in every mode except Readed.
                return _workMode == WorkModesTypeTerminal.Readed ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        #endregion                                              Screen View modes

        #region                                                      Data
        /// <summary>Редактируемый тип терминала</summary>
        private RTypeTerminal _typeTerm;
        /// <summary>Возвращает или устанавливает тип терминала</summary>
        public RTypeTerminal TypeTerm
        {
            get
            {
                // On first read the object is built or loaded according to the current WorkMode.
                // If loading fails, the activity is terminated and null is returned. Because
                // _typeTerm then stays null, the next read tries to load again.
                if (_typeTerm == null)
                {
                    if (WorkMode == WorkModesTypeTerminal.Created)
                    {
                        _typeTerm = _initNewTypeTerminal();
                    }
                    else
                    {
                        _typeTerm = _LoadTypeTermFromSS();
                        if (_typeTerm == null)
                            Activity.Terminate();
                    }

                    if (_typeTerm != null)
                    {
                        // The handler is attached once per object: here for lazily made objects
                        // and in the setter for assigned ones. This lets the derived names follow
                        // the edited object. The getter raises no notification of its own.
                        _typeTerm.PropertyChanged += new PropertyChangedEventHandler(_typeTerm_PropertyChanged);
                    }
                }
                return _typeTerm;
            }
            set
            {
                // Assigning the same instance does nothing.
                if (_typeTerm != value)
                {
                    // Unsubscribe from old (was used) TypeTerm notifications
                    if (_typeTerm != null)
                    {
                        // Detaching from the old object stops it from driving this view model's
                        // name properties once it has been replaced.
                        _typeTerm.PropertyChanged -= _typeTerm_PropertyChanged;
                    }

                    _typeTerm = value;

                    // Subscribe to new TypeTerm notifications
                    if (_typeTerm != null)
                    {
                        _typeTerm.PropertyChanged += new PropertyChangedEventHandler(_typeTerm_PropertyChanged);
                    }

                    // Caption depends on the ID and name, so it is refreshed together with
                    // TypeTerm. DeviceTypeName and PinBlockName are not raised here.
                    RaisePropertyChanged(() => TypeTerm);
                    RaisePropertyChanged(() => Caption);
                }
            }
        }

        /// <summary>Обработчик события изменения свойств</summary>
        void _typeTerm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Turns changes of raw fields into changes of the display names computed from them;
            // all other property names are ignored.
            switch (e.PropertyName)
            {
                case "DeviceTypeId":    // обновим название устройства
                    NotifyPropertyChanged(() => DeviceTypeName);
                    break;

                case "PinFormat":       // обновим название формата ПИН-блока
                    NotifyPropertyChanged(() => PinBlockName);
                    break;
            }
        }

        /// <summary>Загрузить тип терминала из ScriptState.OperationDocuments[0].PrimaryObjectID</summary>
        /// <returns></returns>
        private RTypeTerminal _LoadTypeTermFromSS()
        {
            RTypeTerminal typeTerm = null;
            // Any exception from reading the ID or from Load is caught. The user sees a message
            // box with the ID, and null is returned, which makes the TypeTerm getter terminate the
            // activity.
            try
            {
                typeTerm = new RTypeTerminal();
                // The object to open is the primary object of the first operation document in the
                // script state.
                typeTerm.ID = this.ScriptState.OperationDocuments[0].PrimaryObjectID;
                typeTerm.Load();
            }
            catch (System.Exception)
            {
                typeTerm = null;
                String message = String.Format("Ошибка чтения Типа терминала ИД = {0}",
                                                ScriptState.OperationDocuments[0].PrimaryObjectID);
                MessageBox.Show(message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return typeTerm;
        }
        /// <summary>Инициализация нового объекта</summary>
        /// <returns></returns>
        private RTypeTerminal _initNewTypeTerminal()
        {
            RTypeTerminal typeTerm = new RTypeTerminal();
            // New = true is what unlocks the ID field through IsEnabledID.
            typeTerm.New = true;
            typeTerm.SostId = 0;        // по умолчанию, сразу определим новый тип как неблокированный
            return typeTerm;
        }

        #endregion                                                  Data

        #region                                                 Список типов устройств
        /// <summary>Возвращает название типа устройства</summary>
        public String DeviceTypeName
        {
            get
            {
                // Returns an empty string, not null, in any of these cases: the device type list
                // is missing or empty, DeviceTypeId has no value, or no entry matches. Otherwise
                // it returns the name of the first entry with that ID.
                String devTypeNameValue  = String.Empty;

                // TypeDeviceCollection is null when TypeTerm is null, so TypeTerm is read below
                // only when an object exists.
                if (TypeDeviceCollection != null && TypeDeviceCollection.Count > 0)
                    if (TypeTerm.DeviceTypeId.HasValue)
                    {
                        // FindByID returns an array; an empty array means the ID is not among the
                        // possible values.
                        INamedValue[] devTypeValues = TypeDeviceCollection.FindByID(TypeTerm.DeviceTypeId);
                        if (devTypeValues.Length > 0)
                            devTypeNameValue = devTypeValues[0].Name;
                    }

                return devTypeNameValue;
            }
        }

        /// <summary>Возвращает название формата ПИН-блока</summary>
        public String PinBlockName
        {
            get
            {
                // Same rules as DeviceTypeName, applied to PinFormat and the PIN-block format
                // list.
                String pinBlockName = String.Empty;

                if (PinBlockCollection != null && PinBlockCollection.Count > 0)
                    if (TypeTerm.PinFormat.HasValue)
                    {
                        INamedValue[] pinBlockValues = PinBlockCollection.FindByID(TypeTerm.PinFormat);
                        if (pinBlockValues.Length > 0)
                            pinBlockName = pinBlockValues[0].Name;
                    }

                return pinBlockName;
            }
        }


        /// <summary> Коллекция типов устройств </summary>
        public INamedValueCollection TypeDeviceCollection
        {
            get
            {
                // Without an object there is no metadata to read. Null is also returned when the
                // metadata has no attribute found by the name DeviceType.
                if(TypeTerm == null)
                    return null;

                // The choices are the possible values declared in the object's metadata for that
                // attribute, not a separate lookup table.
                var attr = TypeTerm.MetadataObject.AllAttributes
                    .FindByAnyName("DeviceType");

                if (attr == null)
                    return null;

                var vals = attr.PossibleValues;
                return vals;
            }
        }

        /// <summary> Коллекция форматов пин-блоков </summary>
        public INamedValueCollection PinBlockCollection
        {
            get
            {
                // Same lookup as TypeDeviceCollection, for the attribute found by the name
                // PINFormat.
                if (TypeTerm == null)
                    return null;

                var attr = TypeTerm.MetadataObject.AllAttributes
                    .FindByAnyName("PINFormat");

                if (attr == null)
                    return null;

                var vals = attr.PossibleValues;
                return vals;
            }
        }
        #endregion                                              Список типов устройств

        #region                                                 Список04 валют
        /// <summary>Возвращает коллекцию валют</summary>
        /// <summary>Only (EXCEPT) in exponent collection</summary>
        public IEnumerable<ICurrency> CurrencyList
        {
            get
            {
                IEnumerable<ICurrency> retVal = null;
                if (TypeTerm != null)
                {
                    RCurrencyCollection currencyCollection = RCurrencyCollection.CurrencyCollection;
                    // Keeps the currencies from the global collection that have no active
                    // exponent, matched by ID. A currency whose exponent is marked Deleted shows
                    // up here again, because ExponentList skips deleted entries. The query is
                    // deferred: each enumeration rereads ExponentList, which is rebuilt once for
                    // each currency tested. After an exponent is added or removed, the same
                    // expression therefore already gives the new result.
                    retVal = currencyCollection.Where(delegate(ICurrency cur) {
                        return this.ExponentList.All<RExpCurrency>(delegate(RExpCurrency exp) {
                            return exp.Currency.ID != cur.ID;
                        });
                    }).OrderBy(delegate(ICurrency cur)
                        {
                            return cur.ShortName;
                        }).OrderByDescending(delegate(ICurrency cur) {
                            // LINQ sorting is stable, so the later OrderByDescending becomes the
                            // main key: service currencies come first, and each group keeps the
                            // short-name order. Example: service X, normal A, service B gives B,
                            // X, A.
                            return cur.IsService;
                        });
                }
                else
                {
                    // With no object the list is null, and SelCurrency's getter then returns null
                    // as well.
                    retVal = null;
                }
                return retVal;
            }


        }
        #endregion                                              Список валют

        #region                                                 Список04 показателей степени
        /// <summary>Возвращает список показателей степени</summary>
        public List<RExpCurrency> ExponentList
        {
            get
            {
                List<RExpCurrency> retVal = null;

                // Entries marked Deleted are skipped, and the order matches CurrencyList: service
                // currencies first, then by short name. Each read returns a new List holding the
                // same RExpCurrency objects.
                if (TypeTerm != null && TypeTerm.ExpCurrCollection != null)
                {
                    /* Примечание: Во второе условие Where требует List<RExpCurrency>, как нечто более легкое для 
                     * OrderBy. Если поставить IEnumerable<RExpCurrency>, то _selExp ведет себя по разному. 
                     * Выбор может перескакивать с одного на другой в Last-in-First-out порядке. 
                     * Не понятно почему, но таков результат.
                     */
                    retVal = TypeTerm.ExpCurrCollection
                        .Where(exp => !exp.Deleted)
                        .OrderBy(exp => exp.Currency.ShortName)
                        .OrderByDescending(exp => exp.Currency.IsService)
                        .ToList<RExpCurrency>();
                }
                return retVal;
            }
        }
        #endregion                                              Список показателей степени

        #region                                                 Выбор валюты и показателя степени
        /// <summary>Выбранная в списке валюта</summary>
        private ICurrency _selCur;
        /// <summary>Возвращает или задает выбранную валюту</summary>
        public ICurrency SelCurrency
        {
            get
            {
                // With nothing selected, reading picks the first currency of the current list. A
                // null or empty list returns null.
                if (_selCur == null && this.CurrencyList != null && this.CurrencyList.Any<ICurrency>())
                    _selCur = CurrencyList.First<ICurrency>();
                return _selCur;
            }
            set
            {
                // The value is matched by ID against CurrencyList, so the stored selection is
                // either an element of that list or null. Null, or a currency that already has an
                // exponent, falls back to the first listed currency. Example: setting null while
                // the list is A, B selects A, not nothing.
                ICurrency retVal = null;

                if (value != null)
                {
                    IEnumerable<ICurrency> currList = CurrencyList;
                    retVal = currList.FirstOrDefault<ICurrency>(
                        cur => cur.ID == value.ID);
                }

                if (retVal == null && this.CurrencyList.Any<ICurrency>())
                    retVal = CurrencyList.First<ICurrency>();

                // The notification is raised only when the resolved item differs from the current
                // one.
                if (_selCur != retVal)
                {
                    _selCur = retVal;
                    NotifyPropertyChanged(() => SelCurrency);
                }
            }
        }

        /// <summary>Выбранная в списке показатель степени</summary>
        private RExpCurrency _selExp;       // что в ыбрано в списке
        /// <summary>Возвращает или задает выбранный показатель степени</summary>
        public RExpCurrency SelExponent
        {
            get
            {
                // Reading with no selection picks the first exponent of the current list, so a
                // null assignment is undone on the next read while the list is not empty.
                if (_selExp == null && this.ExponentList != null && this.ExponentList.Any<RExpCurrency>())
                    _selExp = this.ExponentList.First<RExpCurrency>();
                return _selExp;
            }
            set
            {
                // Unlike SelCurrency, any value is stored without a lookup in ExponentList, and
                // the notification is raised every time.
                _selExp = value;

                NotifyPropertyChanged(() => SelExponent);
            }
        }
        #endregion                                              Выбор валюты и показателя степени

        #region                                                 OnOk, OnSave и OnCanSave

        /// <summary>Возвращает признак доступности нажатия кнопки OK</summary>
        /// <returns></returns>
        protected override Boolean OnCanOkCommand()
        {
            // OK stays disabled until the object exists and reports that it has something to save.
            Boolean result = base.OnCanOkCommand();
            // базовый класс еще проверяет на то, что есть объект
            result = result && TypeTerm != null && TypeTerm.NeedToSave;

            return result;
        }

        /// <summary>Выполняет основную бизнес-функцию - подтверждение или отмена операции в зависимости от рабочего режима</summary>
        protected override void OnOkCommand()
        {
            // Only deletion is checked here; every other mode goes straight to the base OK
            // handling.
            if (TypeTerm != null && WorkMode == WorkModesTypeTerminal.Deleted)
            {
                // The count comes from the object; the message below describes these as terminals
                // that are neither closed nor deleted.
                int resinc = TypeTerm.GetCountTerminal();
                if(resinc > 0)
                {
                    string postStr = String.Empty;
                    // Picks the Russian noun form by count, using the last digit of numbers above
                    // 10. Examples: 3 and 22 take "терминала"; 25 and 30 take "терминалов"; 1 and
                    // 21 take the singular; 10 has its own case.
                    switch(resinc > 10 ? resinc%10 : resinc)
                    {
                        case 1:
                            postStr = "не закрытый и не удаленный терминал";
                            break;
                        case 0:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                            postStr = "не закрытых и не удаленных терминалов";
                            break;
                        case 2:
                        case 3:
                        case 4:
                            postStr = "не закрытых и не удаленных терминала";
                            break;
                        default:
                            break;
                    }
                    // The error is added and shown, and the method returns before
                    // base.OnOkCommand, so nothing is deleted or saved. This class clears
                    // ErrorCollection in its constructor and in OnClose.
                    RError error = new RError("TEXT", String.Format("Удаление невозможно. Существует {0} {1} данного типа.", resinc, postStr));
                    ErrorCollection.Add(error);
                    ShowErrors(ErrorCollection);
                    return;
                }
            }
            base.OnOkCommand();
        }

        /// <summary>Выполняет сохранение изменений (виртуальный метод).</summary>
        /// <param name="provider">Save provider</param>
        /// <param name="okCommandParam"></param>
        protected override void VirtOnSave(IRSaveProvider provider, Object okCommandParam)
        {
            // Deleted mode removes the object through the provider. Every other mode that reaches
            // saving writes it with Save, which includes the state code set for Blocked or
            // Unblocked. The base save runs afterwards in both cases.
            if (TypeTerm != null)
            {
                if (WorkMode == WorkModesTypeTerminal.Deleted)
                    TypeTerm.Delete(provider);
                else
                    TypeTerm.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        #region                                                     OnClose
        /// <summary>Выполняет закрытие окна</summary>
        protected override void OnClose()
        {
            // сделаем на всякий случай
            ErrorCollection.Clear();

            // Errors are cleared before the base close runs.
            base.OnClose();
        }
        #endregion                                                  OnClose
        #endregion                                              OnOk, OnSave и OnCanSave
        #region                                                 Получить заголовок блока вопроса

        /// <summary>Возвращает заголовок блока вопроса перед закрытием формы</summary>
        /// <returns>Строковое представление вопроса</returns>
        protected override String VirtGetQuestionTitleOnOk()
        {
            // Readed has no case and keeps the base title. Every other message includes the ID and
            // name of TypeTerm, and reading TypeTerm may load the object.
            String Result = base.VirtGetQuestionTitleOnOk();

            switch (_workMode)
            {
                case WorkModesTypeTerminal.Created:

                    Result = String.Format("Создать новый Тип терминалов {0}, '{1}'?", TypeTerm.ID, TypeTerm.Name);
                    break;

                case WorkModesTypeTerminal.Edited:

                    Result = String.Format("Сохранить изменения в Типе терминалов {0}, '{1}'?", TypeTerm.ID, TypeTerm.Name);
                    break;

                case WorkModesTypeTerminal.Blocked:

                    Result = String.Format("Заблокировать Тип терминалов {0}, '{1}'?", TypeTerm.ID, TypeTerm.Name);
                    break;

                case WorkModesTypeTerminal.Unblocked:

                    Result = String.Format("Разблокировать Тип терминалов {0}, '{1}'?", TypeTerm.ID, TypeTerm.Name);
                    break;

                case WorkModesTypeTerminal.Deleted:

                    Result = String.Format("Удалить Тип терминалов {0}, '{1}'?", TypeTerm.ID, TypeTerm.Name);
                    break;
            }

            return Result;
        }
        #endregion                                              Получить заголовок блока вопроса

        #region                                                 Добавление и удаление показателя степени

        /// <summary>Команда добавления показателя степени</summary>
        private ICommand _addExponent;
        /// <summary>Возвращает команду добавления показателя степени</summary>
        public ICommand AddExponent
        {
            // The command is created on first read and then reused, so every binding gets the same
            // instance.
            get { return _addExponent ?? (_addExponent = new RDelegateCommand(obj => AddExponentExecute(obj), obj => AddExponentCanExecute(obj))); }
        }

        /// <summary>Метод бизнес-логики для определения доступности выполнения команды
        /// добавления показателя степени.</summary>
        /// <param name="obj">Данные назначения команды</param>
        /// <returns>Признак выполнимости команды (True) или невыполнимости (False).</returns>
        private Boolean AddExponentCanExecute(Object obj)
        {
            // The parameter must be an RCurrency. Any other object or null disables the command,
            // and so does a missing TypeTerm.
            RCurrency currency = obj as RCurrency;

            return this.TypeTerm != null && currency != null;
        }

        /// <summary>Метод бизнес-логина для выполнения команды добавления показателя степени.</summary>
        /// <param name="obj">Данные назначения команды</param>
        private void AddExponentExecute(Object obj)
        {
            RCurrency addedCurrency = obj as RCurrency;
            // Создаем новый показатель степени
            RExpCurrency addedExponent = new RExpCurrency();
            // The new exponent is marked New and linked to the type by its current ID, which for a
            // type being created is the ID as typed so far.
            addedExponent.New = true;
            addedExponent.IDTerminal = this.TypeTerm.ID;
            addedExponent.Currency = addedCurrency;

            // сбросим выделение - актуально для DataGrid, бред, равно для ComboBox
            this.SelCurrency = null;
            // будет выбрана последняя или родительская валюта
            ICurrency curForSelect = null;
            // найдем валюту находящуюся сразу перед добавленной
            ICurrency forSelect = null;
            // Setting SelCurrency to null just above does not leave the selection empty: the
            // setter falls back to the first listed currency.
            Boolean mustSelect = false;
            // The loop runs while the added currency is still in CurrencyList, since its exponent
            // has not been added yet. It prefers the currency right after it and uses the one
            // right before only when the added currency is last. Example: with A, B, C, adding B
            // selects C and adding C selects B.
            foreach (ICurrency cur in this.CurrencyList)
            {
                if (mustSelect)
                {
                    forSelect = cur;
                    break;
                }
                else if (cur == addedCurrency)
                {
                    // This predecessor is kept only if the loop ends here; a following currency
                    // overwrites it on the next pass.
                    mustSelect = true;      // следующая наша
                    // для созданной копии, выберем дерительскую
                    if (curForSelect != null)
                        forSelect = curForSelect;
                }
                else
                    curForSelect = cur;
            }
            // If nothing was found, as when the added currency is alone or absent, the first
            // listed currency is used. SelCurrency is assigned only after the exponent is added,
            // so the setter checks forSelect against the list without the added currency. If that
            // currency was the last one, the setter resolves to null.
            if (forSelect == null && this.CurrencyList != null && this.CurrencyList.Any<ICurrency>())
                forSelect = CurrencyList.First<ICurrency>();
            // ExpCurrCollection и листинг также обновляет обработчик PropertyChanged
            this.TypeTerm.ExpCurrCollection.Add(addedExponent);
            // Выделим созданный или скопированный показатель степени
            this.SelExponent = addedExponent;
            // Выведем изменения списка показателей степени
            NotifyPropertyChanged(() => this.ExponentList);
            // Выделим предыдущую в порядке добавления валюту
            this.SelCurrency = forSelect;
            // Тоже самое с валютами
            NotifyPropertyChanged(() => this.CurrencyList);
            
        }

        
        /// <summary>Команда удаления выбранного показателя степени</summary>
        private ICommand _delExponent;
        /// <summary>Возвращает команду удаления выбранного показателя степени</summary>
        public ICommand DelExponent
        {
            // Created once and cached, like AddExponent.
            get { return _delExponent ?? (_delExponent = new RDelegateCommand(obj => DelExponentExecute(obj), obj => DelExponentCanExecute(obj))); }
        }

        /// <summary>Метод бизнес-логики для определения доступности выполнения команды
        /// удаления выбранного показателя степени.</summary>
        /// <param name="obj">Данные назначения команды</param>
        /// <returns>Признак выполнимости команды (True) или невыполнимости (False).</returns>
        private Boolean DelExponentCanExecute(Object obj)
        {
            // Enabled only for an RExpCurrency parameter while the object and its exponent list
            // exist.
            RExpCurrency expCur = obj as RExpCurrency;

            return TypeTerm != null && ExponentList != null && expCur != null;
        }

        /// <summary>Метод бизнес-логики для выполнения команды удаления выбранного показателя степени.</summary>
        /// <param name="obj">CurrencyTerm выбранного показателя степени.</param>
        private void DelExponentExecute(Object obj)
        {
            RExpCurrency expCur = obj as RExpCurrency;
            // The currency is kept so it can be selected after removal: once its exponent is gone
            // or marked Deleted, it is back in CurrencyList, and SelCurrency matches it by ID.
            RCurrency deletedValueCurrency = expCur.Currency;
            // сбросим выделение - актуально для DataGrid, бред, равно для ComboBox
            SelExponent = null;

            // After the search, an unsaved exponent marked New is removed from ExpCurrCollection
            // outright. A loaded one is only flagged Deleted, which hides it from ExponentList and
            // lets VirtOnSave pass the collection to Save with the flag set.
            RExpCurrency forSelectExp = null;
            RExpCurrency forSelect = null;
            Boolean mustSelect = false;
            // Same neighbour search as in AddExponentExecute: the next exponent in list order
            // wins, and the previous one is used only when the removed one is last. A single entry
            // leaves null, after which the SelExponent getter picks the first remaining exponent,
            // if any.
            foreach (RExpCurrency e in ExponentList)
            {
                if (mustSelect)
                {
                    forSelect = e;
                    break;
                }
                else if (e == expCur)
                {
                    // As in AddExponentExecute, this predecessor is overwritten when a following
                    // exponent exists.
                    mustSelect = true;      // след наша
                    if (forSelectExp != null)
                        forSelect = forSelectExp;
                }
                else
                    forSelectExp = e;
            }
            // ExpCurrCollection и листинг также обновляет обработчик PropertyChanged
            if (expCur.New)
                TypeTerm.ExpCurrCollection.Remove(expCur);
            else
                expCur.Deleted = true;
            // Выделим предыдущий в порядке добавления показатель степени
            SelExponent = forSelect;
            // Выведем изменения списка показателей степени
            NotifyPropertyChanged(() => ExponentList);
            // Выделим удаляемую валюту
            SelCurrency = deletedValueCurrency;
            // Тоже самое с валютами
            NotifyPropertyChanged(() => CurrencyList);
        }
        #endregion  Добавление и удаление показателя степени

    }
}
