/*
 * Represents one saved point in an object's change history, with its columns mapped onto
 * properties by attributes. Each stored-value getter calls CheckLoad before returning its field.
 * Link properties resolve an ID on first read: first through the owner's loaded history
 * collection, and failing that with a new instance built from the ID. The result is then cached.
 * Operation and file lookups are tried once, and the extended-attribute XML is fetched by a
 * separate procedure call only when its flag is set. Two static methods ask the database for the
 * record in effect for an object at a date or date-time and wrap the returned ID.
 */
using System;
using System.Xml;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Core;
using QUARATOR.Business.Core.Service;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.TypeManager;

using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// История изменения
    /// </summary>

    [RSavedClassProperty("M10HTID", "ID")]
    [RSavedProcedure("OBJECT_HISTORY.Dummy")]
    [RDeleteProcedure("OBJECT_HISTORY.Dummy")]

    public class RCutOfHistory : RObject, ICutOfHistory, IDynamicTypeDescriptor
    {
        private DateTime? m_OperDate;
        private Decimal? m_nOPTP;
        private Decimal? nPHID;
        /// <summary>
        /// Owner ID and type as stored; the OwnerID and OwnerTypeID getters overwrite them from
        /// m_objOwner whenever that cached owner reports different values.
        /// </summary>
        private Decimal nOwnerID;
        private Int64 nOwnerTypeID;
        /// <summary>
        /// Cached owner, set by the internal constructor or lazily by the Owner getter.
        /// </summary>
        private IObject m_objOwner;
        private Decimal? nPreviousCutOfHistoryID;
        private ICutOfHistory m_objPreviousCutOfHistory;
        private Decimal? nEMID;
        /// <summary>
        /// Raw flag columns; IsLast and IsLastForRollback treat only the value 1 as true.
        /// </summary>
        private decimal m_nIsLast;
        private decimal m_nIsLastForRollback;
        private ICutOfHistory m_objCutOfHistoryForRollback;
        private ICutOfHistory m_objCutOfHistoryRealObjectState;
        private IUser m_objEmployee;
        private Decimal? nCutOfHistoryIDForRollback;
        private DateTime? dtChangeDate;
        private Decimal? nCutOfHistoryOfRealObjectStateID;
        private Decimal? nSEID;
        private Decimal? nOPID;
        private Decimal? m_nXMLPresent;
        /// <summary>
        /// Cached XML text: null means not fetched yet or no XML flagged, an empty string means the
        /// fetch returned nothing.
        /// </summary>
        private string m_XmlDocument;
        private IBankOperation m_objBankOperation;
        /// <summary>
        /// Set before the first BankOperation lookup, so a lookup that failed is not repeated on
        /// later reads.
        /// </summary>
        private bool tryGetBankOperation;
        private IPostReceiveFile m_objPostFile;
        /// <summary>
        /// Same one-attempt guard for the PostFile lookup.
        /// </summary>
        private bool tryGetPostFile;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public RCutOfHistory()
            : base(false)
		{ }
        /// <summary>
        /// Конструктор с указанием идентификатора
        /// </summary>
        /// <param name="iD">Идентификатор</param>
        public RCutOfHistory(decimal iD)
            : base(iD)
        { }
        /// <summary>
        /// Конструктор (для внутреннего использования)
        /// </summary>
        /// <param name="owner"></param>
        internal RCutOfHistory(IObjectReference owner)
            : base(ObjectUsingMode.Link)
        {
            // If the reference is not an IObject, m_objOwner stays null and the Owner getter later
            // loads it through the factory from the ID and type copied here.
            m_objOwner = owner as IObject;
            nOwnerID = owner.ID;
            nOwnerTypeID = owner.TypeID;
        }

        /// <summary>
        /// ID объекта истории
        /// </summary>
        [RSavedProperty("M10OBID")]
        public Decimal OwnerID
        {
            get
            {
                // After loading, the cached owner's ID wins over the stored one and is written
                // back. For example, stored 0 with the owner now at 512 returns 512.
                CheckLoad();
                if (m_objOwner != null && nOwnerID != m_objOwner.ID)
                {
                    nOwnerID = m_objOwner.ID;
                }
                return nOwnerID;
            }
            private set
            {
                nOwnerID = value;

                NotifyPropertyChanged(()=>OwnerID);
            }
        }

        /// <summary>
        /// ТИП объекта истории
        /// </summary>
        [RSavedProperty("M10OBTP")]
        public Int64 OwnerTypeID
        {
            get
            {
                CheckLoad();
                // Same resync as OwnerID, applied to the type.
                if (m_objOwner != null && nOwnerTypeID != m_objOwner.TypeID)
                {
                    nOwnerTypeID = m_objOwner.TypeID;
                }
                return nOwnerTypeID;
            }
            private set
            {
                nOwnerTypeID = value;

                NotifyPropertyChanged(() => OwnerTypeID);
            }
        }
        /// <summary>
        /// Объект истории
        /// </summary>
        public IObject Owner
        {
            get
            {
                // Loads the owner once from OwnerID and OwnerTypeID. Any exception is swallowed
                // and a placeholder RObject with the stored ID and type is cached instead, so this
                // getter does not throw and does not retry.
                if (m_objOwner == null)
                {
                    try
                    {
                        m_objOwner = RBusinessObjectFactory.Current.GetObject(OwnerID, OwnerTypeID);
                    }
                    catch
                    {
                        m_objOwner = new RObject(true);
                        m_objOwner.ID = nOwnerID;
                        m_objOwner.TypeID = nOwnerTypeID;
                    }
                }
                return m_objOwner;
            }
        }
        /// <summary>
        /// ИД предыдущей АИ. Задается в методе сохранения объекта.
        /// </summary>
        [RSavedProperty("M10PRID")]
        public Decimal? PreviousCutOfHistoryID
        {
            get { CheckLoad();  return nPreviousCutOfHistoryID; }
            private set 
            { 
                nPreviousCutOfHistoryID = value;

                // Raises the change for the resolved PreviousCutOfHistory property rather than for
                // the ID property itself.
                NotifyPropertyChanged(() => PreviousCutOfHistory);
            }
        }
        /// <summary>
        /// Предыдущев состояние объекта
        /// </summary>
        public ICutOfHistory PreviousCutOfHistory
        {
            get
            {
                // The owner's history collection is searched first. If the record is not loaded
                // there, a new RCutOfHistory built from the ID stands in. Either way the result is
                // cached in m_objPreviousCutOfHistory, and a null ID leaves it null.
                if (m_objPreviousCutOfHistory == null)
                {
                    if (PreviousCutOfHistoryID != null)
                    {
                        m_objPreviousCutOfHistory = Owner.CutOfHistoryCollection.FindByID(PreviousCutOfHistoryID.Value);

                        if (m_objPreviousCutOfHistory == null)
                        {// Где-то мы не все АИ грузим.
                            m_objPreviousCutOfHistory = new RCutOfHistory(PreviousCutOfHistoryID.Value);
                        }
                    }      
                }
                return m_objPreviousCutOfHistory;
            }
        }
        /// <summary>
        /// ФЛ, действующее=1 или не действующее=0 для объекта исключения 10 - "действующее"
        /// </summary>
        [RSavedProperty("M10LAST")]
        private decimal nIsLast
        {
            // Private, but it carries the saved column; IsLast exposes it as a bool.
            get { CheckLoad();  return m_nIsLast; }
            set 
            { 
                m_nIsLast = value;

                NotifyPropertyChanged(()=>IsLast);
            }
        }
        /// <summary>
        /// признак последней АИ
        /// </summary>
        /// <returns></returns>
        public bool IsLast 
        { 
            get
            {
                // Only exactly 1 means last; 0 or any other value gives false.
                return nIsLast == 1;
            } 
        }
        /// <summary>
        /// ИД сотрдудника, задается в методе сохранения объекта.
        /// </summary>
        [RSavedProperty("M10EMID")]
        public Decimal? EmployeeID
        {
            get { CheckLoad();  return nEMID; }
            private set 
            { 
                nEMID = value;

                NotifyPropertyChanged(()=>Employee);
            }
        }
        /// <summary>
        /// Объект содержащий информацию о сотруднике сделавшим и редактирующим данный объект.
        /// </summary>
        public IUser Employee
        {
            get
            {
                // The user is loaded once by ID through the factory. With no EmployeeID the result
                // stays null and the check repeats on each read.
                if (m_objEmployee == null)
                {
                    if (EmployeeID != null)
                    {
                        m_objEmployee = RBusinessObjectFactory.Current.GetObject<IUser>(EmployeeID.Value);
                    }
                }
                return m_objEmployee;
            }
        }
        /// <summary>
        /// Дата сохранения объекта AI.DTTM
        /// </summary>
        [RSavedProperty("M10CHDT")]
        public DateTime? ChangeDate
        {
            get { CheckLoad();  return dtChangeDate; }
            private set 
            { 
                dtChangeDate = value;

                RaisePropertyChanged(() => ChangeDate);
            }
        }

        /// <summary>
        /// ИД АИ при откате.
        /// </summary>
        [RSavedProperty("M10RBID")]
        public Decimal? CutOfHistoryIDForRollback
        {
            get { 
                CheckLoad();  
                return nCutOfHistoryIDForRollback; }
            private set 
            { 
                nCutOfHistoryIDForRollback = value;

                NotifyPropertyChanged(()=>CutOfHistoryForRollback);
            }
        }

        /// <summary>
        /// ссылка на объект АИ, из которого выполнен откат.
        /// </summary>
        public ICutOfHistory CutOfHistoryForRollback
        {
            get {
                // Only a positive ID is resolved; zero or a negative ID leaves the link null. The
                // lookup order matches PreviousCutOfHistory: the owner's collection first, then a
                // new instance built from the ID.
                if (m_objCutOfHistoryForRollback == null && CutOfHistoryIDForRollback != null)
                {
                    if (CutOfHistoryIDForRollback > 0 && CutOfHistoryIDForRollback != null)
                    {
                        m_objCutOfHistoryForRollback = Owner.CutOfHistoryCollection.FindByID(CutOfHistoryIDForRollback.Value);
                        
                        if (m_objCutOfHistoryForRollback == null)
                        {// Где-то мы не все АИ грузим.
                            m_objCutOfHistoryForRollback = new RCutOfHistory(CutOfHistoryIDForRollback.Value);
                        }
                    }
                }

                return m_objCutOfHistoryForRollback;
            }
        }

        /// <summary>
        /// Признак последнего архива при откате
        /// </summary>
        /// <returns></returns>
        [RSavedProperty("M10RBLT")]
        private decimal nIsLastForRollback
        {
            get { CheckLoad();  return m_nIsLastForRollback; }
            set 
            { 
                m_nIsLastForRollback = value;

                NotifyPropertyChanged(()=>IsLastForRollback);
            }
        }
        /// <summary>
        /// Признак последнего архива при откате
        /// </summary>
        /// <returns></returns>
        public bool IsLastForRollback
        {
            get
            {
                return nIsLastForRollback == 1;
            }
        }

        /// <summary>
        /// ИД объекта АИ его реального состояния, которое должно быпто быть. Для транза.
        /// </summary>
        [RSavedProperty("M10RTID")]
        public Decimal? CutOfHistoryOfRealObjectStateID 
        {
            get { CheckLoad();  return nCutOfHistoryOfRealObjectStateID; }
            private set 
            { 
                nCutOfHistoryOfRealObjectStateID = value;

                NotifyPropertyChanged(()=>CutOfHistoryOfRealObjectState);
            }
        }

        /// <summary>
        /// ссылка на объект АИ, реального состояния объекта, которое должно быпто быть. Для транза.
        /// </summary>
        public ICutOfHistory CutOfHistoryOfRealObjectState 
        {
            get
            {
                // Same resolution rule as CutOfHistoryForRollback: positive IDs only, collection
                // first, then an instance built from the ID.
                if (m_objCutOfHistoryRealObjectState == null && CutOfHistoryOfRealObjectStateID != null)
                {
                    if (CutOfHistoryOfRealObjectStateID > 0 && CutOfHistoryOfRealObjectStateID != null)
                    {
                        m_objCutOfHistoryRealObjectState = Owner.CutOfHistoryCollection.FindByID(CutOfHistoryOfRealObjectStateID.Value);

                        if (m_objCutOfHistoryRealObjectState == null)
                        {// Где-то мы не все АИ грузим.
                            m_objCutOfHistoryRealObjectState = new RCutOfHistory(CutOfHistoryOfRealObjectStateID.Value);
                        }
                    }
                }

                return m_objCutOfHistoryRealObjectState;
            }
        }
        
        /// <summary>
        /// Признак наличия расширенных атрибутов
        /// </summary>
        [RSavedProperty("M10EXPN")]
        private Decimal? nXMLPresent
        {
            get { CheckLoad();  return m_nXMLPresent; }
            set { m_nXMLPresent = value; }
        }
        /// <summary>
        /// Признак возможности загрузки истории
        /// </summary>
        /// <returns></returns>
        public bool IsXMLPresent
        {
            get 
            {
                // A null flag means no XML. Any nonzero value, not just 1, counts as present.
                if (nXMLPresent != null)
                {
                    return nXMLPresent.Value != 0;
                }
                else 
                    return false;

            }
        }
        /// <summary>
        /// Дата операционного дня создания записи. Устанавливается в момент вставки
        /// </summary>
        [RSavedProperty("M10ODDT")]
        public DateTime? OperDate
        {
            get { CheckLoad(); return m_OperDate; }
            private set 
            {
                m_OperDate = value;

                RaisePropertyChanged(()=>OperDate);
            }
        }
        /// <summary>
        /// Ссылка на операцию (или файл обработки)
        /// </summary>
		[RSavedProperty("M10OPID")]
        public Decimal? OPID
        {
			get { CheckLoad();  return nOPID; }
            private set 
            {
				nOPID = value;

                RaisePropertyChanged(() => OPID);
			}
		}

        /// <summary>
        /// Файл обработки
        /// </summary>
        public IPostReceiveFile PostFile
        {
            get
            {
                CheckLoad();
                // CheckLoad runs first so OPID is filled. The try flag is set before the factory
                // call, so after an RGeneralException PostFile stays null for good. Other
                // exception types propagate, and later reads still return null because the flag is
                // already set.
                if (m_objPostFile == null && OPID != null && !tryGetPostFile)
                {
                    tryGetPostFile = true;

                    try
                    {
                        m_objPostFile = RBusinessObjectFactory.Current.GetObject<IPostReceiveFile>(OPID.Value);
                        m_objPostFile.Load();
                    }
                    catch (RGeneralException)
                    {
                        m_objPostFile = null;
                    }
                }

                return m_objPostFile;
            }
        }

        /// <summary>
        /// Операция
        /// </summary>
        public IBankOperation BankOperation
        {
            get
            {
                // OPID's getter performs the CheckLoad here. The flag allows only one attempt,
                // whether it succeeds or fails.
                if (m_objBankOperation == null && OPID != null && !tryGetBankOperation)
                {
                    tryGetBankOperation = true;
                    try
                    {
                        // Rolled-back records store OPID negated (see IsRollbacked), so the
                        // absolute value is the operation ID. For example, OPID -1234 loads
                        // operation 1234.
                        decimal id = System.Math.Abs(OPID.Value);
                        m_objBankOperation = RBusinessObjectFactory.Current.GetObject<IBankOperation>(id);
                        m_objBankOperation.Load();
                    }
                    catch (RGeneralException)
                    {
                        // If OPID does not resolve to an operation, it is read as a
                        // processing-file reference and that file's operation is used, or null
                        // when no file loads.
                        m_objBankOperation = PostFile != null ? PostFile.BankOperation : null;
                    }
                }
                return m_objBankOperation;
            }
        }
        /// <summary>
        /// Ссылка на типовую операцию
        /// </summary>
        [RSavedProperty("M10OPTP")]
        public Decimal? OPTP
        {
            get { CheckLoad();  return m_nOPTP; }
            private set 
            { 
                m_nOPTP = value;

                RaisePropertyChanged(() => OPTP);
            }
        }

        /// <summary>
        /// Типовая операция
        /// </summary>
        public ITypicalOperation TypicalOperation
        {
            get
            {
                ITypicalOperation result = null;
                // Not cached, so every read queries the factory again. A null or zero OPTP yields
                // null, and the as cast yields null if the loaded object is not an
                // ITypicalOperation.
                if (this.OPTP.HasValue)
                {
                    if (this.OPTP != 0)
                    {
                        result = RBusinessObjectFactory.Current.GetObject(this.OPTP.Value, RObjectStandardTypes.TypicalOperation) as ITypicalOperation;
                    }
                }
                return result;
            }
        }
        
        /// <summary>
        /// Ссылка на операцию с процентами (или историческое свойство процентов)
        /// </summary>
		[RSavedProperty("M10PHID")]
        public Decimal? PHID
        {
			get { CheckLoad();  return nPHID; }
            private set 
            {
				nPHID = value;

                RaisePropertyChanged(() => PHID);
			}
		}
        /// <summary>
        /// Ссылка на сессию
        /// </summary>
		[RSavedProperty("M10SEID")]
        public Decimal? SEID
        {
			get { CheckLoad();  return nSEID; }
			private set
            {
				nSEID = value;

                RaisePropertyChanged(() => SEID);
			}
		}

        /// <summary>
        /// Признак факта сделанного отката
        /// </summary>
        public bool IsRollbacked
        {
            get
            {
                // A negative OPID marks a rolled-back record; a null, zero or positive OPID gives
                // false.
                if (OPID != null)
                {
                    return (OPID < 0);
                }
                return false;
            }
        }

        #region RObject
        protected override void VirtLoad(IRSaveProvider provider)
        {
            // Queries the row for this.ID. If the procedure returns no row, Load is not called and
            // the fields keep their current values.
            RCutOfHistoryLoadService service = new RCutOfHistoryLoadService();
            service.HistoryID = this.ID;
            using (IRDataReader reader = service.GetDataReader(provider))
            {
                if (reader.Read())
                {
                    Load(reader);
                }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Fixes the standard history type only after the base initialization has run.
            base.SetTypeID(RObjectStandardTypes.CutOfHistory);
        }

        #endregion

        private string GetXmlDocument()
        {
            // Fetches at most once, and only while IsXMLPresent holds. A null reply becomes an
            // empty string so the cache counts as filled. Without the flag nothing is fetched,
            // null is returned, and the check repeats on the next read.
            if (m_XmlDocument == null)
            {
                if (this.IsXMLPresent)
                {
                    RGetHistoryAsCLOBService service = new RGetHistoryAsCLOBService();
                    service.HistoryID = this.ID;
                    service.Execute();

                    m_XmlDocument = service.XmlDocument;

                    if (m_XmlDocument == null)
                    {
                        m_XmlDocument = String.Empty;
                    }
                }
            }
            return m_XmlDocument;
        }

        public String XmlDocument
        {
            get { return GetXmlDocument(); }
        }

        public override string ToString()
        {
            // The ID shown is the owner's ID and type, not this record's own ID, followed by the
            // change date and OPTP.
            return String.Format("ID='{0}' TypeID='{1}' {2} OPTP='{3}'", OwnerID, OwnerTypeID, ChangeDate, OPTP);
        }
        /// <summary>
        /// Возвращает АИ по дате для объекта
        /// </summary>
        /// <param name="owner">Объект</param>
        /// <param name="date">Дата (указывается, когда нужно взять АИ по ее дате создания. Nullable, если дата не указана, берется последний АИ</param>
        /// <returns></returns>
        public static RCutOfHistory GetObjectCutOfHistoryOnDate(IObject owner, DateTime? date = null)
        {
            RCutOfHistory result = null;
            RGetObjectHtidOnDateService service;

            // With no date, the one-argument service constructor sends a null date parameter,
            // which per the parameter note selects the latest record.
            if (!date.HasValue)
            {
                service = new RGetObjectHtidOnDateService(owner);
            }
            else
            {
                service = new RGetObjectHtidOnDateService(owner, date.Value);
            }

            service.Execute();


            // Only a positive returned ID produces a record; null, zero or negative gives null.
            // The new instance holds just the ID until its getters call CheckLoad.
            if (service.Result > 0 && service.Result != null)
            {
                result = new RCutOfHistory(service.Result.Value);
            }

            return result;
        }

        /// <summary>
        /// Возвращает АИ по дате для объекта
        /// </summary>
        /// <param name="owner">Объект</param>
        /// <param name="date">Дата (указывается, когда нужно взять АИ которая равна времени или попадает в диапазон времени (MAX(M10CHDT), CE.DTTM))</param>
        /// <returns></returns>
        public static RCutOfHistory GetObjectCutOfHistoryOnDateTime(IObject owner, DateTime date)
        {
            RCutOfHistory result = null;
            RGetObjectHtidOnDateTimeService service;

            service = new RGetObjectHtidOnDateTimeService(owner, date);

            service.Execute();


            // Same rule as GetObjectCutOfHistoryOnDate: only a positive ID yields a record built
            // from that ID.
            if (service.Result > 0 && service.Result != null)
            {
                result = new RCutOfHistory(service.Result.Value);
            }

            return result;
        }
    }
}
