/*
 * Represents a persisted exchange rate with an optional parent rate, an owning department, and two
 * child collections: the departments it applies to and its currency pairs. It turns itself into
 * XML with an XmlSerializer built from attribute overrides and cached per type, and reads XML back
 * by hand in VirtLoadFromXML, rebuilding both collections from new items. VirtMerge in Replace
 * mode copies the scalar fields and reconciles the children by key, marking missing ones Deleted
 * and adding new ones. Saving writes the rate first and then its children with the resulting ID,
 * while deletion first runs a check adapter.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Core.Managers;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using System.Xml;
using System.Globalization;
using System.IO;
using QUARATOR.ObjectBuilder;
using QUARATOR.Translation;
using QUARATOR.Business.Money;
using System.Collections.Concurrent;

namespace QUARATOR.Business.Money
{
	/// <summary>
	/// ID is bound as an InputOutput Int64 parameter for both load and save.
	/// </summary>
	[RSavedProcedure("COURSE.SaveExchangeRate", ThisOnly = true)]
	[RDeleteProcedure("COURSE.DeleteExchangeRate", ThisOnly = true)]	
	[RLoadProcedure("COURSE.GetExchangeRate", ThisOnly = true)]
	
	[RSavedClassProperty("p_T43RTYP", "p_nRTYP", "ID", LoadOraType = DbParameterType.Int64, LoadDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.Int64, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("T43GRNM", "p_nGRNM", "Name")]
    [RSavedClassProperty("", "p_nNew", "New")]
	public class RExchangeRate : QUARATOR.Common.RObject
    {
        protected RExchangeRate m_Parent;
        protected IDepartment m_ParentDepartment;
        protected RExchangeRateDepartmentsCollection m_Departments;
        protected RExchangeRateCurrencyPairsCollection m_CurrencyPairsCollection; 
        protected decimal? m_IdParent;
        protected decimal? m_ParentDepartmentID;

        /// <summary>
        /// The parameterless constructor passes false to the base and then sets the standard
        /// exchange-rate type ID; the ID constructor sets the same type.
        /// </summary>
        public RExchangeRate() : base(false)
        {
            SetTypeID(RObjectStandardTypes.ExchangeRate);
        }

        public RExchangeRate(decimal id) : base(id)
        {
            SetTypeID(RObjectStandardTypes.ExchangeRate);
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Resets the parent ID after base initialization, so a fresh object has no parent
            // until one is set or loaded.
            m_IdParent = null;
        }

         [XmlIgnore]
        public bool IsDefault
        {
            get
            {
                CheckLoad();
                // An ID of zero marks the default rate; BaseExchangeGroup builds exactly that ID.
                return ID == decimal.Zero;
            }
            
        }

        [XmlIgnore]
        public RExchangeRate Parent
        {
            get
            {
                if (m_Parent == null)
                {
                    // Only a non-null result is cached, so a failed lookup is repeated on every
                    // read.
                    m_Parent = RBusinessObjectFactory.Current.GetObject(IdParent, typeof (RExchangeRate)) as RExchangeRate;
                }
                return m_Parent;
            }
            set
            {
                m_Parent = value;//so the object reference to avoid loading it
                // Assigning null clears the cached parent but leaves IdParent untouched.
                if (m_Parent != null)
                    IdParent = value.ID;//here only ID is sufficient for loading
            }
        }


        
        /// <summary>
        /// Both this property and ParentDepartmentID map to T43OWID, but only this one names a save
        /// parameter, taken from the department's ID member.
        /// </summary>
        [RSavedProperty("T43OWID", "p_nOWID", "ID")]
        [XmlIgnore]
        public IDepartment ParentDepartment
        {
            get
            {
                CheckLoad();
                if (m_ParentDepartment == null)
                {
                    m_ParentDepartment = (IDepartment) StdGet(m_ParentDepartment, "ParentDepartment");
                }
                return m_ParentDepartment;
            }
            set
            {
                m_ParentDepartment = value;
            }
        }

        [RSavedProperty("T43OWID", "")]
        [XmlElement("ParentDepartmentID", Order = 4)]
        public decimal? ParentDepartmentID
        {
            get
            {
                CheckLoad();
                return m_ParentDepartmentID;
            }
            set
            {
                m_ParentDepartmentID = value;
            }
        }

        [RSavedProperty("T43PARG", "p_nPARG")]
        [XmlElement("IdParent", Order = 5)]
        public decimal? IdParent
        {
            get
            {
                CheckLoad();
                return m_IdParent;
            }
            set
            {
                m_IdParent = value;
            }
        }

        
        /// <summary>
        /// Items are linked by their IdExchangeRate to this rate's ID; DisableLoadFromXml is set,
        /// and VirtLoadFromXML rebuilds the collection itself.
        /// </summary>
        [RLinkCollectionProperty("IdExchangeRate", "ID")]
        [XmlArray(Order =6, ElementName = "Departments")]
        [XmlArrayItem("Department", typeof(RExchangeRateForDepartment))]
        [LoadedCollection(DisableLoadFromXml = true)]
        public virtual RExchangeRateDepartmentsCollection Departments
        {
            get
            {
                if (m_Departments == null)
                {
                    // CheckLoad runs only while the collection is still unset, then StdGet
                    // supplies it by property name; a collection assigned through the setter is
                    // never replaced here.
                    CheckLoad();
                    m_Departments = (RExchangeRateDepartmentsCollection)StdGet(m_Departments, "Departments");
                }
                return m_Departments;
            }
            set
            {
                m_Departments = value;
            }
        }

        /// <summary>
        /// Written after Departments (Order 7 against 6); there is no ShouldSerialize method for
        /// it, so it is written whenever it is not null, even when empty.
        /// </summary>
        [RLinkCollectionProperty("IdExchangeRate", "ID")]
        [XmlArray(Order = 7, ElementName = "CurrencyPairsCollection")]
        [XmlArrayItem("CurrencyPair", typeof(RExchangeRateCurrencyPair))]
        [LoadedCollection(DisableLoadFromXml = true)]
        public virtual RExchangeRateCurrencyPairsCollection  CurrencyPairsCollection
        {
            get
            {
                if (m_CurrencyPairsCollection == null)
                {
                    CheckLoad();
                    m_CurrencyPairsCollection = (RExchangeRateCurrencyPairsCollection)StdGet(m_CurrencyPairsCollection, "CurrencyPairsCollection");
                }
                return m_CurrencyPairsCollection;
            }
            set
            {
                m_CurrencyPairsCollection = value;
            }
        }


        private RExchangeRate m_BaseExchangeGroup;

        /// <summary>
        /// Keyed by the runtime type, so a derived class gets its own serializer. The XmlSerializer
        /// constructor that takes overrides is not cached by .NET and generates a new assembly on
        /// every call, which this dictionary avoids; under contention GetOrAdd may build more than
        /// one serializer but stores only one.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> s_Serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        [XmlIgnore]
        public RExchangeRate BaseExchangeGroup
        {
            get
            {
                if (m_BaseExchangeGroup == null)
                {
                    // Built on first read and kept for this instance; ID 0 is the value IsDefault
                    // tests for.
                    m_BaseExchangeGroup = new RExchangeRate(0);
                }
                return m_BaseExchangeGroup;
            }
        }

       
        [XmlIgnore]
        public string Xml
        {
            get
            {
                // XmlSerializer is built with overrides once per type and cached;
                // InvariantCulture keeps decimal separators culture independent.
                StringBuilder sb = new StringBuilder();
                string retVal = string.Empty;
                try
                {
                    // getAttributes runs only when this type has no cached serializer yet.
                    XmlSerializer xs = s_Serializers.GetOrAdd(this.GetType(), t => new XmlSerializer(t, getAttributes()));
                    // The StringWriter makes the serializer write an XML declaration with encoding
                    // utf-16; VirtAppendToXML drops it again.
                    StringWriter swriter = new StringWriter(sb, CultureInfo.InvariantCulture);
                    xs.Serialize(swriter, this);
                    retVal = sb.ToString();
                }
                catch (Exception)
                {
                    throw;
                }
                return retVal;
            }
            // Assignments are ignored; the property only produces XML, and reading XML goes
            // through VirtLoadFromXML.
            set
            {
            }
        }

        /// <summary>
        /// Builds element overrides for the inherited ID, TypeID and Name members so they come
        /// first with Order 1 to 3, ahead of this class's own elements ordered 4 to 7.
        /// </summary>
        private XmlAttributeOverrides getAttributes()
        {
            XmlAttributeOverrides attrOverrides = new XmlAttributeOverrides();
            XmlAttributes xmlAttrs = new XmlAttributes();

            xmlAttrs.XmlIgnore = false;


            xmlAttrs = new XmlAttributes();
            // decimal matches how VirtLoadFromXML reads ID back, just as long below matches the
            // Convert.ToInt64 used for TypeID.
            XmlElementAttribute ID = new XmlElementAttribute(typeof(decimal));
            ID.Order = 1;//needed to override ID from RObjectRefference
            ID.ElementName = "ID";
            xmlAttrs.XmlElements.Add(ID);
            attrOverrides.Add(typeof(RObjectReference), "ID", xmlAttrs);


            xmlAttrs = new XmlAttributes();
            XmlElementAttribute TypeID = new XmlElementAttribute(typeof(long));
            TypeID.Order = 2;//needed to override TypeID from RObjectRefference
            TypeID.ElementName = "TypeID";
            xmlAttrs.XmlElements.Add(TypeID);
            attrOverrides.Add(typeof(RObjectReference), "TypeID", xmlAttrs);

            xmlAttrs = new XmlAttributes();
            XmlElementAttribute NameSer = new XmlElementAttribute(typeof(string));
            NameSer.Order = 3;//needed to override Name from RObject
            NameSer.ElementName = "Name";
            xmlAttrs.XmlElements.Add(NameSer);
            attrOverrides.Add(typeof(RObject), "Name", xmlAttrs);
            return attrOverrides;
        }

        public string GetXMLString()
        {
            return Xml;
        }

        [XmlIgnore]
        public bool IsSaveExchangeRateOnly { get; set; }

        /// <summary>
        /// XmlSerializer calls ShouldSerializeX methods by name to decide whether to write member
        /// X; reading Departments here may trigger its lazy load, and an empty collection is left
        /// out.
        /// </summary>
        public bool ShouldSerializeDepartments()
        {
            return Departments != null && Departments.Count > 0;
        }

        /// <summary>
        /// A null IdParent is omitted, so this serializer never writes an empty IdParent element;
        /// an empty one would make Convert.ToInt64 in VirtLoadFromXML throw FormatException.
        /// </summary>
        public bool ShouldSerializeIdParent()
        {
            return IdParent != null;
        }

        public bool ShouldSerializeParentDepartmentID()
        {
            return ParentDepartmentID != null;
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            // OwnerDocument is null when parent is the XmlDocument itself, so the document is
            // taken from parent in that case.
            XmlDocument doc = parent.OwnerDocument ?? (parent as XmlDocument);
            XmlElement root = doc.CreateElement("root");
            XmlDocument docTemp = new XmlDocument();
            // The text is parsed in a separate document and then reparsed into this document
            // through InnerXml, because a node owned by docTemp cannot be appended to doc
            // directly; DocumentElement.OuterXml leaves the XML declaration behind.
            string s = GetXMLString();
            docTemp.LoadXml(s);
            root.InnerXml += docTemp.DocumentElement.OuterXml;
            XmlNode node = root.FirstChild;
            // AppendChild moves the element out of the scratch root into parent, and the node
            // returned is the one now under parent.
            parent.AppendChild(node);
            return node;
        }

        /// <summary>
        /// Each scalar is read only when its element exists, so a missing element keeps the current
        /// value; both collections are always replaced with new ones, empty when their element is
        /// absent.
        /// </summary>
        protected override void VirtLoadFromXML(XmlNode node)
        {
            XmlNode xmlTemp = node.SelectSingleNode("ID");
            if (xmlTemp != null)
            {
                ID = Convert.ToDecimal(xmlTemp.InnerText);
            }

            xmlTemp = node.SelectSingleNode("TypeID");
            if (xmlTemp != null)
            {
                TypeID = Convert.ToInt64(xmlTemp.InnerText);
            }

            xmlTemp = node.SelectSingleNode("Name");
            if (xmlTemp != null)
            {
                Name = xmlTemp.InnerText;
            }


                      
            xmlTemp = node.SelectSingleNode("ParentDepartmentID");
            if (xmlTemp != null)
            {
                // An empty ParentDepartmentID element is skipped rather than parsed; IdParent
                // below has no such check.
                if (!string.IsNullOrEmpty(xmlTemp.InnerText))
                {
                    ParentDepartmentID = Convert.ToInt64(xmlTemp.InnerText);
                }
            }

            xmlTemp = node.SelectSingleNode("IdParent");
            if (xmlTemp != null)
            {
                IdParent = Convert.ToInt64(xmlTemp.InnerText);
            }

            xmlTemp = node.SelectSingleNode("Departments");
            Departments = new RExchangeRateDepartmentsCollection();
            if (xmlTemp != null)
            {
                RExchangeRateForDepartment det;
                foreach (XmlNode departmentItem in xmlTemp.SelectNodes("Department"))
                {
                    det = new RExchangeRateForDepartment();
                    det.LoadFromXML(departmentItem);
                    // Every child read from XML is flagged New, as are the ones VirtMerge adds.
                    det.New = true;
                    Departments.Add(det);
                }
            }


            xmlTemp = node.SelectSingleNode("CurrencyPairsCollection");
            CurrencyPairsCollection = new RExchangeRateCurrencyPairsCollection();
            if (xmlTemp != null)
            {
                RExchangeRateCurrencyPair det;
                foreach (XmlNode departmentItem in xmlTemp.SelectNodes("CurrencyPair"))
                {
                    det = new RExchangeRateCurrencyPair();
                    det.LoadFromXML(departmentItem);
                    det.New = true;
                    CurrencyPairsCollection.Add(det);
                }
            }
        }

        /// <summary>
        /// Only Replace with an RExchangeRate source merges; any other mode or type leaves
        /// this object unchanged. Departments match on IdDepartment, pairs on base plus second
        /// currency.
        /// </summary>
        protected override void VirtMerge(IBaseObject source, QUARATOR.Business.Core.MergeMode mode)
        {
            RExchangeRate other = source as RExchangeRate;
            if (mode == QUARATOR.Business.Core.MergeMode.Replace && other != null)
            {
                SetTypeID(other.TypeID);
                Name = other.Name;
                ParentDepartmentID = other.ParentDepartmentID;
                // The owner is saved through ParentDepartment, so it follows the merged ID; a
                // source read from XML carries the ID only.
                if (ParentDepartmentID.HasValue)
                    ParentDepartment = RBusinessObjectFactory.Current.GetObject(ParentDepartmentID.Value, typeof(IDepartment)) as IDepartment;
                IdParent = other.IdParent;
            }

           

            if (mode == QUARATOR.Business.Core.MergeMode.Replace && other != null)
            {
                // Example: this rate has departments 1 and 2 and the source has 2 and 3;
                // department 1 is marked Deleted but stays in the collection, 2 is merged from the
                // source, and 3 is added by the next loop.
                foreach (var dep in Departments)
                {
                    RExchangeRateForDepartment otherDepartment = other.Departments.FirstOrDefault(cur => cur.IdDepartment == dep.IdDepartment);
                    if (otherDepartment != null)
                    {
                        dep.Merge(otherDepartment, mode);
                    }
                    else
                    {
                        dep.Deleted = true;
                    }
                }

                // Only the first match is used, so if the source lists department 3 twice, the
                // first adds it and the second finds the added copy and is skipped.
                foreach (var sourceIT in other.Departments)
                {
                    var selfIT = Departments.FirstOrDefault(cur => cur.IdDepartment == sourceIT.IdDepartment);
                    if (selfIT == null)
                    {
                        // The constructor takes the department ID first, then the rate ID; here
                        // the rate ID is the source's ID.
                        selfIT = new RExchangeRateForDepartment(sourceIT.IdDepartment, other.ID);
                        selfIT.New = true;
                        selfIT.Merge(sourceIT, mode);
                        Departments.Add(selfIT);
                    }
                }
            }


            if (mode == QUARATOR.Business.Core.MergeMode.Replace && other != null)
            {
                foreach (var pair in CurrencyPairsCollection)
                {
                    // A pair matches only when both currency IDs are equal, so swapping base and
                    // second currency counts as a different pair.
                    RExchangeRateCurrencyPair otherPair = other.CurrencyPairsCollection.FirstOrDefault(cur => cur.IdBaseCurrency == pair.IdBaseCurrency 
                                                                                                                && cur.IdSecondCurrency == pair.IdSecondCurrency);
                    if (otherPair !=null)
                    {
                        pair.Merge(otherPair, mode);
                    }
                    else
                    {
                        pair.Deleted = true;
                    }
                }

                foreach (var sourceIT in other.CurrencyPairsCollection)
                {
                    var selfIT = CurrencyPairsCollection.FirstOrDefault(cur => cur.IdBaseCurrency == sourceIT.IdBaseCurrency 
                                                                            && cur.IdSecondCurrency == sourceIT.IdSecondCurrency);
                    if (selfIT == null)
                    {
                        // Unlike departments, new pairs take IdExchangeRate from the source pair
                        // itself rather than from other.ID.
                        selfIT = new RExchangeRateCurrencyPair(sourceIT.IdExchangeRate, sourceIT.IdBaseCurrency, sourceIT.IdSecondCurrency);
                        selfIT.New = true;
                        selfIT.Merge(sourceIT, mode);
                        CurrencyPairsCollection.Add(selfIT);
                    }
                }
            }
            
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // The adapter is built from this ID and executed before base.VirtDelete, so an
            // exception from Execute stops the delete.
            RCheckExchangeRateDocumentCriterialDefititionsAdapter Validate = new RCheckExchangeRateDocumentCriterialDefititionsAdapter(this.ID);
            Validate.Execute();
            base.VirtDelete(pConnection);
        }

        protected override void VirtSave(IRSaveProvider prov)
        {

            // The rate is saved before its children so that each child is stamped with the ID this
            // object holds after its own save.
            base.VirtSave(prov);

            // When IsSaveExchangeRateOnly is true, only the rate itself is written and both
            // collections are left as they are.
            if (!IsSaveExchangeRateOnly)
            {
                foreach (RExchangeRateCurrencyPair item in CurrencyPairsCollection)
                {
                    // A pair with either currency ID at zero or below is neither stamped nor
                    // saved; for example a pair with base 5 and second 0 is skipped.
                    if (item.IdSecondCurrency > 0 && item.IdBaseCurrency > 0)
                    {
                        item.IdExchangeRate = ID;
                        item.Save(prov);
                    }
                }

                // Departments are passed to Save without any such filter, including ones VirtMerge
                // marked Deleted.
                foreach (RExchangeRateForDepartment dep in Departments)
                {
                    dep.IdExchangeRate = ID;
                    dep.Save(prov);
                }
            }
        }
    }
}
