/*
 * Backs the window where a cash or vault operator records movements of valuables ("treasures")
 * between registers, and where a revision can compare expected balances with what is in storage.
 * It first decides whether the registers belong to the logged-in employee or to the workplace,
 * then loads the allowed treasure states, the register rows and any existing turnovers. Turnovers
 * are kept as complex pairs of a debit side and a credit side, and IsDebit chooses which side the
 * bound properties read and write. Saving writes an operation document and the turnovers, then
 * reflects them onto the registers. The revision and preview paths run the same save inside a
 * transaction that is always rolled back, and only compare register snapshots taken before and
 * after it.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using QUARATOR.AddInfo;
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Financial.DALDAVEL.Presentation;
    using QUARATOR.View.Core.Mdi;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// ViewModel для окна "Оборот ценностей"
    /// </summary>
    internal class TreasureTurnoverViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Код типа "Сотрудник"
        /// </summary>
        private const long UserTypeCode = 110;

        /// <summary>
        /// Код типа "Рабочее место"
        /// </summary>
        private const long DepartmentTypeCode = 100;

        /// <summary>
        /// Код типа "Ценность"
        /// </summary>
        private const long TreasureTypeCode = 17;

        /// <summary>
        /// Код типа "Комплексный оборот ценностей"
        /// </summary>
        private const long TreasureComplexTurnoverTypeCode = 1068;

        /// <summary>
        /// Placeholder with ID 0 that DepartmentsList inserts at index 0, so the department picker
        /// always has a "not set" choice above the loaded departments.
        /// </summary>
        private readonly RShortDepartment _departmentNotSet = new RShortDepartment(0, "<Не задано>");


        /// <summary>
        /// Optional filter of treasure IDs held as strings; every state query compares
        /// TypicalTreasure.ID.ToString() against these entries. Null means no filter, while a
        /// non-null empty list lets nothing through.
        /// </summary>
        private List<string> objTRIDList;
        /// <summary>
        /// Optional filter of state IDs held as strings, applied the same way as objTRIDList. Null
        /// disables it, and an empty list matches nothing.
        /// </summary>
        private List<string> objTRSTList;
        /// <summary>
        /// Optional filter of state IDs for the target states offered by
        /// NewRegistersTreasureStates. Null offers all states of the credit side's treasure.
        /// </summary>
        private List<string> objNewTRSTList;
        /// <summary>
        /// Backing flag for BanReflectionTreasureOnRegister; when true, TreasureSave stores the
        /// turnovers but skips the register reflection step.
        /// </summary>
        private bool objBandReflectionTreasureOnRegister;

        /// <summary>
        /// Backing flag for IsNew. It decides whether TreasureComplexTurnoverList starts empty or
        /// is loaded from the operation document, and whether TreasureSave hands out sequence IDs.
        /// </summary>
        private bool bIsNew;

        /// <summary>
        /// Редактирование
        /// </summary>
        private bool bIsEditMode;

        /// <summary>
        /// Показывает, прошла ли сверка(System.Boolean)
        /// </summary>
        private bool bIsReviseEnabled;

        /// <summary>
        /// Register picker window opened by GetTreasureFromRegister. It is reused while it is still
        /// visible, and it is closed by OkRTLForm or by the first close command.
        /// </summary>
        private RegisterTreasuresListView RTLForm;

        /// <summary>
        /// Код типа член регистрации
        /// </summary>
        private long pMemberStatusCode;

        /// <summary>
        /// Explicit member ID; when set it overrides the EMID/OFID choice in MemberId.
        /// </summary>
        private decimal? memberId;

        /// <summary>
        /// Lazily loaded list of recipient or source types; it is built once and then cached for
        /// the lifetime of the view model.
        /// </summary>
        private RStandardCollection pRecipientsList;

        /// <summary>
        /// Department currently chosen in the picker; it may be the placeholder with ID 0.
        /// </summary>
        private RShortDepartment pCurrentDepartment;

        /// <summary>
        /// Cache of the department list, loaded on first read together with the placeholder entry.
        /// </summary>
        private RDepartmentsRegister pDepartmentList;

        /// <summary>
        /// Employee, workstation or department on the other side of the movement when OtherRegistr
        /// is set. Its setter also loads that object's register states.
        /// </summary>
        private RObject pTreasureStoringPlace;

        /// <summary>
        /// State picked in the "states" list; addNewState builds the new turnover from it.
        /// </summary>
        private RRegistersTreasureState objCurrentRegistersTreasureState;

        /// <summary>
        /// Register states of the member, filtered by objTRIDList and objTRSTList. The
        /// MemberStatusCode getter fills it as a side effect, and the RegistersTreasureStates
        /// getter then reuses it instead of loading again.
        /// </summary>
        private RRegistersTreasureStates objRegistersTreasureStates;

        /// <summary>
        /// Last match found by CurrentOtherRegisterTreasureState; it is returned unchanged when
        /// either input of that lookup is null.
        /// </summary>
        private RRegistersTreasureState objCurrentRegisterTreasureState;

        /// <summary>
        /// Register states of TreasureStoringPlace. The field is replaced only when a non-null
        /// place is assigned.
        /// </summary>
        private RRegistersTreasureStates objOtherRegisterTreasureStates;

        /// <summary>
        /// All complex turnovers of the operation, loaded or created once by
        /// TreasureComplexTurnoverList.
        /// </summary>
        private RTreasureComplexTurnoverList objTreasureComplexTurnoverList;

        /// <summary>
        /// Complex turnover being edited; nearly every side-dependent property reads through it.
        /// </summary>
        private RTreasureComplexTurnover objTreasureComplexTurnover;

        /// <summary>
        /// Row that has focus in the register picker. OkRTLForm checks its nominal and count, not
        /// those of each selected row.
        /// </summary>
        private RRegisterTreasure objSelectedRegisterTreasureList;

        /// <summary>
        /// Multi-selection from the register picker, bound from the view; OkRTLForm copies each
        /// item of it.
        /// </summary>
        private IList objSelectedItemsRegisterTreasureList;

        /// <summary>
        /// Текущая ценность
        /// </summary>
        private RTreasure objCurrentTreasure;

        /// <summary>
        /// Result of the last SaldoStatesList evaluation.
        /// </summary>
        private List<RRegistersTreasureState> saldoStatesList;

        /// <summary>
        /// Input balance state; it filters RegisterTreasureList.
        /// </summary>
        private RRegistersTreasureState objSelectedInputSaldo;

        /// <summary>
        /// Snapshot of the member's register rows taken before any save in this window. The
        /// revision compares it, as the "old" list, against objRestRegisterTreasureList.
        /// </summary>
        private RRegisterTreasureList objRegisterTreasureList;

        /// <summary>
        /// Register rows of TreasureStoringPlace. They are loaded once, on the first read of
        /// CurrentRegisterTreasureList on the other-register path.
        /// </summary>
        private RRegisterTreasureList objCurrentRegisterTreasureList;

        /// <summary>
        /// Output balance state; it filters RestRegisterTreasureList.
        /// </summary>
        private RRegistersTreasureState objSelectedOutputSaldo;

        /// <summary>
        /// Snapshot of the member's register rows taken after TreasureSave ran inside a transaction
        /// that is later rolled back. It stays null until GetReflectionTreasureOnRegister or
        /// reviseCommand has run, and every rest and revision property returns null until then.
        /// </summary>
        private RRegisterTreasureList objRestRegisterTreasureList;


        /// <summary>
        /// Ревизия прошла, выявлена недостача.(List)
        /// </summary>
        public List<RRegisterTreasure> registerTreasureDeficitList;

        /// <summary>
        /// Ревизия прошла, выявлены излишки.(List)
        /// </summary>
        private List<RRegisterTreasure> registerTreasureSurplusList;

        /// <summary>
        /// Turns on the base class confirmation framework without a question on OK, and starts with
        /// revision results disabled.
        /// </summary>
        public TreasureTurnoverViewModel(IActivity activity) : base(activity) 
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            IsReviseEnabled = false;

        }

        /// <summary>
        /// Treasure ID filter exposed for the caller to set. It must be assigned before the first
        /// read of MemberStatusCode, RegistersTreasureStates or RecipientsList, because those cache
        /// their filtered results.
        /// </summary>
        public List<string> TRIDList
        {
            get
            {
                return objTRIDList;
            }
            set
            {
                objTRIDList = value;
            }
        }

        /// <summary>
        /// State ID filter, set by the caller under the same timing rule as TRIDList.
        /// </summary>
        public List<string> TRSTList
        {
            get
            {
                return objTRSTList;
            }
            set
            {
                objTRSTList = value;
            }
        }

        /// <summary>
        /// Target state filter used by NewRegistersTreasureStates; it is read on every access and
        /// not cached.
        /// </summary>
        public List<string> NewTRSTList
        {
            get
            {
                return objNewTRSTList;
            }
            set
            {
                objNewTRSTList = value;
            }
        }

        /// <summary>
        /// Запрет отражения входящего остатка на регистры
        /// </summary>
        public bool BanReflectionTreasureOnRegister
        {
            // When true, TreasureSave skips the RReflectionTreasureOnRegister call, so turnovers
            // are stored without changing register balances.
            get
            {
                return objBandReflectionTreasureOnRegister;
            }
            set
            {
                objBandReflectionTreasureOnRegister = value;
            }
        }

        /// <summary>
        /// Блокировка работы с средствами хранения (System.Decimal?)
        /// </summary>
        public decimal? OnlyDBID { get; set; }

        /// <summary>
        /// Блокировка работы с видами ценности (System.Decimal?)
        /// </summary>
        public decimal? OnlyDBST { get; set; }

        /// <summary>
        /// Признак создания операции
        /// </summary>
        public bool IsNew
        {
            // Read by the turnover list loader and by the ID assignment in TreasureSave.
            get { return bIsNew; }
            set
            {
                bIsNew = value;
                RaisePropertyChanged("IsNew");
            }
        }

        /// <summary>
        /// Редактирование
        /// </summary>
        public bool IsEditMode
        {
            // OnOkCommand asks for validation and confirmation only while this is true.
            get
            {
                return bIsEditMode;
            }
            set
            {
                bIsEditMode = value;
                RaisePropertyChanged("IsEditMode");
            }
        }

        /// <summary>
        /// Passes through the environment debug flag, for bindings that show debug-only content.
        /// </summary>
        public bool IsDebugMode
        {
            get
            {
                return REnvironment.Current.IsDebug;
            }
        }

        /// <summary>
        /// Caption for the cancel button, returned as a fixed string.
        /// </summary>
        public string CancelButtonText
        {
            get
            {
                return "Отменить";
            }
        }

        /// <summary>
        /// Показывает, прошла ли сверка(System.Boolean)
        /// </summary>
        public bool IsReviseEnabled
        {
            // Becomes true only after reviseCommand has produced a rest snapshot, and
            // TreasureTurnoverChanged sets it back to false. Every revision list and amount
            // returns null while it is false.
            get
            {
                return bIsReviseEnabled;
            }
            set
            {
                bIsReviseEnabled = value;
                RaisePropertyChanged(() => IsReviseEnabled);
            }
        }

        /// <summary>
        /// Режим работы кассира (System.Decimal?)
        /// </summary>
        public decimal? CashWorkingRegime
        {
            // Reads the cashier working regime from the user's registration department when the
            // member is an employee, or from the department's depository when the member is a
            // workplace. The enum is cast to int and then to decimal. Null is returned when
            // MemberStatusCode is 0, that is when no register was found.
            get
            {
                // Reading MemberStatusCode can trigger the lazy member lookup, including its error
                // message box.
                if (MemberStatusCode == UserTypeCode)
                {
                    RCashierWorkingRegimes eWorkRegime = (ScriptState.User as IBankDepartmentRegisteredObject).RegistrationDepartment.CashierWorkingRegime;
                    return (decimal)(int)eWorkRegime;
                }
                else if (MemberStatusCode == DepartmentTypeCode)
                {
                    RCashierWorkingRegimes eWorkRegime = ScriptState.Department.DepositoryForDepartment.CashierWorkingRegime;
                    return (decimal)(int)eWorkRegime;
                }

                return null;
            }
        }

        /// <summary>
        /// Операция дебетовая.(System.Boolean)
        /// </summary>
        public bool IsDebit { get; set; }

        /// <summary>
        /// Работа с разными регистрами.(System.Boolean)
        /// </summary>
        public bool OtherRegistr { get; set; }

        /// <summary>
        /// Изменение состояния ценности.(System.Boolean)
        /// </summary>
        public bool ChangeTRST { get; set; }

        /// <summary>
        /// Выполнена ревизия - переход на вторую закладку.(System.Boolean)
        /// </summary>
        public bool IsRevise { get; set; }

        /// <summary>
        /// Направление ветки (System.Decimal?)
        /// </summary>
        public decimal? BranchDirect { get; set; }

        /// <summary>
        /// Видимость вкладки с видами ценностей
        /// </summary>
        public Visibility IsVisibleTreasure
        {
            // Makes the treasure detail tab visible only when the active side of the current
            // turnover is kept per piece or per nominal. The third clause of the condition can be
            // true only when PiecesRegister already is, so the result equals PiecesRegister ||
            // NominalRegister.
            get
            {
                if (CurrentTreasureComplexTurnover != null)
                {
                    if (IsDebit)
                    {
                        // For a loaded operation the register flags are not stored on the
                        // turnover, so this getter copies them from the matching register state.
                        // First() throws when no loaded state has that treasure ID and state ID,
                        // for example when TRIDList or TRSTList filtered it out.
                        if (!IsNew)
                        {
                            var typicalTreasureState = RegistersTreasureStates
                                                        .Where(i => i.TypicalTreasure.ID == CurrentTreasureComplexTurnover.DebitTreasureTurnover.TypicalTreasure.ID
                                                             && i.TypicalState.StateID == CurrentTreasureComplexTurnover.DebitTreasureTurnover.TypicalTreasureState.TypicalState.StateID).First();
                            // A null enumeration flag counts as false.
                            CurrentTreasureComplexTurnover.DebitTreasureTurnover.PiecesRegister = typicalTreasureState.IsNumberedEnumeration ?? false;
                            CurrentTreasureComplexTurnover.DebitTreasureTurnover.NominalRegister = typicalTreasureState.IsNominalEnumeration ?? false;
                        }

                        if (CurrentTreasureComplexTurnover.DebitTreasureTurnover.PiecesRegister
                         || CurrentTreasureComplexTurnover.DebitTreasureTurnover.NominalRegister
                         || (CurrentTreasureComplexTurnover.DebitTreasureTurnover.PiecesRegister && !CurrentTreasureComplexTurnover.DebitTreasureTurnover.TypicalTreasure.IsNumberRequired && !CurrentTreasureComplexTurnover.DebitTreasureTurnover.TypicalTreasure.IsSeriesRequired))
                        {
                            return Visibility.Visible;
                        }
                    }
                    else
                    {
                        // Credit-side version of the same flag refresh.
                        if (!IsNew)
                        {
                            var typicalTreasureState = RegistersTreasureStates
                                                        .Where(i => i.TypicalTreasure.ID == CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasure.ID
                                                             && i.TypicalState.StateID == CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasureState.TypicalState.StateID).First();
                            CurrentTreasureComplexTurnover.CreditTreasureTurnover.PiecesRegister = typicalTreasureState.IsNumberedEnumeration ?? false;
                            CurrentTreasureComplexTurnover.CreditTreasureTurnover.NominalRegister = typicalTreasureState.IsNominalEnumeration ?? false;
                        }

                        if (CurrentTreasureComplexTurnover.CreditTreasureTurnover.PiecesRegister
                         || CurrentTreasureComplexTurnover.CreditTreasureTurnover.NominalRegister
                         || (CurrentTreasureComplexTurnover.CreditTreasureTurnover.PiecesRegister && !CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasure.IsNumberRequired && !CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasure.IsSeriesRequired))
                        {
                            return Visibility.Visible;
                        }
                    }
                }

                // No current turnover, or a side kept only in totals, hides the tab.
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Код типа член регистрации
        /// </summary>
        public long MemberStatusCode
        {
            // Finds out lazily whose registers this window works with. It first loads the states
            // registered to the employee (EMID) and applies the TRIDList/TRSTList filters; if none
            // remain, it tries the workplace (OFID). The first member with at least one state
            // fixes the code and leaves its states in objRegistersTreasureStates. When neither has
            // any, the getter shows an error and returns 0 without caching it, so every later read
            // queries again and shows the message again.
            get
            {
                if (pMemberStatusCode == 0)
                {
                    var objState = new RRegistersTreasureState(ScriptState.EMID, UserTypeCode);
                    objRegistersTreasureStates = new RRegistersTreasureStates(objState);
                    objRegistersTreasureStates.Load();
                    if (TRIDList != null || TRSTList != null)
                    {
                        // Each filter passes a state when its list is null or contains the ID as a
                        // string; for example TRIDList {"5"} keeps only states whose treasure ID
                        // prints as "5".
                        var ss = objRegistersTreasureStates.Where(i => (TRIDList != null ? TRIDList.Any(x => i.TypicalTreasure.ID.ToString() == x) : true)
                                                                    && (TRSTList != null ? TRSTList.Any(x => i.TypicalState.StateID.ToString() == x) : true));
                        objRegistersTreasureStates = new RRegistersTreasureStates(ss);
                    }
                    if (objRegistersTreasureStates.Count > 0)
                    {
                        pMemberStatusCode = UserTypeCode;
                    }
                    else
                    {
                        objState = new RRegistersTreasureState(ScriptState.OFID, DepartmentTypeCode);
                        objRegistersTreasureStates = new RRegistersTreasureStates(objState);
                        objRegistersTreasureStates.Load();
                        if (TRIDList != null || TRSTList != null)
                        {
                            var ss = objRegistersTreasureStates.Where(i => (TRIDList != null ? TRIDList.Any(x => i.TypicalTreasure.ID.ToString() == x) : true)
                                                                        && (TRSTList != null ? TRSTList.Any(x => i.TypicalState.StateID.ToString() == x) : true));
                            objRegistersTreasureStates = new RRegistersTreasureStates(ss);
                        }
                        if (objRegistersTreasureStates.Count > 0)
                        {
                            pMemberStatusCode = DepartmentTypeCode;
                        }
                        else
                        {
                            // Neither the employee nor the workplace has usable states.
                            MessageBox.Show("Не определено средство хранения или нет доступных видов ценностей, с которыми разрешена работа!\n Возможные причины:\n- для ценностей, по которым ведутся регистры для данного средства хранения нет зарегистрированных регистров,\n- для ценностей, по которым регистры не ведутся для данного средства хранения не задано хранилище,\n- для ценностей, по которым регистры не ведутся для данного средства хранения зарегистрированы регистры.", "Ошибка");
                            return 0;
                        }
                    }
                }

                return pMemberStatusCode;
            }

            // Setting a non-zero code skips the lookup, and then RegistersTreasureStates loads its
            // states on first read instead.
            set
            {
                pMemberStatusCode = value;
            }
        }

        public decimal MemberId
        {
            // An explicit ID wins. Otherwise code 110 maps to EMID and code 100 maps to OFID, and
            // anything else, including the failed lookup's 0, gives 0.
            get
            {
                if (memberId != null)
                {
                    return memberId.Value;
                }

                if (MemberStatusCode == UserTypeCode)
                {
                    return ScriptState.EMID;
                }

                if (MemberStatusCode == DepartmentTypeCode)
                {
                    return ScriptState.OFID;
                }

                return 0;
            }

            set
            {
                memberId = value;
            }
        }

        public string MemberName
        {
            // Builds a display label from a user or workstation object created with only its ID
            // set. It returns null when no member type was found.
            get
            {
                if (MemberStatusCode == UserTypeCode)
                {
                    var objUser = new RUser();
                    objUser.ID = MemberId;
                    return "Сотрудник: " + objUser.StringID + " / " + objUser.Name;
                }

                if (MemberStatusCode == DepartmentTypeCode)
                {
                    var objDepartment = new RWorkstation();
                    objDepartment.ID = MemberId;
                    return "Рабочее место: " + objDepartment.StringID + " / " + objDepartment.WorkPlaceName;
                }

                return null;
            }
        }

        /// <summary>
        /// The label reflects the direction: on a debit operation the other party is the recipient,
        /// on a credit operation it is the source.
        /// </summary>
        public string CaptionTypeRecipient
        {
            get
            {
                if (IsDebit)
                {
                    return "Тип получателя";
                }
                else
                {
                    return "Тип источника";
                }
            }
        }

        public RStandardCollectionItem CurrentRecipient
        {
            get;
            set;
        }

        public RStandardCollection RecipientsList
        {
            get
            {

                // Loaded once through the filter service with OnlyDBST and both filter lists.
                // Changing those values afterwards does not reload it.
                if (pRecipientsList == null)
                {
                    // Список типов:      
                    pRecipientsList = new RStandardCollection();

                    var service = new QUARATOR.Business.Financial.Services.RTypesRegistersListByFilter(OnlyDBST, null, TRIDList, TRSTList);
                    pRecipientsList.Load(service);
                }

                return pRecipientsList;
            }
        }

        public RShortDepartment CurrentDepartment
        {
            get
            {
                return pCurrentDepartment;
            }

            set
            {
                pCurrentDepartment = value;
                RaisePropertyChanged(() => CurrentDepartment);
            }
        }

        /// <summary>
        /// Список типов подразделений
        /// </summary>
        public RDepartmentsRegister DepartmentsList
        {
            // Loads the departments of the current department for BranchDirect and puts the "not
            // set" entry first. It is built only once, so BranchDirect must be set before the
            // first read.
            get
            {
                if (pDepartmentList == null)
                {
                    pDepartmentList = new RDepartmentsRegister(ScriptState.Department.ID, BranchDirect);
                    pDepartmentList.Load();
                    pDepartmentList.Insert(0, _departmentNotSet);
                }

                return pDepartmentList;
            }
        }

        public RObject TreasureStoringPlace
        {
            get
            {
                return pTreasureStoringPlace;
            }

            // Assigning a place loads that place's register states, keyed by its ID and TypeID, so
            // CurrentOtherRegisterTreasureState can look for a matching state. Assigning null
            // keeps the previously loaded states.
            set
            {
                pTreasureStoringPlace = value;
                if (pTreasureStoringPlace != null)
                {
                    objOtherRegisterTreasureStates = new RRegistersTreasureStates(TreasureStoringPlace.ID, TreasureStoringPlace.TypeID);
                    objOtherRegisterTreasureStates.Load();
                }

                RaisePropertyChanged(() => TreasureStoringPlace);
                // Dependent lookups are refreshed because the set of states to match against has
                // changed.
                RaisePropertyChanged(() => OtherRegisterTreasureStates);
            }
        }

        public RRegistersTreasureState CurrentRegistersTreasureState
        {
            get
            {
                return objCurrentRegistersTreasureState;
            }

            // The matching state in the other register depends on this selection, so both are
            // announced.
            set
            {
                objCurrentRegistersTreasureState = value;
                RaisePropertyChanged(() => CurrentRegistersTreasureState);
                RaisePropertyChanged(() => CurrentOtherRegisterTreasureState);
            }
        }

        public RRegistersTreasureStates RegistersTreasureStates
        {
            // Returns the member's states filtered by TRIDList/TRSTList, loading them only if the
            // MemberStatusCode lookup has not already left them in the field. On a null field this
            // reads MemberId and MemberStatusCode, and either one can start that lookup.
            get
            {
                if (objRegistersTreasureStates == null)
                {
                    var objState = new RRegistersTreasureState(MemberId, MemberStatusCode);
                    objRegistersTreasureStates = new RRegistersTreasureStates(objState);
                    objRegistersTreasureStates.Load();

                    if (TRIDList != null || TRSTList != null)
                    {
                        var ss = objRegistersTreasureStates.Where(i => (TRIDList != null ? TRIDList.Any(x => i.TypicalTreasure.ID.ToString() == x) : true)
                                                                    && (TRSTList != null ? TRSTList.Any(x => i.TypicalState.StateID.ToString() == x) : true));
                        objRegistersTreasureStates = new RRegistersTreasureStates(ss);
                    }
                }

                return objRegistersTreasureStates;
            }
        }

        public RTypicalTreasureStates NewRegistersTreasureStates
        {
            // Offers the target states of the credit side's treasure, filtered by NewTRSTList, and
            // is rebuilt on every read. It needs a current turnover with a credit side.
            get
            {
                var ss = CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasure.States.Where(i => NewTRSTList != null ? NewTRSTList.Any(x => i.TypicalState.StateID.ToString() == x) : true);
                return new RTypicalTreasureStates(ss);
            }
        }

        /// <summary>
        /// С каким регистром работает
        /// </summary>
        public RRegistersTreasureState CurrentOtherRegisterTreasureState
        {
            // Looks in the other place's states for the one whose treasure and state are equal
            // (==) to the selected state, giving null when there is none. addNewState relies on a
            // null here to refuse a treasure the other register does not keep.
            get
            {
                if (OtherRegisterTreasureStates != null && CurrentRegistersTreasureState != null)
                {
                    objCurrentRegisterTreasureState = OtherRegisterTreasureStates.FirstOrDefault<RRegistersTreasureState>(i => i.TypicalTreasure == CurrentRegistersTreasureState.TypicalTreasure && i.TypicalState == CurrentRegistersTreasureState.TypicalState);
                }

                return objCurrentRegisterTreasureState;
            }
        }

        private RRegistersTreasureStates OtherRegisterTreasureStates
        {
            get
            {
                return objOtherRegisterTreasureStates;
            }
        }

        public RTreasureComplexTurnoverList TreasureComplexTurnoverList
        {
            // A new operation starts with an empty list. An existing one loads the turnovers of
            // the first operation document, which assumes ScriptState.OperationDocuments has at
            // least one entry.
            get
            {
                if (objTreasureComplexTurnoverList == null)
                {
                    if (IsNew)
                    {
                        objTreasureComplexTurnoverList = new RTreasureComplexTurnoverList();
                    }
                    else
                    {
                        objTreasureComplexTurnoverList = new RTreasureComplexTurnoverList(ScriptState.OperationDocuments[0].BankOperation, ScriptState.OperationDocuments[0]);
                        objTreasureComplexTurnoverList.Load();
                    }
                }

                return objTreasureComplexTurnoverList;
            }

            set
            {
                objTreasureComplexTurnoverList = value;
            }
        }

        public RTreasureComplexTurnover CurrentTreasureComplexTurnover
        {
            get
            {
                return objTreasureComplexTurnover;
            }

            // Announces every property that depends on the current turnover. Reading
            // SaldoStatesList in response also resets both selected balances, which in turn
            // refreshes RegisterTreasureList and RestRegisterTreasureList.
            set
            {
                objTreasureComplexTurnover = value;
                RaisePropertyChanged(() => IsVisibleTreasure);
                RaisePropertyChanged(() => CurrentTreasureComplexTurnover);
                RaisePropertyChanged(() => TreasureComplexTurnoverList);
                RaisePropertyChanged(() => TreasureList);
                RaisePropertyChanged(() => TreasureTurnover);
                RaisePropertyChanged(() => TreasureName);
                RaisePropertyChanged(() => SaldoStatesList);
                RaisePropertyChanged(() => IsVisibleRightRange);
                RaisePropertyChanged(() => RegisterTreasureDeficitList);
                RaisePropertyChanged(() => RegisterTreasureDeficitAmount);
                RaisePropertyChanged(() => RegisterTreasureSurplusList);
                RaisePropertyChanged(() => RegisterTreasureSurplusAmount);
            }
        }

        public string TreasureName
        {
            get
            {
                if (objTreasureComplexTurnover != null)
                {
                    return objTreasureComplexTurnover.Name;
                }
                else
                {
                    return null;
                }
            }

            // Writes the name onto the current turnover. It assumes a turnover is selected.
            set
            {
                objTreasureComplexTurnover.Name = value;
            }
        }

        public RRegisterTreasure SelectedRegisterTreasureList
        {
            get
            {
                return objSelectedRegisterTreasureList;
            }

            set
            {
                objSelectedRegisterTreasureList = value;
            }
        }

        public IList SelectedItemsRegisterTreasureList
        {
            get
            {
                return objSelectedItemsRegisterTreasureList;
            }

            set
            {
                objSelectedItemsRegisterTreasureList = value;
            }
        }

        public RTreasureList TreasureList
        {
            // Returns the debit side's treasure rows on a debit operation and the credit side's
            // rows otherwise, or null when no turnover is selected.
            get
            {
                if (CurrentTreasureComplexTurnover != null)
                {
                    if (IsDebit)
                    {
                        return CurrentTreasureComplexTurnover.DebitTreasureTurnover.TreasureList;
                    }
                    else
                    {
                        return CurrentTreasureComplexTurnover.CreditTreasureTurnover.TreasureList;
                    }
                }
                else
                {
                    return null;
                }
            }

            // The setter has no null guard and needs a current turnover.
            set
            {
                if (IsDebit)
                {
                    CurrentTreasureComplexTurnover.DebitTreasureTurnover.TreasureList = value;
                }
                else
                {
                    CurrentTreasureComplexTurnover.CreditTreasureTurnover.TreasureList = value;
                }
                RaisePropertyChanged(() => TreasureList);
            }
        }

        public RTreasureTurnover TreasureTurnover
        {
            // Same side selection as TreasureList, but it returns the whole turnover side, which
            // most amount and visibility properties read.
            get
            {
                if (CurrentTreasureComplexTurnover != null)
                {
                    if (IsDebit)
                    {
                        return CurrentTreasureComplexTurnover.DebitTreasureTurnover;
                    }
                    else
                    {
                        return CurrentTreasureComplexTurnover.CreditTreasureTurnover;
                    }
                }
                else
                {
                    return null;
                }
            }

            set
            {
                if (IsDebit)
                {
                    CurrentTreasureComplexTurnover.DebitTreasureTurnover = value;
                }
                else
                {
                    CurrentTreasureComplexTurnover.CreditTreasureTurnover = value;
                }
                RaisePropertyChanged(() => TreasureTurnover);
            }
        }

        public RTreasure CurrentTreasure
        {
            get
            {
                return objCurrentTreasure;
            }

            set
            {
                objCurrentTreasure = value;
                RaisePropertyChanged(() => CurrentTreasure);
            }
        }

        public bool IsVisibleRightRange
        {
            // The right range column is shown only when the side is kept per piece but the
            // treasure itself is not registered piece by piece.
            get
            {
                return TreasureTurnover != null
                    && (TreasureTurnover.PiecesRegister && !TreasureTurnover.TypicalTreasure.IsPieceRegistration);
            }
        }

        /// <summary>
        /// Поставщик списка состояний (входящие остатки)
        /// </summary>
        public List<RRegistersTreasureState> SaldoStatesList
        {
            // Lists the member's states for the current treasure that the balance panels can show.
            // With ChangeTRST it accepts either the credit or the debit side's state, since a
            // state change moves value between the two. As a side effect it selects the first
            // match as both the input and the output balance, so every read resets the user's
            // balance selection.
            get
            {
                if (CurrentTreasureComplexTurnover != null)
                {
                    if (ChangeTRST)
                    {
                        saldoStatesList = RegistersTreasureStates.Where(i => (i.TypicalState == CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasureState.TypicalState
                                                                           || i.TypicalState == CurrentTreasureComplexTurnover.DebitTreasureTurnover.TypicalTreasureState.TypicalState)
                                                                           && i.TypicalTreasure == TreasureTurnover.TypicalTreasure).ToList();


                    }
                    else
                    {
                        saldoStatesList = RegistersTreasureStates.Where(i => i.TypicalState == TreasureTurnover.TypicalTreasureState.TypicalState
                                                                           && i.TypicalTreasure == TreasureTurnover.TypicalTreasure).ToList();

                    }
                    SelectedInputSaldo = saldoStatesList.FirstOrDefault();
                    SelectedOutputSaldo = SelectedInputSaldo;
                    return saldoStatesList;
                }

                // Null when no turnover is selected; the selected balances keep their previous
                // values in that case.
                return null;
            }
        }

        public RRegistersTreasureState SelectedInputSaldo
        {
            get
            {
                return objSelectedInputSaldo;
            }

            // RegisterTreasureList filters on this value, so it is refreshed too.
            set
            {
                objSelectedInputSaldo = value;
                RaisePropertyChanged(() => SelectedInputSaldo);
                RaisePropertyChanged(() => RegisterTreasureList);
            }
        }

        public List<RRegisterTreasure> RegisterTreasureList
        {
            // Loads the member's whole register once, then returns only the rows for the selected
            // input balance's treasure and state, highest nominal first by the TreasureNominalNull
            // comparer. The result is null while no input balance is selected.
            get
            {
                if (objRegisterTreasureList == null)
                {
                    objRegisterTreasureList = new RRegisterTreasureList(MemberId, MemberStatusCode);
                    objRegisterTreasureList.Load();
                }

                if (SelectedInputSaldo != null)
                {
                    var objList = objRegisterTreasureList.Where(i => i.TypicalTreasure == SelectedInputSaldo.TypicalTreasure && i.TypicalState == SelectedInputSaldo.TypicalState).OrderByDescending(i => i.TypicalNominal, new TreasureNominalNull()).ToList();

                    return objList;
                }

                return null;
            }
        }

        public List<RRegisterTreasure> CurrentRegisterTreasureList
        {
            // On a debit operation, or when only one register is involved, the rows come from the
            // member's own register; on a credit operation against another register they come from
            // TreasureStoringPlace. Rows are matched by treasure and by comparing the state ID
            // with TreasureCategoryStateID. Both registers are cached after the first load, so
            // choosing a different storing place later still shows the first place's rows.
            get
            {
                if (IsDebit || !OtherRegistr)
                {
                    if (objRegisterTreasureList == null)
                    {
                        objRegisterTreasureList = new RRegisterTreasureList(MemberId, MemberStatusCode);
                        objRegisterTreasureList.Load();
                    }

                    if (CurrentTreasureComplexTurnover != null)
                    {
                        return objRegisterTreasureList.Where(i => i.TypicalTreasure == TreasureTurnover.TypicalTreasure
                                                               && i.TypicalState.StateID == TreasureTurnover.TypicalTreasureState.TreasureCategoryStateID).OrderByDescending(i => i.TypicalNominal, new TreasureNominalNull()).ToList();
                    }
                }
                else
                {
                    if (objCurrentRegisterTreasureList == null)
                    {
                        // This path needs TreasureStoringPlace to be set.
                        objCurrentRegisterTreasureList = new RRegisterTreasureList(TreasureStoringPlace.ID, TreasureStoringPlace.TypeID);
                        objCurrentRegisterTreasureList.Load();
                    }

                    if (CurrentTreasureComplexTurnover != null)
                    {
                        return objCurrentRegisterTreasureList.Where(i => i.TypicalTreasure == TreasureTurnover.TypicalTreasure
                                                                      && i.TypicalState.StateID == TreasureTurnover.TypicalTreasureState.TreasureCategoryStateID).OrderByDescending(i => i.TypicalNominal, new TreasureNominalNull()).ToList();
                    }
                }

                return null;
            }
        }

        public List<TreasuresTotal> RegisterTreasuresSumByTypicalState
        {
            // Totals the member's register per treasure and state, for example rows of 3 units/300
            // and 2 units/200 for the same pair give one total of 5 units/500. The register is
            // loaded on first use and the totals are recomputed on every read.
            get
            {
                if (objRegisterTreasureList == null)
                {
                    objRegisterTreasureList = new RRegisterTreasureList(MemberId, MemberStatusCode);
                    objRegisterTreasureList.Load();
                }

                var query = from r in objRegisterTreasureList
                            group r by new
                            {
                                TypicalTreasure = r.TypicalTreasure,
                                TypicalState = r.TypicalState
                            }
                            into TypicalTreasureGroup
                            select new TreasuresTotal
                            {
                                TypicalTreasure = TypicalTreasureGroup.Key.TypicalTreasure,
                                TypicalState = TypicalTreasureGroup.Key.TypicalState,
                                TotalUnitCount = TypicalTreasureGroup.Sum(p => p.TreasureCount),
                                TotalAmount = TypicalTreasureGroup.Sum(p => p.TreasureAmount)
                            };

                var dd = query.ToList();
                return dd;

            }
        }

        public RRegistersTreasureState SelectedOutputSaldo
        {
            get
            {
                return objSelectedOutputSaldo;
            }

            // RestRegisterTreasureList filters on this value, so it is refreshed too.
            set
            {
                objSelectedOutputSaldo = value;
                RaisePropertyChanged(() => SelectedOutputSaldo);
                RaisePropertyChanged(() => RestRegisterTreasureList);
            }
        }

        public List<RRegisterTreasure> RestRegisterTreasureList
        {
            // Rows of the after-save snapshot for the selected output balance, highest nominal
            // first. The result is null before a preview or revision has loaded the snapshot.
            get
            {
                if (SelectedOutputSaldo != null && objRestRegisterTreasureList != null)
                {
                    var objList = objRestRegisterTreasureList.Where(i => i.TypicalTreasure == SelectedOutputSaldo.TypicalTreasure && i.TypicalState == SelectedOutputSaldo.TypicalState).OrderByDescending(i => i.TypicalNominal, new TreasureNominalNull()).ToList();

                    return objList;
                }

                return null;
            }
        }

        public List<TreasuresTotal> RestRegisterTreasuresSumByTypicalState
        {
            get
            {
                // Same per-treasure, per-state totals as RegisterTreasuresSumByTypicalState, taken
                // from the after-save snapshot, and null before that snapshot exists.
                if(objRestRegisterTreasureList != null)
                {
                var query = from r in objRestRegisterTreasureList
                            group r by new
                            {
                                TypicalTreasure = r.TypicalTreasure,
                                TypicalState = r.TypicalState
                            }
                            into TypicalTreasureGroup
                            select new TreasuresTotal
                            {
                                TypicalTreasure = TypicalTreasureGroup.Key.TypicalTreasure,
                                TypicalState = TypicalTreasureGroup.Key.TypicalState,
                                TotalUnitCount = TypicalTreasureGroup.Sum(p => p.TreasureCount),
                                TotalAmount = TypicalTreasureGroup.Sum(p => p.TreasureAmount)
                            };

                var dd = query.ToList();
                return dd;
                }
                return null;
            }
        }

        public List<RRegisterTreasure> RegisterTreasureDeficitList
        {
            // Computes deficit rows for the current treasure and state, and only after a revision
            // has produced the after-save snapshot. Each "new" row (after-save snapshot) is
            // left-joined to "old" rows (register before saving) with the same state ID, treasure
            // ID, nominal and series. Its count becomes new minus old, floored at zero, and only
            // positive rows are kept. For example, new 10 and old 7 give 3, and a new row without
            // an old match keeps its full count. Several old matches yield several result rows.
            // The result is also stored in registerTreasureDeficitList for the amount properties.
            get
            {
                if (IsReviseEnabled && IsRevise && TreasureTurnover != null && objRestRegisterTreasureList != null)
                {
                    // Список сохраненных ценностей при операции реализации
                    List<RRegisterTreasure> oldTreasureList = objRegisterTreasureList.Where(i => i.TypicalTreasure == TreasureTurnover.TypicalTreasure
                                                                                              && i.TypicalState == TreasureTurnover.TypicalTreasureState.TypicalState).ToList();

                    // Список ценностей выбранного вид ценности типового состояния выбранного средства хранения (система)
                    List<RRegisterTreasure> newTreasureList = objRestRegisterTreasureList.Where(i => i.TypicalTreasure == TreasureTurnover.TypicalTreasure
                                                                                                  && i.TypicalState == TreasureTurnover.TypicalTreasureState.TypicalState).ToList();

                    // object.Equals treats two null nominals as equal, so rows without a nominal
                    // still pair up.
                    registerTreasureDeficitList = newTreasureList
                                                    .SelectMany(
                                                            o =>
                                                            oldTreasureList
                                                              .Where(nn => o.TypicalState.StateID == nn.TypicalState.StateID
                                                                        && o.TypicalTreasure.ID == nn.TypicalTreasure.ID
                                                                        && object.Equals(o.TypicalNominal, nn.TypicalNominal)
                                                                        && o.SeriesRange == nn.SeriesRange)
                                                              .DefaultIfEmpty(),
                                                          (o, n) =>
                                                          new RRegisterTreasure(true)
                                                          {
                                                              MemberId = o.MemberId,
                                                              MemberStatusCode = o.MemberStatusCode,
                                                              TypicalTreasure = o.TypicalTreasure,
                                                              TypicalState = o.TypicalState,
                                                              TypicalNominal = o.TypicalNominal,
                                                              RightRange = o.RightRange,
                                                              LeftRange = o.LeftRange,
                                                              SeriesRange = o.SeriesRange,
                                                              TreasureCount = o.TreasureCount - (n != null ? n.TreasureCount : 0) > 0
                                                                                                   ? o.TreasureCount - (n != null ? n.TreasureCount : 0)
                                                                                                   : 0,
                                                          })
                                                        .Where(i => i.TreasureCount > 0).ToList();
                    return registerTreasureDeficitList;
                }

                return null;
            }
        }

        public decimal? RegisterTreasureDeficitAmount
        {
            // Reads the cached registerTreasureDeficitList, so RegisterTreasureDeficitList must
            // have been evaluated first. For a side kept per piece or per nominal it returns the
            // summed amount of the deficit rows (cash) or their summed count. For a side kept only
            // in totals, deficit and surplus net out, for example deficit 500 and surplus 200 give
            // 300, and surplus above deficit gives 0. The result is null when revision results are
            // disabled.
            get
            {
                if (IsReviseEnabled && registerTreasureDeficitList != null && TreasureTurnover != null)
                {
                    if (TreasureTurnover.PiecesRegister || TreasureTurnover.NominalRegister || (TreasureTurnover.PiecesRegister && !TreasureTurnover.TypicalTreasure.IsNumberRequired && !TreasureTurnover.TypicalTreasure.IsSeriesRequired))
                    {
                        if (TreasureTurnover.IsCash)
                        {
                            decimal registerTreasureDeficitAmount = (decimal)registerTreasureDeficitList.Sum(i => i.TreasureAmount);
                            return registerTreasureDeficitAmount;
                        }
                        decimal registerTreasureDeficitCount = (decimal)registerTreasureDeficitList.Sum(i => i.TreasureCount);
                        return registerTreasureDeficitCount;
                    }
                    if (TreasureTurnover.IsCash)
                    {
                        decimal registerTreasureDeficitAmount = (decimal)registerTreasureDeficitList.Sum(i => i.TreasureAmount);
                        decimal registerTreasureSurplusAmount = (decimal)registerTreasureSurplusList.Sum(i => i.TreasureAmount);
                        return registerTreasureDeficitAmount > registerTreasureSurplusAmount ? registerTreasureDeficitAmount - registerTreasureSurplusAmount : 0;
                    }
                    decimal registerTreasureDeficitCount1 = (decimal)registerTreasureDeficitList.Sum(i => i.TreasureCount);
                    decimal registerTreasureSurplusCount = (decimal)registerTreasureSurplusList.Sum(i => i.TreasureCount);
                    return registerTreasureDeficitCount1 > registerTreasureSurplusCount ? registerTreasureDeficitCount1 - registerTreasureSurplusCount : 0;
                }

                return null;
            }
        }

        public List<RRegisterTreasure> RegisterTreasureSurplusList
        {
            // Mirror of RegisterTreasureDeficitList with the roles swapped. Each "old" register
            // row is left-joined to matching after-save rows, its count becomes old minus new
            // floored at zero, and positive rows are kept. For example, old 8 and new 5 give 3.
            // The result is cached in registerTreasureSurplusList.
            get
            {
                if (IsReviseEnabled && IsRevise && TreasureTurnover != null && objRestRegisterTreasureList != null)
                {
                    // Список сохраненных ценностей при операции реализации
                    List<RRegisterTreasure> oldTreasureList = objRegisterTreasureList.Where(i => i.TypicalTreasure == TreasureTurnover.TypicalTreasure
                                                                                              && i.TypicalState == TreasureTurnover.TypicalTreasureState.TypicalState).ToList();

                    // Список ценностей выбранного вид ценности типового состояния выбранного средства хранения (система)
                    List<RRegisterTreasure> newTreasureList = objRestRegisterTreasureList.Where(i => i.TypicalTreasure == TreasureTurnover.TypicalTreasure
                                                                                                  && i.TypicalState == TreasureTurnover.TypicalTreasureState.TypicalState).ToList();

                    registerTreasureSurplusList = oldTreasureList
                                                    .SelectMany(
                                                            o =>
                                                            newTreasureList
                                                              .Where(nn => o.TypicalState.StateID == nn.TypicalState.StateID
                                                                        && o.TypicalTreasure.ID == nn.TypicalTreasure.ID
                                                                        && object.Equals(o.TypicalNominal, nn.TypicalNominal)
                                                                        && o.SeriesRange == nn.SeriesRange)
                                                              .DefaultIfEmpty(),
                                                          (o, n) =>
                                                          new RRegisterTreasure(true)
                                                          {
                                                              MemberId = o.MemberId,
                                                              MemberStatusCode = o.MemberStatusCode,
                                                              TypicalTreasure = o.TypicalTreasure,
                                                              TypicalState = o.TypicalState,
                                                              TypicalNominal = o.TypicalNominal,
                                                              RightRange = o.RightRange,
                                                              LeftRange = o.LeftRange,
                                                              SeriesRange = o.SeriesRange,
                                                              TreasureCount = o.TreasureCount - (n != null ? n.TreasureCount : 0) > 0
                                                                                                   ? o.TreasureCount - (n != null ? n.TreasureCount : 0)
                                                                                                   : 0,
                                                          }).ToList()
                                                        .Where(i => i.TreasureCount > 0).ToList();
                    return registerTreasureSurplusList;
                }

                return null;
            }
        }

        public decimal? RegisterTreasureSurplusAmount
        {
            // Reads the cached registerTreasureSurplusList, so the surplus list getter must run
            // first. On a side kept only in totals it nets surplus against the deficit list, which
            // it recomputes here, for example surplus 500 and deficit 200 give 300. Otherwise it
            // returns the surplus amount or count directly.
            get
            {
                if (IsReviseEnabled && registerTreasureSurplusList != null && TreasureTurnover != null)
                {
                    if (TreasureTurnover.PiecesRegister || TreasureTurnover.NominalRegister || (TreasureTurnover.PiecesRegister && !TreasureTurnover.TypicalTreasure.IsNumberRequired && !TreasureTurnover.TypicalTreasure.IsSeriesRequired))
                    {
                        if (TreasureTurnover.IsCash)
                        {
                            decimal registerTreasureSurplusAmount = (decimal)registerTreasureSurplusList.Sum(i => i.TreasureAmount);
                            return registerTreasureSurplusAmount;
                        }
                        decimal registerTreasureSurplusCount = (decimal)registerTreasureSurplusList.Sum(i => i.TreasureCount);
                        return registerTreasureSurplusCount;
                    }
                    if (TreasureTurnover.IsCash)
                    {
                        decimal registerTreasureDeficitAmount = (decimal)RegisterTreasureDeficitList.Sum(i => i.TreasureAmount);
                        decimal registerTreasureSurplusAmount = (decimal)registerTreasureSurplusList.Sum(i => i.TreasureAmount);

                        return registerTreasureSurplusAmount > registerTreasureDeficitAmount ? registerTreasureSurplusAmount - registerTreasureDeficitAmount : 0;
                    }
                    decimal registerTreasureDeficitCount = (decimal)RegisterTreasureDeficitList.Sum(i => i.TreasureCount);
                    decimal registerTreasureSurplusCount1 = (decimal)registerTreasureSurplusList.Sum(i => i.TreasureCount);

                    return registerTreasureSurplusCount1 > registerTreasureDeficitCount ? registerTreasureSurplusCount1 - registerTreasureDeficitCount : 0;
                }

                return null;
            }
        }

        /// <summary>
        /// Turnover written for the last surplus or deficit registration. opTerminated deletes it
        /// if that operation is cancelled.
        /// </summary>
        private RTreasureComplexTurnover TreasureRevise { get; set; }

        #region Commands

        /// <summary>
        /// Each command getter returns a new delegate command on every read; none of them has a
        /// can-execute condition.
        /// </summary>
        public ICommand RegisterSurplusCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    registerSurplus();
                });
            }
        }

        public ICommand RegisterDeficitCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    registerDeficit();
                });
            }
        }

        public ICommand ReviseCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    reviseCommand();
                });
            }
        }

        public ICommand AddStateCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    addNewState();
                });
            }
        }

        public ICommand AddTreasureCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    addNewTreasure();
                });
            }
        }

        public ICommand DeleteTreasureCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    DeleteNewTreasure();
                });
            }
        }

        public ICommand GetFromRegisterCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    GetTreasureFromRegister();
                });
            }
        }

        public ICommand OkRTLFormCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    OkRTLForm();
                });
            }
        }

        public ICommand GetRestCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    GetReflectionTreasureOnRegister();
                });
            }
        }

        public ICommand RefreshBalanceCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    RefreshBalance();
                });
            }
        }
        #endregion


        #region

        /// <summary>
        /// Runs when a surplus or deficit operation launched from this window ends, and reads that
        /// operation's state by ID. A cancelled operation has its revision turnover deleted in a
        /// separate transaction, and the reference is dropped even if the delete fails. A processed
        /// operation reloads the member's register and repeats the revision, so the discrepancy
        /// panels show the result after the adjustment.
        /// </summary>
        protected virtual void opTerminated(IActivity sender)
        {
            // This assumes the activity result is an IBankOperationResult; any other result type
            // makes result null.
            var result = sender.Result.ResultObject as IBankOperationResult;
            var operation = new QUARATOR.BankOperation.RBankOperation();
            operation.ID = result.OperationID;
            if (operation.State == BankOperationState.Canceled)
            {
                if (TreasureRevise != null)
                {
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        lock (provider)
                        {
                            provider.BeginTransaction(ScriptState);
                            try
                            {
                                TreasureRevise.Delete(provider);
                                provider.Commit();
                            }
                            catch (Exception e)
                            {
                                RErrorCollection errors = new RErrorCollection(e);
                                this.ShowErrors(errors);
                                provider.Rollback();
                            }
                        }
                    }
                    TreasureRevise = null;
                }
            }
            else if (operation.State == BankOperationState.Processed)
            {
                if (objRegisterTreasureList != null)
                {
                    objRegisterTreasureList.Load();
                }

                reviseCommand();
            }
        }

        /// <summary>
        /// Регистрация излишка
        /// </summary>
        private void registerSurplus()
        {
            // Validation runs before the operation is created, so an invalid form creates nothing.
            if (!ValidateForm())
            {
                return;
            }

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(ScriptState);
                    try
                    {
                        var parameters = new RNamedNullableValueList();
                        // Creates a surplus-adding operation with empty parameters for the current
                        // user, workstation, department and operational day.
                        IBankOperation operation = OperationEngineHelper.CreateBankOperation(provider, RTypicalOperation.GetOperation(TypicalOperationSystemName.TreasuresSurplusAdding), null, null, parameters, ScriptState.User, ScriptState.Workstation, ScriptState.Department, ScriptState.ODDT);

                        TreasureReviseSave(provider, operation, false);

                        // The operation is executed only after the commit, so the operation engine
                        // sees the stored document and turnover; opTerminated handles the outcome.
                        provider.Commit();
                        OperationEngineHelper.ExecuteBankOperation(operation, new TerminateEventHandler(opTerminated));
                    }
                    catch (System.Exception e)
                    {
                        RErrorCollection errors = new RErrorCollection(e);
                        this.ShowErrors(errors);
                        provider.Rollback();
                    }
                }
            }
        }

        /// <summary>
        /// Регистрация недостачи
        /// </summary>
        private void registerDeficit()
        {
            // Same flow as registerSurplus, but it creates a treasure payment operation and saves
            // the deficit side of the revision.
            if (!ValidateForm())
            {
                return;
            }

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(ScriptState);
                    try
                    {

                        var parameters = new RNamedNullableValueList();
                        IBankOperation operation = OperationEngineHelper.CreateBankOperation(provider, RTypicalOperation.GetOperation(TypicalOperationSystemName.TreasurePayment), null, null, parameters, ScriptState.User, ScriptState.Workstation, ScriptState.Department, ScriptState.ODDT);
                        TreasureReviseSave(provider, operation, true);
                        provider.Commit();
                        OperationEngineHelper.ExecuteBankOperation(operation, new TerminateEventHandler(opTerminated));
                    }
                    catch (System.Exception e)
                    {
                        RErrorCollection errors = new RErrorCollection(e);
                        this.ShowErrors(errors);
                        provider.Rollback();
                    }
                }
            }
        }

        /// <summary>
        /// Performs the revision when the form is on the revision tab and a turnover is selected.
        /// For each turnover it clears the member's register for the credit side's treasure and
        /// state, saves and reflects the entered data, and then takes the after-save snapshot.
        /// IsReviseEnabled is set and the discrepancy lists and amounts are announced, which makes
        /// bound views compute the cached lists. A message is shown when either net amount is
        /// positive. The finally block always rolls back the provider transaction, so this works as
        /// a comparison rather than a save.
        /// </summary>
        private void reviseCommand()
        {
            if (IsRevise && TreasureTurnover != null)
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (provider)
                    {
                        provider.BeginTransaction(ScriptState);
                        try
                        {

                            foreach (QUARATOR.Business.Financial.RTreasureComplexTurnover item in TreasureComplexTurnoverList)
                            {
                                RClearRegister objClearRegister = new RClearRegister(MemberId, MemberStatusCode, item.CreditTreasureTurnover.TypicalTreasure.ID, item.CreditTreasureTurnover.TypicalTreasureState.TypicalState.StateID);
                                objClearRegister.Execute();
                            }

                            TreasureSave(provider, ScriptState.BankOperation);
                            objRestRegisterTreasureList = new RRegisterTreasureList(MemberId, MemberStatusCode);
                            objRestRegisterTreasureList.Load();
                            IsReviseEnabled = true;
                            RaisePropertyChanged(() => RestRegisterTreasureList);
                            RaisePropertyChanged(() => RestRegisterTreasuresSumByTypicalState);
                            RaisePropertyChanged(() => RegisterTreasureSurplusList);
                            RaisePropertyChanged(() => RegisterTreasureDeficitList);
                            RaisePropertyChanged(() => RegisterTreasureSurplusAmount);
                            RaisePropertyChanged(() => RegisterTreasureDeficitAmount);
                            // Null amounts compare as false, so no message appears when the lists
                            // have not been computed.
                            if (RegisterTreasureSurplusAmount > 0 || RegisterTreasureDeficitAmount > 0)
                            {
                                MessageBox.Show("По ценности " + TreasureTurnover.TypicalTreasure.Name + " <" + TreasureTurnover.TypicalTreasureState.TypicalState.Name + "> выявлены расхождения!");
                            }

                        }
                        catch (System.Exception e)
                        {
                            RErrorCollection errors = new RErrorCollection(e);
                            this.ShowErrors(errors);

                        }
                        finally
                        {
                            // The rollback also runs after a failure, which is shown to the user
                            // without being rethrown.
                            provider.Rollback();
                        }
                    }
                }
            }
        }

        protected void TreasureReviseSave(IRSaveProvider provider, IBankOperation bankOperation, bool IsDeficit)
        {
            // If the form fails validation, nothing is saved; the callers validate the form
            // before creating the operation, so they do not commit or execute it then.
            if (ValidateForm())
            {
                // Surplus puts the member in the primary object slot and deficit puts it in the
                // secondary slot, the same convention TreasureSave uses for debit and credit.
                QUARATOR.BankOperation.ROperationDocument objOperationDocument = new QUARATOR.BankOperation.ROperationDocument(bankOperation);
                objOperationDocument.New = true;
                objOperationDocument.TypicalOperationDocumentID = bankOperation.TypicalOperationDocumentID.Value;

                if (!IsDeficit)
                {
                    objOperationDocument.PrimaryObjectDivisionID = ScriptState.Department.ID;
                    objOperationDocument.PrimaryObjectBaseTypeID = MemberStatusCode;
                    objOperationDocument.PrimaryObjectID = MemberId;
                }
                else
                {
                    objOperationDocument.SecondaryObjectDivisionID = ScriptState.Department.ID;
                    objOperationDocument.SecondaryObjectBaseTypeID = MemberStatusCode;
                    objOperationDocument.SecondaryObjectID = MemberId;
                }

                // Errors left over from earlier use of the pooled provider are cleared so this
                // save reports only its own.
                provider.ErrorCollection.Clear();
                objOperationDocument.Save(provider);

                // A single sequence query is executed again for each new ID: once for the turnover
                // and once per treasure row.
                GetTreasureComplexTurnoverSeqID query = new GetTreasureComplexTurnoverSeqID();

                query.Execute();
                TreasureRevise = new QUARATOR.Business.Financial.RTreasureComplexTurnover(true);
                TreasureRevise.New = true;
                TreasureRevise.ID = query.SeqID;
                TreasureRevise.PhaseID = ScriptState.PHID;
                TreasureRevise.OperationID = bankOperation.ID;
                TreasureRevise.OperationDocumentID = objOperationDocument.ID;
                // It copies the current turnover's regime and reads its credit side below, so a
                // turnover must be selected.
                TreasureRevise.CashWorkingRegime = CurrentTreasureComplexTurnover.CashWorkingRegime;

                if (IsDeficit)
                {
                    TreasureRevise.CreditTreasureTurnover = new RTreasureTurnover(false, TreasureRevise);
                    TreasureRevise.CreditTreasureTurnover.TreasureStoringPlace = CurrentTreasureComplexTurnover.CreditTreasureTurnover.TreasureStoringPlace;
                    TreasureRevise.CreditTreasureTurnover.TypicalTreasure = CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasure;
                    TreasureRevise.CreditTreasureTurnover.TypicalTreasureState = CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasureState;

                    // For cash the deficit goes into a money sum in the currency of the credit
                    // side's amount, otherwise into a unit count. It depends on
                    // RegisterTreasureDeficitAmount having cached lists to sum.
                    if (TreasureTurnover.IsCash)
                    {
                        TreasureRevise.CreditTreasureTurnover.Amount = new QUARATOR.Business.Money.RSum(CurrentTreasureComplexTurnover.CreditTreasureTurnover.Amount.Currency);
                        TreasureRevise.CreditTreasureTurnover.Amount.Amount = this.RegisterTreasureDeficitAmount;
                    }
                    else
                    {
                        TreasureRevise.CreditTreasureTurnover.TreasureUnitCount = this.RegisterTreasureDeficitAmount;
                    }

                    // Each deficit row becomes a credit treasure in the current turnover's credit
                    // state, with the row's nominal, series, range and count.
                    foreach (RRegisterTreasure objRegisterTreasure in RegisterTreasureDeficitList)
                    {
                        RTreasure treasure = new RTreasure(true);
                        query.Execute();
                        treasure.ID = query.SeqID;
                        treasure.New = true;
                        treasure.PhaseID = ScriptState.PHID;
                        treasure.OperationID = bankOperation.ID;
                        treasure.TypeID = TreasureTypeCode;
                        treasure.ComplexTurnover = TreasureRevise;
                        treasure.TypicalTreasure = objRegisterTreasure.TypicalTreasure;
                        treasure.TypicalNominal = objRegisterTreasure.TypicalNominal;
                        treasure.SeriesRange = objRegisterTreasure.SeriesRange;
                        treasure.UnitCount = objRegisterTreasure.TreasureCount;
                        treasure.RightRange = objRegisterTreasure.RightRange;
                        treasure.LeftRange = objRegisterTreasure.LeftRange;
                        treasure.State = CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasureState;
                        treasure.DebitCredit = TreasureDebitCreditFlag.Credit;
                        TreasureRevise.CreditTreasureTurnover.TreasureList.Add(treasure);
                    }
                }
                else
                {
                    // The surplus is booked as a debit side, but it takes its storing place,
                    // treasure and state from the current turnover's credit side.
                    TreasureRevise.DebitTreasureTurnover = new RTreasureTurnover(true, TreasureRevise);
                    TreasureRevise.DebitTreasureTurnover.TreasureStoringPlace = CurrentTreasureComplexTurnover.CreditTreasureTurnover.TreasureStoringPlace;
                    TreasureRevise.DebitTreasureTurnover.TypicalTreasure = CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasure;
                    TreasureRevise.DebitTreasureTurnover.TypicalTreasureState = CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasureState;

                    if (TreasureTurnover.IsCash)
                    {
                        TreasureRevise.DebitTreasureTurnover.Amount = new QUARATOR.Business.Money.RSum(CurrentTreasureComplexTurnover.CreditTreasureTurnover.Amount.Currency);
                        TreasureRevise.DebitTreasureTurnover.Amount.Amount = this.RegisterTreasureSurplusAmount;
                    }
                    else
                    {
                        TreasureRevise.DebitTreasureTurnover.TreasureUnitCount = this.RegisterTreasureSurplusAmount;
                    }

                    // Each surplus row becomes a debit treasure carrying the credit side's state.
                    foreach (RRegisterTreasure objRegisterTreasure in RegisterTreasureSurplusList)
                    {
                        RTreasure treasure = new RTreasure(true);
                        query.Execute();
                        treasure.ID = query.SeqID;
                        treasure.New = true;
                        treasure.PhaseID = ScriptState.PHID;
                        treasure.OperationID = bankOperation.ID;
                        treasure.TypeID = TreasureTypeCode;
                        treasure.ComplexTurnover = TreasureRevise;
                        treasure.TypicalTreasure = objRegisterTreasure.TypicalTreasure;
                        treasure.TypicalNominal = objRegisterTreasure.TypicalNominal;
                        treasure.SeriesRange = objRegisterTreasure.SeriesRange;
                        treasure.UnitCount = objRegisterTreasure.TreasureCount;
                        treasure.RightRange = objRegisterTreasure.RightRange;
                        treasure.LeftRange = objRegisterTreasure.LeftRange;
                        treasure.State = CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasureState;
                        treasure.DebitCredit = TreasureDebitCreditFlag.Debit;
                        TreasureRevise.DebitTreasureTurnover.TreasureList.Add(treasure);
                    }
                }

                TreasureRevise.Save(provider);
            }            
        }

        /// <summary>
        /// Builds a new complex turnover from the selected state and appends it as the current one.
        /// With OtherRegistr, the other register must keep the same treasure and state. The
        /// enumeration flags then become true if either register has them, for example nominal
        /// false here and true there gives true. On a debit operation the debit side is always the
        /// member's own register. The credit side is the other place, or with ChangeTRST the
        /// member's own register in the same state, and ChangeTRST replaces the other-place side
        /// when both flags are set.
        /// </summary>
        private void addNewState()
        {
            if (CurrentRegistersTreasureState != null)
            {
                if (OtherRegistr && CurrentOtherRegisterTreasureState == null)
                {
                    string caption = "Добавление ценности";
                    MessageBox.Show(@"В выбранном регистре нет такого вида ценности!", caption);
                    return;
                }

                RTreasureComplexTurnover objComplexTurnover = new RTreasureComplexTurnover(true);
                objComplexTurnover.New = true;
                objComplexTurnover.PhaseID = ScriptState.PHID;
                objComplexTurnover.TypeID = TreasureComplexTurnoverTypeCode;
                objComplexTurnover.OperationID = ScriptState.OPID;
                objComplexTurnover.CashWorkingRegime = CashWorkingRegime;

                bool IsNominalEnumeration = CurrentRegistersTreasureState.IsNominalEnumeration ?? false;
                bool IsNumberedEnumeration = CurrentRegistersTreasureState.IsNumberedEnumeration ?? false;


                if (IsDebit)
                {
                    if (OtherRegistr)
                    {
                        IsNominalEnumeration = CurrentRegistersTreasureState.IsNominalEnumeration ?? false ? true : CurrentOtherRegisterTreasureState.IsNominalEnumeration ?? false;
                        IsNumberedEnumeration = CurrentRegistersTreasureState.IsNumberedEnumeration ?? false ? true : CurrentOtherRegisterTreasureState.IsNumberedEnumeration ?? false;
                        objComplexTurnover.CreditTreasureTurnover = new RTreasureTurnover(false, objComplexTurnover);
                        objComplexTurnover.CreditTreasureTurnover.PiecesRegister = IsNumberedEnumeration;
                        objComplexTurnover.CreditTreasureTurnover.NominalRegister = IsNominalEnumeration;
                        objComplexTurnover.CreditTreasureTurnover.TypicalTreasure = CurrentOtherRegisterTreasureState.TypicalTreasure;
                        objComplexTurnover.CreditTreasureTurnover.TypicalTreasureState = new RTypicalTreasureState(CurrentOtherRegisterTreasureState.TypicalTreasure.ID, CurrentOtherRegisterTreasureState.TypicalState);
                        objComplexTurnover.CreditTreasureTurnover.TreasureStoringPlace = TreasureStoringPlace;
                    }

                    if (ChangeTRST)
                    {// Переводы из состояний
                        RTreasureTurnover objCreditTreasureTurnover = new RTreasureTurnover(false, objComplexTurnover);
                        objCreditTreasureTurnover.PiecesRegister = IsNumberedEnumeration;
                        objCreditTreasureTurnover.NominalRegister = IsNominalEnumeration;
                        objCreditTreasureTurnover.TypicalTreasure = CurrentRegistersTreasureState.TypicalTreasure;
                        objCreditTreasureTurnover.TreasureStoringPlace = new RObject(MemberId, MemberStatusCode);
                        objCreditTreasureTurnover.TypicalTreasureState = new RTypicalTreasureState(CurrentRegistersTreasureState.TypicalTreasure.ID, CurrentRegistersTreasureState.TypicalState);
                        // The credit side of a state change is watched so the view can refresh its
                        // list of target states when that side's state changes.
                        objCreditTreasureTurnover.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.CreditTreasureTurnoverChanged);
                        objComplexTurnover.CreditTreasureTurnover = objCreditTreasureTurnover;
                    }
                    RTreasureTurnover objDebitTreasureTurnover = new RTreasureTurnover(true, objComplexTurnover);
                    objDebitTreasureTurnover.PiecesRegister = IsNumberedEnumeration;
                    objDebitTreasureTurnover.NominalRegister = IsNominalEnumeration;
                    objDebitTreasureTurnover.TypicalTreasure = CurrentRegistersTreasureState.TypicalTreasure;
                    objDebitTreasureTurnover.TypicalTreasureState = new RTypicalTreasureState(CurrentRegistersTreasureState.TypicalTreasure.ID, CurrentRegistersTreasureState.TypicalState);
                    objDebitTreasureTurnover.TreasureStoringPlace = new RObject(MemberId, MemberStatusCode);
                    // Changes to the member's side clear revision results through
                    // TreasureTurnoverChanged.
                    objDebitTreasureTurnover.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.TreasureTurnoverChanged);
                    objComplexTurnover.DebitTreasureTurnover = objDebitTreasureTurnover;
                }
                else
                {
                    // On a credit operation the roles are swapped: the credit side is the member's
                    // register, and with OtherRegistr the debit side is the other place.
                    if (OtherRegistr)
                    {
                        IsNominalEnumeration = CurrentRegistersTreasureState.IsNominalEnumeration ?? false ? true : CurrentOtherRegisterTreasureState.IsNominalEnumeration ?? false;
                        IsNumberedEnumeration = CurrentRegistersTreasureState.IsNumberedEnumeration ?? false ? true : CurrentOtherRegisterTreasureState.IsNumberedEnumeration ?? false;
                        objComplexTurnover.DebitTreasureTurnover = new RTreasureTurnover(false, objComplexTurnover);
                        objComplexTurnover.DebitTreasureTurnover.PiecesRegister = IsNumberedEnumeration;
                        objComplexTurnover.DebitTreasureTurnover.NominalRegister = IsNominalEnumeration;
                        objComplexTurnover.DebitTreasureTurnover.TypicalTreasure = CurrentOtherRegisterTreasureState.TypicalTreasure;
                        objComplexTurnover.DebitTreasureTurnover.TypicalTreasureState = new RTypicalTreasureState(CurrentOtherRegisterTreasureState.TypicalTreasure.ID, CurrentOtherRegisterTreasureState.TypicalState);
                        objComplexTurnover.DebitTreasureTurnover.TreasureStoringPlace = TreasureStoringPlace;
                    }

                    RTreasureTurnover objCreditTreasureTurnover = new RTreasureTurnover(true, objComplexTurnover);
                    objCreditTreasureTurnover.PiecesRegister = IsNumberedEnumeration;
                    objCreditTreasureTurnover.NominalRegister = IsNominalEnumeration;
                    objCreditTreasureTurnover.TypicalTreasure = CurrentRegistersTreasureState.TypicalTreasure;
                    objCreditTreasureTurnover.TypicalTreasureState = new RTypicalTreasureState(CurrentRegistersTreasureState.TypicalTreasure.ID, CurrentRegistersTreasureState.TypicalState);
                    objCreditTreasureTurnover.TreasureStoringPlace = new RObject(MemberId, MemberStatusCode);
                    objCreditTreasureTurnover.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.TreasureTurnoverChanged);
                    objComplexTurnover.CreditTreasureTurnover = objCreditTreasureTurnover;
                }

                TreasureComplexTurnoverList.Add(objComplexTurnover);
                RaisePropertyChanged(() => TreasureComplexTurnoverList);
                // The appended turnover is the last New item in the list, so this selects it and
                // triggers all the dependent notifications.
                CurrentTreasureComplexTurnover = TreasureComplexTurnoverList.Where(p => p.New).Last();
            }
            else
            {
                // With no selection, the message tells whether states exist to choose from or none
                // are available.
                if (RegistersTreasureStates.Count > 0)
                {
                    string caption = "Добавление состояния";
                    MessageBox.Show(@"Выберите значение из списка 'Состояния'", caption);
                }
                else
                {
                    string caption = "Добавление состояния";
                    MessageBox.Show(@"Нет доступных состояний!", caption);
                }
            }
        }

        /// <summary>
        /// Forwards a state change on a state-change credit side to the view under the name
        /// "ChangedStatesList"; other property changes are ignored.
        /// </summary>
        public void CreditTreasureTurnoverChanged(object sender, System.ComponentModel.PropertyChangedEventArgs Args)
        {
            if (Args.PropertyName == "TypicalTreasureState")
            {
                NotifyPropertyChanged("ChangedStatesList");
            }
        }

        /// <summary>
        /// Once a revision has been shown, any change to a watched turnover makes its snapshot
        /// stale, so revision results are disabled until the next revision.
        /// </summary>
        public void TreasureTurnoverChanged(object sender, System.ComponentModel.PropertyChangedEventArgs Args)
        {
            if (Args.PropertyName == "Changed" && IsRevise)
            {
                IsReviseEnabled = false;
            }
        }

        /// <summary>
        /// Adds an empty treasure row to the active side of the current turnover and focuses it.
        /// The row is flagged None for transfers between registers or state changes, and Debit or
        /// Credit otherwise.
        /// </summary>
        private void addNewTreasure()
        {
            if (CurrentTreasureComplexTurnover != null)
            {
                RTreasure objTreasure = new RTreasure(true);
                objTreasure.New = true;
                objTreasure.PhaseID = ScriptState.PHID;
                objTreasure.TypeID = TreasureTypeCode;

                if (IsDebit)
                {
                    objTreasure.ComplexTurnover = CurrentTreasureComplexTurnover;
                    objTreasure.TypicalTreasure = CurrentTreasureComplexTurnover.DebitTreasureTurnover.TypicalTreasure;
                    objTreasure.DebitCredit = OtherRegistr || ChangeTRST ? TreasureDebitCreditFlag.None : TreasureDebitCreditFlag.Debit;
                    objTreasure.State = CurrentTreasureComplexTurnover.DebitTreasureTurnover.TypicalTreasureState;
                    CurrentTreasureComplexTurnover.DebitTreasureTurnover.TreasureList.Add(objTreasure);
                    RaisePropertyChanged(() => CurrentTreasureComplexTurnover.DebitTreasureTurnover.TreasureList);
                    CurrentTreasure = CurrentTreasureComplexTurnover.DebitTreasureTurnover.TreasureList.Where(p => p.New).Last();
                }
                else
                {
                    objTreasure.ComplexTurnover = CurrentTreasureComplexTurnover;
                    objTreasure.TypicalTreasure = CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasure;
                    objTreasure.DebitCredit = OtherRegistr || ChangeTRST ? TreasureDebitCreditFlag.None : TreasureDebitCreditFlag.Credit;
                    objTreasure.State = CurrentTreasureComplexTurnover.CreditTreasureTurnover.TypicalTreasureState;
                    CurrentTreasureComplexTurnover.CreditTreasureTurnover.TreasureList.Add(objTreasure);
                    RaisePropertyChanged(() => CurrentTreasureComplexTurnover.CreditTreasureTurnover.TreasureList);
                    CurrentTreasure = CurrentTreasureComplexTurnover.CreditTreasureTurnover.TreasureList.Where(p => p.New).Last();
                }

                // Piece-registered treasures are one unit per row, so the count is preset to 1.
                if (TreasureTurnover.PiecesRegister && TreasureTurnover.TypicalTreasure.IsPieceRegistration)
                {
                    objTreasure.UnitCount = 1;
                }
            }
            else
            {
                // Without a current turnover, the message tells whether turnovers exist to choose
                // from.
                if (TreasureComplexTurnoverList.Count > 0)
                {
                    string caption = "Добавление состояния";
                    MessageBox.Show(@"Выберите значение из списка 'Состояния'", caption);
                }
                else
                {
                    string caption = "Добавление состояния";
                    MessageBox.Show(@"Нет доступных состояний!", caption);
                }
            }
        }

        /// <summary>
        /// After a Yes answer, removes the focused treasure row from the active side. If that side
        /// is then empty, it removes the whole complex turnover too and detaches the state handler
        /// from its credit side. When no row is focused but rows exist, it asks the user to pick
        /// one.
        /// </summary>
        private void DeleteNewTreasure()
        {
            MessageBoxResult Result = MessageBox.Show("Удалить строку?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (Result == MessageBoxResult.Yes)
            {
                if (TreasureList != null && CurrentTreasure != null)
                {
                    TreasureList.Remove(CurrentTreasure);
                    RaisePropertyChanged(() => TreasureList);
                    RaisePropertyChanged(() => CurrentTreasureComplexTurnover);
                }
                else if (TreasureList != null && CurrentTreasure == null && TreasureList.Count != 0)
                {
                    MessageBox.Show(@"Для удаления выберите запись которую необходимо удалить", "Операция удаления", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.No);
                }

                // This also runs when nothing was removed but the side was already empty, which
                // drops an unfilled turnover.
                if (TreasureComplexTurnoverList != null && TreasureList != null && TreasureList.Count == 0)
                {
                    CurrentTreasureComplexTurnover.CreditTreasureTurnover.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.CreditTreasureTurnoverChanged);
                    TreasureComplexTurnoverList.Remove(CurrentTreasureComplexTurnover);
                }
            }
        }

        /// <summary>
        /// Opens the register picker modally with this view model as its data context. A window
        /// that is no longer visible is replaced by a new one, because a closed window cannot be
        /// shown again.
        /// </summary>
        private void GetTreasureFromRegister()
        {
            if (RTLForm == null || !RTLForm.IsVisible)
            {
                RTLForm = new RegisterTreasuresListView();
            }
            RaisePropertyChanged(() => CurrentRegisterTreasureList);
            RTLForm.DataContext = this;
            RTLForm.ShowDialog();
        }

        /// <summary>
        /// Copies every selected register row into a new debit treasure of the current turnover and
        /// focuses the last one. Nothing is added on a credit operation. Nominal and count are
        /// copied from each item, but only when the focused row has a value for them. Series,
        /// ranges and additional info values are always copied. The picker window is closed
        /// afterwards in every case.
        /// </summary>
        private void OkRTLForm()
        {
            if (CurrentTreasureComplexTurnover != null && SelectedItemsRegisterTreasureList != null)
            {
                if (IsDebit)
                {
                    foreach (RRegisterTreasure item in SelectedItemsRegisterTreasureList)
                    {
                        RTreasure objTreasure = new RTreasure(true);
                        objTreasure.New = true;
                        objTreasure.PhaseID = ScriptState.PHID;
                        objTreasure.OperationID = ScriptState.OPID;
                        objTreasure.TypeID = TreasureTypeCode;
                        // The row is added to the list before its properties are filled.
                        CurrentTreasureComplexTurnover.DebitTreasureTurnover.TreasureList.Add(objTreasure);
                        objTreasure.ComplexTurnover = CurrentTreasureComplexTurnover;
                        objTreasure.TypicalTreasure = CurrentTreasureComplexTurnover.DebitTreasureTurnover.TypicalTreasure;
                        objTreasure.DebitCredit = OtherRegistr || ChangeTRST ? TreasureDebitCreditFlag.None : TreasureDebitCreditFlag.Debit;
                        objTreasure.State = CurrentTreasureComplexTurnover.DebitTreasureTurnover.TypicalTreasureState;

                        if (SelectedRegisterTreasureList.TypicalNominal != null)
                        {
                            objTreasure.TypicalNominal = item.TypicalNominal;
                        }

                        if (SelectedRegisterTreasureList.TreasureCount != null)
                        {
                            objTreasure.UnitCount = item.TreasureCount;
                        }

                        objTreasure.SeriesRange = item.SeriesRange;
                        objTreasure.RightRange = item.RightRange;
                        objTreasure.LeftRange = item.LeftRange;

                        var query = AddInfoFactory.GetValuesList(item);
                        foreach (AddInfoValueRecord c in query)
                        {
                            objTreasure.AddInfo.SetValue(c.CategoryID, c.Value);
                        }
                    }

                    CurrentTreasure = CurrentTreasureComplexTurnover.DebitTreasureTurnover.TreasureList.Where(p => p.New).Last();
                }
            }
            else
            {
                if (TreasureComplexTurnoverList.Count > 0)
                {
                    string caption = "Добавление состояния";
                    MessageBox.Show(@"Выберите значение из списка 'Состояния'", caption);
                }
                else
                {
                    string caption = "Добавление состояния";
                    MessageBox.Show(@"Нет доступных состояний!", caption);
                }
            }

            RTLForm.Close();
        }

        /// <summary>
        /// Previews register balances: it saves the entered turnovers and reflects them inside a
        /// transaction, takes the after-save snapshot, announces the balance panels and then always
        /// rolls back. The rest panels show the snapshot taken while the uncommitted data existed.
        /// </summary>
        private void GetReflectionTreasureOnRegister()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(ScriptState);

                    try
                    {
                        TreasureSave(provider, ScriptState.BankOperation);
                        objRestRegisterTreasureList = new RRegisterTreasureList(MemberId, MemberStatusCode);
                        objRestRegisterTreasureList.Load();

                        RaisePropertyChanged(() => SaldoStatesList);
                        RaisePropertyChanged(() => RegisterTreasureList);
                        RaisePropertyChanged(() => RegisterTreasuresSumByTypicalState);
                        RaisePropertyChanged(() => RestRegisterTreasureList);
                        RaisePropertyChanged(() => RestRegisterTreasuresSumByTypicalState);
                    }
                    catch (System.Exception e)
                    {
                        RErrorCollection errors = new RErrorCollection(e);
                        this.ShowErrors(errors);

                    }
                    finally
                    {
                        provider.Rollback();
                    }
                }
            }
        }


        /// <summary>
        /// Writes the operation document, assigns IDs and links for all turnovers and treasures,
        /// saves the list and, unless banned, reflects the operation onto the registers. Nothing is
        /// written when validation fails. A debit operation puts the member in the primary slot,
        /// and with OtherRegistr it puts the storing place and its department in the secondary
        /// slot. A credit operation does the reverse.
        /// </summary>
        protected void TreasureSave(IRSaveProvider provider, IBankOperation bankOperation)
        {
            if (ValidateForm())
            {
                QUARATOR.BankOperation.ROperationDocument objOperationDocument = new QUARATOR.BankOperation.ROperationDocument(bankOperation);
                objOperationDocument.New = true;
                objOperationDocument.TypicalOperationDocumentID = bankOperation.TypicalOperationDocumentID.Value;

                if (IsDebit)
                {
                    objOperationDocument.PrimaryObjectDivisionID = ScriptState.Department.ID;
                    objOperationDocument.PrimaryObjectBaseTypeID = MemberStatusCode;
                    objOperationDocument.PrimaryObjectID = MemberId;

                    if (OtherRegistr)
                    {
                        objOperationDocument.SecondaryObjectDivisionID = GetDepartment();
                        objOperationDocument.SecondaryObjectBaseTypeID = TreasureStoringPlace.TypeID;
                        objOperationDocument.SecondaryObjectID = TreasureStoringPlace.ID;
                    }

                    // With ChangeTRST the member stays in the primary slot, since both sides of a
                    // state change are the member's own register.
                    if (ChangeTRST)
                    {
                        objOperationDocument.PrimaryObjectDivisionID = ScriptState.Department.ID;
                        objOperationDocument.PrimaryObjectBaseTypeID = MemberStatusCode;
                        objOperationDocument.PrimaryObjectID = MemberId;
                    }
                }
                else
                {
                    objOperationDocument.SecondaryObjectDivisionID = ScriptState.Department.ID;
                    objOperationDocument.SecondaryObjectBaseTypeID = MemberStatusCode;
                    objOperationDocument.SecondaryObjectID = MemberId;

                    if (OtherRegistr)
                    {
                        objOperationDocument.PrimaryObjectDivisionID = GetDepartment();
                        objOperationDocument.PrimaryObjectBaseTypeID = TreasureStoringPlace.TypeID;
                        objOperationDocument.PrimaryObjectID = TreasureStoringPlace.ID;
                    }
                }

                provider.ErrorCollection.Clear();
                objOperationDocument.Save(provider);
                
                foreach (RTreasureComplexTurnover item in TreasureComplexTurnoverList)
                {
                    GetTreasureComplexTurnoverSeqID query = new GetTreasureComplexTurnoverSeqID();

                    // Sequence IDs are given only on a new operation and only to items that still
                    // have ID 0, so items already numbered keep their IDs.
                    if (this.IsNew && item.ID == 0)
                    {
                        query.Execute();
                        item.ID = query.SeqID;
                    }

                    item.OperationID = bankOperation.ID;
                    item.OperationDocumentID = objOperationDocument.ID;

                    if (IsDebit)
                    {
                        // For transfers and state changes the opposite side is not edited in the
                        // form, so it receives the active side's unit count, and its amount when
                        // one is set, to keep both sides equal.
                        if (OtherRegistr || ChangeTRST)
                        {
                            item.CreditTreasureTurnover.TreasureUnitCount = item.DebitTreasureTurnover.TreasureUnitCount;
                            if (item.DebitTreasureTurnover.Amount != null)
                            {
                                item.CreditTreasureTurnover.Amount = item.DebitTreasureTurnover.Amount;
                            }
                        }

                        foreach (RTreasure itemTreasure in item.DebitTreasureTurnover.TreasureList)
                        {
                            if (this.IsNew && itemTreasure.ID == 0)
                            {
                                query.Execute();
                                itemTreasure.ID = query.SeqID;
                            }

                            itemTreasure.ComplexTurnover = item;
                            itemTreasure.OperationID = bankOperation.ID;
                        }
                    }
                    else
                    {
                        if (OtherRegistr || ChangeTRST)
                        {
                            item.DebitTreasureTurnover.TreasureUnitCount = item.CreditTreasureTurnover.TreasureUnitCount;
                            if (item.CreditTreasureTurnover.Amount != null)
                            {
                                item.DebitTreasureTurnover.Amount = item.CreditTreasureTurnover.Amount;
                            }
                        }
                        foreach (RTreasure itemTreasure in item.CreditTreasureTurnover.TreasureList)
                        {
                            if (this.IsNew && itemTreasure.ID == 0)
                            {
                                query.Execute();
                                itemTreasure.ID = query.SeqID;
                            }
                            itemTreasure.ComplexTurnover = item;
                            itemTreasure.OperationID = bankOperation.ID;
                        }
                    }
                }

                // Reflection runs after the list is saved.
                TreasureComplexTurnoverList.Save(provider);
                if (!BanReflectionTreasureOnRegister)
                {
                    // The constructor arguments are passed as shown, with the operation ID first.
                    RReflectionTreasureOnRegister objReflectionTreasureOnRegister = new RReflectionTreasureOnRegister(bankOperation.ID, 1, 0);
                    objReflectionTreasureOnRegister.Execute();
                }
            }
        }

        /// <summary>
        /// Requires each complex turnover to have a non-zero unit count or amount on the active
        /// side, treating null as 0. For example count null and amount 0 fails, while count 0 and
        /// amount 100 passes. All failing treasures and states go into one message, and the result
        /// is false if any failed.
        /// </summary>
        private bool ValidateForm()
        {
            bool res = true;
            string error = @"Не задaно количество или сумма для ценностей:" + Environment.NewLine;

            foreach (RTreasureComplexTurnover itemCTO in TreasureComplexTurnoverList)
            {
                if (IsDebit)
                {
                    if ((itemCTO.DebitTreasureTurnover.TreasureUnitCount ?? 0) == 0 && (itemCTO.DebitTreasureTurnover.Amount == null ? 0 : itemCTO.DebitTreasureTurnover.Amount.Amount) == 0)
                    {
                        res = false;
                        error += itemCTO.DebitTreasureTurnover.TypicalTreasure.Name + @" <" + itemCTO.DebitTreasureTurnover.TypicalTreasureState.TypicalState.Name + @"> " + Environment.NewLine;
                    }
                }
                else
                {
                    if ((itemCTO.CreditTreasureTurnover.TreasureUnitCount ?? 0) == 0 && (itemCTO.CreditTreasureTurnover.Amount == null ? 0 : itemCTO.CreditTreasureTurnover.Amount.Amount) == 0)
                    {
                        res = false;
                        error += itemCTO.CreditTreasureTurnover.TypicalTreasure.Name + @" <" + itemCTO.CreditTreasureTurnover.TypicalTreasureState.TypicalState.Name + @"> " + Environment.NewLine;
                    }
                }
            }

            if (!res)
            {
                string caption = "Ошибка ввода данных";
                MessageBox.Show(error, caption);
            }
            return res;
        }

        protected override void OnOkCommand()
        {
            bool isContinue = true;
            // Changes made in edit mode must pass validation and a Yes confirmation before the
            // base OK runs; otherwise OK proceeds straight to the base class.
            if (this.IsEditMode && this.TreasureComplexTurnoverList.Changed)
            {
                if (this.ValidateForm() == false)
                {
                    isContinue = false;
                }
                else
                {
                    MessageBoxResult Result = MessageBox.Show("Сохранить изменения?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    if (Result == MessageBoxResult.No)
                    {
                        isContinue = false;
                    }
                }
            }

            if (isContinue == true)
            {
                base.OnOkCommand();
            }
        }

        protected decimal GetDepartment()
        {
            // Takes the storing place's department: the registration department of a user, the
            // owner department of a workstation, or the ID of a department. The types must match
            // exactly, so a subclass falls through to 0. It needs a non-null TreasureStoringPlace.
            if (TreasureStoringPlace.GetType() == typeof(RUser))
            {
                RUser modelUser = TreasureStoringPlace as RUser;
                return modelUser.RegistrationDepartment.ID;
            }

            if (TreasureStoringPlace.GetType() == typeof(RWorkstation))
            {
                RWorkstation modelWorkstation = TreasureStoringPlace as RWorkstation;
                return modelWorkstation.OwnerDepartment.ID;
            }

            if (TreasureStoringPlace.GetType() == typeof(RShortDepartment))
            {
                RShortDepartment modelDepartment = TreasureStoringPlace as RShortDepartment;
                return modelDepartment.ID;
            }

            return 0;
        }

        /// <summary>
        /// The base save flow calls this with its own provider and runs the same TreasureSave used
        /// by the preview and revision paths.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            this.TreasureSave(provider, ScriptState.BankOperation);
        }

        protected override void OnCloseCommand()
        {
            // While the register picker is open, close closes only the picker, so a second close
            // is needed for the window itself.
            if (RTLForm != null && RTLForm.IsVisible)
            {
                RTLForm.Close();
                return;
            }

            base.OnCloseCommand();
        }

        private void RefreshBalance()
        {
            // Reloads the member's register and announces the balance list, which resets both
            // selected balances, and the totals panel. The after-save snapshot is left as it is.
            objRegisterTreasureList = new RRegisterTreasureList(MemberId, MemberStatusCode);
            objRegisterTreasureList.Load();

            RaisePropertyChanged(() => SaldoStatesList);
            RaisePropertyChanged(() => RegisterTreasuresSumByTypicalState);
        }
        #endregion
    }
}
