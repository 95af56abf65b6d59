/*
 * Picks and creates the next phase of a bank operation. Engines derived from this base hold the
 * operation, the acting user, workstation and department, and a script state. CreateNextBankPhase
 * asks FindNextPhaseForExecute for the first typical phase past a given number whose condition
 * holds, then records it through a create-phase service and in the operation's phase list.
 * Conditions are checked in process or, inside the Gupta host when some condition uses another
 * script language, by a window message to that host. ResumeBankOperation runs the refresh,
 * first-phase and resume services before marking the operation as working.
 */
using System;
using System.Text;
using System.Resources;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.BankOperation;
using QUARATOR.Core;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using QUARATOR.WindowsAPI;
using QUARATOR.Core.GuptaInterop;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Базовый класс для механизмов получения следующих (сопутствующих) операций
    /// </summary>
    abstract class ROperationEngineBase
    {
        #region Поля

        /// <summary>
        /// Операция, для которой необходимо получить следующую (сопутствующую)
        /// </summary>
        private RBankOperation m_BankOperation;

        /// <summary>
        /// Сотрудник, создающий следующую операцию
        /// </summary>
        private IUser m_User;

        /// <summary>
        /// Рабочее место сотрудника, создающего операцию
        /// </summary>
        private IWorkstation m_Workstation;

        /// <summary>
        /// Подразделение, организующее следующую операцию
        /// </summary>
        private IDepartment m_Department;

        /// <summary>
        /// Создавать новую фазу стартовой?
        /// </summary>
        private Boolean m_bStartPhase;

        /// <summary>
        /// Состояние объекта скрипта
        /// </summary>
        private ScriptState m_ScriptState;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор объекта "Движок операций"
        /// </summary>
        /// <param name="user">Текущий сотрудник</param>
        /// <param name="workstation">Текущее рабочее место</param>
        /// <param name="department">Текущее подразделение</param>
        public ROperationEngineBase(IUser user, IWorkstation workstation, IDepartment department)
        {
            // This constructor leaves BankOperation and ScriptState null, so
            // FindNextPhaseForExecute and ResumeBankOperation throw InvalidOperationException
            // until BankOperation is assigned.
            this.User = user;
            this.Workstation = workstation;
            this.Department = department;
        }

        /// <summary>
        /// Конструктор объекта "Движок операций" со скрипт-состоянием
        /// </summary>
        /// <param name="scriptState">Состояние объекта скрипта</param>
        /// <param name="bankOperation">Текущая операция</param>
        /// <param name="user">Текущий сотрудник</param>
        /// <param name="workstation">Текущее рабочее место</param>
        /// <param name="department">Текущее подразделение</param>
        public ROperationEngineBase(ScriptState scriptState, RBankOperation bankOperation, IUser user, IWorkstation workstation, IDepartment department) : this (user, workstation, department)
        {
            // ScriptState is what the in-process condition checks in FindNextPhaseForExecute
            // receive, so it should describe this same operation.
            this.BankOperation = bankOperation;
            this.ScriptState = scriptState;
        }

        #endregion

        #region Методы

        /// <summary>
        /// Получить строку из ресурсов
        /// </summary>
        /// <param name="code">Код строки в ресурсах</param>
        /// <returns></returns>
        internal static string GetResourceString(ResourceCodes code)
        {
            string result;
            // The lock on the type object makes the lookup and the release that follows one step
            // for all callers of this method, so one caller's release cannot fall between another
            // caller's lookup and its return.
            lock (typeof(ROperationEngineBase))
            {
                // The key is the enum member's name, for example a code named X is looked up as
                // "X"; ResourceManager.GetString returns null when no such key exists, and that
                // null is returned as is.
                result = QUARATOR.OperationEngine.Resources.Resources.ResourceManager.GetString(code.ToString());
                // Cached resource sets are released after every lookup, so the next call loads
                // them again.
                QUARATOR.OperationEngine.Resources.Resources.ResourceManager.ReleaseAllResources();
            }
            return result;
        }
        #endregion

        #region Свойства

        /// <summary>
        /// Создавать новую фазу стартовой?
        /// </summary>
        public Boolean StartPhase
        {
            get { return this.m_bStartPhase; }
            set { this.m_bStartPhase = value; }
        }

        /// <summary>
        /// Сотрудник, создающий следующую операцию
        /// </summary>
        public IUser User
        {
            get { return this.m_User; }
            protected set { this.m_User = value; }
        }

        /// <summary>
        /// Рабочее место сотрудника, создающего операцию
        /// </summary>
        public IWorkstation Workstation
        {
            get { return this.m_Workstation; }
            protected set { this.m_Workstation = value; }
        }

        /// <summary>
        /// Подразделение, организующее следующую операцию
        /// </summary>
        public IDepartment Department
        {
            get { return this.m_Department; }
            protected set { this.m_Department = value; }
        }

        /// <summary>
        /// Операция, для которой необходимо получить следующую (сопутствующую)
        /// </summary>
        public RBankOperation BankOperation
        {
            get { return this.m_BankOperation; }
            protected set { this.m_BankOperation = value; }
        }

        /// <summary>
        /// Состояние объекта скрипта
        /// </summary>
        public ScriptState ScriptState
        {
            get { return this.m_ScriptState; }
            internal set { this.m_ScriptState = value; }
        }
        #endregion

        /// <summary>
        /// Создание новой фазы для операции. Может выбросить исключение, если условия запуска операции не выполняются
        /// </summary>
        /// <param name="provider">Контекст выполнения операции</param>
        /// <param name="startSearchPHID">Внутренний номер фазы, с которой начинать поиск следующей фазы</param>
        /// <returns>Возвращает true, если условия выполняются, false - если условия не выполняются</returns>
        internal bool CreateNextBankPhase(IRSaveProvider provider, Int32 startSearchPHID)
        {
            // Stays false when no later phase qualifies; in that case neither the database nor the
            // operation's phase list is touched.
            Boolean bResult = false;
            // Any exception from the condition search, such as an unsupported script language or
            // an invalid-condition reply, propagates out of this method before any service runs.
            ITypicalPhaseInOperation typicalPhaseInOperation = FindNextPhaseForExecute(new string[0], provider, startSearchPHID);
            if (typicalPhaseInOperation != null)
            {
                RCreatePhaseService service = new RCreatePhaseService();
                #region Инициализация сервиса
                // The first three IDs come from the operation's own owner division, user and
                // workplace, while UserID, WorkplaceID and DepartmentID below come from this
                // engine; the two sets can differ.
                service.BankOperationDepartmentID = (long)this.BankOperation.OwnerDivision.ID;
                service.BankOperationUserID = (long)this.BankOperation.User.ID;
                service.BankOperationWorkplaceID = (long)this.BankOperation.WorkPlace.ID;
                service.OperationDocumentID = null;
                service.OperationID = (long)this.BankOperation.ID;
                service.OperDate = this.BankOperation.OperDate;
                // The new phase number is the typical phase's IdInOperation, not a position in the
                // list.
                service.PhaseNumber = typicalPhaseInOperation.IdInOperation;
                // Must be read before CurrentPhaseNumber is overwritten further down, otherwise
                // the service would get the new number as both previous and current.
                service.PreviousPhaseNumber = this.BankOperation.CurrentPhaseNumber;
                service.TypicalOperationID = (long)this.BankOperation.TypicalOperation.ID;
                service.UserID = (long)this.User.ID;
                service.WorkplaceID = (long)this.Workstation.ID;
                service.DepartmentID = (long)this.Department.ID;
                // The service takes the virtual flag as an integer, 1 for virtual and 0 otherwise.
                service.Virtual = this.BankOperation.IsVirtual ? 1 : 0;
                #endregion
                service.Execute(provider);
                // Whether the new phase is started automatically is decided by the service and
                // kept on the engine for its callers.
                this.StartPhase = service.IsAutoStart;
                // The number is read back from the service after Execute, and the phase is looked
                // up by that order number so an existing entry is reused.
                IBankPhase bankPhase = this.BankOperation.BankPhases.FindByOrderNumber(service.PhaseNumber);
                // A new RBankPhase is added only when none with this number exists, so repeated
                // calls for the same number leave a single entry.
                if (bankPhase == null)
                {
                    bankPhase = new RBankPhase(this.BankOperation, service.PhaseNumber);
                    this.BankOperation.BankPhases.Add(bankPhase);
                }
                // The in-memory operation moves to the new phase only after the service has run
                // without throwing.
                this.BankOperation.CurrentPhaseNumber = service.PhaseNumber;
                bResult = true;
            }
            return bResult;
        }


        /// <summary>
        /// Получить типизированное значение для параметра из значения
        /// </summary>
        /// <param name="val">Значение</param>
        /// <param name="type">Тип параметра операции</param>
        /// <returns>Типизированное значение</returns>
        internal static DataTypeWrapper GetDataTypeWrapper(Object val, TypeOfParameter type)
        {
            DataTypeWrapper result = null;
            // Null input is treated like an empty string, so both end in the untyped default
            // branch below.
            string valueStr = string.Empty;
            if (val != null)
                valueStr = val.ToString();
            // Any value whose ToString is non-empty is converted; the conversions below throw if
            // the text does not fit the target type.
            if (!string.IsNullOrEmpty(valueStr))
            {
                    switch (type)
                    {
                        case TypeOfParameter.String:
                            result = new StringWrapper(Convert.ToString(val));
                            break;
                        case TypeOfParameter.Number:
                            // Convert.ToDecimal parses strings with the current culture, so "2.5"
                            // gives 2.5 only where the decimal separator is a dot.
                            result = new NumberWrapper(Convert.ToDecimal(val));
                            break;
                        case TypeOfParameter.Bool:
                            // Any non-zero number is true: "1" or 5 give true, "0" gives false,
                            // and text such as "yes" throws a FormatException.
                            result = new BoolWrapper(Convert.ToDecimal(val) != 0);
                            break;
                        case TypeOfParameter.Date:
                            // The raw value, not its string form, is passed so DateWrapper can
                            // interpret it itself.
                            result = new DateWrapper(val);
                            break;
                        default:
                            // Unknown parameter types fall back to text so a value is never lost.
                            result = new StringWrapper(Convert.ToString(val));
                            break;
                    }
            }
            else
            {
                // Empty or null input yields a wrapper built by its parameterless constructor, one
                // per type, with String again as the fallback.
                switch (type)
                {
                    case TypeOfParameter.String: result = new StringWrapper(); break;
                    case TypeOfParameter.Number: result = new NumberWrapper(); break;
                    case TypeOfParameter.Bool: result = new BoolWrapper(); break;
                    case TypeOfParameter.Date: result = new DateWrapper(); break;
                    default: result = new StringWrapper(); break;
                }
            }
            return result;
        }
        /// <summary>
        /// Создать фазу банковской операции
        /// </summary>
        /// <param name="provider">Контекст выполнения операции</param>
        /// <param name="phaseNumber">Номер фазы банковской операции</param>
        internal RBankPhase CreateBankPhase1(IRSaveProvider provider,RBankOperation bankOp , Int32 phaseNumber)
        {
            return null;
        }

        /// <summary>
        /// Найти следующую фазу
        /// </summary>
        /// <param name="sourcesForClassesInPredicate">Пустой массив</param>
        /// <param name="provider">Контекст выполнения операции</param>
        /// <param name="startSearchPHID">Внутренний номер фазы, с которой начинать поиск следующей фазы</param>
        /// <returns>Искомая фаза или null, если фаза не найдена</returns>
        protected ITypicalPhaseInOperation FindNextPhaseForExecute(String[] sourcesForClassesInPredicate, IRSaveProvider provider, Int32 startSearchPHID)
        {
            // Engines built with the three-argument constructor have no operation and cannot
            // search.
            if (this.BankOperation == null)
                throw new InvalidOperationException();
            Int32 currentPhaseID;
            ITypicalOperation typicalOperation = this.BankOperation.TypicalOperation;
            ITypicalPhaseInOperation result = null;
            Boolean nativeSQL = false;
            // The flag starts true and is cleared only when a candidate phase has a non-empty
            // condition in a language other than NativeSQL and CSharp, for example FoxPro.
            nativeSQL = true;
            foreach (RTypicalPhaseInOperation phase in typicalOperation.TypicalPhasesInOperation)
            {
                // Only phases numbered above startSearchPHID count as candidates; earlier phases
                // never affect the choice of route.
                if (phase.IdInOperation > startSearchPHID)
                {
                    RTypicalPhaseInOperationCondition rule = phase.Condition;
                    if (!rule.IsEmpty && rule.Language != LanguagesOfScript.NativeSQL && rule.Language != LanguagesOfScript.CSharp)
                    {
                        nativeSQL = false;
                        break;
                    }
                }
            }//foreach (RTypicalPhaseInOperation phase in typicalOperation.TypicalPhasesInOperation)
            // Inside the Gupta host the whole search is handed to the host when the flag is
            // cleared; outside it, every condition is checked in process by the loop further down.
            if (GuptaInteropHelper.WorkInGupta && !nativeSQL)
            {
                Int64 id = Convert.ToInt64(this.BankOperation.ID);//конверт поможет если гупта передаст не corebigint
                String xml = "<?xml version=\"1.0\" encoding=\"windows-1251\"?>";                   
                // The request carries only the operation ID; startSearchPHID is not sent, so the
                // host decides the starting point on its own.
                xml += string.Format("\n<GetNextPhaseRq operation=\"{0}\"></GetNextPhaseRq>", id);
                REnvironment.Current.Protocol.PutDebugMessage(string.Format("Посылка запроса в RWS на поиск следующего этапа операции\n{0}", xml));
                Message m = new Message();
                m.Msg = 34359;
                // The message goes synchronously to the Gupta MDI window, and the host's answer
                // comes back in the message result.
                m.HWnd = GuptaInteropHelper.GuptaMDI;
                // The XML is copied to unmanaged memory as an ANSI string; the finally block frees
                // it even if SendMessage throws.
                m.LParam = Marshal.StringToHGlobalAnsi(xml);
                try
                {
                    NativeMethods.SendMessage(ref m);
                }
                finally
                {
                    Marshal.FreeHGlobal(m.LParam);
                }
                // The reply is a typical phase number: Int16.MaxValue (32767) signals a failed
                // condition and throws, a positive value selects that phase, and zero or a
                // negative value leaves the result null.
                currentPhaseID = m.Result.ToInt32();
                REnvironment.Current.Protocol.PutDebugMessage(string.Format("Получен ответ из RWS на поиск следующего этапа операции {0}. Номер этапа: {1}", id, currentPhaseID));
                if (currentPhaseID == Int16.MaxValue)
                    throw new RInvalidConditionExpressionException();
                if (currentPhaseID > 0)
                    result = typicalOperation.TypicalPhasesInOperation.Find(currentPhaseID);
            }
            else
            {
                // Candidates are taken in the collection's order and the first one that passes
                // wins, so the order of TypicalPhasesInOperation decides between several passing
                // phases.
                currentPhaseID = startSearchPHID;
                PredicateChecker predicateChecker = new PredicateChecker();
                foreach (RTypicalPhaseInOperation phase in typicalOperation.TypicalPhasesInOperation)
                {
                    if (phase.IdInOperation <= currentPhaseID)
                        continue;
                    RTypicalPhaseInOperationCondition rule = phase.Condition;
                    // A phase without a condition is taken at once without evaluating anything.
                    if ((rule.IsEmpty))
                    {
                        result = phase;
                        break;
                    }
                    else if (rule.Language == LanguagesOfScript.CSharp || rule.Language == LanguagesOfScript.FoxPro)
                    {
                        // FoxPro conditions go through the same C# checker as C# ones, evaluated
                        // against the engine's script state.
                        Boolean res = predicateChecker.GetCSharpResult(phase, this.ScriptState);
                        if (!res)
                            continue;
                        result = phase;
                        break;
                    }
                    else if (rule.Language == LanguagesOfScript.NativeSQL)
                    {
                        // NativeSQL conditions need the provider, so they run inside the caller's
                        // current transaction.
                        Boolean res = predicateChecker.GetPLSQLResult(phase, this.ScriptState, provider);
                        if (!res)
                            continue;
                        result = phase;
                        break;
                    }
                    else
                        throw new RConditionScriptLanguageException(rule.OriginalLanguage, ((IBDObjectReference)typicalOperation).ID, phase.IdInOperation);
                }//foreach (RTypicalPhaseInOperation phase in typicalOperation.TypicalPhasesInOperation)
            }
            return result;

        }

        /// <summary>
        /// Возобновить запущенную операцию
        /// </summary>
        internal void ResumeBankOperation()
        {
            // The provider comes from the shared pool and is disposed when the using block ends,
            // after the commit or rollback.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // The lock stops other code that locks the same provider from issuing commands
                // inside this transaction.
                lock (provider)
                {
                    // The transaction is opened without a script state, while the condition checks
                    // still use the engine's own ScriptState.
                    provider.BeginTransaction((IScriptState)null);
                    try
                    {
                        this.ResumeBankOperation(provider);
                        provider.Commit();
                    }
                    catch
                    {
                        // Any failure in refresh, phase creation or resume undoes all their
                        // database work; throw keeps the original exception and stack trace.
                        provider.Rollback();
                        throw;
                    }
                }
            }
        }


        /// <summary>
        /// Возобновить запущенную операцию
        /// </summary>
        internal void ResumeBankOperation(IRSaveProvider provider)
        {
            // The same InvalidOperationException guard as in the phase search, raised here before
            // any service runs.
            if (this.BankOperation == null)
                throw new InvalidOperationException();

            // Virtual operations skip the document count refresh and keep the
            // SingleOperationDocumentID and OpDocumentCount they already hold.
            if (!this.BankOperation.IsVirtual)
            {
                RRefreshOperationDocumentsCountService countService = new RRefreshOperationDocumentsCountService();
                countService.OperationID = this.BankOperation.ID;
                countService.OperationDocumentID = null;
                countService.OperationDocumentsCount = 0;
                countService.Execute(provider);
                // The refreshed document ID and count are stored on the operation because the
                // resume service below reads them from there.
                this.BankOperation.SingleOperationDocumentID = countService.OperationDocumentID;
                this.BankOperation.OpDocumentCount = Convert.ToInt32(countService.OperationDocumentsCount);
            }

            // Searching from 0 makes every phase with IdInOperation above 0 a candidate, so the
            // first phase whose condition passes becomes the operation's first phase.
            Boolean bCreatePhaseResult = this.CreateNextBankPhase(provider, 0);//создаем первую фазу
            // Without a qualifying phase the operation cannot continue, so the whole resume fails
            // and the wrapping overload rolls back.
            if (!bCreatePhaseResult)
                throw new RGeneralException("Не найдено ни одного этапа для операции");
            //возобновляем операцию
            ROperationResumeService service = new ROperationResumeService();
            service.OperationID = this.BankOperation.ID;
            service.OperationDocumentID = this.BankOperation.SingleOperationDocumentID;
            service.OperationDocumentsCount = this.BankOperation.OpDocumentCount;
            service.BankOperationMask = this.BankOperation.BankOperationMask;
            service.IsVirtual = this.BankOperation.IsVirtual ? 1 : 0;
            // The mask is sent in and read back, so whatever the service changes in it replaces
            // the in-memory value.
            service.Execute(provider);
            this.BankOperation.BankOperationMask = service.BankOperationMask;
            // The state is set to Works only after every service call has succeeded; the commit
            // in the caller still follows.
            this.BankOperation.State = BankOperationState.Works;
        }
    }////class ROperationEngineBase
}
