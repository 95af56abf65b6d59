/*
 * Persists a typical authority as a business object through the load, save and delete procedures
 * named in its attributes. Scalar properties call CheckLoad before reading their backing field and
 * raise change notifications when set. Related objects (typical operation, operation document,
 * type declaration) are kept as numeric IDs and resolved lazily into cached objects that are
 * refreshed whenever the ID changes. Extra settings live in the XML string XINF and are edited
 * through an RTypicalAuthorityProperties helper. Saving stamps AlterDate, writes the helper's XML
 * back into XINF, saves the base record and then saves the compatibility list under this
 * authority's ID.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq.Expressions;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal.Managers.Impl;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.TypeManager;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.TrustAgree
{
    using Money = System.Decimal;

    /// <summary>
    /// The attributes bind the object to its procedures: OBID is declared InputOutput for both load
    /// and save, so a procedure can write a value back into ID, and the context parameters pass
    /// EMID, OPID, SEID and PHID from the session alongside the saved properties.
    /// </summary>
    [RLoadProcedure("TrustAgree.TypicAuth_Get")]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", SavedOraType = DbParameterType.Int64,
         SavedDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Int64,
         LoadDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("U50NAME", "p_sName", "Name")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID")]
    [RDeleteProcedure("TrustAgree.TypicAuth_Delete")]
    [RSavedClassProperty("U50OBTP", "p_nOBTP", "TypeID")]
    [RSavedClassProperty("U50SCDE", "p_nSCDE", "ApplicationStateID")]
    [RSavedProcedure("TrustAgree.TypicAuth_Save")]
    [RSavedClassProperty("", "p_nNew", "New")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID")]
    public class RTypicalTrustAgreeAuthority : RBusinessObject<RTypicalTrustAgreeAuthorityState>, ITypicalObject
    {
        /// <summary>
        /// Fallback value for Flags when it is empty, and also the value that marks IsUniq as off
        /// at its flag position.
        /// </summary>
        private const string DEFAULT_FLAG = "0";


        /// <summary>
        /// Backing ID for OPTP; otp caches the operation resolved from it and is compared by ID in
        /// TypicalOperation, never trusted on its own.
        /// </summary>
        private Money otpId { get; set; }
        private ITypicalOperation otp = RTypicalOperation.Empty;

        /// <summary>
        /// Backing ID for IDTP; idTpBox caches the document resolved from it, starting as the empty
        /// document.
        /// </summary>
        private Money idTpId { get; set; }
        private ITypicalOperationDocument idTpBox = RTypicalOperationDocument.Empty;

        /// <summary>
        /// Backing ID for TPID; ifTPBox starts as the shared empty type and is replaced by
        /// TypeObject when TPID is positive.
        /// </summary>
        private Money tpTypeId { get; set; }
        private IType ifTPBox = _EmptyTypeObject;

        private DateTime alterDate { get; set; }

        private int categoryId { get; set; }

        private string flags = string.Empty;

        private string desc = string.Empty;

        /// <summary>
        /// Created on first read of CompatibilityList, not in the constructor.
        /// </summary>
        private RTypicalAuthorityCompatibilityList _compatibilityList;

        protected override void Initialize()
        {
            base.Initialize();
            // A default type is applied only when none has been set, so an already assigned type
            // is kept.
            if (TypeID == 0)
            {
                SetTypeID(RObjectStandardTypes.TypicalTrustedpowerInterface);
            }
        }

        #region Методы валидации

        /// <summary>
        /// Starts from the base errors and appends checks by property name; each ID property and
        /// its object property route to the same check, so validating either reports the same
        /// error, and unknown names return the base errors unchanged.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            IError er;
            switch (propName)
            {
                case "CategoryId":
                case "Category":
                    VirtCheck_Category(errors);
                    break;
                case "Name":
                    // The check reads the current Name, not propValue, so it validates the
                    // object's state rather than the incoming argument.
                    if (string.IsNullOrEmpty(Name))
                    {
                        er = new RError("TEXT", string.Format(ErrorMessageTemplate, "Наименование"));
                        errors.Add(er);
                    }
                    break;
                case "OPTP":
                case "TypicalOperation":
                    VirtCheck_TypicalOperation(errors);
                    break;
            }

            return errors;
        }

        /// <summary>
        /// A CategoryId of 0 means no category is chosen; the Category setter maps null to 0, so
        /// clearing the category also fails this check.
        /// </summary>
        protected void VirtCheck_Category(IErrorCollection errs)
        {
            if (CategoryId == 0)
            {
                var er = new RError("TEXT", string.Format(ErrorMessageTemplate, "Категорию"));
                errs.Add(er);
            }
        }

        protected void VirtCheck_TypicalOperation(IErrorCollection errs)
        {
            // Any non-positive operation ID fails, which includes the 0 that the TypicalOperation
            // setter writes for null or the empty operation.
            if (OPTP <= 0)
            {
                var er = new RError("TEXT", string.Format(ErrorMessageTemplate, "Типовую операцию"));
                errs.Add(er);
            }
        }

        #endregion

        /// <summary>
        /// The alteration date is stamped before the base delete runs, so the new value is already
        /// in place when base.VirtDelete executes.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            AlterDate = DateTime.Now;

            base.VirtDelete(provider);
        }
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            AlterDate = DateTime.Now;
            // Serializes the helper's current state into XINF; if the string differs, the XINF
            // setter drops the cached helper so later reads rebuild it from the saved XML.
            XINF = Properties.ToString();

            base.VirtSave(pConnection);

            // The list was built with ID at its first read, which may predate the ID a new object
            // ends up with, so the owner ID is set again after the base save.
            this.CompatibilityList.OwnerTypicalAuthID = this.ID;
            this.CompatibilityList.Save(pConnection);
        }

        public RTypicalTrustAgreeAuthority(bool bNew)
            : base(bNew)
        {
        }

        public RTypicalTrustAgreeAuthority()
        {
        }

        /// <summary>
        /// Builds an object for an existing record by ID through the base constructor.
        /// </summary>
        public RTypicalTrustAgreeAuthority(Decimal id)
            : base(id)
        {

        }

        /// <summary>
        /// Типовое Полномочие
        /// </summary>
        public override decimal ID
        {
            get
            {
                return base.ID;
            }
            set
            {
                base.ID = value;
                // IDs from 1 to 1000 mark a standard authority: ID 500 gives true, while 0 or 1001
                // give false. Assigning ID therefore overwrites any value set through IsStandard.
                _isStandard = ((value > 0) && (value <= 1000));
            }
        }
        /// <summary>
        /// Нужно ли сохранять объект
        /// </summary>
        public override bool NeedToSave { get { var res = base.NeedToSave; if (!res) res = !Properties.ToString().Equals(XINF) || CompatibilityList.NeedToSave; return res; } }

        /// <summary>
        /// Дата изменения
        /// </summary>
        [RSavedProperty("U50ADAT", "p_dADAT", SavedOraType = DbParameterType.Date)]
        public DateTime AlterDate
        {
            // CheckLoad runs first so a lazily loaded object returns the stored date, not the
            // default.
            get { CheckLoad(); return alterDate; }
            set
            {
                if (!alterDate.Equals(value))
                {
                    alterDate = value;
                    NotifyPropertyChanged(() => AlterDate);
                }
            }
        }
        ///<summary>
        /// Категория
        ///</summary>
        [RValidateProperty]
        [RSavedProperty("U50CATG", "p_nCATG")]
        public int CategoryId
        {
            get
            {
                CheckLoad();
                return categoryId;
            }
            set
            {
                if (!categoryId.Equals(value))
                {
                    categoryId = value;
                    NotifyPropertyChanged(() => CategoryId);
                    // Category is derived from CategoryId, so both names are raised.
                    NotifyPropertyChanged(() => Category);
                }
            }
        }
        [RValidateProperty]
        public RStandardCollectionItem Category
        {
            get
            {
                // Resolved on every read from the category standard collection; the result is null
                // when CategoryId is not positive, when the collection is missing, or when no item
                // has that ID.
                RStandardCollectionItem ret = null;
                if (CategoryId > 0)
                {
                    RStandardCollection c = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TypicalTrustedpowerInterfaceCategory);
                    if (c != null)
                        ret = c.FindByID(CategoryId);
                }
                return ret;
            }
            set
            {
                // Null clears the category by writing 0, which the category check then reports.
                if (value == null)
                {
                    CategoryId = 0;
                    return;
                }
                CategoryId = value.ID;
            }
        }
        /// <summary>
        /// Флаги
        /// </summary>
        [RSavedProperty("U50FLAG", "p_sFLAG", SavedOraType = DbParameterType.String, SavedSize = 10)]
        public string Flags
        {
            // An empty value is replaced by DEFAULT_FLAG and stored without a notification, so an
            // empty field reads as "0".
            get { CheckLoad(); if (string.IsNullOrEmpty(flags)) flags = DEFAULT_FLAG; return flags; }
            set
            {
                if (flags != value)
                {
                    flags = value;
                    NotifyPropertyChanged(() => Flags);
                    // IsUniq is read from the flag string, so a Flags change can change it too.
                    NotifyPropertyChanged(() => IsUniq);
                }
            }
        }
        /// <summary>
        /// Признак уникальности
        /// </summary>
        public bool IsUniq { get { return StringExtensions.ByteGet(Flags, 1, DEFAULT_FLAG) == "1"; } set { Flags = StringExtensions.ByteSet(Flags, 1, value ? "1" : DEFAULT_FLAG); } }

        /// <summary>
        /// Описание
        /// </summary>
        [RSavedProperty("U50DESC", "p_sDESC", SavedOraType = DbParameterType.String, SavedSize = 4000)]
        public string Desc
        {
            get { CheckLoad(); return desc; }
            set
            {
                if (desc != value)
                {
                    desc = value;
                    NotifyPropertyChanged(() => Desc);
                }
            }
        }



        /// <summary>
        /// Типовая операция
        /// </summary>
        [RSavedProperty("U50OPTP", "p_nOPTP")]
        [RValidateProperty]
        public decimal OPTP
        {
            get
            {
                CheckLoad();
                return otpId;
            }
            set
            {
                // TypicalOperation is derived from this ID, so both properties are raised only
                // when the ID actually changes.
                if (otpId != value)
                {
                    otpId = value;
                    NotifyPropertyChanged(() => OPTP);
                    NotifyPropertyChanged(() => TypicalOperation);
                }
            }
        }

        [RValidateProperty]
        public ITypicalOperation TypicalOperation
        {
            get
            {
                // The cached operation is fetched again only when its ID no longer matches OPTP; a
                // positive ID is resolved through the business object factory, and anything else
                // yields the empty operation. For example, OPTP 0 returns Empty without a lookup.
                if (OPTP != otp.ID)
                {
                    if (OPTP > 0)
                    {
                        otp = BusinessFactory.RBusinessObjectFactory.Current.GetObject(OPTP, typeof(RTypicalOperation)) as RTypicalOperation;
                    }
                    else
                    {
                        otp = RTypicalOperation.Empty;
                    }
                }

                return otp;
            }
            set
            {
                // Null is stored as the empty operation so that otp.ID can always be read.
                if (value == null)
                {
                    otp = RTypicalOperation.Empty;
                }
                else
                {
                    otp = value;
                }

                // Writing OPTP from the stored object keeps the getter's ID comparison equal, so
                // the next read returns this same instance without a fetch.
                OPTP = otp.ID;
            }
        }

        ///<summary>
        /// Тип документа
        ///</summary>
        [RValidateProperty]
        [RSavedProperty("U50IDTP", "p_nIDTP")]
        public Money IDTP
        {
            get
            {
                // CheckLoad makes sure the stored document type ID is loaded before it is
                // returned.
                CheckLoad();
                return idTpId;
            }
            set
            {
                if (idTpId != value)
                {
                    idTpId = value;
                    NotifyPropertyChanged(() => IDTP);
                    NotifyPropertyChanged(() => TypicalOperDoc);
                }
            }
        }

        [RValidateProperty]
        public ITypicalOperationDocument TypicalOperDoc
        {
            get
            {
                // A loaded authority holds only IDTP; its document is looked up on first read.
                if (idTpBox.ID != IDTP && IDTP != 0)
                {
                    // Resolved through the document type's static lookup, and cached until IDTP
                    // changes.
                    idTpBox = RTypicalOperationDocument.GetTypicalOperationDocument(IDTP);
                }
                return idTpBox;
            }
            set
            {
                // As with TypicalOperation, null becomes the empty document and IDTP is then taken
                // from the stored object's ID.
                if (value == null)
                {
                    idTpBox = RTypicalOperationDocument.Empty;
                }
                else
                {
                    idTpBox = value;
                }

                IDTP = idTpBox.ID;
            }
        }


        ///<summary>
        /// Тип сделки
        ///</summary>
        [RSavedProperty("U50TPID", "p_nTPID")]
        public Money TPID
        {
            get
            {
                CheckLoad();
                return tpTypeId;
            }
            set
            {
                if (tpTypeId != value)
                {
                    tpTypeId = value;
                    NotifyPropertyChanged(() => TPID);
                    // TypeObject depends on TPID, so both are raised when it changes.
                    NotifyPropertyChanged(() => TypeObject);
                }
            }
        }

        public IType TypeObject
        {
            get
            {
                // A positive TPID loads the declaration from the type pool when the cache is
                // missing or holds another ID; any other TPID resets the cache to the shared empty
                // type.
                if (TPID > 0)
                {
                    if (ifTPBox == null || ifTPBox.ID != TPID)
                    {
                        ifTPBox = RTypePull.GetTypeDeclaration((long)TPID);
                    }
                }
                else
                {
                    ifTPBox = _EmptyTypeObject;
                }

                return ifTPBox;
            }
            set
            {
                // Null clears both the cache and TPID; a different instance is stored and its ID
                // copied into TPID, while assigning the same instance does nothing.
                if (value == null)
                {
                    ifTPBox = _EmptyTypeObject;
                    TPID = 0;
                }
                else if (value != ifTPBox)
                {
                    ifTPBox = value;
                    TPID = ifTPBox.ID;
                }
            }
        }

        #region Взаимоисключающие полмочиия
        public RTypicalAuthorityCompatibilityList CompatibilityList
        {
            get
            {
                // On first read the list is created for the current ID, loaded at once and
                // subscribed, so its changes can mark this object as needing a save.
                if (_compatibilityList == null)
                {
                    _compatibilityList = new RTypicalAuthorityCompatibilityList(ID);
                    _compatibilityList.Load();
                    _compatibilityList.PropertyChanged += _compatibilityList_PropertyChanged;
                }

                return _compatibilityList;
            }
        }

        private void _compatibilityList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the list's NeedToSave change is forwarded, raised as this object's NeedToSave;
            // other list notifications are ignored.
            switch (e.PropertyName)
            {
                case nameof(RTypicalAuthorityCompatibilityList.NeedToSave):
                    this.NotifyPropertyChanged(() => this.NeedToSave);
                    break;

                default: break;
            }
        }

        #endregion
        #region -------------XML PROPERTIES---------------

        /// <summary>
        /// Raw XML held for the U50XINF column; it is read and written through XINF.
        /// </summary>
        private string _xinf;

        /// <summary>
        /// Свойства
        /// </summary>
        [RSavedProperty("U50XINF", "p_cXINF", SavedOraType = DbParameterType.LongString)]
        public string XINF
        {
            get
            {
                CheckLoad();
                // An empty value is replaced by a skeleton made from the node-name fields,
                // "<Prop><ObjRestriction/></Prop>", so the XML always has a root and a restriction
                // node.
                if (string.IsNullOrEmpty(_xinf))
                {
                    _xinf = string.Format(@"<{0}><{1}/></{0}>", _rootNodeName, _objRestrictionNodeName);
                }
                return _xinf;
            }
            set
            {
                if (_xinf != value)
                {
                    _xinf = value;
                    NotifyPropertyChanged(() => XINF);
                    // Dropping the helper makes the next Properties read build a fresh one from
                    // the new XML; NotifyXmlProperty then raises Properties.
                    _properties = null;
                    NotifyXmlProperty();
                }
            }
        }

        private RTypicalAuthorityProperties _properties;

        public RTypicalAuthorityProperties Properties
        {
            get
            {
                // The helper is built with this object as its owner, and its change events are
                // relayed through PropertiesOnPropertyChanged.
                if (_properties == null)
                {
                    _properties = new RTypicalAuthorityProperties(this);
                    _properties.PropertyChanged += PropertiesOnPropertyChanged;
                }
                return _properties;
            }
        }

        private void PropertiesOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Maps the helper's property names onto this object's pass-through properties; note
            // that the helper's "RestrictionObjectReportParamList" is raised here as
            // RestrictionObjectReportParamsList.
            switch (args.PropertyName)
            {
                case "RestrictionObjectReport":
                    NotifyPropertyChanged(() => RestrictionObjectReport); break;
                case "RestrictionObjectReportParamList":
                    NotifyPropertyChanged(() => RestrictionObjectReportParamsList); break;
            }
        }

        private XmlDocument _xmlDocProperty;
        private XmlDocument _XmlDocProperty
        {
            get
            {
                // Parses XINF once and caches the document; later reads reuse the parsed copy.
                if (_xmlDocProperty == null)
                {
                    _xmlDocProperty = new XmlDocument();
                    _xmlDocProperty.LoadXml(XINF);
                }
                return _xmlDocProperty;
            }
        }

        private XmlNode _rootNode;
        private XmlNode _RootNode
        {
            get
            {
                // Looks up the root element by _rootNodeName in the cached document and caches it.
                if (_rootNode == null)
                    _rootNode = _XmlDocProperty.SelectSingleNode(_rootNodeName);
                return _rootNode;
            }

        }

        private XmlNode _objRestrictionNode;
        private XmlNode _ObjRestrictionNode
        {
            get
            {
                // Looks up the restriction element under the root and caches it.
                if (_objRestrictionNode == null)
                    _objRestrictionNode = _RootNode.SelectSingleNode(_objRestrictionNodeName);
                return _objRestrictionNode;
            }
        }

        private XmlAttribute _typeObjRestrictionAttr;
        private XmlAttribute _TypeObjRestrictionAttr
        {
            get
            {
                // Adds a Type attribute set to "None" when the restriction node has none, so
                // callers always get an attribute back.
                var typeAttr = _ObjRestrictionNode.Attributes["Type"];
                if (typeAttr == null)
                {
                    typeAttr = _XmlDocProperty.CreateAttribute("Type");
                    typeAttr.Value = "None";
                    _ObjRestrictionNode.Attributes.Append(typeAttr);
                }
                _typeObjRestrictionAttr = _ObjRestrictionNode.Attributes["Type"];
                return _typeObjRestrictionAttr;
            }
        }

        private XmlNode _objRestrictionListNode;
        private XmlNode _ObjRestrictionListNode
        {
            get
            {
                // Finds the list element under the restriction node, creating and appending it
                // when it is absent, so the result is never null.
                if (_objRestrictionListNode == null)
                    _objRestrictionListNode = _ObjRestrictionNode.SelectSingleNode(_objRestrictionListNodeName);
                if (_objRestrictionListNode == null)
                {
                    _objRestrictionListNode = _XmlDocProperty.CreateElement(_objRestrictionListNodeName);
                    _ObjRestrictionNode.AppendChild(_objRestrictionListNode);
                }
                return _objRestrictionListNode;
            }
        }



        /// <summary>
        /// Element names used both for the default XINF skeleton and for the node lookups.
        /// </summary>
        private readonly string _rootNodeName = "Prop";
        private readonly string _objRestrictionNodeName = "ObjRestriction";
        private readonly string _objRestrictionListNodeName = "List";


        /// <summary>
        /// Признак стандартности
        /// </summary>
        public Boolean _isStandard;

        private EObjRestrictionType _typeRestriction;

        /// <summary>
        /// Raises Properties so that bindings reread the helper after XINF has been replaced.
        /// </summary>
        private void NotifyXmlProperty()
        {
            NotifyPropertyChanged(() => Properties);
        }
        #endregion -------------XML PROPERTIES---------------

        /// <summary>
        /// Признак стандартности
        /// </summary>
        [RSavedProperty("", "p_nStd")]
        public Boolean IsStandard
        {
            get { return _isStandard; }
            set
            {
                // An unchanged value is a no-op; a change is allowed only while the object is new,
                // and an existing authority throws RGeneralException.
                if (_isStandard != value)
                {
                    if (!New)
                    {
                        throw new RGeneralException("Для существующего Типового полномочия нельзя изменить признак стандартности.");
                    }
                    _isStandard = value;
                    NotifyPropertyChanged(() => IsStandard);
                }
            }
        }

        public EObjRestrictionType TypeRestriction
        {
            // Stored in the helper, so the value is persisted through XINF rather than a column of
            // its own.
            get { return Properties.ObjectRestrictionType; }
            set
            {
                if (Properties.ObjectRestrictionType != value)
                {
                    Properties.ObjectRestrictionType = value;
                    NotifyPropertyChanged(() => TypeRestriction);
                }
            }
        }

        public ObservableCollectionAdv<RRestrictionObject> RestrictionObjectList
        {
            // Returns the helper's live collection, so edits to it change what the next save
            // writes into XINF.
            get { return Properties.ObjRestrictionList; }
        }

        public CydaLixReport RestrictionObjectReport
        {
            // The report notification reaches this object through PropertiesOnPropertyChanged, not
            // from this setter.
            get { return Properties.RestrictionObjectReport; }
            set
            {
                Properties.RestrictionObjectReport = value;
            }
        }

        public ObservableCollection<ParamItem> RestrictionObjectReportParamsList
        {
            // Returns the helper's live collection of report parameters.
            get { return Properties.RestrictionObjectReportParamList; }
        }

        public static ObservableCollectionAdv<RTrustAgree.RAuthorityObject> GetRestrictionObjectClidCollection(Decimal typicalAuthId, Decimal CLID)
        {
            ObservableCollectionAdv<RTrustAgree.RAuthorityObject> ret = new ObservableCollectionAdv<RTrustAgree.RAuthorityObject>();

            // Runs the nested collection service with the typical authority ID and CLID on a
            // provider from the environment pool, and builds one authority object for each row
            // read.
            var service = new RestrictionObjetClidCollectionService(typicalAuthId, CLID);
            using (var dr = service.GetDataReader(REnvironment.Current.SaveProviderPool.GetProvider()))
            {
            while (dr.Read())
            {
                // ID and TypeID are converted through Convert.ToInt32 before widening, so each
                // value must fit in Int32 or the conversion throws.
                Int64 id = Convert.ToInt32(dr["ID"]);
                Int64 typeId = Convert.ToInt32(dr["TypeID"]);
                object owid = dr["OWID"];
                // A null or DBNull OWID becomes 0 and a missing Name becomes an empty string, so
                // every object gets values it can use.
                Decimal owidVal = (owid == null || owid == DBNull.Value) ? 0 : Convert.ToDecimal(owid);
                object n = dr["Name"];
                String name = (n == null || n == DBNull.Value) ? String.Empty : dr["Name"].ToString();
                RTrustAgree.RAuthorityObject ro = new RTrustAgree.RAuthorityObject();
                ro.ID = id;
                ro.TypeId = typeId;
                ro.OWID = owidVal;
                ro.Name = name;
                ret.Add(ro);
            }
            }

            return ret;
        }

        #region Subclasses
        /// <summary>
        /// The attribute names the server-side read; TypicAuthID and CLID are passed as p_nOBID and
        /// p_nCLID.
        /// </summary>
        [RReadCollection("TRUSTAGREE.TypicAuth_GetObjRestClid_CRS", Method = RReadMethod.Server)]
        private class RestrictionObjetClidCollectionService : RCollectionServiceAdapter
        {
            private Decimal _TypicAuthID;
            public RestrictionObjetClidCollectionService(Decimal typicAuthID, Decimal clid)
            {
                _TypicAuthID = typicAuthID;
                _CLID = clid;
            }

            [RServiceProperty("p_nOBID")]
            public Decimal TypicAuthID
            {
                get { return _TypicAuthID; }
                set { _TypicAuthID = value; }
            }

            private Decimal _CLID;
            [RServiceProperty("p_nCLID")]
            public Decimal CLID
            {
                get { return _CLID; }
                set { _CLID = value; }
            }
        }
        #endregion Subclasses

        #region Дополнительные ресурсы
        /// <summary>
        /// Shared placeholder type used when TPID is not positive or the type is cleared, so
        /// TypeObject always returns an object.
        /// </summary>
        private static IType _EmptyTypeObject = RTypePull.CreateMetadataType(RObjectStandardTypes.Unknown) as IType;

        /// <summary>
        /// Template whose single placeholder is filled by each validator with the name of the
        /// missing field.
        /// </summary>
        private static String ErrorMessageTemplate = "Необходимо задать '{0}' типового полномочия!";
        #endregion Дополнительные ресурсы
    }
}
