/*
 * Holds an arrest-cancellation document as a business object with lazy loading. VirtLoad reads a
 * single database row by ID through a load service and maps its columns onto properties, parsing a
 * flag string on the way. VirtSave writes the document back through an insert or update service,
 * rebuilding that flag string. Related objects are resolved on first read and cached under
 * SyncObject: the owner document comes from the object-link collection, the bailiff department
 * from ApplicantID and ApplicantTypeID, and the bailiff from BailiffID. The IsBailiffPresent flag
 * gates what the bailiff-related getters return and what gets saved.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using QUARATOR;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Document.Internal.Service;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Metadata.Validity;
using QUARATOR.Extension;
using QUARATOR.FinancialMonitoring;
using QUARATOR.Utils;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Документ отмены ареста
    /// </summary>
    [RSavedClassProperty("N42DOCN", "Name")]
    public class RCancelDocument : RBusinessObject
    {
        #region Constructor
        public RCancelDocument() : base(ObjectUsingMode.License) { }
        /// <summary>
        /// Builds the object for an existing id; its data is read later through CheckLoad and
        /// VirtLoad.
        /// </summary>
        public RCancelDocument(decimal id, ObjectUsingMode usingMode) : base(id, usingMode) { }

        protected override void Initialize()
        {
            base.Initialize();
            // The type is set after base initialization, so every instance ends up with the
            // ArrestCancelDocument type.
            this.SetTypeID(RObjectStandardTypes.ArrestCancelDocument);
        }
        #endregion
        #region Flags
        /// <summary>
        /// Only bit 3 has meaning, and it lines up with character 3 of the string that
        /// GetStringFlags builds.
        /// </summary>
        [Flags]
        private enum RCancelFlags : uint
        {
            NoBits = 0,
            BailiffPresent = (1 << 3), // Присутствие в иске сведений об исполнительном производстве
        }
        public bool IsBailiffPresent
        {
            get { return Flags.BitGet(RCancelFlags.BailiffPresent); }
            // The setter notifies the bailiff properties as well, because their getters return
            // null whenever this flag is off.
            set
            {
                Flags = Flags.SetFlag(RCancelFlags.BailiffPresent, value);
                NotifyPropertyChanged(() => this.IsBailiffPresent);
                NotifyPropertyChanged(() => this.Bailiff);
                NotifyPropertyChanged(() => this.BailiffDocumentDate);
                NotifyPropertyChanged(() => this.BailiffDocumentNumber);
            }
        }

        private RCancelFlags Flags
        { get { CheckLoad(); return m_Flags; } set { this.m_Flags = value; } }
        private RCancelFlags m_Flags; 	//N42FLAG


        /// <summary>
        /// Builds a 7-character flag string in which character 2 is always '1' and character 3
        /// carries the bailiff flag. For example, with a bailiff present the result is "0011000",
        /// and without one it is "0010000".
        /// </summary>
        private string GetStringFlags()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append('0'); //Выбор свободен! // 0
            sb.Append('0'); //Выбор свободен! 
            sb.Append('1'); //Выбор свободен! // 2

            sb.Append(IsBailiffPresent ? '1' : '0'); //Присутствие информации исполнительном производстве // 3

            sb.Append('0'); //Выбор свободен! 
            sb.Append('0'); //Выбор свободен! // 5
            sb.Append('0'); //Выбор свободен! // 6
            return sb.ToString();
        }
        private void SetStringFlags(string flags)
        {
            // A null or empty string leaves the flag unchanged. A non-empty string shorter than 4
            // characters clears it; for example, "001" gives false and "0011000" gives true.
            if (!string.IsNullOrEmpty(flags))
            {
                IsBailiffPresent = (flags.Length > 3 && (flags[3] == '1'));
            }
        }

        /// <summary>
        /// This property has no setter, so the saved value is always rebuilt from the current
        /// flags. Loading goes through SetStringFlags instead.
        /// </summary>
        [RSavedProperty("N42FLAG")]
        private string StringFlags
        {
            get { return GetStringFlags(); }
        }

        #endregion
        #region Implement IDocument
        [RSavedProperty("N42DNRG")]
        public DateTime? ExecutiveDocumentStartDate
        { get { CheckLoad(); return m_ExecutiveDocumentStartDate; } set { m_ExecutiveDocumentStartDate = value; NotifyPropertyChanged(() => ExecutiveDocumentStartDate); } }
        private DateTime? m_ExecutiveDocumentStartDate;//Дата выставления иска судом

        [RSavedProperty("N42DTST")]
        public DateTime? StartDate
        { get { CheckLoad(); return m_StartDate; } set { m_StartDate = value; NotifyPropertyChanged(() => StartDate); } }
        private DateTime? m_StartDate;//Дата выставления иска судом

        [RSavedProperty("N42DTEX")]
        public DateTime? ExecutiveDocumentFinishDate
        { get { CheckLoad(); return m_ExecutiveDocumentFinishDate; } set { m_ExecutiveDocumentFinishDate = value; NotifyPropertyChanged(() => ExecutiveDocumentFinishDate); } }
        private DateTime? m_ExecutiveDocumentFinishDate;//Дата окончания действия иска

        [RSavedProperty("N42DOCD")]
        public string ExecutiveDocumentNumber
        { get { CheckLoad(); return m_ExecutiveDocumentNumber; } set { m_ExecutiveDocumentNumber = value; NotifyPropertyChanged(() => ExecutiveDocumentNumber); } }
        private string m_ExecutiveDocumentNumber;//Номер исполнительного документа (ИД)

        [RSavedProperty("N42COMM")]
        public string Comment
        { get { CheckLoad(); return m_Comment; } set { m_Comment = value; NotifyPropertyChanged(() => Comment); } }
        private string m_Comment;

        [RSavedProperty("N42XINF")]
        private string XmlInfo
        { get { CheckLoad(); return m_XmlInfo; } set { m_XmlInfo = value; NotifyPropertyChanged(() => XmlInfo); } }
        private string m_XmlInfo;

        /// <summary>
        /// Caches the owner document. A null value means "not found yet", so the getter scans the
        /// links again on every read until it finds one.
        /// </summary>
        private QUARATOR.Business.Core.IBusinessObject m_Owner;
        /// <summary>
        /// The getter uses double-checked locking: a quick unlocked read, then a second read under
        /// SyncObject so that only one thread scans ObjectLinkCollection. It takes the first
        /// non-deleted link of the temp-ownership typical link, whose member is the owner.
        /// </summary>
        [RValidateProperty]
        public QUARATOR.Business.Core.IBusinessObject OwnerDocument
        {
            get
            {
                var _owner = m_Owner;
                if (_owner == null)
                {
                    lock (SyncObject) // для ускорения
                    {
                        _owner = m_Owner;
                        if (_owner == null)
                        {
                            ITypicalLink tl = RTypicalLink.GetTypicalLink(StandardTypicalLink.RArrestReceiveDocumentOnTempOwnership);
                            foreach (IObjectLink link in ObjectLinkCollection)
                            {
                                if (!link.Deleted && link.TypicalLink.Equals(tl))
                                {
                                    _owner = link.Member as QUARATOR.Business.Core.IBusinessObject;
                                    // Only the first matching live link is used; any later ones
                                    // are ignored.
                                    break;
                                }
                            }
                            m_Owner = _owner;
                        }
                    }
                }
                return _owner;
            }
            internal set
            {
                //Проверяем наличие связи с нужным типом ссылки
                var tl = RTypicalLink.GetTypicalLink(StandardTypicalLink.RArrestReceiveDocumentOnTempOwnership);
                // Every link of this typical type is first marked deleted, so assigning null
                // leaves no live owner link behind.
                foreach (var l in ObjectLinkCollection)
                {
                    if (l.TypicalLink.Equals(tl))
                    {
                        l.Deleted = true;
                    }
                }

                this.m_Owner = value;
                //Имеем дело не с пустой ссылкой? выставляем новую ссылку
                if (value != null)
                {
                    RObjectLink l = null;
                    //Ищем старую связь
                    foreach (var _l in ObjectLinkCollection)
                    {
                        if (_l.TypicalLink.Equals(tl))
                        {
                            l = _l as RObjectLink;
                            //Востанавливаем связь
                            l.Deleted = false;
                            l.Member = value;
                        }
                    }
                    //Связь не найдена
                    if (l == null)
                    {
                        //Создаем связь с тем, чей мы будем владельцем
                        l = tl.TryCreateLink(this, value, string.Empty) as RObjectLink;
                        //Созданная связь - новая
                        l.New = true;

                        this.ObjectLinkCollection.Add(l);
                    }
                }

                NotifyPropertyChanged(() => OwnerDocument);
            }
        }
        #endregion
        [RSavedProperty("N42FRID")]
        public long? FileReceiveID
        { get { CheckLoad(); return m_FileReceiveID; } private set { m_FileReceiveID = value; } }
        private long? m_FileReceiveID;// идентификатор сообщения о получении  KI000004ASD220100305153516666666 

        [RSavedProperty("N42SOID")]
        public ObjectSource Source
        { get { CheckLoad(); return m_Source; } private set { m_Source = value; } }

        private ObjectSource m_Source;

        /// <summary>
        /// The cached department stays null whenever the applicant type is neither OSP type, so
        /// those reads recompute every time and return null.
        /// </summary>
        private QUARATOR.FinancialMonitoring.IOSPEntry m_BailiffDepartment = null;
        public QUARATOR.FinancialMonitoring.IOSPEntry BailiffDepartment
        {
            get
            {
                var _BailiffDepartment = m_BailiffDepartment;
                // Nothing is looked up when ApplicantID is 0. The object is fetched through the
                // factory only for ROSPEntry or RUnifiedOSPEntry applicant types.
                if (_BailiffDepartment == null && this.ApplicantID != 0)
                {
                    lock (SyncObject) // для ускорения
                    {
                        _BailiffDepartment = m_BailiffDepartment;
                        if (_BailiffDepartment == null && this.ApplicantID != 0)
                        {
                            switch ((RObjectStandardTypes)this.ApplicantTypeID)
                            {
                                case RObjectStandardTypes.ROSPEntry:
                                case RObjectStandardTypes.RUnifiedOSPEntry:
                                    _BailiffDepartment = (QUARATOR.FinancialMonitoring.IOSPEntry)RBusinessObjectFactory.Current.GetObject((decimal)(this.ApplicantID), (RObjectStandardTypes)this.ApplicantTypeID);
                                    m_BailiffDepartment = _BailiffDepartment;
                                    break;
                            }
                        }
                    }
                }
                return _BailiffDepartment;
            }
            set
            {
                // Both ids are reset first, so assigning null leaves ApplicantID and
                // ApplicantTypeID at 0. A non-null department supplies its ID, cast to long, and
                // its TypeID.
                ApplicantID = 0;
                ApplicantTypeID = 0;
                m_BailiffDepartment = value;
                if (value != null)
                {
                    ApplicantID = (long)value.ID;
                    ApplicantTypeID = value.TypeID;
                }
                NotifyPropertyChanged(() => this.BailiffDepartment);
            }
        }
        /// <summary>
        /// Идентификатор учреждения, принявшего исполнительный документ
        /// </summary>
        [RSavedProperty("N42MBID")]
        public long ApplicantID
        {
            get { CheckLoad(); return m_ApplicantID; }
            // The setter is private, so the applicant changes only through BailiffDepartment or
            // when loading.
            private set { m_ApplicantID = value; NotifyPropertyChanged(() => ApplicantID); }
        }
        private long m_ApplicantID; // идентификатор учреждения  (ID in NCLIENT.Bank + ID in NCLIENT.Department)
        /// <summary>
        /// Тип учреждения, принявшего исполнительный документ
        /// </summary>
        [RSavedProperty("N42MBST")]
        public long ApplicantTypeID
        {
            get { CheckLoad(); return m_ApplicantTypeID; }
            private set { m_ApplicantTypeID = value; NotifyPropertyChanged(() => ApplicantTypeID); }
        }
        private long m_ApplicantTypeID; // тип учреждения, принявшего исполнительный документ
        /// <summary>
        /// Подразделение, принявшее исполнительный документ
        /// </summary>
        [RSavedProperty("N80SDPT")]
        public string ExecutiveDocumentSourceDepartment
        { get { CheckLoad(); return m_ExecutiveDocumentSourceDepartment; } set { m_ExecutiveDocumentSourceDepartment = value; NotifyPropertyChanged(() => ExecutiveDocumentSourceDepartment); } }
        private string m_ExecutiveDocumentSourceDepartment; //  – Подразделение, которое запросило исполнительный документ для наложения ареста
        #region Информация о судебном исполнителе
        [RSavedProperty("N80BNUM")]
        public string BailiffDocumentNumber
        { get { CheckLoad(); return IsBailiffPresent ? m_BailiffDocumentNumber : null; } set { m_BailiffDocumentNumber = value; NotifyPropertyChanged(() => BailiffDocumentNumber); } }
        private string m_BailiffDocumentNumber; // Номер судебного акта или присуждении взыскания

        [RSavedProperty("N80BDAT")]
        public DateTime? BailiffDocumentDate
        { get { CheckLoad(); return IsBailiffPresent ? m_BailiffDocumentDate : null; } set { m_BailiffDocumentDate = value; NotifyPropertyChanged(() => BailiffDocumentDate); } }
        private DateTime? m_BailiffDocumentDate; // дата судебного акта

        [RSavedProperty("N80BAID")]
        public long BailiffID
        { get { CheckLoad(); return m_BailiffID; } private set { m_BailiffID = value; NotifyPropertyChanged(() => BailiffID); } }
        private long m_BailiffID;


        private QUARATOR.Business.Client.INatural m_Bailiff = null;
        public QUARATOR.Business.Client.INatural Bailiff
        {
            get
            {
                var _Bailiff = m_Bailiff;
                // The bailiff is fetched as a NaturalClient only when there is a non-zero id and
                // the flag is on. Otherwise the cached value is returned, and that is null unless
                // one was assigned.
                if (BailiffID != 0 && IsBailiffPresent && _Bailiff == null)
                {
                    lock (SyncObject) // для ускорения
                    {
                        _Bailiff = m_Bailiff;
                        if (_Bailiff == null)
                        {
                            _Bailiff = (QUARATOR.Business.Client.INatural)RBusinessObjectFactory.Current.GetObject(BailiffID, RObjectStandardTypes.NaturalClient);
                            m_Bailiff = _Bailiff;
                        }
                    }
                }
                return _Bailiff;
            }
            set
            {
                m_Bailiff = value;

                // Assigning null sets BailiffID to 0. Any other value copies its ID, truncated to
                // long.
                BailiffID = m_Bailiff == null ? 0 : (long)m_Bailiff.ID;
                NotifyPropertyChanged(() => Bailiff);
            }
        }
        #endregion

        #region Load
        protected override void VirtLoad(IRSaveProvider provider)
        {
            RArrestDocumentLoadService loadSrv = new RArrestDocumentLoadService(this.ID);
            using (IRDataReader _read = loadSrv.GetDataReader(provider))
            {
                // Only the first row is used. An empty result throws, with the id shown as a long
                // in the message.
                if (_read.Read())
                    this.Load(_read);
                else
                    throw new InvalidOperationException("Не найден документ отмены с идентификатором " + ((long)this.ID).ToString());
            }
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            object o = null;
            // Columns read through Convert.ToString turn DBNull into an empty string, not null.
            // The nullable id and date columns are checked against DBNull explicitly, and the id
            // columns fall back to 0.
            SetID(Convert.ToDecimal(reader["N42DOID"]));
            SetTypeID(Convert.ToInt64(reader["N42OBTP"]));
            ApplicationStateID = (Convert.ToInt32(reader["N42SCDE"]));
            Name = (Convert.ToString(reader["N42DOCN"]));
            // The flags are parsed before the bailiff fields, so the IsBailiffPresent setter runs
            // here and raises its change notifications during loading.
            SetStringFlags(Convert.ToString(reader["N42FLAG"]));

            ExecutiveDocumentNumber = Convert.ToString(reader["N42DOCD"]);
            ExecutiveDocumentSourceDepartment = Convert.ToString(reader["N80SDPT"]);

            o = reader["N42MBID"];
            ApplicantID = o == DBNull.Value ? 0 : Convert.ToInt64(o);
            o = reader["N42MBST"];
            ApplicantTypeID = o == DBNull.Value ? 0 : Convert.ToInt64(o);
            o = reader["N80BAID"];
            BailiffID = o == DBNull.Value ? 0 : Convert.ToInt64(o);
            BailiffDocumentNumber = Convert.ToString(reader["N80BNUM"]);
            RCurrency ccy = (RCurrency)QUARATOR.Business.Money.RCurrency.ResidentCurrency;

            o = reader["N80BDAT"];
            if (o == DBNull.Value)
                BailiffDocumentDate = null;
            else
                BailiffDocumentDate = Convert.ToDateTime(o);

            o = reader["N42DNRG"];
            if (o == DBNull.Value)
                ExecutiveDocumentStartDate = null;
            else
                ExecutiveDocumentStartDate = Convert.ToDateTime(o);
            o = reader["N42DTST"];
            if (o == DBNull.Value)
                StartDate = null;
            else
                StartDate = Convert.ToDateTime(o);
            o = reader["N42DTEX"];
            if (o == DBNull.Value)
                ExecutiveDocumentFinishDate = null;
            else
                ExecutiveDocumentFinishDate = Convert.ToDateTime(o);


            o = reader["N42FRID"];
            // FileReceiveID is set only when the column holds a value; otherwise it keeps whatever
            // it held before.
            if (o != DBNull.Value)
            {
                FileReceiveID = Convert.ToInt64(o);
            }
            // N42SOID is converted with no DBNull check, so a null in this column makes the load
            // throw.
            this.Source = (ObjectSource)Convert.ToInt32(reader["N42SOID"]);

            Comment = Convert.ToString(reader["N42COMM"]);
            XmlInfo = Convert.ToString(reader["N42XINF"]);

            // In edit mode, SetDinProp runs after every column has been assigned.
            if (IsEditMode)
            {
                SavedPropColl.SetDinProp(this);
            }
        }
        #endregion
        #region Validate

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection ec = base.VirtCheckValue(propName, propValue);
            if (Deleted)
            {
                switch (propName)
                {
                    case "IsBailiffPresent":
                        break;
                }
            }
            return ec;
        }

        #endregion
        #region Delete

        /// <summary>
        /// Deletion is done entirely by the delete service for this ID, run on the caller's
        /// provider.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            RArrestDocumentDeleteService delSrv = new RArrestDocumentDeleteService(this.ID);
            delSrv.Execute(pConnection);
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection ec = base.VirtValidateBeforeSaving(provider);

            return ec;
        }


        #endregion
        #region Save
        protected override bool IsChanged()
        {
            bool changed = base.IsChanged();

            return changed;
        }

        private string GetXmlInfo()
        {
            string infoXml = this.XmlInfo;

            return infoXml;
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // The whole save runs under SyncObject, the same lock the lazy getters use.
            lock (SyncObject)
            {
                if (New || Changed)
                {
                    RArrestDocumentInsertService insSrv;
                    // New documents go to the insert service. Changed documents go to the update
                    // service, which is a subclass of it, so both receive the same parameters
                    // below.
                    if (New)
                    {
                        insSrv = new RArrestDocumentInsertService(this.ID);
                    }
                    else
                    {
                        insSrv = new RArrestDocumentUpdateService(this.ID);
                    }
                    insSrv.Name = this.Name;
                    insSrv.Flags = StringFlags;
                    insSrv.TypeID = this.TypeID;
                    insSrv.State = this.ApplicationStateID;
                    insSrv.StartDate = this.StartDate;
                    insSrv.ExecutiveDocumentNumber = this.ExecutiveDocumentNumber;
                    insSrv.ExecutiveDocumentStartDate = this.ExecutiveDocumentStartDate;
                    insSrv.ExecutiveDocumentFinishDate = this.ExecutiveDocumentFinishDate;

                    insSrv.ExecutiveDocumentSourceDepartment = this.ExecutiveDocumentSourceDepartment;
                    insSrv.ApplicantID = this.ApplicantID;
                    insSrv.ApplicantTypeID = this.ApplicantTypeID;
                    insSrv.Comment = this.Comment;
                    insSrv.AdditionalInfo = GetXmlInfo();
                    insSrv.Dummy = 0;


                    // When IsBailiffPresent is false, the number and date getters already return
                    // null, and BailiffID is forced to 0 here, so no bailiff data is written.
                    insSrv.BailiffDocumentNumber = this.BailiffDocumentNumber;
                    insSrv.BailiffDocumentDate = this.BailiffDocumentDate;
                    insSrv.BailiffID = IsBailiffPresent ? this.BailiffID : 0;

                    insSrv.Execute(provider);

                    if (New)
                    {
                        // After an insert, the object's ID is replaced by the ArrestID that the
                        // service returns.
                        this.SetID(insSrv.ArrestID);
                    }
                }
                else
                {
                    // An unchanged document skips the services and only records a modify event.
                    // The base save below runs in both cases.
                    this.SetEvent_ModifyObject(provider);
                }
                base.VirtSave(provider);
            }
        }


        #endregion
    }
}
