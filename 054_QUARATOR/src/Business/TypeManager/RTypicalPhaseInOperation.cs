/*
 * Represents one stage of a typical operation. It links a typical phase to the operation that owns
 * it and holds the stage's own settings: phase number, start condition, execution place, excluded
 * predecessor stages, parameter scripts, flag bits, thread counts and document-routing data. State
 * comes in either from a data record in VirtLoad or from an XML node in the constructor. It goes
 * out through insert, update or delete services, together with an "Info" XML text that
 * MakeAdditionalInfo builds and LoadInfoFromXML reads back. Most settings sit in the base object's
 * keyed field store behind private accessors, and the typical phase is fetched lazily; its change
 * events keep the phase ID and parameter list in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.LogFacility;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Reflection;
using QUARATOR.TRDocument;
using QUARATOR.TRDocument.Reverse;
using QUARATOR.BankTopology;
using RBusinessRole = QUARATOR.Business.BankTopology.RBusinessRole;
using System.Diagnostics;
using QUARATOR.Distribution.Service;
using QUARATOR.TypeManager;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.TRDocument.Packet.Operations;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// The debugger display evaluates TypicalPhase.ID and TypicalPhase.Name, so inspecting an
    /// object in the debugger runs the TypicalPhase getter and can fetch the phase if it is not
    /// loaded yet.
    /// </summary>
    [DebuggerDisplay("RTypicalPhaseInOperation "
       + @"Phase.ID => {TypicalPhase.ID} "
       + @"Phase.Name=> {TypicalPhase.Name}   ")]
    public class RTypicalPhaseInOperation : RBaseObject, ITypicalPhaseInOperation
    {
        #region Поля

        /// <summary>
        /// Номер фазы в операции
        /// </summary>
        private int m_idInOperation;
        /// <summary>
        /// Условие запуска
        /// </summary>
        private static readonly object KEY_STARTCONDITION = new object();
        /// <summary>
        /// Исполнять только после фазы с указанным номером в операции
        /// </summary>
        private static readonly object KEY_IDPHASEEXECUTIONPLACE = new object();
        /// <summary>
        /// Kept in the base object's field store under its own static key as a long and cast to int
        /// on read. The other private accessors below use the same scheme, and the public
        /// properties wrap them with CheckLoad and change notifications.
        /// </summary>
        private int m_idPhaseExecutionPlace
        {
            get { return (int)GetFieldLong(KEY_IDPHASEEXECUTIONPLACE); }
            set { SetFieldLong(KEY_IDPHASEEXECUTIONPLACE, value); }
        }

        /// <summary>
        /// Условие запуска
        /// </summary>
        private string m_phaseStartCondition
        {
            get { return GetField<string>(KEY_STARTCONDITION); }
            set { SetFieldString(KEY_STARTCONDITION, value); }
        }
        /// <summary>
        /// Описание этапа
        /// </summary>
        private static readonly object KEY_DESCRIPTION = new object();
        /// <summary>
        /// Шаблон коментария
        /// </summary>
        private static readonly object KEY_COMMENTTEMPLATE = new object();
        /// <summary>
        /// Описание этапа
        /// </summary>
        private string m_descriptionPhInOp
        {
            get { return GetField<string>(KEY_DESCRIPTION); }
            set { SetFieldString(KEY_DESCRIPTION, value); }
        }
        /// <summary>
        /// Шаблон коментария
        /// </summary>
        private string m_commentTemplate
        {
            get { return GetField<string>(KEY_COMMENTTEMPLATE); }
            set { SetFieldString(KEY_COMMENTTEMPLATE, value); }
        }
        /// <summary>
        /// Признак включенного логирования этапа
        /// </summary>
        private static readonly object KEY_ISLOGGINGENABLED = new object();
        /// <summary>
        /// Признак включенного логирования этапа
        /// </summary>
        private bool m_isLoggingEnabled
        {
            get { return GetFieldBool(KEY_ISLOGGINGENABLED); }
            set { SetFieldBool(KEY_ISLOGGINGENABLED, value); }
        }
        /// <summary>
        /// Параметры выполнения этапа выполняемой операции
        /// </summary>
        private static readonly object KEY_EXECUTIONPHASEPARAMETERS = new object();
        /// <summary>
        /// Параметры выполнения этапа выполняемой операции
        /// </summary>
        private List<ITypicalPhaseParameterInOperation> m_ExecutionPhaseParameters
        {
            get { return GetField<List<ITypicalPhaseParameterInOperation>>(KEY_EXECUTIONPHASEPARAMETERS); }
            set { SetField(KEY_EXECUTIONPHASEPARAMETERS, value); }
        }

        /// <summary>
        /// Запрещать выполнение фазы после указанных фаз
        /// </summary>
        private static readonly object KEY_EXCLUDEEXECUTEPLACES = new object();

        /// <summary>
        /// Запрещать выполнение фазы после указанных фаз
        /// </summary>
        private List<int> m_ExcludeExecutePlaces
        {
            get { return GetField<List<int>>(KEY_EXCLUDEEXECUTEPLACES); }
            set { SetField(KEY_EXCLUDEEXECUTEPLACES, value); }
        }

        /// <summary>
        /// Параметры выполнения этапа (строка)
        /// </summary>
        private static readonly object KEY_PARAMETERSLIST = new object();
        /// <summary>
        /// Параметры выполнения этапа (строка)
        /// </summary>
        private string m_ParametersList
        {
            get { return GetField<string>(KEY_PARAMETERSLIST); }
            set { SetFieldString(KEY_PARAMETERSLIST, value); }
        }

        /// <summary>
        /// Флаги
        /// </summary>
        private RTypicalPhaseInOperation.TypicalPhaseInOperationFlags m_Flags;
        /// <summary>
        /// Условие запуска
        /// </summary>
        private static readonly object KEY_CONDITION = new object();
        /// <summary>
        /// Условие запуска
        /// </summary>
        private RTypicalPhaseInOperationCondition m_Condition
        {
            get { return GetField<RTypicalPhaseInOperationCondition>(KEY_CONDITION); }
            set { SetField(KEY_CONDITION, value); }
        }
        /// <summary>
        /// Указывает кол-во потоков при параллельном выполнении этапа
        /// </summary>
        private static readonly object KEY_THREADS = new object();
        /// <summary>
        /// Указывает кол-во потоков при откате
        /// </summary>
        private static readonly object KEY_ROLLBACKTHREADS = new object();
        private int m_nThreads
        {
            get { return (int)GetFieldLong(KEY_THREADS); }
            set { SetFieldLong(KEY_THREADS, value); }
        }
        /// <summary>
        /// Указывает кол-во потоков при откате (потоки которые выполняют отменяющие запросы при откате)
        /// </summary>
        private int m_nRollbackThreads
        {
            get { return (int)GetFieldLong(KEY_ROLLBACKTHREADS); }
            set { SetFieldLong(KEY_ROLLBACKTHREADS, value); }
        }
        /// <summary>
        /// Значение роли бизнес-процесса в маршруте
        /// </summary>
        private static readonly object KEY_BUSINESSROLEID = new object();
        /// <summary>
        /// Значение роли бизнес-процесса в маршруте
        /// </summary>
        private int m_BusinessRoleID
        {
            get { return (int)GetFieldLong(KEY_BUSINESSROLEID); }
            set { SetFieldLong(KEY_BUSINESSROLEID, value); }
        }
        /// <summary>
        /// Типовая фаза
        /// </summary>
        private RTypicalPhase m_TypicalPhase;
        /// <summary>
        /// Типовая Операция
        /// </summary>
        private RTypicalOperation m_TypicalOperation;
        /// <summary>
        /// Идентификатор типовой фазы
        /// </summary>
        private long m_TypicalPhaseID;
        /// <summary>
        /// Источник маршрутизируемого документа
        /// </summary>
        private static readonly object KEY_ROUTINGDOCUMENTSOURCE = new object();
        /// <summary>
        /// Источник маршрутизируемого документа
        /// </summary>
        private RRoutingDocumentSource m_RoutingDocumentSource
        {
            // The enum travels through the long field store as its integer value, so reading it
            // casts long to int and then to RRoutingDocumentSource, and writing casts it back to
            // int.
            get { return (RRoutingDocumentSource)(int)GetFieldLong(KEY_ROUTINGDOCUMENTSOURCE); }
            set { SetFieldLong(KEY_ROUTINGDOCUMENTSOURCE, (int)value); }
        }
        /// <summary>
        /// Тип исходного документа. Ссылка на тип
        /// </summary>
        private static readonly object KEY_ROUTINGDOCUMENTTYPEID = new object();
        /// <summary>
        /// Тип исходного документа. Ссылка на тип
        /// </summary>
        private long m_RoutingDocumentTypeID
        {
            get { return (int)GetFieldLong(KEY_ROUTINGDOCUMENTTYPEID); }
            set { SetFieldLong(KEY_ROUTINGDOCUMENTTYPEID, value); }
        }
        /// <summary>
        /// Обработчик ошибки маршрутизации. Идентификатор типовой операции вызываемой для разбора причины ошибки
        /// </summary>
        private static readonly object KEY_ROUTINGDOCUMENTERRORHANDLERID = new object();
        /// <summary>
        /// Обработчик ошибки маршрутизации. Идентификатор типовой операции вызываемой для разбора причины ошибки
        /// </summary>
        private long m_RoutingDocumentErrorHandlerID
        {
            get { return (int)GetFieldLong(KEY_ROUTINGDOCUMENTERRORHANDLERID); }
            set { SetFieldLong(KEY_ROUTINGDOCUMENTERRORHANDLERID, value); }
        }

        /// <summary>
        /// Режим закрытия длительной процедуры
        /// </summary>
        private static readonly object KEY_LONGPROCEDURECLOSINGMODE = new object();

        LongProcedureCloseMode m_LongProcedureClosingMode
        {
            // Same integer round trip for LongProcedureCloseMode. This raw value is only exposed
            // by the public property while long-procedure mode is on; otherwise Close is reported.
            get { return (LongProcedureCloseMode)GetFieldLong(KEY_LONGPROCEDURECLOSINGMODE); }
            set { SetFieldLong(KEY_LONGPROCEDURECLOSINGMODE, (int)value); }
        }
        #endregion
        #region Конструкторы
        /// <summary>
        /// Конструктор верхнего уровня, позволяющий получить доступ к полям объекта разработчикам драйверов
        /// </summary>
        /// <param name="typicalOperation">Типовая операция в которую входит фаза этапа этой операции</param>
        /// <param name="editMode">В каком режиме создавать объект</param>
        public RTypicalPhaseInOperation(RTypicalOperation typicalOperation, bool editMode)
            : base((editMode) ? ObjectUsingMode.Edit : ObjectUsingMode.Read)
        {
            // The owning operation is stored first because IsNew, IsDeleted and TypicalOperationID
            // all read through it.
            m_TypicalOperation = typicalOperation;
            // Starting with an empty start condition also clears any cached Condition object, and
            // GetCondition later turns the empty text into "@".
            PhaseStartCondition = string.Empty;
        }
        /// <summary>
        /// Конструктор верхнего уровня, позволяющий получить доступ к полям объекта разработчикам драйверов
        /// </summary>
        /// <param name="typicalOperation">Типовая операция в которую входит фаза этапа этой операции</param>
        /// <param name="xml">Xml узел, из которого будет загружен этот объект</param>
        /// <param name="isNew">New статус</param>
        public RTypicalPhaseInOperation(RTypicalOperation typicalOperation,
                                        XmlNode xml,
                                        bool isNew)
            : this(typicalOperation, true)
        {
            // The XML constructor always builds the object in edit mode through the first
            // constructor, then replaces the New status with the value passed in.
            New = isNew;
            //Описание общих параметров фазы
            IdInOperation = Convert.ToInt32(xml.Attributes["PhaseID"].Value);
            // PhaseID, TypicalPhaseID, LogFlag and Flags are read as attributes, and
            // PhaseStartCondition, PhaseOperName and CommentTemplate as child nodes with no null
            // check. If any of these is absent, the lookup yields null and the following .Value or
            // .InnerText throws.
            TypicalPhaseID = Convert.ToInt64(xml.Attributes["TypicalPhaseID"].Value);
            PhaseStartCondition = xml.SelectSingleNode("PhaseStartCondition").InnerText;
            DescriptionPhaseInOperation = xml.SelectSingleNode("PhaseOperName").InnerText;
            CommentTemplate = xml.SelectSingleNode("CommentTemplate").InnerText;
            // The execution place is optional. When present, its setter runs after IdInOperation
            // is known, and a positive value empties the exclusion list. Exclusions read from Info
            // at the end of the constructor are added afterwards, so they survive this step.
            if (xml.Attributes["IdPhaseExecutionPlace"] != null)
            {
                IdPhaseExecutionPlace = Convert.ToInt32(xml.Attributes["IdPhaseExecutionPlace"].Value);
            }
            //Описываем некоторые флаги и параметры этапа
            int iLog = Convert.ToInt32(xml.Attributes["LogFlag"].Value);
            // Any nonzero LogFlag turns logging on, so "2" gives true just as "1" does.
            IsLoggingEnabled = (iLog == 0) ? false : true;
            XmlNode toDelete;
            //Параметры
            XmlNode node = xml.SelectSingleNode("PhaseParam");
            if (node != null && node.InnerText != null)
            {
                // Each '¤' becomes the character with code 24, which is the separator
                // GetExecutionPhaseParameters splits on. Assigning StrExecutionPhaseParameters
                // also drops any cached parameter list.
                string strParam = node.InnerText.Replace('¤', Convert.ToChar(24));   //Заменяем устаревший символ-разделитель "¤" на правильный
                StrExecutionPhaseParameters = strParam;
            }
            // The integer attribute is cast straight to the flags enum with no masking, so bits
            // without a named member are kept and saved back unchanged.
            Flags = (TypicalPhaseInOperationFlags)Convert.ToInt32(xml.Attributes["Flags"].Value);
            toDelete = xml.SelectSingleNode("Info");

            if (toDelete != null)
            {
                // The OuterXml of the Info node starts with "<", so LoadInfoFromXML takes its XML
                // branch and reads exclusions, closing mode, thread counts and routing data from
                // it.
                LoadInfoFromXML(toDelete.OuterXml);
            }
            
        }
        #endregion
        #region Переопределенные методы RBaseObject

        /// <summary>
        /// Производит инициализацию.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            _IsLoad = true;
            // The exclusion list must exist before any loader runs. LoadInfoFromXML adds to it
            // directly, and setPhaseExecPlace and the execution-place setter read its Count.
            m_ExcludeExecutePlaces = new List<int>();
        }

        /// <summary>
        /// Проверка существования типовой фазы.
        /// </summary>
        /// <value></value>
        public bool ExistTypicalPhase
        {
            get
            {
                // Reading TypicalPhase fetches the phase by TypicalPhaseID on first use. The
                // result is true unless that phase is marked invalid.
                return !(TypicalPhase as RTypicalPhase).IsInvalid;
            }
        }

        /// <summary>
        /// Типовая операция в которую входит фаза
        /// </summary>
        public ITypicalOperation TypicalOperation
        {
            get { return m_TypicalOperation; }
        }

        /// <summary>
        /// Устанавливает типовую операцию
        /// </summary>
        /// <param name="typicalOperation"></param>
        public void SetTypicalOperation(ITypicalOperation typicalOperation)
        {
            // The argument is cast with "as", so an object that is not an RTypicalOperation leaves
            // the stored operation null.
            m_TypicalOperation = typicalOperation as RTypicalOperation;
        }

#region ITypicalPhaseInOperation Members

        private RTypicalPhaseInOperationCondition GetCondition()
        {
            RTypicalPhaseInOperationCondition lCondition = m_Condition;

            if (lCondition == null)
            {
                bool hasCondition = true;
                string condition = this.PhaseStartCondition;
                if (!String.IsNullOrEmpty(condition))
                    hasCondition = !(condition[0] == '@');
                if (hasCondition)
                    condition = "@" + condition;
                lCondition = new RTypicalPhaseInOperationCondition(this, condition);
                m_Condition = lCondition;
            }
            return lCondition;
        }
        /// <summary>
        /// Условие запуска
        /// </summary>
        /// <value>The condition.</value>
        public RTypicalPhaseInOperationCondition Condition
        {
            get
            {
                return GetCondition();
            }
        }
        /// <summary>
        /// Параметры выполнения этапа выполняемой операции
        /// </summary>
        ///<value>Задаются значения для параметров выполнения этапов типовой операции. </value>
        private List<ITypicalPhaseParameterInOperation> GetExecutionPhaseParameters()
        {
            // The cached list is read once into a local. The list is built under SyncObject only
            // when none is cached and the typical phase is valid. When the phase is invalid and
            // nothing is cached, the method returns null.
            List<ITypicalPhaseParameterInOperation> executionPhaseParameters = m_ExecutionPhaseParameters;
            if (executionPhaseParameters == null && ExistTypicalPhase)
            {
                lock (this.SyncObject)
                {
                    executionPhaseParameters = m_ExecutionPhaseParameters;
                    // После захвата блокировки, выполняем проверку на null еще раз, 
                    // так как могло случится так, что другой поток уже выполнил вычисление 
                    if (executionPhaseParameters == null)
                    {
                        // Makes one entry for each parameter of the typical phase, in the phase's
                        // order. Each entry starts with an empty execution script.
                        executionPhaseParameters = new List<ITypicalPhaseParameterInOperation>();
                        if (TypicalPhase.PhaseParameters != null)
                        {
                            foreach (ITypicalPhaseParameter parameter in TypicalPhase.PhaseParameters)
                            {
                                RTypicalPhaseParameterInOperation phParameter = new RTypicalPhaseParameterInOperation(this, parameter);
                                phParameter.ExecutionScript = string.Empty;
                                executionPhaseParameters.Add(phParameter);
                            }
                        }
                        // Stored scripts are matched to parameters by position. With three phase
                        // parameters and a string holding "a", separator, "b", the scripts become
                        // "a", "b" and empty. Scripts beyond the parameter count are dropped.
                        if (!string.IsNullOrEmpty(StrExecutionPhaseParameters))
                        {
                            char ch = Convert.ToChar(24);
                            string[] arr = StrExecutionPhaseParameters.Split(new char[] { ch });
                            for (int i = 0; i < Math.Min(executionPhaseParameters.Count, arr.Length); i++)
                            {
                                string s = arr[i];
                                RTypicalPhaseParameterInOperation phaseParameter = (RTypicalPhaseParameterInOperation)executionPhaseParameters[i];
                                phaseParameter.ExecutionScript = s;
                            }
                        }
                        // The list is stored only once it is complete. StrExecutionPhaseParameters
                        // and TypicalPhase_PropertyChanged test this field to decide whether to
                        // serialize from the list or use the raw string.
                        m_ExecutionPhaseParameters = executionPhaseParameters;
                    }
                }
            }
            return executionPhaseParameters;
        }
        /// <summary>
        /// Параметры инициализации этапа операции
        /// </summary>
        public IList<ITypicalPhaseParameterInOperation> ExecutionPhaseParameters
        {
            // Returns the cached list itself, so changes to an entry's ExecutionScript are picked
            // up when StrExecutionPhaseParameters is next read, for example during save.
            get { return GetExecutionPhaseParameters(); }
        }

        /// <summary>
        /// Номер фазы в таб операции
        /// </summary>
        /// <value>The id of the phase.</value>
        [RSavedProperty("T13PHID")]
        public int IdInOperation
        {
            get { CheckLoad(); return m_idInOperation; }
            set
            {
                // Only a real change re-checks the execution place and exclusions and raises the
                // notification. Assigning the current number does nothing.
                if (m_idInOperation != value)
                {
                    m_idInOperation = value;
                    setPhaseExecPlace();
                    NotifyPropertyChanged(() => IdInOperation);
                }
            }
        }

        /// <summary>
        /// Keeps the rule that a stage can only wait for, or exclude, stages with a lower number.
        /// With IdInOperation 3, an execution place of 4 becomes 0 and exclusions {1, 3, 5} shrink
        /// to {1}. The loop walks a copy so removing items from the live list does not shift the
        /// indexes being visited.
        /// </summary>
        private void setPhaseExecPlace()
        {
            if (IdPhaseExecutionPlace >= IdInOperation)
            {
                // The reset goes through the property setter, so the value 0 also runs that
                // setter's switch and raises its notification.
                IdPhaseExecutionPlace = 0;
            }
            if (ExcludeExecutePlaces.Count > 0)
            {
                List<int> lstExcludes = new List<int>(ExcludeExecutePlaces);
                for (int i = 0; i < lstExcludes.Count; i++)
                {
                    if (lstExcludes[i] >= IdInOperation)
                    {
                        ExcludeExecutePlaces.Remove(lstExcludes[i]);
                    }
                }
            }
        }

        /// <summary>
        /// ID типовой операции
        /// </summary>
        /// <value>The id of the phase.</value>
        [RSavedProperty("T13OPTP")]
        public decimal TypicalOperationID
        {
            // Not stored on the stage; it is read from the owning operation on each access, so it
            // always follows that operation's ID.
            get { return TypicalOperation.ID; }
        }
        /// <summary>
        /// Условия запуска фазы
        /// </summary>
        /// <value>The phase start condition.</value>
        [RSavedProperty("T13PHSC")]
        public string PhaseStartCondition
        {
            get { CheckLoad(); return m_phaseStartCondition; }
            set
            {
                m_phaseStartCondition = value;
                // Clearing the cached condition makes the next Condition read rebuild it from the
                // new text. For the same reason Condition is notified along with
                // PhaseStartCondition.
                m_Condition = null;
                NotifyPropertyChanged(() => PhaseStartCondition);
                NotifyPropertyChanged(() => Condition);
            }

        }
        /// <summary>
        /// Описание фазы в операции
        /// </summary>
        [RSavedProperty("T13PHOM")]
        public string DescriptionPhaseInOperation
        {
            get
            {
                CheckLoad();
                return m_descriptionPhInOp;
            }

            set
            {
                // Null is stored as an empty string here. CommentTemplate, by contrast, keeps null
                // as given.
                m_descriptionPhInOp = (value != null) ? value : string.Empty;
                NotifyPropertyChanged(() => DescriptionPhaseInOperation);
            }
        }
        /// <summary>
        /// Шаблон коментария
        /// </summary>
        [RSavedProperty("T13COMM")]
        public string CommentTemplate
        {
            get
            {
                CheckLoad();
                return m_commentTemplate;
            }
            set
            {
                m_commentTemplate = value;
                NotifyPropertyChanged(() => CommentTemplate);
            }
        }
        /// <summary>
        /// Исполнять только после фазы с указанным номером в операции 
        /// </summary>
        [RSavedProperty("T13PHCN")]
        public int IdPhaseExecutionPlace
        {
            get
            {
                CheckLoad();
                return m_idPhaseExecutionPlace;
            }
            set
            {
                // A positive value names a specific earlier stage and empties the exclusion list.
                // Among zero and negative values, only PreviousPhaseExecutedUser and
                // OperationStartedUser empty it; other values leave it alone. This setter does not
                // compare the value with IdInOperation; setPhaseExecPlace does that.
                m_idPhaseExecutionPlace = value;
                if (m_idPhaseExecutionPlace <= 0)
                {
                    switch ((TypicalPhaseInOperationExecutionPlaces)m_idPhaseExecutionPlace)
                    {
                        case TypicalPhaseInOperationExecutionPlaces.PreviousPhaseExecutedUser:
                        case TypicalPhaseInOperationExecutionPlaces.OperationStartedUser:
                            ExcludeExecutePlaces.Clear();
                            break;
                    }
                }
                else
                {
                    ExcludeExecutePlaces.Clear();
                }
                NotifyPropertyChanged(() => IdPhaseExecutionPlace);
            }
        }
        /// <summary>
        /// Запрещать выполнение фазы после указанных фаз
        /// </summary>
        public ICollection<int> ExcludeExecutePlaces
        {
            get
            {
                CheckLoad();
                // Returns the live list. Callers add or remove exclusions directly, and no change
                // notification is raised for that.
                return m_ExcludeExecutePlaces;
            }
        }
        /// <summary>
        /// Список фаз, после которых запрещено выполнение, в виде строки
        /// </summary>
        [RSavedProperty("ExecutePlaces")]
        private string ExcludeExecutePlacesSerialized
        {
            get
            {
                // Joins the items with ';' in their current order, so {2, 5} gives "2;5". An empty
                // or missing list yields null rather than an empty string. MakeAdditionalInfo
                // sorts the list before using this.
                string s = null;
                ICollection<int> coll = ExcludeExecutePlaces;
                if (coll != null && coll.Count > 0)
                {
                    StringBuilder builder = new StringBuilder();
                    foreach (int item in coll)
                    {
                        if (builder.Length > 0)
                        {
                            builder.Append(';');
                        }
                        builder.Append(item);

                    }
                    s = builder.ToString();
                }
                return s;
            }
        }
        /// <summary>
        /// Количество потоков.
        /// Указывает кол-во потоков для параллельного выполнения этапа
        /// </summary>
        /// <value>The threads count.</value>
        [RSavedProperty("ThreadsCount")]
        public int ThreadsCount
        {
            get
            {
                CheckLoad();
                return m_nThreads;
            }
            set
            {
                // There is no range check. MakeAdditionalInfo writes the count only when parallel
                // mode is on and the count is positive, so zero or negative values are not
                // persisted.
                m_nThreads = value;
                NotifyPropertyChanged(() => ThreadsCount);
            }
        }
        /// <summary>
        /// Количество потоков.
        /// Указывает кол-во потоков при откате 
        /// </summary>
        /// <value>The threads count at rollback.</value>
        [RSavedProperty("RollbackThreadsCount")]
        public int RollbackThreadsCount
        {
            get
            {
                CheckLoad();
                return m_nRollbackThreads;
            }
            set
            {
                // Same rule as ThreadsCount: the value is written to Info only when rollback
                // parallel mode is on and the count is positive.
                m_nRollbackThreads = value;
                NotifyPropertyChanged(() => RollbackThreadsCount);
            }
        }

        /// <summary>
        /// Accepts either an "Info" XML document or, when the text does not start with "&lt;", a
        /// bare ';'-separated exclusion list. Values are written straight into the fields. Only
        /// LongProcedureClosingMode goes through its property and so raises a notification.
        /// </summary>
        private void LoadInfoFromXML(string additionalInfo)
        {
            if (!string.IsNullOrWhiteSpace(additionalInfo))
            {
                if (additionalInfo.StartsWith("<"))
                {
                    XmlDocument xDoc = new XmlDocument();
                    // With the resolver set to null, external references inside the text are not
                    // fetched while it is parsed.
                    xDoc.XmlResolver = null;
                    xDoc.LoadXml(additionalInfo);
                    XmlElement info = xDoc.DocumentElement;
                    XmlNode toDelete = info.SelectSingleNode(".//ExcludeExecutePlaces");
                    // From here on additionalInfo holds only the ExcludeExecutePlaces text, or
                    // null, so the list parsing at the end serves both input formats.
                    additionalInfo = null;
                    if (toDelete != null)
                    {
                        additionalInfo = toDelete.InnerText;
                    }
                    toDelete = info.SelectSingleNode(".//LongProcedureClosingMode");
                    if (toDelete != null)
                    {
                        // int.Parse throws on non-numeric text here and for the thread counts. The
                        // exclusion parsing below skips bad items instead.
                        LongProcedureClosingMode = (LongProcedureCloseMode)int.Parse(toDelete.InnerText);
                    }
                    toDelete = info.SelectSingleNode(".//Parallel/ThreadsCount");
                    if (toDelete != null)
                    {
                        m_nThreads = int.Parse(toDelete.InnerText);
                    }
                    toDelete = info.SelectSingleNode(".//Parallel/RollbackThreadsCount");
                    if (toDelete != null)
                    {
                        m_nRollbackThreads = int.Parse(toDelete.InnerText);
                    }
                    XmlNode documentRouting = info.SelectSingleNode(".//DocumentRouting");
                    if (documentRouting != null)
                    {
                        toDelete = documentRouting.SelectSingleNode("BusinessRoleID");
                        if (toDelete != null)
                        {
                            m_BusinessRoleID = int.Parse(toDelete.InnerText);
                            // Routing details are read only for a nonzero role ID. With role 0, a
                            // stored error handler, source or type in the XML is ignored, and the
                            // fields keep their previous values.
                            if(m_BusinessRoleID!=0)
                            {
                                toDelete = documentRouting.SelectSingleNode("RoutingDocumentErrorHandler");
                                if (toDelete != null)
                                {
                                    m_RoutingDocumentErrorHandlerID = long.Parse(toDelete.InnerText);
                                }
                                toDelete = documentRouting.SelectSingleNode("RoutingDocumentSource");
                                if (toDelete != null)
                                {
                                    m_RoutingDocumentSource = (RRoutingDocumentSource)int.Parse(toDelete.InnerText);
                                }
                                toDelete = documentRouting.SelectSingleNode("RoutingDocumentType");
                                if (toDelete != null)
                                {
                                    m_RoutingDocumentTypeID = long.Parse(toDelete.InnerText);
                                }
                            }
                        }
                    }
                }
                if (!string.IsNullOrWhiteSpace(additionalInfo))
                {
                    // Items are appended to the existing list; it is not cleared and duplicates
                    // are not removed. The text "1;x;4" adds 1 and 4 and skips "x".
                    string[] arr = additionalInfo.Split(new char[] { ';' });
                    foreach (string s in arr)
                    {
                        if (!string.IsNullOrWhiteSpace(s))
                        {
                            int iExec = 0;
                            if (Int32.TryParse(s, out iExec))
                            {
                                m_ExcludeExecutePlaces.Add(iExec);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Определяет был ли удален объект.
        /// </summary>
        /// <returns>Значение <c>true</c>, если объект был удален, иначе <c>false</c>.
        /// </returns>
        protected override bool IsDeleted()
        {
            // A stage also counts as deleted when its owning operation is deleted, even if the
            // stage itself is not marked.
            return base.IsDeleted() || TypicalOperation.Deleted;
        }
        /// <summary>
        /// Определяет, является ли объект новым.
        /// </summary>
        /// <returns>Значение <c>true</c>, если объект является новым, иначе <c>false</c>.
        /// </returns>
        protected override bool IsNew()
        {
            // Likewise, a stage counts as new whenever its owning operation is new.
            return base.IsNew() || TypicalOperation.New;
        }
        /// <summary>
        /// Определяет, был ли изменен объект.
        /// </summary>
        /// <returns>Значение <c>true</c>, если объект был изменен, иначе <c>false</c>.
        /// </returns>
        protected override bool IsChanged()
        {
            // The XML string returned here is not kept. The call still sorts the exclusion list in
            // place and reads the flag-based properties, which loads the typical phase if it is
            // not loaded yet, before the base check runs.
            MakeAdditionalInfo();
            return base.IsChanged();
        }

        public override bool NeedToSave
        {
            get
            {
                // A stage also needs saving when its linked typical phase does, so unsaved edits
                // to the phase make the stage dirty as well.
                bool result = base.NeedToSave;
                if (!result && m_TypicalPhase != null)
                    result = m_TypicalPhase.NeedToSave;
                return result;
            }
        }


        public override bool IsObjectNeedToSave
        {
            get
            {
                // Only the object's own state counts here. Unlike NeedToSave, the linked phase is
                // not consulted.
                bool result = base.IsObjectNeedToSave;
                return (result);
            }
        }


        /// <summary>
        /// Builds the "Info" document that LoadInfoFromXML reads back. It can hold
        /// ExcludeExecutePlaces as text, LongProcedureClosingMode as an integer, a Parallel element
        /// with thread counts, and DocumentRouting. Each part is added only when it applies. Null
        /// is returned when none applies, e.g. no exclusions, no long-procedure mode, no positive
        /// counts in an active mode, and role None.
        /// </summary>
        private string MakeAdditionalInfo()
        {
            string additionalInfo = null;
            XmlDocument xml = new XmlDocument();
            XmlElement info = xml.CreateElement("Info");
            xml.AppendChild(info);
            if (m_ExcludeExecutePlaces != null && m_ExcludeExecutePlaces.Count > 0)
            {
                // Sorting changes the live list, so after a save or a change check the exclusions
                // come back in ascending order.
                m_ExcludeExecutePlaces.Sort();
                XmlElement exc = xml.CreateElement("ExcludeExecutePlaces");
                XmlText excNode = xml.CreateTextNode(ExcludeExecutePlacesSerialized);
                exc.AppendChild(excNode);
                info.AppendChild(exc);
            }
            if (IsLongProcedureMode)
            {
                XmlElement lmodeElement = xml.CreateElement("LongProcedureClosingMode");
                XmlText lmode = xml.CreateTextNode(((int)LongProcedureClosingMode).ToString());
                lmodeElement.AppendChild(lmode);
                info.AppendChild(lmodeElement);
            }
            // The Parallel element is written when either count applies, and inside it each count
            // appears only if its own mode is on and the count is positive. Parallel mode with 4
            // threads and rollback parallel off gives a single ThreadsCount of 4.
            if ((IsParallelMode && ThreadsCount > 0) ||
                (IsRollbackParallelMode && RollbackThreadsCount > 0))
            {
                XmlElement parallelElement = xml.CreateElement("Parallel");
                if (IsParallelMode && ThreadsCount > 0)
                {
                    XmlElement threadElement = xml.CreateElement("ThreadsCount");
                    parallelElement.AppendChild(threadElement);
                    XmlText threadValue = xml.CreateTextNode(ThreadsCount.ToString());
                    threadElement.AppendChild(threadValue);
                }
                if(IsRollbackParallelMode && RollbackThreadsCount>0)
                {
                    XmlElement threadElement = xml.CreateElement("RollbackThreadsCount");
                    parallelElement.AppendChild(threadElement);
                    XmlText threadValue = xml.CreateTextNode(RollbackThreadsCount.ToString());
                    threadElement.AppendChild(threadValue);
                }
                info.AppendChild(parallelElement);
            }
            // Routing is written whenever the role is not None, which includes undefined role IDs
            // that BusinessRole reports as UserDefined. RoutingDocumentSource is always written in
            // this branch, using the getter that reports ExecutionResult in place of None.
            if (BusinessRole != RBusinessRole.None)
            {
                XmlElement documentRouting = xml.CreateElement("DocumentRouting");
                XmlElement businessNode = xml.CreateElement("BusinessRoleID");
                documentRouting.AppendChild(businessNode);
                XmlText businessValue = xml.CreateTextNode(BusinessRoleID.ToString());
                businessNode.AppendChild(businessValue);
                    if (RoutingDocumentErrorHandler != null)
                    {
                        businessNode = xml.CreateElement("RoutingDocumentErrorHandler");
                        documentRouting.AppendChild(businessNode);
                        // The handler ID is written through Convert.ToInt32, and LoadInfoFromXML
                        // reads it back with long.Parse.
                        businessValue = xml.CreateTextNode(Convert.ToInt32(RoutingDocumentErrorHandler.ID).ToString());
                        businessNode.AppendChild(businessValue);
                    }
                    businessNode = xml.CreateElement("RoutingDocumentSource");
                    documentRouting.AppendChild(businessNode);
                    businessValue = xml.CreateTextNode(Convert.ToString((int)RoutingDocumentSource));
                    businessNode.AppendChild(businessValue);
                    if (RoutingDocumentType != null)
                    {
                        businessNode = xml.CreateElement("RoutingDocumentType");
                        documentRouting.AppendChild(businessNode);
                        businessValue = xml.CreateTextNode(Convert.ToInt32(RoutingDocumentType.ID).ToString());
                        businessNode.AppendChild(businessValue);
                    }
                info.AppendChild(documentRouting);
            }
            if (info.HasChildNodes)
            {
                using (StringWriter writer = new StringWriter())
                {
                    // Saving to a StringWriter puts an XML declaration first, so the text starts
                    // with "<" and LoadInfoFromXML takes its XML branch.
                    xml.Save(writer);
                    additionalInfo = writer.ToString();
                }
            }
            return additionalInfo;
        }

        /// <summary>
        /// Параметры выполнения этапа. 
        /// </summary>
        /// <value>The STR execution phase parameters.</value>
        [RSavedProperty("T13PHPM")]
        protected string StrExecutionPhaseParameters
        {
            get
            {
                // Once the parameter list is built and the phase is valid, the string is rebuilt
                // from the list, so edited scripts are what gets saved. Otherwise the stored raw
                // text is returned, with null turned into an empty string.
                CheckLoad();
                var param =
                    m_ExecutionPhaseParameters != null && ExistTypicalPhase
                    ? GetExecutionPhaseParametersString()
                    : m_ParametersList;
                return param ?? string.Empty;
            }
            set
            {
                // The two older spellings "~¤~" and "~?~" are each replaced by the single
                // character with code 24. Any other text, including null, is stored as given.
                if (value != null && (value.Contains(@"~¤~") || value.Contains(@"~?~")))
                {
                    m_ParametersList = value
                        .Replace(@"~¤~", Convert.ToChar(24).ToString())
                        .Replace(@"~?~", Convert.ToChar(24).ToString());
                }
                else
                    m_ParametersList = value;
                // Clearing the cache makes the next ExecutionPhaseParameters read rebuild the list
                // from this string.
                m_ExecutionPhaseParameters = null;
                NotifyPropertyChanged(() => ExecutionPhaseParameters);
            }
        }

        /// <summary>
        /// Joins each entry's script with the code-24 separator and adds none after the last one.
        /// Three scripts "a", "" and "c" give "a", separator, separator, "c", and an empty list
        /// gives an empty string. The cached list must exist; both callers check for that first.
        /// </summary>
        private string GetExecutionPhaseParametersString()
        {
            char ch = Convert.ToChar(24);      //Заполним симвоол разделитель.
            StringBuilder s = new StringBuilder();
            for (int i = 0; i < m_ExecutionPhaseParameters.Count; i++)
            {
                ITypicalPhaseParameterInOperation phaseParameter = m_ExecutionPhaseParameters[i];
                s.Append(phaseParameter.ExecutionScript);

                if (i < m_ExecutionPhaseParameters.Count - 1)
                    s.Append(ch);
            }

            return s.ToString();
        }
        /// <summary>
        /// Параметры выполнения этапа.
        /// </summary>
        /// <value>The flags.</value>
        [RSavedProperty("T13FLAG")]
        public TypicalPhaseInOperationFlags Flags
        {
            get
            {
                CheckLoad();
                return m_Flags;
            }
            // Only code in the same assembly writes flags directly. The flag properties below and
            // RollbackUserLevel assign through this setter, so every bit change raises the Flags
            // notification.
            internal set
            {
                m_Flags = value;
                NotifyPropertyChanged(() => Flags);
            }

        }
        /// <summary>
        /// Признак включенного логирования этапа
        /// </summary>
        [RSavedProperty("T13LOGF")]
        public bool IsLoggingEnabled
        {
            get
            {
                CheckLoad();
                return m_isLoggingEnabled;
            }

            set
            {
                m_isLoggingEnabled = value;
                NotifyPropertyChanged(() => IsLoggingEnabled);
            }
        }
        /// <summary>
        /// Типовая фаза, которая указана
        /// </summary>
        [RSavedProperty("T13PHTP")]
        internal long TypicalPhaseID
        {
            get
            {
                CheckLoad();
                // When the phase object is loaded, its own ID is returned instead of the stored
                // number.
                if (m_TypicalPhase == null)
                    return m_TypicalPhaseID;
                else
                    return (long)m_TypicalPhase.ID;
            }
            set
            {
                // Detaching the loaded phase makes the next TypicalPhase read fetch the phase for
                // the new ID. Both properties are notified because both now change.
                m_TypicalPhaseID = value;
                if(m_TypicalPhase!=null)
                {
                    m_TypicalPhase.PropertyChanged -= TypicalPhase_PropertyChanged;
                    m_TypicalPhase = null;
                }
                NotifyPropertyChanged(() => TypicalPhaseID);
                NotifyPropertyChanged(() => TypicalPhase);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Moves the PropertyChanged subscription from the old phase to the new one, so only one
        /// phase feeds TypicalPhase_PropertyChanged, and copies the new phase's ID into the stored
        /// ID. Passing null detaches the phase but keeps the stored ID, so the phase can be fetched
        /// again later.
        /// </summary>
        private void InternalSetTypicalPhase(ITypicalPhase typicalPhase)
        {
            if (m_TypicalPhase != null)
            {
                m_TypicalPhase.PropertyChanged -= TypicalPhase_PropertyChanged;
            }
            m_TypicalPhase = (typicalPhase as RTypicalPhase);
            if (m_TypicalPhase != null)
            {
                m_TypicalPhase.PropertyChanged += TypicalPhase_PropertyChanged;
                m_TypicalPhaseID = Convert.ToInt64(m_TypicalPhase.ID);
            }
        }
        /// <summary>
        /// Вызывает обновление свойств объекта. 
        /// </summary>
        protected override void OnRefresh()
        {
            // The phase is detached before the base refresh. The stage stops listening to it and
            // fetches it again by the refreshed TypicalPhaseID on next access.
            InternalSetTypicalPhase(null);
            base.OnRefresh();
            _IsLoad = true;
        }
        /// <summary>
        /// Типовая фаза
        /// </summary>
        /// <value>The typical phase.</value>
        public ITypicalPhase TypicalPhase
        {
            get
            {
                RTypicalPhase lTypicalPhase = m_TypicalPhase;
                if (lTypicalPhase == null)
                {
                    // In edit mode a new editable phase object is created for this stage by ID;
                    // otherwise GetTypicalPhase supplies it. Either way the result is cached and
                    // subscribed to through InternalSetTypicalPhase.
                    if (IsEditMode)
                        lTypicalPhase = new RTypicalPhase(TypicalPhaseID, ObjectUsingMode.Edit);
                    else
                        lTypicalPhase = RTypicalPhase.GetTypicalPhase(TypicalPhaseID);
                    InternalSetTypicalPhase(lTypicalPhase);
                }
                return lTypicalPhase;
            }
            set
            {
                InternalSetTypicalPhase(value);
                NotifyPropertyChanged(() => TypicalPhase);
            }
        }

        private void TypicalPhase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are compared without regard to case. When the phase's parameters
            // change, the current scripts are serialized and fed back through
            // StrExecutionPhaseParameters. That drops the list, so it is rebuilt against the new
            // parameters with scripts matched by position.
            if (string.Compare(e.PropertyName, "PhaseParameters", true) == 0)
            {
                if (m_ExecutionPhaseParameters != null)
                {
                    StrExecutionPhaseParameters = GetExecutionPhaseParametersString();
                }
            }
            else if (string.Compare(e.PropertyName, "ID", true) == 0)
            {
                if (TypicalPhase != null)
                {
                    // Keeps the stored phase ID in step when the phase's ID changes, then notifies
                    // TypicalPhaseID.
                    m_TypicalPhaseID = Convert.ToInt64(TypicalPhase.ID);
                }
                NotifyPropertyChanged(() => TypicalPhaseID);
            }
            else
            {
                // Any other change on the phase only signals that saving may be needed, in line
                // with NeedToSave, which also consults the phase.
                RaiseNeedToSavePropertyChanged();
            }
        }
       /// <summary>
        ///  Этапу запрещено автоматически откатываться.
        /// </summary>
        public bool IsAutomaticalRollbackDenied
        {
            get
            {
                return Flags.BitGet<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.AutomaticalRollbackDenied);
            }
            set
            {
                // SetFlag returns the updated value, which is assigned through Flags. Only the
                // AutomaticalRollbackDenied bit (value 2) is affected.
                Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.AutomaticalRollbackDenied, value);
                NotifyPropertyChanged(() => IsAutomaticalRollbackDenied);
            }
        }
        
        /// <summary>
        /// Параллельное выполнение этапа
        /// </summary>
        public bool IsParallelMode
        {
            get
            {
                // Parallel mode is reported only when the phase supports it, whatever the stored
                // bit says.
                bool result = TypicalPhase.IsParallelSupported;
                if (result == true)
                    result = Flags.BitGet<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.ParallelMode);
                return result;
            }
            set
            {
                // On a phase without parallel support the setter leaves Flags untouched but still
                // raises the notification, so a bound view reads false again.
                if (TypicalPhase.IsParallelSupported)
                    Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.ParallelMode, value);
                NotifyPropertyChanged(() => IsParallelMode);
            }
        }
        
        public bool IsRollbackParallelMode
        {
            get
            {
                // Same rule as IsParallelMode: rollback parallel mode is reported, and the setter
                // applied, only when the phase supports parallel rollback.
                bool result = TypicalPhase.IsRollbackParallelSupported;
                if (result == true)
                    result = Flags.BitGet<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.RollbackParallelMode);
                return result;
            }
            set
            {
                if (TypicalPhase.IsRollbackParallelSupported)
                    Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.RollbackParallelMode, value);
                NotifyPropertyChanged(() => IsRollbackParallelMode);
            }
        }
        /// <summary>
        /// Признак того, необходимо ли трассировать выполнение этапа.
        /// </summary>
        public bool IsSQLTracing
        {
            get
            {
                return Flags.BitGet<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.SQLTrace);
            }
            set
            {
                Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.SQLTrace, value);
                NotifyPropertyChanged(() => IsSQLTracing);
            }
        }
        /// <summary>
        /// Уровень пользователя, которому разрешен откат этапа.
        /// Если откат запрещен типовой фазой, откат запрещен для всех.
        /// </summary>
        public UserLevelForRollback RollbackUserLevel
        {
            get
            {
                //По умолчанию ограничений на откат нет - уровень Any
                UserLevelForRollback result = UserLevelForRollback.Any;
                // The rollback masks overlap: RollbackDeniedForAll is 28,
                // RollbackEnabledAdministrator is 12 and RollbackEnabledSystemAdministrator is 4,
                // so 28 contains the bits of 12, which contains the bit of 4. The checks run from
                // the widest mask to the narrowest, and the separate RollbackPermission bit (512)
                // is checked last.
                if (Flags.BitGet<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.RollbackDeniedForAll))
                {
                    result = UserLevelForRollback.SystemAdministrator;
                }
                else if (Flags.BitGet<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.RollbackEnabledAdministrator))
                {
                    result = UserLevelForRollback.Administrator;
                }
                else if (Flags.BitGet<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.RollbackEnabledSystemAdministrator))
                {
                    result = UserLevelForRollback.Systemministator;
                }
                else if (Flags.BitGet<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.RollbackPermission))
                {
                    result = UserLevelForRollback.RollbackPermission;
                }
                // When the typical phase itself denies rollback, it overrides every stage setting
                // and the result is SystemAdministrator, the same level RollbackDeniedForAll maps
                // to.
                if (TypicalPhase.IsRollbackDenied)
                {
                    result = UserLevelForRollback.SystemAdministrator;
                }

                return result;
            }
            set
            {
                 // The setter first clears RollbackDeniedForAll and RollbackPermission, then sets
                 // the mask for the chosen level. Any adds nothing beyond that clearing.
                 Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.RollbackDeniedForAll, false);
                 Flags = 
                 Flags.SetFlag<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.RollbackPermission, false);
                switch (value)
                {
                    case UserLevelForRollback.Any:
                        Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>
                        (
                            TypicalPhaseInOperationFlags.RollbackDeniedForAll, false
                        );
                        break;
                    case UserLevelForRollback.Administrator:
                        Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>
                        (
                            TypicalPhaseInOperationFlags.RollbackEnabledAdministrator, true
                        );
                        break;
                    case UserLevelForRollback.Systemministator:
                        Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>
                        (
                            TypicalPhaseInOperationFlags.RollbackEnabledSystemAdministrator, true
                        );
                        break;
                    case UserLevelForRollback.SystemAdministrator:
                        Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>
                        (
                            TypicalPhaseInOperationFlags.RollbackDeniedForAll, true
                        );
                        break;
                    case UserLevelForRollback.RollbackPermission:
                        Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>
                        (
                            TypicalPhaseInOperationFlags.RollbackDeniedForAll, false
                        );
                        Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>
                        (
                            TypicalPhaseInOperationFlags.RollbackPermission, true
                        );
                        break;
                }
                NotifyPropertyChanged(() => RollbackUserLevel);
            }
        }
        /// <summary>
        /// Признак наличия какого-либо ограничения на откат этапа
        /// </summary>
        public bool IsRollbackDenied
        {
            get
            {
                // Any level other than Any counts as a restriction, including one that comes only
                // from the typical phase.
                return RollbackUserLevel != UserLevelForRollback.Any;
            }
        }
        /// <summary>
        /// Признак того, что фаза не должна автоматически выполняться при запуске операции
        /// </summary>
        public bool IsAutomaticalExecuteDenied
        {
            get
            {
                // Reads the AutomaticalExecuteDenied bit, value 1; the setter changes only that
                // bit.
                return Flags.BitGet<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.AutomaticalExecuteDenied);
            }
            set
            {
                Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.AutomaticalExecuteDenied, value);
                NotifyPropertyChanged(() => IsAutomaticalExecuteDenied);
            }
        }
        /// <summary>
        /// Использовать PLSQL-реализацию если возможно
        /// </summary>
        public bool IsPLSQLRealizationPriority
        {
            get
            {
                // A phase that has only a PL/SQL realization always gives true. Otherwise the
                // stored preference bit counts only if the phase has a PL/SQL realization. The
                // setter stores the bit whatever the phase supports.
                bool result = TypicalPhase.IsHasOnlyPLSQLRealization;
                if (!result)
                {
                    result = Flags.BitGet<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.UsePLSQLRealizationIfPossible);
                    if (result)
                        result = TypicalPhase.IsHasPLSQLRealization;
                }
                return result;
            }
            set
            {
                Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.UsePLSQLRealizationIfPossible, value);
                NotifyPropertyChanged(() => IsPLSQLRealizationPriority);
                // Long-procedure mode and the closing mode are derived from this value, so they
                // are notified as well.
                NotifyPropertyChanged(() => IsLongProcedureMode);
                NotifyPropertyChanged(() => LongProcedureClosingMode);
            }
        }
        /// <summary>
        /// Игнорировать ошибки выполнения
        /// </summary>
        public bool IsIgnoreExecutingErrors
        {
            get
            {
                return Flags.BitGet<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.IgnoreExecutingErrors);
            }
            set
            {
                Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.IgnoreExecutingErrors, value);
                NotifyPropertyChanged(() => IsIgnoreExecutingErrors);
            }
        }
        /// <summary>
        /// Является ли длительной хранимой процедурой
        /// </summary>
        public bool IsLongProcedureMode
        {
            get
            {
                // The LongProcedureMode bit alone is not enough; PL/SQL priority must also hold.
                bool result = IsPLSQLRealizationPriority;
                if (result)
                    result = Flags.BitGet<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.LongProcedureMode);
                return result;
            }
            set
            {
                Flags = Flags.SetFlag<TypicalPhaseInOperationFlags>(TypicalPhaseInOperationFlags.LongProcedureMode, value);
                NotifyPropertyChanged(() => IsLongProcedureMode);
                NotifyPropertyChanged(() => LongProcedureClosingMode);
            }
        }
        /// <summary>
        /// Режим закрытия длительной процедуры
        /// </summary>
        [RSavedProperty("LongProcedureClosingMode")]
        public LongProcedureCloseMode LongProcedureClosingMode
        {
            get
            {
                CheckLoad();
                // Outside long-procedure mode the stored closing mode is hidden and Close is
                // reported. MakeAdditionalInfo writes the mode only in long-procedure mode.
                if (!IsLongProcedureMode)
                    return LongProcedureCloseMode.Close;
                return m_LongProcedureClosingMode;
            }
            set
            {
                m_LongProcedureClosingMode = value;
                RaisePropertyChanged(() => LongProcedureClosingMode);
            }
        }
        /// <summary>
        /// Заполняет свойства объекта из данных объекта DataReader.
        /// </summary>
        /// <param name="reader">Объект DataReader.</param>
        protected override void VirtLoad(IDataRecord reader)
        {
            object value = null;
            // TypicalPhaseID is set first so that phase-based getters resolve the right phase for
            // the rest of the load.
            TypicalPhaseID = Convert.ToInt64(reader["T13PHTP"]);
            // Setting the number runs setPhaseExecPlace against the execution place and exclusions
            // held at that moment, not against the values read further down.
            IdInOperation = Convert.ToInt32(reader["T13PHID"]);
            value = reader["T13PHSC"];
            PhaseStartCondition = value == DBNull.Value ? string.Empty : Convert.ToString(value);
            value = reader["T13PHOM"];
            DescriptionPhaseInOperation = value == DBNull.Value ? string.Empty : Convert.ToString(value);
            value = reader["T13COMM"];
            CommentTemplate = value == DBNull.Value ? string.Empty : Convert.ToString(value);
            IsLoggingEnabled = Convert.ToBoolean(reader["T13LOGF"]);
            //Параметры инициализации этапа операции
            value = reader["T13PHPM"];
            // A NULL column becomes an empty string. The setter also converts old separators and
            // drops any cached parameter list.
            StrExecutionPhaseParameters = value == DBNull.Value ? string.Empty : Convert.ToString(value);

            value = reader["T13INFO"];
            // Convert.ToString turns a DBNull value into an empty string, which LoadInfoFromXML
            // ignores.
            LoadInfoFromXML(Convert.ToString(value));

            // This runs after LoadInfoFromXML, so a positive execution place empties the exclusion
            // list that was just read from T13INFO.
            IdPhaseExecutionPlace = Convert.ToInt32(reader["T13PHCN"]);
            Flags = (TypicalPhaseInOperationFlags)Convert.ToInt32(reader["T13FLAG"]);
            if (IsEditMode)
                SavedPropColl.SetDinProp(this);
        }
        /// <summary>
        /// Производит удаление записи из БД, используя объект RSaveProvider.
        /// </summary>
        /// <param name="provider">Провайдер сохранения.</param>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            // The row to delete is identified by the operation ID and the phase number, not by the
            // typical phase ID. It is removed before the base deletion runs.
            RTypicalPhaseInOperationDeleteService service = new RTypicalPhaseInOperationDeleteService()
            {
                TypicalOperationID = TypicalOperationID,
                PhaseNumber = IdInOperation
            };
            service.Execute(provider);
            base.VirtDelete(provider);
        }
        /// <summary>
        /// Производит сохранение записи в БД, используя объект RSaveProvider.
        /// </summary>
        /// <param name="provider">Провайдер сохранения.</param>
        protected override void VirtSave(IRSaveProvider provider)
        {
            if (m_TypicalPhase != null) { bool needToSave = m_TypicalPhase.NeedToSave; }

            if (New || Changed)
            {
                // The update service is held in a variable of the insert-service type, so one set
                // of assignments below fills whichever service is chosen.
                RTypicalPhaseInOperationInsertService service = null;
                if (New)
                    service = new RTypicalPhaseInOperationInsertService();
                else
                    service = new RTypicalPhaseInOperationUpdateService();
                TypicalPhaseInOperationFlags flagToSave = Flags;
                // When the typical phase itself denies rollback, the stage's own
                // RollbackDeniedForAll and RollbackPermission bits are cleared in the saved value
                // only. The in-memory Flags stay as they are, and RollbackUserLevel still reports
                // the denial coming from the phase.
                if (TypicalPhase.IsRollbackDenied)
                {
                    flagToSave = flagToSave.SetFlag(TypicalPhaseInOperationFlags.RollbackDeniedForAll, false);
                    flagToSave = flagToSave.SetFlag(TypicalPhaseInOperationFlags.RollbackPermission, false);
                }
                service.Description = DescriptionPhaseInOperation;
                service.Logging = (IsLoggingEnabled) ? 1 : 0;
                service.SerializedParameters = StrExecutionPhaseParameters;
                service.PhaseExecutionPlace = IdPhaseExecutionPlace;
                service.PhaseNumber = IdInOperation;
                service.TypicalOperationID = TypicalOperationID;
                service.TypicalPhaseID = TypicalPhaseID;
                service.Flags = (int)flagToSave; //Сохряняем флаги этапа.
                service.CommentTemplate = CommentTemplate;
                service.Condition = PhaseStartCondition;
                // Null when no Info section applies. Building it also sorts the exclusion list.
                service.AdditionalInfo = MakeAdditionalInfo();
                service.Execute(provider);
            }
        }

        /// <summary>
        /// A private round trip: reading builds the Info XML from the current state, and writing
        /// parses it into the fields, adding exclusions to the existing list.
        /// </summary>
        string AdditionalInfo
        {
            get
            {
                return MakeAdditionalInfo();
            }
            set
            {
                LoadInfoFromXML(value);
            }
        }

        protected override ICompareResult VirtCompare(IComparableObject obj)
        {
            // TypicalOperationID is left out of the comparison, so stages are compared by their
            // own settings, not by the operation that owns them.
            return base.VirtCompare(obj, (new List<string>() { "TypicalOperationID" }));
        }

        public override bool SimpleEquals(object obj)
        {
            bool result = false;
            // Two stages of the same runtime type match when both phase number and typical phase
            // ID are equal; otherwise Equals decides. A null argument or another type gives false.
            if (obj != null && GetType() == obj.GetType())
            {
                RTypicalPhaseInOperation anotherObj = obj as RTypicalPhaseInOperation;
                if (IdInOperation == anotherObj.IdInOperation
                    && TypicalPhaseID == anotherObj.TypicalPhaseID)
                {
                    result = true;
                }
                else
                {
                    result = Equals(obj);
                }
            }
            return result;
        }

        /// <summary>
        /// Инициализирует текущий объект из переданного XML узла.
        /// </summary>
        /// <param name="node">Узел для загрузки.</param>
        protected override void VirtLoadFromXML(XmlNode node)
        {
            LoadPropertiesFromXml(node, false);
            // The ordering rule is applied after loading, because values restored from XML may
            // include an execution place or exclusions not below IdInOperation.
            setPhaseExecPlace();
        }

        /// <summary>
        /// Производит проверку значений полей
        /// </summary>
        /// <returns>Коллекция найденных ошибок</returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);
            if (propName == "RoutingDocumentSource")
            {
                if (BusinessRole != RBusinessRole.None)
                {
                    if (RoutingDocumentSource == RRoutingDocumentSource.None)
                    {
                        errors.Add(new RError("TEXT", "Не указан источник маршрутизируемого документа"));
                    }
                }
            }
            else if (propName == "RoutingDocumentTypeName")
            {
                // A DocumentProperty source needs a document type. The type getter yields null
                // when the stored type ID is 0, which produces this error.
                if (RoutingDocumentSource == RRoutingDocumentSource.DocumentProperty && RoutingDocumentType == null)
                {
                    errors.Add(new RError("TEXT", "Не задан тип исходного документа"));
                }
            }
            return errors;
        }
        /// <summary>
        /// Возвращает или задает роль бизнес-процесса в маршруте
        /// </summary>
        public RBusinessRole BusinessRole
        {
            get
            {
                // A BusinessRoleID that is not defined in RBusinessRole yields
                // UserDefined (-1). That value differs from None, so such a stage counts as
                // having a role.
                RBusinessRole result = RBusinessRole.UserDefined;
                if (Enum.IsDefined(typeof(RBusinessRole), BusinessRoleID))
                {
                    result = (RBusinessRole)Enum.ToObject(typeof(RBusinessRole), BusinessRoleID);
                }
                return result;
            }
        }
        /// <summary>
        /// Наименование роли бизнес-процесса
        /// </summary>
        public string BusinessRoleName
        {
            get
            {
                // Without a role the text "<Нет>" is returned. With one, the result is the name
                // from the standard BusinessRoles collection, or the numeric ID as text, e.g. "7",
                // when the collection has no such item.
                string result = "<Нет>";
                if (BusinessRole != RBusinessRole.None)
                {
                    result = BusinessRoleID.ToString();
                    IStandardCollection col = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BusinessRoles);
                    IStandardCollectionItem item = col.FindByID(BusinessRoleID);
                    if (item != null)
                    {
                        result = item.Name;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Значение роли бизнес-процесса в маршруте
        /// </summary>
        /// <value></value>
        public int BusinessRoleID
        {
            get
            {
                CheckLoad();
                return m_BusinessRoleID;
            }
            set
            {
                // Every property derived from the role is notified here, since the source, type,
                // type name and error-handler getters all depend on it.
                m_BusinessRoleID = value;
                RaisePropertyChanged(() => BusinessRoleID);
                RaisePropertyChanged(() => BusinessRole);
                RaisePropertyChanged(() => BusinessRoleName);
                RaisePropertyChanged(() => IsHasBusinessRole);
                RaisePropertyChanged(() => IsNeedRoutingDocumentType);
                RaisePropertyChanged(() => RoutingDocumentSource);
                RaisePropertyChanged(() => RoutingDocumentType);
                RaisePropertyChanged(() => RoutingDocumentTypeName);
                RaisePropertyChanged(() => RoutingDocumentErrorHandler);
            }
        }
        /// <summary>
        /// Этап участвует в маршрутизации
        /// </summary>
        public bool IsHasBusinessRole
        {
            
            get
            {
                // Tests the raw ID against 0. IsNeedRoutingDocumentType and RoutingDocumentSource
                // instead compare the enum role with None.
                return BusinessRoleID!=0;
            }
        }
        /// <summary>
        /// Признак необходимости указания типа исходного документа
        /// </summary>
        public bool IsNeedRoutingDocumentType
        {
            get
            {
                return BusinessRole != RBusinessRole.None && RoutingDocumentSource == RRoutingDocumentSource.DocumentProperty;
            }
        }
        /// <summary>
        /// Источник маршрутизируемого документа
        /// </summary>
        [RValidateProperty]
        public RRoutingDocumentSource RoutingDocumentSource
        {
            get
            {
                CheckLoad();
                var res = m_RoutingDocumentSource;
                // With a role but no stored source, ExecutionResult is reported as the default.
                // Without a role the stored value is returned unchanged.
                if (BusinessRole != RBusinessRole.None && res == RRoutingDocumentSource.None)
                {
                    res = RRoutingDocumentSource.ExecutionResult;
                }
                return res;
            }
            set
            {
                m_RoutingDocumentSource = value;
                RaisePropertyChanged(() => RoutingDocumentSource);
                RaisePropertyChanged(() => IsNeedRoutingDocumentType);
                RaisePropertyChanged(() => RoutingDocumentType);
                RaisePropertyChanged(() => RoutingDocumentTypeName);
            }
        }
        /// <summary>
        /// Тип исходного документа
        /// </summary>
        [RValidateProperty]
        public IMetadataType RoutingDocumentType
        {
            get
            {
                IMetadataType result = null;
                CheckLoad();
                // The type is resolved only for a DocumentProperty source and a nonzero stored ID.
                // Switching the source hides the type but keeps its stored ID.
                if (RoutingDocumentSource == RRoutingDocumentSource.DocumentProperty && m_RoutingDocumentTypeID != 0)
                {
                    result = RTypePull.GetMetadataType(m_RoutingDocumentTypeID);
                }
                return result;
            }
            set
            {
                // A null type stores 0. The notifications fire only when the stored ID actually
                // changes.
                long newID = 0;
                if (value != null)
                {
                    newID = (long)value.ID;
                }
                if (newID != m_RoutingDocumentTypeID)
                {
                    m_RoutingDocumentTypeID = newID;
                    RaisePropertyChanged(() => RoutingDocumentType);
                    RaisePropertyChanged(() => RoutingDocumentTypeName);
                }
            }
        }
        /// <summary>
        /// Наименование типа исходного документа
        /// </summary>
        [RValidateProperty]
        public string RoutingDocumentTypeName
        {
            get
            {
                // "<Не задан>" is returned when no document type resolves.
                string result = "<Не задан>";
                var type = RoutingDocumentType;
                if (type != null)
                {
                    result = type.Name;
                }
                return result;
            }
        }
        /// <summary>
        /// Обработчик ошибки маршрутизации
        /// </summary>
        [RValidateProperty]
        public ITypicalOperation RoutingDocumentErrorHandler
        {
            get
            {
                ITypicalOperation result = null;
                CheckLoad();
                // Resolved only while the stage has a nonzero role ID. The stored handler ID is
                // kept even when it is not shown.
                if (IsHasBusinessRole && m_RoutingDocumentErrorHandlerID != 0)
                {
                    result = RTypicalOperation.GetOperation(m_RoutingDocumentErrorHandlerID);
                }
                return result;
            }
            set
            {
                // A null handler stores 0. The notification fires only on a real change of the
                // stored ID.
                long newID = 0;
                if (value != null)
                {
                    newID = (long)value.ID;
                }
                if (newID != m_RoutingDocumentErrorHandlerID)
                {
                    m_RoutingDocumentErrorHandlerID = newID;
                    RaisePropertyChanged(() => RoutingDocumentErrorHandler);
                }
            }
        }

        /// <summary>
        /// Флаги этапа в операции
        /// </summary>
        [Flags]
        public enum TypicalPhaseInOperationFlags : int
        {
            /// <summary>
            /// These integers are what VirtSave writes and what both loaders cast back. Most
            /// members are single bits, apart from the two overlapping rollback masks.
            /// </summary>
            None = 0,
            AutomaticalExecuteDenied = 1,
            AutomaticalRollbackDenied = 2,
            RollbackEnabledSystemAdministrator = 4,
            /// <summary>
            /// RollbackEnabledAdministrator is 12, made of bits 8 and 4. RollbackDeniedForAll is
            /// 28, made of bits 16, 8 and 4. Both therefore include the bit of
            /// RollbackEnabledSystemAdministrator.
            /// </summary>
            RollbackEnabledAdministrator = 12,
            RollbackDeniedForAll = 28,
            UsePLSQLRealizationIfPossible = 32,
            IgnoreExecutingErrors = 64,
            LongProcedureMode = 128,
            ParallelMode = 256,
            RollbackPermission = 512,
            RollbackParallelMode = 1024,
            SQLTrace = 32768,
        }
    }
}
