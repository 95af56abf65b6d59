using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Protocol.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Состояние выполняющегося сценария банковской операции: операция, этап, сотрудник,
    /// рабочее место, подразделение, параметры этапа и ошибки, накопленные в ходе выполнения.
    /// Идентификаторы состояния передаются в сериализованных конвертах сохранения.
    /// </summary>
    [DataContract]
    public class ScriptState : IScriptState
    {
        #region Поля

        /// <summary>
        /// Number of ';'-separated fields in the state string that the host passes to a step.
        /// </summary>
        private const int SerializedFieldsCount = 24;

        private readonly IBankOperation m_BankOperation;
        private readonly IUser m_User;
        private readonly IWorkstation m_Workstation;
        private readonly IDepartment m_Department;
        private readonly INamedNullableValueList m_Parameters;
        private IErrorCollection m_ErrorCollection;
        private IBankPhase m_WorkingPhase;
        private List<IOperationDocument> m_OperationDocuments;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Состояние сценария, создаваемое движком операций для текущего этапа операции.
        /// </summary>
        /// <param name="bankOperation">Выполняемая операция.</param>
        /// <param name="rollback">Признак отката.</param>
        /// <param name="user">Сотрудник.</param>
        /// <param name="workstation">Рабочее место.</param>
        /// <param name="department">Подразделение.</param>
        /// <param name="parameters">Параметры этапа.</param>
        /// <param name="hideUserInterface">Этап выполняется без интерфейса пользователя.</param>
        /// <param name="seid">Документ регистрации операции.</param>
        public ScriptState(IBankOperation bankOperation, bool rollback, IUser user, IWorkstation workstation,
            IDepartment department, INamedNullableValueList parameters, bool hideUserInterface, decimal? seid)
            : this(bankOperation, bankOperation != null ? bankOperation.CurrentPhaseNumber : 0, rollback, user,
                workstation, department, parameters, hideUserInterface, seid)
        {
        }

        /// <summary>
        /// Состояние сценария для заданного этапа операции (этап, запускаемый внешней программой).
        /// </summary>
        /// <param name="bankOperation">Выполняемая операция.</param>
        /// <param name="phid">Номер этапа в операции.</param>
        /// <param name="rollback">Признак отката.</param>
        /// <param name="user">Сотрудник.</param>
        /// <param name="workstation">Рабочее место.</param>
        /// <param name="department">Подразделение.</param>
        /// <param name="parameters">Параметры этапа.</param>
        /// <param name="hideUserInterface">Этап выполняется без интерфейса пользователя.</param>
        /// <param name="seid">Документ регистрации операции.</param>
        public ScriptState(IBankOperation bankOperation, int phid, bool rollback, IUser user, IWorkstation workstation,
            IDepartment department, INamedNullableValueList parameters, bool hideUserInterface, decimal? seid)
        {
            m_BankOperation = bankOperation;
            m_User = user;
            m_Workstation = workstation;
            m_Department = department;
            m_Parameters = parameters;
            m_ErrorCollection = new RErrorCollection();
            PHID = phid;
            Rollback = rollback;
            IsHideUserInterface = hideUserInterface;
            SEID = seid;
            OPID = bankOperation != null ? bankOperation.ID : 0;
            RBankOperation operation = bankOperation as RBankOperation;
            if (operation != null)
            {
                PRID = operation.ParentOperationID;
                OPID_EMID = operation.UserID;
                OPID_OFID = operation.WorkPlaceID;
                OPID_OWID = operation.OwnerDivisionID;
            }
        }

        #endregion

        #region Свойства состояния

        /// <summary>
        /// Идентификатор выполняемой операции.
        /// </summary>
        [DataMember]
        public decimal OPID { get; private set; }

        /// <summary>
        /// Номер выполняемого этапа: этап, назначенный движком, иначе заданный при создании.
        /// </summary>
        [DataMember]
        public int PHID
        {
            get { return m_WorkingPhase != null ? m_WorkingPhase.OrderNumber : m_PHID; }
            private set { m_PHID = value; }
        }
        private int m_PHID;

        [DataMember]
        public decimal? SEID { get; private set; }

        /// <summary>
        /// Признак выполнения откатываемой операции.
        /// </summary>
        [DataMember]
        public bool Rollback { get; set; }

        [DataMember]
        public bool IsHideUserInterface { get; private set; }

        /// <summary>
        /// Родительская операция (0 у операции, которая не дочерняя); сотрудник, рабочее место и
        /// подразделение операции (OPID_EMID, OPID_OFID, OPID_OWID) - из загруженной операции.
        /// </summary>
        [DataMember]
        public decimal PRID { get; set; }

        [DataMember]
        public decimal OPID_EMID { get; set; }

        [DataMember]
        public decimal OPID_OWID { get; set; }

        [DataMember]
        public decimal OPID_OFID { get; set; }

        [DataMember]
        public bool IsRepeating { get; set; }

        public IBankOperation BankOperation { get { return m_BankOperation; } }

        public IUser User { get { return m_User; } }

        public IWorkstation Workstation { get { return m_Workstation; } }

        public IDepartment Department { get { return m_Department; } }

        /// <summary>
        /// Параметры этапа, общие с активностью, которая создала состояние.
        /// </summary>
        public INamedNullableValueList Parameters { get { return m_Parameters; } }

        /// <summary>
        /// Ошибки сценария; активность подменяет коллекцию своей, чтобы видеть добавленные ошибки.
        /// </summary>
        public IErrorCollection ErrorCollection
        {
            get { return m_ErrorCollection; }
            set { m_ErrorCollection = value; }
        }

        /// <summary>
        /// Этап, который выполняет движок операций.
        /// </summary>
        public IBankPhase WorkingPhase
        {
            get { return m_WorkingPhase; }
            set { m_WorkingPhase = value; }
        }

        /// <summary>
        /// Текущий этап: назначенный движком, иначе текущий этап операции.
        /// </summary>
        private IBankPhase Phase
        {
            get
            {
                if (m_WorkingPhase != null)
                {
                    return m_WorkingPhase;
                }
                return m_BankOperation != null ? m_BankOperation.CurrentPhase : null;
            }
        }

        public long OperationID { get { return Convert.ToInt64(OPID); } }

        /// <summary>
        /// Сотрудник, рабочее место и подразделение, от имени которых выполняется сценарий.
        /// </summary>
        public decimal EMID { get { return m_User != null ? m_User.ID : 0; } }

        public decimal OFID { get { return m_Workstation != null ? m_Workstation.ID : 0; } }

        public decimal OWID { get { return m_Department != null ? m_Department.ID : 0; } }

        /// <summary>
        /// Номер этапа, предшествовавшего текущему.
        /// </summary>
        public int PHPV
        {
            get
            {
                IBankPhase phase = Phase;
                return phase != null ? phase.PreviousOrderNumber : 0;
            }
        }

        public DateTime ODDT { get { return m_BankOperation != null ? m_BankOperation.OperDate : DateTime.MinValue; } }

        public DateTime OPDT { get { return m_BankOperation != null ? m_BankOperation.CreateDate : DateTime.MinValue; } }

        public long IDTP
        {
            get
            {
                if (m_BankOperation == null || !m_BankOperation.TypicalOperationDocumentID.HasValue)
                {
                    return 0;
                }
                return Convert.ToInt64(m_BankOperation.TypicalOperationDocumentID.Value);
            }
        }

        public long OperDocCount { get { return m_BankOperation != null ? m_BankOperation.OpDocumentCount : 0; } }

        public bool IsRollback { get { return Rollback; } }

        /// <summary>
        /// Тип (типовая операция) выполняемой операции и тип (типовой этап) текущего этапа.
        /// </summary>
        public long OPTP
        {
            get
            {
                RBankOperation operation = m_BankOperation as RBankOperation;
                return operation != null ? operation.TypicalOperationID : 0;
            }
        }

        public long PHTP
        {
            get
            {
                IBankPhase phase = Phase;
                return phase != null && phase.TypicalPhase != null ? Convert.ToInt64(phase.TypicalPhase.ID) : 0;
            }
        }

        public bool Logging
        {
            get
            {
                IBankPhase phase = Phase;
                return phase != null && phase.IsLogging;
            }
        }

        public bool IsSQLTrace
        {
            get
            {
                IBankPhase phase = Phase;
                return phase != null && phase.IsSQLTrace;
            }
        }

        public ITypicalOperation TypicalOperation
        {
            get { return m_BankOperation != null ? m_BankOperation.TypicalOperation : null; }
        }

        public ITypicalPhase TypicalPhase
        {
            get
            {
                ITypicalOperation typicalOperation = TypicalOperation;
                if (typicalOperation == null || typicalOperation.TypicalPhasesInOperation == null)
                {
                    return null;
                }
                ITypicalPhaseInOperation phaseInOperation = typicalOperation.TypicalPhasesInOperation.Find(PHID);
                return phaseInOperation != null ? phaseInOperation.TypicalPhase : null;
            }
        }

        public string Title
        {
            get
            {
                ITypicalOperation typicalOperation = TypicalOperation;
                return typicalOperation != null ? typicalOperation.Name : string.Empty;
            }
        }

        [Obsolete]
        public ITypicalPhaseVisual Visual
        {
            get
            {
                ITypicalPhase typicalPhase = TypicalPhase;
                return typicalPhase != null ? typicalPhase.Visual : null;
            }
        }

        /// <summary>
        /// Представление этапа, заданное тем, кто его запускает.
        /// </summary>
        public IView UserDefinedView { get; set; }

        public ICutOfHistoryCollection HistoryProcessedObjectsCollection
        {
            get
            {
                IBankPhase phase = Phase;
                return phase != null ? phase.HistoryProcessedObjectsCollection : null;
            }
        }

        /// <summary>
        /// Документы операции в виде документов, сформированных в ходе ее выполнения.
        /// </summary>
        public ReadOnlyCollection<IOperationDocument> OperationDocuments
        {
            get
            {
                if (m_OperationDocuments == null)
                {
                    m_OperationDocuments = new List<IOperationDocument>();
                    if (m_BankOperation != null && m_BankOperation.OperationDocuments != null)
                    {
                        m_OperationDocuments.AddRange(m_BankOperation.OperationDocuments.OfType<IOperationDocument>());
                    }
                }
                return m_OperationDocuments.AsReadOnly();
            }
        }

        #endregion

        #region Методы

        public void AddError(string error, string errorParam)
        {
            ErrorCollection.Add(new RError(error, errorParam));
        }

        /// <summary>
        /// Коды ошибок и их параметры через '¦', в том виде, в котором их принимает внешняя программа.
        /// </summary>
        public void GetErrors(out string errors, out string errorParams)
        {
            errors = m_ErrorCollection != null ? m_ErrorCollection.Errors : string.Empty;
            errorParams = m_ErrorCollection != null ? m_ErrorCollection.ErrorParams : string.Empty;
        }

        public IOperationDocument CreateOperationDocument(IDraftOperationDocument document)
        {
            IOperationDocument result = ((RBankOperation)m_BankOperation).CreateOperationDocument(document);
            if (m_OperationDocuments != null)
            {
                m_OperationDocuments.Add(result);
            }
            return result;
        }

        /// <summary>
        /// Записывает параметр операции с заданным значением на текущем этапе.
        /// </summary>
        public void SetN14(IRSaveProvider provider, string name, string value, TypeOfParameter type)
        {
            IBankOperationParameter parameter = m_BankOperation.CreateOperationParameter(name, type, value);
            parameter.Save(provider);
        }

        public void BlockObject(IBDObjectReference obj, IRSaveProvider provider)
        {
            new RBlockObjectService
            {
                ObjectID = Convert.ToInt64(obj.ID),
                ObjectTypeID = obj.TypeID,
                OperationID = OperationID,
                PHID = PHID
            }.Execute(provider);
        }

        public void UnblockObject(IBDObjectReference obj, IRSaveProvider provider)
        {
            new RUnBlockObjectService
            {
                ObjectID = Convert.ToInt64(obj.ID),
                ObjectTypeID = obj.TypeID,
                OperationID = OperationID,
                PHID = PHID
            }.Execute(provider);
        }

        /// <summary>
        /// Состояние в виде строки с полями через ';' в тех позициях, из которых их читает запуск
        /// этапа: 0 - операция, 3 - этап, 5 - документ регистрации, 8..10 - сотрудник, рабочее
        /// место, подразделение, 13 - тип выполнения, 23 - выполнение без интерфейса.
        /// </summary>
        public string Serialize()
        {
            string[] fields = Enumerable.Repeat(string.Empty, SerializedFieldsCount).ToArray();
            fields[0] = OPID.ToString(CultureInfo.InvariantCulture);
            fields[1] = PRID.ToString(CultureInfo.InvariantCulture);
            fields[3] = PHID.ToString(CultureInfo.InvariantCulture);
            fields[5] = SEID.HasValue ? SEID.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            fields[8] = EMID.ToString(CultureInfo.InvariantCulture);
            fields[9] = OFID.ToString(CultureInfo.InvariantCulture);
            fields[10] = OWID.ToString(CultureInfo.InvariantCulture);
            fields[13] = Rollback ? "1" : "0";
            fields[22] = "0";
            fields[23] = IsHideUserInterface ? "1" : "0";
            return string.Join(";", fields);
        }

        /// <summary>
        /// Завершает сценарий: состояние больше не держит документы, сформированные в ходе выполнения.
        /// </summary>
        public void Close()
        {
            m_OperationDocuments = null;
            m_WorkingPhase = null;
        }

        public bool IsLogging()
        {
            return Logging;
        }

        public int GetElementsCount()
        {
            return Convert.ToInt32(OperDocCount);
        }

        /// <summary>
        /// Числовое значение параметра операции; null, если параметра нет или он пуст.
        /// </summary>
        public decimal? GetParamN(string ParamName)
        {
            string value = GetParamS(ParamName);
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            return decimal.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Строковое значение параметра операции; null, если параметра нет.
        /// </summary>
        public string GetParamS(string p_sPRNM)
        {
            if (m_BankOperation == null || m_BankOperation.Parameters == null)
            {
                return null;
            }
            IBankOperationParameter parameter = m_BankOperation.Parameters.Find(p_sPRNM);
            return parameter != null ? parameter.Value : null;
        }

        #endregion

        #region Обозначения, принятые в сценариях

        public IGlobal pGlobal { get { return null; } }

        public ISettlementElement m_pSettlementElement { get { return null; } }

        public decimal? m_nCLID { get { return null; } }

        public decimal? nSEID { get { return SEID; } }

        public decimal nPHID { get { return PHID; } }

        public decimal nOPID { get { return OPID; } }

        public decimal nPRID { get { return PRID; } }

        public decimal nEMID { get { return EMID; } }

        public decimal nOWID { get { return OWID; } }

        public DateTime dtODDT { get { return ODDT; } }

        #endregion

        #region IProtocol

        public bool DebugMode { get { return REnvironment.Current.Protocol.DebugMode; } }

        public void PutMessage(RProtocolMessageTypes messageType, string message)
        {
            REnvironment.Current.Protocol.PutMessage(messageType, message);
        }

        public void PutMessage(RProtocolMessageTypes messageType, string message, object context)
        {
            REnvironment.Current.Protocol.PutMessage(messageType, message, context);
        }

        public void PutDebugMessage(string message)
        {
            REnvironment.Current.Protocol.PutDebugMessage(message);
        }

        public void PutDebugMessage(string message, object context)
        {
            REnvironment.Current.Protocol.PutDebugMessage(message, context);
        }

        public void PutExceptionMessage(Exception ex)
        {
            REnvironment.Current.Protocol.PutExceptionMessage(ex);
        }

        public void PutExceptionMessage(Exception ex, object context)
        {
            REnvironment.Current.Protocol.PutExceptionMessage(ex, context);
        }

        public void PutMessage(IProtocolMessage mess)
        {
            REnvironment.Current.Protocol.PutMessage(mess);
        }

        #endregion
    }
}
