/*
 * Models a property (havings) record as a business object that is loaded and saved through stored
 * procedures, with most scalar properties mapped to saved columns by attributes. Category,
 * quality, type and owner are kept as raw codes and exposed through lookup properties that map
 * those codes onto shared collections, metadata types or a client object. Type-specific extra
 * attributes live in an XML string: SpecialAttributes parses them on demand for the current
 * CodeType, and VirtSave writes them back into that XML before the base save runs. JustCost,
 * JustCostCurrency and JustCostSum read the "Cost" structure from those attributes, and validation
 * adds the attribute container's own errors and a required-owner check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Core;
using QUARATOR.Core.Reflection;
using QUARATOR.Common;
using QUARATOR.Business.Client;
using QUARATOR.Collection;
using QUARATOR.TypeManager;
using System.Xml;
using System.Xml.Serialization;

using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common.Attributes;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.BankTopology;
using QUARATOR.Business.Money;
using System.Runtime.Serialization;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Loads through SOURCEDOC.DocumentGet and saves through SOURCEDOC.Havings_Save; the ID mapping
    /// is InputOutput in both directions, so the procedure can hand an ID back into the property,
    /// and context values such as OPID, SEID and PHID are passed as extra parameters.
    /// </summary>
    [RLoadProcedureAttribute("SOURCEDOC.DocumentGet", ThisOnly = true)]
    [RSavedProcedureAttribute("SOURCEDOC.Havings_Save", ThisOnly = true)]
    [RSavedClassProperty("", "New", "New")]
    [RSavedClassProperty("N42DOCN", "p_sName", "Name")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RSavedClassProperty("N42SCDE", "p_nState", "ApplicationStateID")]
    [RSavedClassProperty("DocumentID", "p_nID", "ID", SavedDirection = System.Data.ParameterDirection.InputOutput, LoadDirection =
        System.Data.ParameterDirection.InputOutput, DeleteName = "DocumentID", SavedOraType = DbParameterType.Number, LoadOraType = DbParameterType.Number)
        ]
    [RSavedClassProperty("N42OBTP", "p_nTypeID", "TypeID", DeleteName = "")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    public class RHavings : RBusinessObject<HavingsState>, IHavings
    {
        DateTime? _DateReg;
        DateTime? _DateSale;
        string _Description;
        decimal? _OperId;
        decimal? _OperIdSale;
        /// <summary>
        /// Stays null until the Flags getter first replaces it with an empty string.
        /// </summary>
        string _flags = null;
        int _qualityId;
        decimal? _CodeType;
        string _xmlInfo = null;
        decimal? _SourceID;
        decimal? nSourceTypeID;
        decimal? _CLID;
        long? _CLTP;
        /// <summary>
        /// XML element under which special attributes are read in SpecialAttributes and written in
        /// VirtSave; both must use the same path.
        /// </summary>
        string sSpecialAttributesNodePath = "root";
        RClient _ownerClient;
        int? _nProperies;
        RStructureBaseObject objSpecialAttributes;
        XmlDocument objXmlDoc;
        RSum _justCostSum;
        /// <summary>
        /// Lookup collections are static, so they are fetched once and then shared by every
        /// instance.
        /// </summary>
        static RStandardCollection _havingsCategoty;
        static IUserCollection _havingsQualityCategoty;

        /// <summary>
        /// Конструктор нового объекта
        /// </summary>
        public RHavings()
        {
            // Defaults for a new record: drafting state, current operational date, and the current
            // user's ID as both OperId and SourceID, with SourceTypeID set to zero.
            SetTypeID(RObjectStandardTypes.Havings);
            ApplicationState = HavingsState.Составление;
            DateReg = REnvironment.Current.OperDate;
            OperId = ((IBDObjectReference)REnvironment.Current.User).ID;
            SourceTypeID = default(decimal);
            SourceID = ((IBDObjectReference)REnvironment.Current.User).ID;
        }

        /// <summary>
        /// Only the ID is set here; the field values are read later, when getters call CheckLoad.
        /// </summary>
        public RHavings(decimal ID)
            : base()
        {
            this.ID = ID;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Subscribed here so that each ApplicationStateID change also raises a change for
            // State, which derives from it.
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(RHavings_PropertyChanged);
        }

        void RHavings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ApplicationStateID":
                    NotifyPropertyChanged(() => State);
                    break;
            }
        }

        public IState State
        {
            // Returns the entry in StateList whose ApplicationStateID equals the current one, or
            // null when none matches.
            get { return StateList.Any(itm => itm.ApplicationStateID == ApplicationStateID) ? StateList.FirstOrDefault(itm => itm.ApplicationStateID == ApplicationStateID) : null; }
            set
            {
                // A null state is stored as ApplicationStateID 0; otherwise the state's ID is
                // narrowed to int.
                if (value == null)
                    base.ApplicationStateID = 0;
                else
                    base.ApplicationStateID = (int)value.ID;
            }
        }

        #region IHavings Members

        [RSavedProperty("N42DTST", "p_dDateReg", SavedOraType = DbParameterType.Date)]
        [RValidateProperty]
        [DataMember]
        public DateTime? DateReg
        {
            get { CheckLoad(); return _DateReg; }
            set { _DateReg = value; NotifyPropertyChanged(() => DateReg); }
        }

        [RSavedProperty("N42DTEX", "p_dDateSale", SavedOraType = DbParameterType.Date)]
        [RValidateProperty]
        [DataMember]
        public DateTime? DateSale
        {
            get { CheckLoad(); return _DateSale; }
            set { _DateSale = value; NotifyPropertyChanged(() => DateSale); }
        }

        [RSavedProperty("N42COMM", "p_sDescription", SavedOraType = DbParameterType.Varchar, SavedSize = 4000)]
        [RValidateProperty]
        [DataMember]
        public string Description
        {
            get { CheckLoad(); return _Description; }
            set { _Description = value; NotifyPropertyChanged(() => Description); }
        }

        [RSavedProperty("N42OIDS", "p_nOperId")]
        public virtual decimal? OperId
        {
            get { CheckLoad(); return _OperId; }
            set { _OperId = value; NotifyPropertyChanged(() => OperId); }
        }

        [RSavedProperty("N42OIDB", "p_nOperIdSale")]
        public virtual decimal? OperIdSale
        {
            get { CheckLoad(); return _OperIdSale; }
            set { _OperIdSale = value; NotifyPropertyChanged(() => OperIdSale); }
        }

        /// <summary>
        /// Bit values that can be combined; IsPledged is bit 0x1.
        /// </summary>
        [Flags]
        enum RHavingsPropSetting : int
        {
            [NoDisplay]
            NoBits = 0,
            [DisplayString("Имущество уже заложено вдругой системе банка")]
            IsPledged = 0x1
        }

        /// <summary>
        /// Поле сохранения свойств имущества
        /// </summary>
        [RSavedProperty("N42FLAG", "p_sFlags")]
        protected string Flags
        {
            // Null is turned into an empty string, so the CategoryKey code that reads and rebuilds
            // Flags never sees null.
            get { CheckLoad(); if (this._flags == null) _flags = System.String.Empty; return _flags; }
            set { _flags = value; NotifyPropertyChanged(() => Flags); }
        }

        public static RStandardCollection HavingsCategotyList
        {
            get
            {
                // Fetched on first access and then reused.
                if (_havingsCategoty == null)
                    _havingsCategoty = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ВидыИмущества);
                return _havingsCategoty;
            }
        }

        public static IUserCollection HavingsQualityCategotyList
        {
            get
            {
                if (_havingsQualityCategoty == null)
                    _havingsQualityCategoty = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.ВидыИмущества);
                return _havingsQualityCategoty;
            }
        }

        /// <summary>
        /// Свойство категории имущества [0] - собственное, [1] -  привлеченное
        /// </summary>
        [RValidateProperty]
        public string CategoryKey
        {
            get
            {
                // The category code is the first character of Flags; an empty Flags gives an empty
                // key.
                string s = System.String.Empty;
                if (!System.String.IsNullOrEmpty(Flags) && Flags.Length > 0)
                {
                    s = Flags.Substring(0, 1);
                }

                return s;
            }
            set
            {
                // An empty or null value becomes a single space, so position 0 of Flags is always
                // filled once a key has been set.
                string s = " ";

                if (!System.String.IsNullOrEmpty(value) && value.Length > 0)
                {
                    s = value.Substring(0, 1);
                }

                // Example: Flags "AX" and value "B" give "BX", keeping every character after the
                // first; with empty Flags and value "B", Flags becomes "B". Nothing changes when
                // the first character already matches.
                if (CategoryKey != s)
                {
                    if (System.String.IsNullOrEmpty(Flags) || Flags.Length == 0)
                        Flags = s;
                    else
                        Flags = String.Format("{0}{1}", s, Flags.Substring(1, Flags.Length - 1));
                    NotifyPropertyChanged(() => CategoryKey);
                    NotifyPropertyChanged(() => CategoryItem);
                    NotifyPropertyChanged(() => TypesList);
                    // The type list depends on the category, so the chosen type is cleared
                    // whenever the category changes.
                    CodeType = null;
                }
            }
        }

        public IStandardCollectionItem CategoryItem
        {
            // Looks up the category collection by StringID, using the first character of Flags as
            // the key.
            get { return (!String.IsNullOrEmpty(CategoryKey) && HavingsCategotyList.Any(itm => itm.StringID == CategoryKey)) ? HavingsCategotyList.FirstOrDefault(itm => itm.StringID == CategoryKey) : null; }
            set
            {
                // Clearing the item stores a space rather than an empty key, which the CategoryKey
                // setter would also produce.
                if (value == null)
                    CategoryKey = " ";
                else
                    CategoryKey = value.StringID;
            }
        }

        /// <summary>
        /// Поле сохранения качества имущества
        /// </summary>
        [RSavedProperty("N42DPTR", "p_nDPTR")]
        public int QualityID
        {
            get
            { CheckLoad(); return _qualityId; }
            set { _qualityId = value; NotifyPropertyChanged(() => QualityID); }
        }

        public IStandardCollectionItem CategoryQualityItem
        {
            // Matches QualityID against item IDs; a QualityID of 0 yields null unless the
            // collection has an item with ID 0.
            get { return (HavingsQualityCategotyList.Any(itm => itm.ID == QualityID)) ? HavingsQualityCategotyList.FirstOrDefault(itm => itm.ID == QualityID) : null; }
            set
            {
                if (value == null)
                    QualityID = 0;
                else
                    QualityID = value.ID;
            }
        }

        /// <summary>
        /// Код типа имущества
        /// </summary>
        [RValidateProperty]
        [RSavedProperty("N42DOBR", "p_nDobr")]
        public decimal? CodeType
        {
            get
            { CheckLoad(); return _CodeType; }
            set
            {
                // MetaType and SpecialAttributes both depend on CodeType, so listeners are told
                // that they changed too.
                _CodeType = value; NotifyPropertyChanged(() => CodeType); NotifyPropertyChanged(() => MetaType);
                NotifyPropertyChanged(() => SpecialAttributes);
            }
        }

        public IMetadataType MetaType
        {
            get
            {
                // Resolves CodeType within the child types of the current category; it is null
                // when there is no code or no category.
                return CodeType == null || TypesList == null ? null : TypesList.FirstOrDefault(itm => itm.ID == CodeType);
            }
            set
            {
                // The metadata type's ID is read through IBDObjectReference and becomes the new
                // CodeType.
                if (value != null)
                    CodeType = ((IBDObjectReference)value).ID;
                else
                    CodeType = null;
            }
        }

        /// <summary>
        /// XML описание имущества
        /// </summary>
        [RSavedProperty("N42XINF", "XmlInfo")]
        public string XMLInfo
        {
            // Null is replaced with an empty string, so callers can test the value with
            // IsNullOrEmpty or use it directly.
            get
            { CheckLoad(); if (String.IsNullOrEmpty(_xmlInfo)) _xmlInfo = String.Empty; return _xmlInfo; }
            set
            {
                _xmlInfo = value;
                RaisePropertyChanged(() => XMLInfo);
                RaisePropertyChanged(() => SpecialAttributes);
            }
        }

        /// <summary>
        /// Идентификатор МИВПобщего типа связанного с данным имуществом объекта
        /// </summary>
        [RSavedProperty("N42FRID", "p_nFRID")]
        public decimal? SourceID
        {
            get { CheckLoad(); return _SourceID; }
            set { _SourceID = value; NotifyPropertyChanged(() => SourceID); }
        }

        /// <summary>
        /// Код классификации типа имущества общий
        /// </summary>
        [RSavedProperty("N42SOID", "p_nSOID")]
        public decimal? SourceTypeID
        {
            get { CheckLoad(); return nSourceTypeID; }
            set { nSourceTypeID = value; NotifyPropertyChanged(() => SourceTypeID); }
        }

        /// <summary>
        /// Идентификатор Владельца (МИВП)
        /// </summary>
        [RSavedProperty("N42CLID", "p_nCLID", SavedOraType = DbParameterType.Number)]
        [DataMember(Name = "ClientID")]
        public decimal? CLID
        {
            get { CheckLoad(); return _CLID; }
            set { _CLID = value; NotifyPropertyChanged(() => CLID); NotifyPropertyChanged(() => OwnerClient); }
        }

        /// <summary>
        /// Общий код типа Владельца (МИВП)
        /// </summary>
        [RSavedProperty("N42CLTP", "p_nCLTP", SavedOraType = DbParameterType.Long)]
        public long? CLTP
        {
            get { CheckLoad(); return _CLTP; }
            set { _CLTP = value; NotifyPropertyChanged(() => CLTP); NotifyPropertyChanged(() => OwnerClient); }
        }

        /// <summary>
        /// Владелец (клиент), бизнес-объект, связанный с с данным объектом
        /// </summary>
        [RValidateProperty]
        public RClient OwnerClient
        {
            get
            {
                // The client is resolved only when CLTP marks a registered client; any other owner
                // type leaves OwnerClient null and drops the cached object.
                if ((CLID != null) && (CLTP != null) && (CLTP.Value == (long)RObjectStandardTypes.RegisteredClient))
                {
                    // The object is refetched from the factory only when nothing is cached or the
                    // cached client's ID no longer equals CLID.
                    if ((this._ownerClient == null) || (this._ownerClient.ID != HValue.GetValue(CLID)))
                    {
                        this._ownerClient = REnvironment.Current.BusinessObjectFactory.GetObject<RClient>(HValue.GetValue(this.CLID));
                    }
                }
                else
                    this._ownerClient = null;

                return this._ownerClient;

            }
            set
            {
                // Setting the same reference does nothing; otherwise CLID and CLTP are written
                // together, and both are cleared for null.
                if (_ownerClient != value)
                {
                    _ownerClient = value;
                    if (_ownerClient == null)
                    {
                        CLID = null;
                        CLTP = null;
                    }
                    else
                    {
                        CLID = _ownerClient.ID;
                        CLTP = (long)RObjectStandardTypes.RegisteredClient;
                    }
                }
            }
        }

        /// <summary>
        /// Свойства имущества
        /// </summary>
        [RSavedProperty("N42DOFL", "p_nDOFL", SavedOraType = DbParameterType.Long)]
        protected int? Properties
        {
            get
            { CheckLoad(); return _nProperies; }
            set
            {
                _nProperies = value; NotifyPropertyChanged(() => Properties);
                NotifyPropertyChanged(() => SpecialAttributes);
            }
        }

        /// <summary>
        /// Объект-контейнер дополнительных параметров
        /// </summary>
        public RStructureBaseObject SpecialAttributes
        {
            get
            {
                // The container exists only while CodeType is set; clearing CodeType discards it.
                if (CodeType != null)
                {
                    // It is rebuilt only when none exists or its TypeID differs from CodeType, so
                    // edits made to the current container survive repeated reads.
                    if ((objSpecialAttributes == null) || (objSpecialAttributes.TypeID != (long)CodeType.Value))
                    {
                        objSpecialAttributes = new RStructureBaseObject((long)CodeType, ObjectUsingMode.Simple);
                        if (!String.IsNullOrEmpty(this.XMLInfo))
                        {
                            XmlDocument xDoc = new XmlDocument();
                            // With the resolver set to null, the parser does not fetch external
                            // DTDs or entities while it loads the stored XML.
                            xDoc.XmlResolver = null;
                            xDoc.LoadXml(this.XMLInfo);
                            // Only the node at sSpecialAttributesNodePath is passed on; the rest
                            // of the stored XML is not loaded into the container.
                            XmlNode xn = xDoc.SelectSingleNode(sSpecialAttributesNodePath);
                            objSpecialAttributes.LoadFromXML(xn);
                        }
                        else
                        {
                            // With no stored XML, the container is marked as new instead of being
                            // loaded.
                            objSpecialAttributes.New = true;
                        }
                    }
                }
                else
                {
                    objSpecialAttributes = null;
                }

                return objSpecialAttributes;

            }
            set { objSpecialAttributes = value; NotifyPropertyChanged(() => SpecialAttributes); }
        }

        XmlDocument XmlDoc
        {
            get
            {
                // The document is parsed from XMLInfo on first access and then kept, so VirtSave
                // writes into the same instance on each save.
                if (objXmlDoc == null)
                {
                    objXmlDoc = new XmlDocument();
                    objXmlDoc.XmlResolver = null;
                    if (!String.IsNullOrEmpty(XMLInfo))
                        objXmlDoc.LoadXml(XMLInfo);
                }
                return objXmlDoc;
            }
            set
            {
                objXmlDoc = value;
                // Assigning a document also copies its full OuterXml into XMLInfo.
                XMLInfo = objXmlDoc.OuterXml;
                NotifyPropertyChanged(() => XmlDoc);
            }
        }

        public decimal JustCost
        {
            get
            {
                // Reads the "Amount" attribute of the "Cost" structure; it returns 0 when there
                // are no attributes, no Cost structure or no amount.
                decimal sum = 0;
                if (SpecialAttributes != null)
                {
                    IDynamicTypeDescriptor dynCost = SpecialAttributes["Cost"];
                    if (dynCost != null)
                    {
                        IAttributeValue prSum = dynCost["Amount"];
                        if (prSum != null && prSum.Value != null)
                        {
                            sum = Convert.ToDecimal(prSum.Value);
                        }
                    }
                }
                return sum;
            }
        }

        public ICurrency JustCostCurrency
        {
            get
            {
                // Starts from RCurrency.Empty and is replaced only when the Cost structure has a
                // Currency value, which is read as a numeric currency ID.
                ICurrency curr = RCurrency.Empty;
                if (SpecialAttributes != null)
                {
                    IDynamicTypeDescriptor dynCost = SpecialAttributes["Cost"];
                    if (dynCost != null)
                    {
                        IAttributeValue prCurrency = dynCost["Currency"];
                        if (prCurrency != null && prCurrency.Value != null)
                        {
                            decimal currid = Convert.ToDecimal(prCurrency.Value);
                            curr = RCurrencyCollection.CurrencyServicingCollection.Find(currid);
                        }
                    }
                }
                return curr;
            }
        }

        public RSum JustCostSum
        {
            get
            {
                // The cached sum is rebuilt whenever its AmountInMinimalUnit or Currency differs
                // from JustCost and JustCostCurrency.
                if (_justCostSum == null || _justCostSum.AmountInMinimalUnit != JustCost || _justCostSum.Currency != JustCostCurrency)
                    _justCostSum = new RSum(JustCostCurrency, JustCost);
                return _justCostSum;
            }
        }

        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {
            // Special attributes are serialized into the XML before the base save so that the
            // saved XmlInfo parameter carries them.
            if (SpecialAttributes != null)
            {
                List<string> valsName = new List<string>();
                valsName.Add(String.Empty);
                // Prepares the node at sSpecialAttributesNodePath in the cached document, passing
                // a list holding one empty name, before the attributes are appended to it.
                RObject.SetParamValuesXML(XmlDoc, sSpecialAttributesNodePath, valsName);

                XmlNode xnd = XmlDoc.SelectSingleNode(sSpecialAttributesNodePath);
                SpecialAttributes.AppendToXML(xnd);

                // Only the root element of the document is stored, so the stored XML begins at
                // that element and an XML declaration before it is dropped.
                XMLInfo = XmlDoc.DocumentElement.OuterXml;
            }

            // The base save runs last, after XMLInfo has been updated.
            base.VirtSave(pConnection);
        }

        protected override QUARATOR.Core.IErrorCollection VirtValidateBeforeSaving(QUARATOR.Common.IRSaveProvider provider)
        {
            QUARATOR.Core.IErrorCollection errors = base.VirtValidateBeforeSaving(provider);

            if (SpecialAttributes != null)
            {
                // Errors from the type-specific attributes are added to the base errors, so a save
                // is checked against both.
                QUARATOR.Core.IErrorCollection dtdCollection = SpecialAttributes.Validate(provider);
                errors.AddRange(dtdCollection);
            }

            return errors;
        }

        protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            QUARATOR.Core.IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "OwnerClient":
                    // Owner is required: a null OwnerClient adds an error, and other property
                    // names only get the base checks.
                    if (propValue == null)
                    {
                        QUARATOR.Common.RError err = new QUARATOR.Common.RError("TEXT", "Для обязательного атрибута 'Владелец имущества' должно быть установлено значение.");
                        errors.Add(err);
                    }
                    break;
            }

            return errors;
        }
        #endregion IHavings Members

        public IStateCollection StateList
        {
            get
            {
                // The states come from the metadata object's ApplicationStates, which State
                // searches by ApplicationStateID.
                IStateCollection stateList = base.MetadataObject.ApplicationStates;
                return stateList;

            }
        }

        public ITypeCollection TypesList
        {
            get
            {
                ITypeCollection mtCollection = null;
                if (CategoryItem != null)
                {
                    // The category item's ID is cast to a standard object type, and that type's
                    // child types form the list; the list is null when no category is chosen.
                    IMetadataType mt = RTypePull.GetMetadataType((RObjectStandardTypes)CategoryItem.ID);
                    mtCollection = mt.ChildrenTypes;
                }
                return mtCollection;
            }
        }
    }
}
