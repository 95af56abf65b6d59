/*
 * Represents a generic business document whose fields are mapped by attributes to stored-procedure
 * parameters for loading, saving and deleting. Nearly every mapped getter calls CheckLoad before
 * returning its backing field, so the first read of a document built from an ID pulls its stored
 * values. Related objects (owner, client, agreement, source type) are resolved from stored IDs
 * through the business object factory or standard collections, and assigning an object writes its
 * ID back. The agreement and third-party lists filter ObjectLinkCollection by pair IDs that a
 * subclass must supply by overriding the Get…PairId methods, which throw here. Saving links
 * attached files before the base save unless bulk XML saving is on, and deleting removes each
 * attached file before the base delete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Xml;
using QUARATOR.Unity.Core;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// The class-level mappings send ID as an input-output decimal when saving, so the procedure
    /// can hand a value back, and as an input when loading; on delete it goes out under the name
    /// p_nDocumentID.
    /// </summary>
    [RLoadProcedure("SOURCEDOC.DocumentGet")]
    [RSavedProcedure("SOURCEDOC.Document_Save")]
    [RDeleteProcedure("SOURCEDOC.Document_Delete")]

    [RSavedClassProperty("DocumentID", "DocumentID", "ID", DeleteName = "p_nDocumentID", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
    [RSavedClassProperty("N42SCDE", "State", "ApplicationStateID")]
    [RSavedClassProperty("N42OBTP", "TypeID", "TypeID", DeleteName = "")]
    [RSavedClassProperty("N42DOCD", "DocNumber", "Name")]
    [RSavedClassProperty("", "New", "New")]

    [DataContract]
    public class RDocument<T> : RBusinessObject<T>, IDocument where T : IConvertible
    {
        /// <summary>
        /// Holds the agreement object for the current AGID. The AGID setter clears it, and the
        /// Agreement getter fills it again on the next read.
        /// </summary>
        private IBaseAgree _agreement;

        private decimal? _oidc;

        /// <summary>
        /// Уникальный ID связанного с документом С/Д
        /// </summary>
        [RSavedProperty("N42OIDC", "OIDC")]
        public virtual decimal? OIDC
        {
            get
            {
                // CheckLoad runs before the field is returned so that a document created with only
                // an ID loads its stored values first. The other mapped getters in this class
                // follow the same order.
                CheckLoad();
                return _oidc;
            }

            set
            {
                _oidc = value;
                NotifyPropertyChanged("OIDC");
            }
        }

        private string _doca;

        [RSavedProperty("N42DOCA", "")]
        public string DOCA
        {
            get
            {
                CheckLoad();
                // A null value is replaced with an empty string and kept, so readers get "" rather
                // than null. The setter raises no change notification.
                if (_doca == null)
                {
                    _doca = string.Empty;
                }
                return _doca;
            }
            set
            {
                _doca = value;
            }
        }

        private int _dctp;

        private decimal _agid;

        protected decimal ObjectFileLinkId = 157;

        /// <summary>
        /// Идентификатор пары для связи документа с договором
        /// </summary>
        public decimal DocumentAgreePairId
        {
            // This is recomputed on every read through the virtual GetDocumentAgreePairId. It
            // throws NotImplementedException unless a subclass overrides that method.
            get
            {
                var documentAgreePairId = GetDocumentAgreePairId();
                return documentAgreePairId;
            }
        }

        /// <summary>
        /// Идентификаторы пар для связи документа с третьими лицами
        /// </summary>
        public List<decimal> DocumentThirdPartyPairIDs
        {
            get
            {
                // A new list is built on every read by GetDocumentThirdPartyPairIDs, which a
                // subclass must override. The base version throws.
                var documentThirdPartyPairIDs = GetDocumentThirdPartyPairIDs();
                return documentThirdPartyPairIDs;
            }
        }

        /// <summary>
        /// Идентификатор пары для связи документа с файлами
        /// </summary>
        public decimal DocumentFilePairId
        {
            get
            {
                // This comes from the virtual GetDocumentFilePairId on each read. It has the same
                // override requirement as the other pair IDs.
                var documentFilePairId = GetDocumentFilePairId();
                return documentFilePairId;
            }
        }

        [RSavedProperty("N42DCTP", "DCTP")]
        [DataMember(Name = "ClientDocumentType")]
        public int DCTP
        {
            get
            {
                CheckLoad();
                return _dctp;
            }
            set
            {
                _dctp = value;
            }
        }

        [RSavedProperty("N42AGID", "AGID")]
        [DataMember(Name = "AgreementID")]
        public decimal AGID
        {
            get
            {
                CheckLoad();
                return _agid;
            }
            set
            {
                // The cached agreement is dropped and Agreement is announced as changed, so the
                // next read of Agreement fetches the object for the new ID.
                _agid = value;
                _agreement = null;
                RaisePropertyChanged(() => Agreement);
            }
        }


        /// <summary>
        /// This list is replaced with a fresh one each time AgreementList is read.
        /// </summary>
        private IList<IBaseAgree> m_AgreementList = new List<IBaseAgree>();

        private DateTime? _dend;

        [RSavedProperty("N42DEND", "CancelationDate", SavedOraType = DbParameterType.DateTime)]
        [DataMember]
        public DateTime? CancelationDate
        {
            get
            {
                CheckLoad();
                return _dend;
            }
            set
            {
                _dend = value;
                NotifyPropertyChanged(() => CancelationDate);
            }
        }

        private DateTime? _dateNotaryRegistration;

        [RSavedProperty("N42DNRG", "DNRG", SavedOraType = DbParameterType.DateTime)]
        [DataMember]
        public DateTime? DateNotaryRegistration
        {
            get
            {
                CheckLoad();
                return _dateNotaryRegistration;
            }
            set
            {
                _dateNotaryRegistration = value;
                NotifyPropertyChanged(() => DateNotaryRegistration);
            }
        }

        private decimal? _oidb;

        [RSavedProperty("N42OIDB", "OIDB")]
        [DataMember(Name = "OperatorIDBlock")]
        public decimal? OIDB
        {
            get
            {
                CheckLoad();
                return _oidb;
            }
            set
            {
                _oidb = value;
                NotifyPropertyChanged(() => OIDB);
            }
        }

        private string _flags;

        [RSavedProperty("N42FLAG", "Flags")]
        [DataMember]
        public string Flags
        {
            get
            {
                CheckLoad();
                if (_flags == null)
                {
                    // Flags, like DOCA, DocCondition and Comment, is normalized from null to an
                    // empty string on read.
                    _flags = string.Empty;
                }
                return _flags;
            }
            set
            {
                _flags = value;
                NotifyPropertyChanged(() => Flags);
            }
        }

        private string _docn;

        [DataMember]
        [RSavedProperty("N42DOCN", "Name")]
        public string DocCondition
        {
            get
            {
                CheckLoad();
                if (_docn == null)
                {
                    _docn = string.Empty;
                }
                return _docn;
            }
            set
            {
                _docn = value;
                NotifyPropertyChanged(() => DocCondition);
            }
        }


        private DateTime? _StartDate;

        /// <summary>
        /// StartDate is the base for CalculateFinishDate, and the parameterless constructor sets it
        /// to today.
        /// </summary>
        [RSavedProperty("N42DTST", "StartDate", SavedOraType = DbParameterType.DateTime)]
        [RValidateProperty]
        [DataMember]
        public DateTime? StartDate
        {
            get
            {
                CheckLoad();
                return _StartDate;
            }
            set
            {
                _StartDate = value;
                NotifyPropertyChanged(() => StartDate);
            }
        }

        private DateTime? _finishdate;

        [RSavedProperty("N42DTEX", "FinishDate", SavedOraType = DbParameterType.DateTime)]
        [DataMember]
        [RValidateProperty]
        public DateTime? FinishDate
        {
            get
            {
                CheckLoad();
                return _finishdate;
            }
            set
            {
                _finishdate = value;
                NotifyPropertyChanged(() => FinishDate);
            }
        }

        private decimal? _ownerid;
        /// <summary>
        /// Cached owner object. It is rebuilt from OwnerID and OwnerTypeID only while it is null.
        /// </summary>
        private IObject objOwner;
        private long? _ownertypeid;

        /// <summary>
        /// Владелец документа
        /// </summary>
        public virtual IObject Owner
        {
            get
            {
                // The owner is fetched only when both IDs are present and positive. With an
                // OwnerID of 0 or a missing type, the getter returns whatever was last assigned,
                // which may be null.
                if (objOwner == null && OwnerTypeID != null && OwnerID != null && OwnerID > 0 && OwnerTypeID > 0)
                {
                    objOwner = RBusinessObjectFactory.Current.GetObject((decimal) OwnerID, (decimal) OwnerTypeID);
                }
                return objOwner;
            }
            // Assigning an owner keeps the ID pair in step with it: null clears both IDs, while an
            // object copies its ID and TypeID.
            set
            {
                objOwner = value;
                if (objOwner == null)
                {
                    OwnerID = null;
                    OwnerTypeID = null;
                }
                else
                {
                    OwnerID = value.ID;
                    OwnerTypeID = value.TypeID;
                }
                NotifyPropertyChanged(() => Owner);
            }
        }

        [RSavedProperty("N42MBID", "OwnerID")]
        [DataMember]
        public decimal? OwnerID
        {
            get
            {
                CheckLoad();
                return _ownerid;
            }
            set
            {
                _ownerid = value;
            }
        }

        /// <summary>
        /// This writes the backing fields directly, so it skips CheckLoad and the setters. The
        /// cached owner is dropped, so the next read of Owner fetches the object for the new ID
        /// pair.
        /// </summary>
        public void SetOwner(decimal? id, long? typeId)
        {
            _ownerid = id;
            _ownertypeid = typeId;
            objOwner = null;
            NotifyPropertyChanged(() => Owner);
        }

        /// <summary>
        /// This is protected, so callers outside the class hierarchy set the owner type through
        /// Owner or SetOwner.
        /// </summary>
        [RSavedProperty("N42MBST", "OwnerTypeID")]
        [DataMember]
        protected long? OwnerTypeID
        {
            get
            {
                CheckLoad();
                return _ownertypeid;
            }
            set
            {
                _ownertypeid = value;
            }
        }

        #region CLIENT

        private decimal? _CLID;

        [RSavedProperty("N42CLID", "CLID", SavedOraType = DbParameterType.Decimal)]
        [DataMember(Name = "ClientID")]
        public decimal? CLID
        {
            get
            {
                CheckLoad();
                return _CLID;
            }
            set
            {
                _CLID = value;
            }
        }

        private long? _CLTP;

        [RSavedProperty("N42CLTP", "CLTP", SavedOraType = DbParameterType.Number)]
        [DataMember(Name = "ClientTypeID")]
        public long? CLTP
        {
            get
            {
                CheckLoad();
                return _CLTP;
            }
            set
            {
                _CLTP = value;
            }
        }

        private INatural _Client;

        /// <summary>
        /// Ссылка на объект клиент
        /// </summary>
        [IgnoreDataMember]
        public INatural Client
        {
            get
            {
                CheckLoad();
                // The client is resolved once and then cached. A positive CLID fetches the stored
                // client; otherwise a new RClient marked New is created. Either way the document
                // subscribes to the client's PropertyChanged.
                if (_Client == null)
                {
                    if (CLID != null && CLID > 0)
                    {
                        _Client = RBusinessObjectFactory.Current.GetObject(CLID, typeof (RClient)) as RClient;
                    }
                    else
                    {
                        _Client = new RClient();
                        Client.New = true;
                    }
                    _Client.PropertyChanged += Client_PropertyChanged;
                }
                return _Client;
            }
            set
            {
                // The handler is detached from the previous client so that its later ID changes no
                // longer overwrite CLID.
                if (_Client != null)
                {
                    _Client.PropertyChanged -= Client_PropertyChanged;
                }
                _Client = value;
                if (_Client != null)
                {
                    _Client.PropertyChanged += Client_PropertyChanged;
                    // CLID is copied right away, so the stored ID matches the assigned client even
                    // before that client raises any event.
                    CLID = _Client.ID;
                }
                NotifyPropertyChanged(() => Client);
            }
        }

        /// <summary>
        /// This keeps CLID in step with the attached client. When the client's ID changes, for
        /// example after a new client gets its ID on save, the new value is copied into CLID.
        /// </summary>
        private void Client_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ID")
            {
                CLID = _Client.ID;
            }
        }
        #endregion

        private decimal? _oids;

        [DataMember(Name = "OperatorIDStart")]
        [RSavedProperty("N42OIDS", "OIDS")]
        public virtual decimal? OIDS
        {
            get
            {
                CheckLoad();
                return _oids;
            }
            set
            {
                _oids = value;
                NotifyPropertyChanged(() => OIDS);
            }
        }

        private string _comment;

        [RSavedProperty("N42COMM", "Comment")]
        [DataMember]
        [RValidateProperty]
        public string Comment
        {
            get
            {
                CheckLoad();
                if (_comment == null)
                {
                    _comment = string.Empty;
                }
                return _comment;
            }
            set
            {
                _comment = value;
                NotifyPropertyChanged(() => Comment);
            }
        }

        private decimal? _dobr;

        [RSavedProperty("N42DOBR", "DOBR", SavedOraType = DbParameterType.Decimal)]
        [DataMember(Name = "DocumentBlockReason")]
        public decimal? DOBR
        {
            get
            {
                CheckLoad();
                return _dobr;
            }
            set
            {
                _dobr = value;
            }
        }

        private decimal? _originalfileimage;

        [RSavedProperty("N42DPTR", "OriginalFileImage", SavedOraType = DbParameterType.Decimal)]
        public decimal? OriginalFileImage
        {
            get
            {
                CheckLoad();
                return _originalfileimage;
            }
            set
            {
                _originalfileimage = value;
                NotifyPropertyChanged(() => OriginalFileImage);
            }
        }

        private string s_xmlInfo;

        [RSavedProperty("N42XINF", "XmlInfo")]
        protected string XMLInfo
        {
            get
            {
                CheckLoad();
                // Both null and empty are normalized to an empty string.
                if (string.IsNullOrEmpty(s_xmlInfo))
                {
                    s_xmlInfo = "";
                }
                return s_xmlInfo;
            }
            set
            {
                s_xmlInfo = value;
                RaisePropertyChanged(() => XMLInfo);
            }
        }

        private decimal? nSourceID;

        /// <summary>
        /// This public field backs ShowOnlyActualFiles. Its value is passed to the attached-files
        /// collection when that collection is first created.
        /// </summary>
        public bool showOnlyActualFiles = true;

        /// <summary>
        /// Идентификатор объекта, создавшего документ
        /// </summary>
        [RSavedProperty("N42FRID", "p_nFRID")]
        public decimal? SourceID
        {
            get
            {
                CheckLoad();
                return nSourceID;
            }
            set
            {
                nSourceID = value;
                NotifyPropertyChanged(() => SourceID);
            }
        }

        private decimal? nSourceTypeID;

        private IStandardCollectionItem objSourceType;

        /// <summary>
        /// Идентификатор типтового объекта, создавшего документ
        /// </summary>
        [RSavedProperty("N42SOID", "p_nSOID")]
        protected decimal? SourceTypeID
        {
            get
            {
                CheckLoad();
                return nSourceTypeID;
            }
            set
            {
                // The cached source-type object is reset, and both the ID and the object property
                // are announced, so bindings on either side refresh.
                nSourceTypeID = value;
                objSourceType = null;
                NotifyPropertyChanged(() => SourceTypeID);
                NotifyPropertyChanged(() => SourceType);
            }
        }

        /// <summary>
        /// Тип объека, создавшего документ
        /// </summary>
        [RValidateProperty]
        public IStandardCollectionItem SourceType
        {
            get
            {
                // The item is looked up in the SourceIdTypes standard collection on every read,
                // using the ID converted to int. For example, SourceTypeID 4 gives FindByID(4).
                // Without an ID the result is null.
                if (objSourceType == null && SourceTypeID != null)
                {
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SourceIdTypes).FindByID(Convert.ToInt32(SourceTypeID.Value));
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Assigning an item stores only its ID; null clears it. The SourceTypeID setter
                // then raises notifications for both properties.
                if (value != null)
                {
                    SourceTypeID = value.ID;
                }
                else
                {
                    SourceTypeID = null;
                }
            }
        }

        private decimal? nBitMask;

        [RSavedProperty("N42DOFL", "p_nDOFL")]
        protected virtual decimal? BitMask
        {
            get
            {
                CheckLoad();
                return nBitMask;
            }
            set
            {
                nBitMask = value;
                NotifyPropertyChanged(() => BitMask);
            }
        }

        [IgnoreDataMember]
        public IList<IBaseAgree> AgreementList
        {
            get
            {
                // Only links that are not deleted and whose typical link member ID equals
                // DocumentAgreePairId are kept. The pair ID is re-read for each link, and a member
                // that is not an IBaseAgree becomes a null entry because of the as cast.
                var agreementList =
                    from testlink in ObjectLinkCollection
                    where !testlink.Deleted && testlink.TypicalLinkMember.ID == DocumentAgreePairId
                    select testlink.Member as IBaseAgree;

                m_AgreementList = agreementList.ToList();

                return m_AgreementList;
            }
        }

        private IList<INatural> m_ThirdPartyList = new List<INatural>();

        /// <summary>
        /// Получить список третьих лиц связанных с документом c1 вытаскиванием в коллекцию
        /// (можно использовать для рест сервисов, например)
        /// </summary>
        [IgnoreDataMember]
        public IList<INatural> ThirdPartyList
        {
            get
            {
                // The join matches each non-deleted link against every pair ID in the list. A link
                // whose member ID appears twice in DocumentThirdPartyPairIDs therefore yields its
                // member twice. Members that are not INatural come out as null.
                var thirdPartyList =
                    from b in
                        from objectLink in ObjectLinkCollection
                        join pairID in DocumentThirdPartyPairIDs on objectLink.TypicalLinkMember.ID equals pairID
                        // фильтруем удаленные объекты
                        where !objectLink.Deleted
                        select new {objectLink, pairID}
                    select b.objectLink.Member as INatural;

                m_ThirdPartyList = thirdPartyList.ToList();

                return m_ThirdPartyList;
            }
        }

        private ROwnerFileObjectCollection objAttachedFiles;

        /// <summary>
        /// Коллекция связанных с документом файлов
        /// </summary>
        [DataMember]
        public ROwnerFileObjectCollection AttachedFiles
        {
            get
            {
                if (objAttachedFiles == null)
                {
                    // The collection is created on first access, with the ShowOnlyActualFiles
                    // value current at that moment, and is then reused.
                    objAttachedFiles = new ROwnerFileObjectCollection(this, ShowOnlyActualFiles);
                }
                return objAttachedFiles;
            }
        }

        /// <summary>
        /// Прикрипленные файлы есть
        /// </summary>
        public bool IsFilesPresent
        {
            // Calling Count() creates the attached-files collection if it does not exist yet.
            get { return AttachedFiles.Count() > 0; }
        }

        /// <summary>
        /// Используется для XML-Bulk сохранения нескольких документов, будут ли сохранятся атрибуты.
        /// </summary>
        [IgnoreDataMember]
        public bool IsXmlSave
        {
            // This takes the flag from the saved-property collection; VirtSave uses it to decide
            // whether to link files.
            get { return SavedPropColl.IsXmlSave; }
        }

        public bool ShowOnlyActualFiles
        {
            get { return showOnlyActualFiles; }
            set
            {
                showOnlyActualFiles = value;
                RaisePropertyChanged(() => ShowOnlyActualFiles);
            }
        }

        public override bool NeedToSave
        {
            get
            {
                // Changes to attached files alone also count as unsaved changes, even when no
                // mapped property has changed.
                if (base.NeedToSave)
                {
                    return true;
                }

                if (AttachedFiles != null && AttachedFiles.Changed)
                {
                    return true;
                }

                return false;
            }
        }

        public RDocument()
        {
            // The date is set through the setter, so a change notification is raised. The setter
            // does not call CheckLoad.
            StartDate = DateTime.Today;
        }

        public RDocument(decimal ID)
        {
            try
            {
                // The ID is set before Load so that the load procedure receives it as its input
                // parameter.
                this.ID = ID;
                Load();
            }
            catch (RDBSavedException)
            {
                // Only RDBSavedException is turned into a "not found" exception that carries the
                // ID. Any other exception from Load propagates unchanged.
                throw new Exception("Документ №" + ID + " не найден");
            }
        }

        public RDocument(int p_nState, int p_nTypeID, string p_sName, string p_sFlags, string p_sDocNumber, DateTime? p_dtStartDate, DateTime? p_dtFinishDate, int p_nOwnerID, int p_nOwnerTypeID, string p_sComment, int p_nOriginalFileImage, int p_nCLID, int p_nOIDS)
        {
            // New is set first so the object is treated as not yet stored. The integer arguments
            // are widened into the nullable properties, and OwnerTypeID is set through its
            // protected setter.
            New = true;
            ApplicationStateID = p_nState;
            TypeID = p_nTypeID;
            Name = p_sName;
            Flags = p_sFlags;
            Name = p_sDocNumber;
            StartDate = p_dtStartDate;
            FinishDate = p_dtFinishDate;
            OwnerID = p_nOwnerID;
            OwnerTypeID = p_nOwnerTypeID;
            Comment = p_sComment;
            OriginalFileImage = p_nOriginalFileImage;
            CLID = p_nCLID;
            OIDS = p_nOIDS;
        }

        public IBaseAgree Agreement
        {
            get
            {
                // A cache miss fetches the agreement for the current AGID, including when AGID is
                // 0. The result is cast as RBaseAgree and cached.
                CheckLoad();
                if (_agreement == null)
                {
                    _agreement = RBusinessObjectFactory.Current.GetObject(AGID, typeof(RBaseAgree)) as RBaseAgree;
                }
                return _agreement;
            }
            set
            {
                // AGID's setter clears _agreement, so the field is set again after AGID is
                // assigned; with a null agreement only the stored ID is zeroed.
                _agreement = value;
                if (_agreement != null)
                {
                    AGID = _agreement.ID;
                    _agid = value.ID;
                    _agreement = value;
                }
                else
                {
                    _agid = 0;
                }
                NotifyPropertyChanged("Agreement");
            }
        }

        /// <summary>
        /// Определяет конденцию вычисленного номера документа
        /// </summary>
        /// <param name="p_dtOperDate"></param>
        public virtual void GenerateNumber(DateTime p_dtOperDate)
        {
            // временно обнуляем номер на уровне объекта про пересчете он расчитается заново
            Name = String.Empty;

            try
            {
                // подготавливаем конфигурацию
                var p_dConfig = new Dictionary<string, string>();
                // The configuration passes the document type under the TYPE key to the DocNumber
                // attribute evaluation.
                p_dConfig.Add("TYPE", TypeID.ToString());

                Name = EvaluateDefaultValue(AttributeSystemName.DocNumber, p_dtOperDate, p_dConfig);
            }
            catch (ArgumentException)
            {
                // Если атрибут "Номер документа" не найден, ничего не делаем
                // пусть пользователь сам вычисляет номер документа
            }



            // пытаемся определить шаблон номера документа для текущего типа объекта: по-умолчанию или переопределенный
            // Если NUMBER == NULL, значит номер документа должен генерироваться вручную. Это задумано
            if (string.IsNullOrEmpty(Name))
            {
                // The template source depends on the type: debt restructuring arrangements read
                // DEBT_RESTRUCT_ARRANGE_NUM from the Debt section, and every other type reads
                // DOVER_NUM from the Doc section.
                var standartType = (RObjectStandardTypes) TypeID;
                string sNumberTemplate;
                if (standartType == RObjectStandardTypes.DebtRestructuringArrangement)
                {
                    sNumberTemplate = REnvironment.Current.BankConfigReader.GetStringValue((int) RConfigSection.Debt,
                                                                                "DEBT_RESTRUCT_ARRANGE_NUM");
                }
                else
                {
                    sNumberTemplate =
                        REnvironment.Current.BankConfigReader.GetStringValue((int) RConfigSection.Doc,
                                                                                "DOVER_NUM");
                }

                // рассчитываем фактический номер документа
                var p_Generator = ServiceLocator.Instance.Resolve<ITemplate>();
                p_Generator.Template = sNumberTemplate;

                Name = p_Generator.Interpret(DateTime.Now, new Dictionary<string, string>()).Value;
            }
        }

        /// <summary>
        /// Метод, высчитывающий дату окончания действия документа на основе соглашения
        /// </summary>
        public virtual void CalculateFinishDate()
        {
            // The report name is declared outside the try block so the FormatException handler can
            // include it in its message.
            string sReportName = string.Empty;

            /* Для типа документа определяется система расчета даты окончания действия документа(атрибут VALIDITY),
             * для системы вычислений определен отчет(тоже атрибут)вычисляющий смещения(года, месяцы, дни)
             * к дате начала действия документа(атрибут  TIME_SHIFT), полученная дата и будет датой окончания действия*/
            try
            {
                // Получаем необходимые атрибуты
                string sYearsColumnName = "YEARS";
                string sMonthsColumnName = "MONTHS";
                string sDaysColumnName = "DAYS";
                // The CloseDateCalcReport attribute names the report. An ArgumentException here
                // means the attribute is not defined, and it is swallowed below, leaving
                // FinishDate unchanged.
                sReportName = ((this[AttributeSystemName.CloseDateCalcReport]).Value).ToString();


                // A blank report name also leaves FinishDate untouched.
                if (!string.IsNullOrWhiteSpace(sReportName))
                {
                    CydaLixReport reportDef = CydaLixReport.GetReport(sReportName);
                    // The report must have all three columns, YEARS, MONTHS and DAYS. If any is
                    // missing, an RGeneralException is thrown before the report query runs.
                    if ((reportDef.Columns.Count(column => column.Name == sYearsColumnName) == 0) ||
                        (reportDef.Columns.Count(column => column.Name == sMonthsColumnName) == 0) ||
                        (reportDef.Columns.Count(column => column.Name == sDaysColumnName) == 0))
                    {
                        throw new RGeneralException("TEXT",
                                                    "Отчет, задающий смещение для вчисления даты окончания документа содержит неверный состав колонок");
                    }

                    // Строим запрос к базе данных с использованием фабрики
                    var dataCollection = new CYDALIXCollection(reportDef.SqlExpression);

                    // Only the first row of the filled collection is read. Each value is converted
                    // with ToString and then int.Parse.
                    dataCollection.Fill();

                    var years = int.Parse((dataCollection[0][sYearsColumnName]).ToString());
                    var months = int.Parse((dataCollection[0][sMonthsColumnName]).ToString());
                    var days = int.Parse((dataCollection[0][sDaysColumnName]).ToString());

                    // The offsets apply in the order years, months, days. For example, a start on
                    // the 31st of January with 0, 1 and 1 first clamps to the last day of
                    // February, then adds one day. A null StartDate makes .Value throw, and that
                    // exception is not caught here.
                    FinishDate = StartDate.Value.AddYears(years).AddMonths(months).AddDays(days);
                }
            }
            catch (ArgumentException)
            {
                // если атрибут не определен, то ничего не делаем - по документам это поле проставлять не обязательно
            }
            catch (FormatException)
            {
                // Non-numeric report values are rethrown as an RGeneralException that names the
                // report.
                throw new RGeneralException("TEXT", string.Format("Ошибка преобразования полученных данных в отчете {0} в число", sReportName));
            }
        }

        /// <summary>
        /// This helper lets subclasses turn a typical-link kind and the owner and member types into
        /// member IDs. A memberTypeID of 0 is passed on unchanged to the collection lookup.
        /// </summary>
        protected List<decimal> GetTypicalLinkMemberIDs(StandardTypicalLink linkType, decimal ownerTypeID, decimal memberTypeID = 0)
        {
            return RTypicalLinkCollectionPull.GetTypicalLinkMembers(linkType, ownerTypeID, memberTypeID).Select(member => member.ID).ToList();
        }

        protected decimal GetTypicalLinkMemberID(StandardTypicalLink linkType, decimal ownerTypeID, decimal memberTypeID = 0)
        {
            // Single throws when the lookup yields no member or more than one, so callers get
            // exactly one pair ID or an exception.
            return GetTypicalLinkMemberIDs(linkType, ownerTypeID, memberTypeID).Single();
        }

        /// <summary>
        /// The base version throws, so any use of DocumentAgreePairId or AgreementList needs a
        /// subclass override.
        /// </summary>
        public virtual decimal GetDocumentAgreePairId()
        {
            throw new NotImplementedException("Метод RDocument.GetDocumentAgreePairId() должен быть переопределен в дочернем классе");
        }

        /// <summary>
        /// Метод получения пар для связи объекта с С/Д
        /// </summary>
        /// <returns>пара для связи документа с контрактом</returns>
        public virtual List<decimal> GetDocumentThirdPartyPairIDs()
        {
            throw new NotImplementedException("Метод RDocument.GetDocumentThirdPartyPairIDs() должен быть переопределен в дочернем классе");
        }

        /// <summary>
        /// Метод получения пар для связи объекта с файлом
        /// </summary>
        /// <returns>пара для связи документа с контрактом</returns>
        public virtual decimal GetDocumentFilePairId()
        {
            throw new NotImplementedException("Метод RDocument.GetDocumentFilePairId() должен быть переопределен в дочернем классе");
        }

        /// <summary>
        /// Метод получения пары для связи с третьим лицом.
        /// </summary>
        /// <param name="thirdParty">третье лицо.</param>
        /// <returns>Пара для связи.</returns>
        public virtual decimal GetDocumentThirdPartyPairID(INatural thirdParty)
        {
            // Like the other pair-ID methods, this must be overridden; here the pair is chosen for
            // one given third party.
            throw new NotImplementedException("Метод RDocument.GetDocumentThirdPartyPairID() должен быть переопределен в дочернем классе");
        }

        #region методы переопределения

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // Loading adds nothing beyond the base implementation.
            base.VirtLoad(pConnection);
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // During bulk XML saving, file linking is skipped and only the base save runs.
            if (!IsXmlSave)
            {
                // привязков сохраняемых файлов к документу
                var link = RTypicalLink.GetTypicalLink(157);
                // The first member of typical link 157 whose primary or secondary type equals this
                // document's TypeID is used. If no member matches, the files are not linked.
                var linkMember = link.MemberCollection.Where(
                    member => member.PrimaryMemberTypeID == TypeID || member.SecondaryMemberTypeID == TypeID)
                    .FirstOrDefault();

                if (linkMember != null)
                {
                    // The files are linked using the current environment user before base.VirtSave
                    // runs, so this step comes ahead of the document's own save.
                    AttachedFiles.MakeLinksOnSaveOwner((int)linkMember.ID, REnvironment.Current.User);
                }
            }

            base.VirtSave(pConnection);
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Each attached file is deleted through the same provider before the document itself
            // is deleted.
            if (AttachedFiles.Count() > 0)
            {
                // Удаляем связанные файлы
                foreach (var file in AttachedFiles)
                {
                    file.Delete(provider);
                }
            }

            base.VirtDelete(provider);
        }
        #endregion
    }
}
