/*
 * Defines a metric business object that loads, saves and deletes itself through METRICS stored
 * procedures. The file also holds the analytical signs attached to a metric, the lists of preset
 * functions and type-level signs, and a check for whether a metric name exists. RMetric packs two
 * boolean flags into a two-character string and links to a choice list by ID. It owns a collection
 * of RMetricFunctionAnaliticalSign rows, loaded by the metric's ID and saved right after the
 * metric itself. A metric can be written to XML with a cached XmlSerializer, read back element by
 * element, or merged from another metric. During a merge, signs are matched by name and sign type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.Core.Metadata.Proxies;
using QUARATOR.Financial.TypicalAnaliticalFeatures;
using QUARATOR.ViewModel.Core;
using QUARATOR.Collection;
using QUARATOR.Interfaces;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// The class attributes bind ID, Name, New and TypeID to procedure parameters. ID is
    /// InputOutput on load and save, so the save procedure can hand back the stored ID, and on
    /// delete the same ID is passed as p_nF11MEID.
    /// </summary>
    [RLoadProcedure("METRICS.GetMetric", ThisOnly = true)]
    [RSavedProcedure("METRICS.SaveMetric", ThisOnly = true)]
    [RDeleteProcedure("METRICS.DeleteMetric", ThisOnly = true)]
    [RSavedClassProperty("p_nMetricID", "p_nMetricID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput, DeleteName = "p_nF11MEID")]
    [RSavedClassProperty("F11MENM", "p_nF11MENM", "Name")]
    [RSavedClassProperty("", "p_nNew", "New")]
    [RSavedClassProperty("F11METP", "p_nF11METP", "TypeID")]
    public class RMetric : RObject, IMetric
    {
        #region Constructors

        /// <summary>
        /// The flags start as "00" so that both flag setters find a character to replace; a null or
        /// empty flag string would make them ignore assignments.
        /// </summary>
        public RMetric()
        {
            m_MetricFlags = "00";
            m_CheckQuery = string.Empty;
            m_Description = string.Empty;
            m_AvailableResultsQuery = string.Empty;
        }

        /// <summary>
        /// Sets the same defaults as the parameterless constructor plus the ID; no other persisted
        /// field is filled here.
        /// </summary>
        public RMetric(decimal id)
            : this()
        {
            m_MetricFlags = "00";
            m_CheckQuery = string.Empty;
            m_Description = string.Empty;
            ID = id;
            m_AvailableResultsQuery = string.Empty;
        }

        #endregion

        #region Private fields & types

        private string m_Description;
        private string m_MetricValue;
        private string m_Value;
        private decimal m_ChoiceTreeId;
        /// <summary>
        /// Holds one character per flag: position 0 backs IsOpenCloseMetric and position 1 backs
        /// IsStandart, each "1" for true and anything else for false.
        /// </summary>
        private string m_MetricFlags;
        private RNamedListOfChoice m_ChoiceTree;
        private string m_CheckQuery;
        private string m_AvailableResultsQuery;
        private RMetricAvailableAnaliticSignsForFunctionCollection m_FunctionAnaliticalSigns;

        #endregion

        #region Public methods & properties

        [RSavedProperty("F11MEDS", "p_nF11MEDS")]
        [XmlElement("Description", Order = 4)]
        public string Description
        {
            get
            {
                CheckLoad();
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }

        /// <summary>
        /// Persisted as F11MEFL but kept out of XML, because the two flags are serialized as the
        /// separate booleans IsOpenCloseMetric and IsStandart.
        /// </summary>
        [RSavedProperty("F11MEFL", "p_nF11MEFL")]
        [System.Xml.Serialization.XmlIgnore]
        public string MetricFlags
        {
            get
            {
                CheckLoad();
                return m_MetricFlags;
            }
            set
            {
                m_MetricFlags = value;
            }
        }

        /// <summary>
        /// Reads the first flag character, so "10" or "11" give true and "01" gives false; a null
        /// or empty flag string reads as false.
        /// </summary>
        [XmlElement("IsOpenCloseMetric", Order = 5)]
        public bool IsOpenCloseMetric
        {
            get
            {
                bool result = false;
                if (MetricFlags != null && MetricFlags != string.Empty && MetricFlags.Length >= 1)
                {
                    result = MetricFlags[0].ToString() == "1";
                }
                return result;
            }
            set
            {
                // Only rewrites the first character and keeps the rest, e.g. flags "01" set to
                // true become "11"; with a null or empty flag string the assignment is dropped.
                if (MetricFlags != null && MetricFlags != string.Empty && MetricFlags.Length >= 1)
                {
                    MetricFlags = (value ? "1" : "0") + MetricFlags.Substring(1, m_MetricFlags.Length - 1);
                }
            }
        }

        [XmlElement("IsStandart", Order = 6)]
        public bool IsStandart
        {
            get
            {
                bool result = false;
                if (MetricFlags != null && MetricFlags != string.Empty && MetricFlags.Length >= 2)
                {
                    result = MetricFlags[1].ToString() == "1";
                }
                return result;
            }
            set
            {
                // Rebuilds the string from the first character plus the new value, so the result
                // is always exactly two characters, e.g. "10" set to true becomes "11"; shorter
                // strings leave the assignment ignored.
                if (MetricFlags != null && MetricFlags != string.Empty && MetricFlags.Length >= 2)
                {
                    MetricFlags = MetricFlags.Substring(0, 1) + (value ? "1" : "0");
                }
            }
        }

        /// <summary>
        /// Not saved, not serialized and not loaded with CheckLoad; it only holds whatever a caller
        /// assigns.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
            }
        }

        /// <summary>
        /// Being protected, XmlSerializer skips this property despite its XmlElement, which is why
        /// the Xml getter inserts the element by hand. Reading it goes through the ChoiceTree
        /// getter, so it can trigger a load.
        /// </summary>
        [XmlElement("ChoiceTreeID", Order = 7)]
        protected decimal ChoiceTreeID
        {
            get
            {
                return ChoiceTree.ID;
            }
            set
            {
                // Resolves the ID through the business object factory. If no such list exists, a
                // new list marked New is created that still carries the requested ID, so the link
                // survives instead of becoming zero.
                try
                {
                    ChoiceTree = RBusinessObjectFactory.Current.GetObject(value, RObjectStandardTypes.NamedListOfChoice) as RNamedListOfChoice;
                }
                catch (RDBNotFoundException)
                {
                    m_ChoiceTree = new RNamedListOfChoice();
                    m_ChoiceTree.ID = value;
                    m_ChoiceTree.New = true;
                }
            }
        }

        /// <summary>
        /// Persisted as F11CTID, taken from the ID of the linked list.
        /// </summary>
        [RSavedProperty("F11CTID", "p_nF11CTID", "ID")]
        [XmlIgnore]
        public RNamedListOfChoice ChoiceTree
        {
            get
            {
                // Any exception while loading is swallowed and replaced by an empty list marked
                // New, so readers such as ChoiceTreeID get that list's ID instead of an exception.
                try
                {
                    CheckLoad();
                    m_ChoiceTree = (RNamedListOfChoice)StdGet(m_ChoiceTree, "ChoiceTree");
                }
                catch (Exception)
                {
                    m_ChoiceTree = new RNamedListOfChoice();
                    m_ChoiceTree.New = true;
                }

                return m_ChoiceTree;
            }
            set
            {
                m_ChoiceTree = value;
            }
        }

        [RSavedProperty("F11SQLR", "p_nF11SQLR")]
        [XmlElement("CheckQuery", Order = 8)]
        public string CheckQuery
        {
            get
            {
                CheckLoad();
                return m_CheckQuery;
            }
            set
            {
                m_CheckQuery = value;
            }
        }

        [RSavedProperty("F11AVVA", "p_nF11AVVA")]
        [XmlElement("AvailableResultsQuery", Order = 9)]
        public string AvailableResultsQuery
        {
            get
            {
                CheckLoad();
                return m_AvailableResultsQuery;
            }
            set
            {
                m_AvailableResultsQuery = value;
            }
        }

        /// <summary>
        /// The collection is linked to the metric by setting its MetricID from this object's ID.
        /// Its items are serialized as AnaliticalSign elements inside AnaliticalSigns, the names
        /// VirtLoadFromXML looks for.
        /// </summary>
        [RLinkCollectionProperty("MetricID", "ID"), 
        LoadedCollection(DisableLoadFromXml = true), 
        XmlArray(ElementName = "AnaliticalSigns", Order = 10), 
        XmlArrayItem("AnaliticalSign", typeof(RMetricFunctionAnaliticalSign))]
        public RMetricAvailableAnaliticSignsForFunctionCollection FunctionAnaliticalSigns
        {
            get
            {
                // Loaded once and cached. A metric with ID 0 or less has no stored row to read
                // from, so it gets a fresh empty collection instead of a database read.
                if (m_FunctionAnaliticalSigns == null)
                {
                	CheckLoad();
                    m_FunctionAnaliticalSigns = ID > 0 ? (RMetricAvailableAnaliticSignsForFunctionCollection)StdGet(m_FunctionAnaliticalSigns, "FunctionAnaliticalSigns") : new RMetricAvailableAnaliticSignsForFunctionCollection();
                    if(ID <= 0)
                    {
                        InitializeAnaliticSignsByMetric(this.New);
                    }
                }
                return m_FunctionAnaliticalSigns;
            }
            set
            {
                m_FunctionAnaliticalSigns = value;
            }
        }

        #region XmlSerialization

        /// <summary>
        /// Only the getter does work; assigning to this property has no effect.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Xml
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                string xml = string.Empty;
                try
                {
                    // Overrides are passed so that the base-class ID, TypeID and Name are written
                    // as the first elements. A serializer built with overrides is a new assembly,
                    // so it is built once per type and cached.
                    XmlSerializer xmlSerializer = s_Serializers.GetOrAdd(GetType(), t => new XmlSerializer(t, getAttributes()));
                    StringWriter stringWriter = new StringWriter(sb, CultureInfo.InvariantCulture); 
                    xmlSerializer.Serialize(stringWriter, this);
                    xml = sb.ToString();
                    // The serializer skips the non-public ChoiceTreeID, so the link to the choice
                    // list is written here, where its Order puts it.
                    decimal choiceTreeID = ChoiceTreeID;
                    // A zero ID means no linked list and no element is written. For an ID of 42
                    // the element <ChoiceTreeID>42</ChoiceTreeID> is inserted.
                    if (choiceTreeID > 0)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.PreserveWhitespace = true;
                        doc.LoadXml(xml);
                        XmlElement choiceElt = doc.CreateElement("ChoiceTreeID", doc.DocumentElement.NamespaceURI);
                        choiceElt.InnerText = XmlConvert.ToString((long)choiceTreeID);
                        // When CheckQuery was not written (a null string produces no element),
                        // SelectSingleNode returns null and InsertBefore appends the element at
                        // the end of the root.
                        doc.DocumentElement.InsertBefore(choiceElt, doc.DocumentElement.SelectSingleNode("CheckQuery"));
                        xml = doc.OuterXml;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                return xml;
            }
            set
            {
                ;
            }
        }

        /// <summary>
        /// One serializer per runtime type, shared by all instances and threads; a derived type
        /// gets its own entry built with the same overrides.
        /// </summary>
        static readonly System.Collections.Concurrent.ConcurrentDictionary<Type, XmlSerializer> s_Serializers = new System.Collections.Concurrent.ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// Gives the inherited ID, TypeID and Name the orders 1, 2 and 3 and fixed element types,
        /// so they come before this class's elements, which use orders 4 to 10. ID and TypeID are
        /// declared on RObjectReference and Name on RObject, which is why each override names that
        /// type.
        /// </summary>
        XmlAttributeOverrides getAttributes()
        {
            XmlAttributeOverrides overrides = new XmlAttributeOverrides(); 
            XmlAttributes attrID = new XmlAttributes();
            attrID.XmlIgnore = false;
            attrID = new XmlAttributes();
            XmlElementAttribute IDElt = new XmlElementAttribute(typeof(decimal));
            IDElt.Order = 1;
            IDElt.ElementName = "ID";
            attrID.XmlElements.Add(IDElt);
            overrides.Add(typeof(RObjectReference), "ID", attrID);
            attrID = new XmlAttributes();
            XmlElementAttribute TypeIDElt = new XmlElementAttribute(typeof(long)); 
            TypeIDElt.Order = 2; 
            TypeIDElt.ElementName = "TypeID";
            attrID.XmlElements.Add(TypeIDElt);
            overrides.Add(typeof(RObjectReference), "TypeID", attrID);

            attrID = new XmlAttributes();
            XmlElementAttribute NameElt = new XmlElementAttribute(typeof(string));
            NameElt.Order = 3; 
            NameElt.ElementName = "Name";
            attrID.XmlElements.Add(NameElt);
            overrides.Add(typeof(RObject), "Name", attrID);

            return overrides;
        }

        /// <summary>
        /// Returns the same string as the Xml property, so every call serializes anew.
        /// </summary>
        public string GetXMLString()
        {
            return this.Xml;
        }

        #endregion
        #endregion

        #region Private methods

        /// <summary>
        /// Attaches this metric to each sign, which supplies the METRIC_ID parameter for the sign's
        /// save and delete. Signs already marked New stay New; the others become New only when
        /// isNew is true.
        /// </summary>
        private void InitializeAnaliticSignsByMetric(bool isNew)
        {
            if (m_FunctionAnaliticalSigns != null && m_FunctionAnaliticalSigns.Count > 0)
            {
                foreach (RMetricFunctionAnaliticalSign analSign in m_FunctionAnaliticalSigns)
                {
                    analSign.InitializeMetric(this);
					analSign.New = (analSign.New) ? true : isNew;
                }
            }
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Reading FunctionAnaliticalSigns here can load the collection, so a metric with unchanged
        /// fields still reports a save need when any sign changed.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                return base.NeedToSave || FunctionAnaliticalSigns.Changed;
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // New is captured before the base save so the signs are flagged from the metric's
            // state at the start of this save, whatever the base save does to the flag.
            bool isNew = this.New;

            base.VirtSave(pConnection);

            InitializeAnaliticSignsByMetric(isNew);

            // Set after the base save so the collection carries the ID that the save may have
            // returned through the InputOutput ID parameter.
            FunctionAnaliticalSigns.MetricID = ID;
            FunctionAnaliticalSigns.Save(pConnection);
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            // When parent is itself an XmlDocument its OwnerDocument is null, so the document is
            // used directly.
            XmlDocument owner = parent.OwnerDocument ?? parent as XmlDocument;

            XmlElement elt = owner.CreateElement("root");

            XmlDocument d = new XmlDocument();
            string x = GetXMLString(); 
            d.LoadXml(x); 
            // Parsing the string in a separate document and then setting InnerXml on an element of
            // the owner document creates the nodes in the owner document. Taking DocumentElement
            // drops any XML declaration the serializer wrote.
            elt.InnerXml += d.DocumentElement.OuterXml; 

            // The temporary root element only serves as a container; its first child, the metric
            // element, is moved to the parent and returned.
            XmlNode node = elt.FirstChild;
            parent.AppendChild(node);

            return node;
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            // Each element is optional; a missing element leaves the current value untouched. ID,
            // TypeID and Name are read the same way as the other fields.
            XmlNode xNode = node.SelectSingleNode("ID"); if (xNode != null) ID = Convert.ToDecimal(xNode.InnerText);
            xNode = node.SelectSingleNode("TypeID"); if (xNode != null) TypeID = Convert.ToInt64(xNode.InnerText);
            xNode = node.SelectSingleNode("Name"); if (xNode != null) Name = xNode.InnerText;
            // Empty text is skipped for Description and both flags, so an empty element keeps the
            // current value instead of writing an empty string or failing in Convert.ToBoolean.
            xNode = node.SelectSingleNode("Description"); if (xNode != null && !string.IsNullOrEmpty(xNode.InnerText)) Description = xNode.InnerText;
            xNode = node.SelectSingleNode("IsOpenCloseMetric"); if (xNode != null && !string.IsNullOrEmpty(xNode.InnerText)) IsOpenCloseMetric = Convert.ToBoolean(xNode.InnerText);
            xNode = node.SelectSingleNode("IsStandart"); if (xNode != null && !string.IsNullOrEmpty(xNode.InnerText)) IsStandart = Convert.ToBoolean(xNode.InnerText);
            // Goes through the ChoiceTreeID setter, so the list is looked up by ID, and a
            // placeholder marked New is made when it is not found.
            xNode = node.SelectSingleNode("ChoiceTreeID"); if (xNode != null) ChoiceTreeID = Convert.ToInt64(xNode.InnerText);
            xNode = node.SelectSingleNode("CheckQuery"); if (xNode != null) CheckQuery = xNode.InnerText;
            xNode = node.SelectSingleNode("AvailableResultsQuery"); if (xNode != null) AvailableResultsQuery = xNode.InnerText;
            xNode = node.SelectSingleNode("AnaliticalSigns");
            // The sign collection is always replaced, even when the AnaliticalSigns element is
            // absent. Every sign read from XML is marked New so it is inserted when the metric is
            // saved.
            FunctionAnaliticalSigns = new RMetricAvailableAnaliticSignsForFunctionCollection();
            if (xNode != null)
            {
                RMetricFunctionAnaliticalSign functionAnaliticalSign;
                foreach (XmlNode signNode in xNode.SelectNodes("AnaliticalSign"))
                {
                    functionAnaliticalSign = new RMetricFunctionAnaliticalSign();
                    functionAnaliticalSign.LoadFromXML(signNode);
					functionAnaliticalSign.New = true;
                    FunctionAnaliticalSigns.Add(functionAnaliticalSign);
                }
            }
        }

        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            // Only LowLevel merges from another RMetric copy anything; any other mode or source
            // type leaves this metric unchanged.
            RMetric sourceMetric = source as RMetric;
            if (mode == MergeMode.LowLevel && sourceMetric != null)
            {
                    // TypeID is copied through SetTypeID and the flags through their boolean
                    // properties, so the flag setters' rules on the flag string apply here too.
                    SetTypeID(sourceMetric.TypeID);
                    Name = sourceMetric.Name;
                    Description = sourceMetric.Description;
                    IsOpenCloseMetric = sourceMetric.IsOpenCloseMetric;
                    IsStandart = sourceMetric.IsStandart;
                    // Passes the ID through the setter, so the choice list is resolved again
                    // through the factory instead of sharing the source's object.
                    ChoiceTreeID = sourceMetric.ChoiceTreeID;
                    CheckQuery = sourceMetric.CheckQuery;
                    AvailableResultsQuery = sourceMetric.AvailableResultsQuery;
            }
            if (mode == MergeMode.LowLevel && sourceMetric != null)
            {
                // Signs are matched by the pair Name and SignType, the same values passed on
                // delete. For a target {A/1, B/2} and a source {B/2, C/3}, B is merged, A is
                // marked Deleted, and C is added by the next loop.
                foreach (RMetricFunctionAnaliticalSign ans in FunctionAnaliticalSigns)
                {
                    var ansource = sourceMetric.FunctionAnaliticalSigns.FirstOrDefault(cur => cur.Name == ans.Name && cur.SignType == ans.SignType);
                    if (ansource != null)
                    {
                        ans.Merge(ansource, mode);
                    }
                    else
                    {
                        // Marked Deleted rather than removed from the collection, so the deletion
                        // is carried out when the collection is saved.
                        ans.Deleted = true;
                    }
                }
                // Deleted target signs cannot match here, because they had no counterpart in the
                // source. Each unmatched source sign is copied into a new sign marked New.
                foreach (RMetricFunctionAnaliticalSign sourceIT in sourceMetric.FunctionAnaliticalSigns)
                {
                    var targetIT = FunctionAnaliticalSigns.FirstOrDefault(cur => cur.Name == sourceIT.Name && cur.SignType == sourceIT.SignType);
                    if (targetIT == null)
                    {
                        targetIT = new RMetricFunctionAnaliticalSign();
                        targetIT.New = true;
                        targetIT.Merge(sourceIT, mode);
                        FunctionAnaliticalSigns.Add(targetIT);
                    }

                }
            } 
        }
        /// <summary>
        /// Reports the linked choice list as a used object only when its ID is positive; otherwise
        /// the list is empty.
        /// </summary>
        public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
        {
            List<IBDObjectReference> objectsList = new List<IBDObjectReference>();
            if (ChoiceTreeID > 0)
            {
                objectsList.Add(ChoiceTree);
            }
            return objectsList;
        }
        #endregion
    }

    /// <summary>
    /// A row of the preset or result function lists. Its "EMPTY" load procedure means the values
    /// come from the reading collection, not from loading a single object.
    /// </summary>
    [RLoadProcedure("EMPTY", ThisOnly=true)]
    public class RStandartMetricProcedure:RBaseObject
    {
        public RStandartMetricProcedure()
        {
            Initialize();
        }

        private string m_Name;
        private string m_Description;

        private void Initialize()
        {
            m_Name = string.Empty;
            m_Description = string.Empty;

        }

        [RSavedProperty("FunctionName")]
        public string Name
        {
            get
            {
                CheckLoad();
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        [RSavedProperty("FuncDiscription")]
        public string Description
        {
            get
            {
                CheckLoad();
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }

        public string NameAndDescription
        {
            get
            {
                // Formats e.g. Name "SUM" and Description "Total" as "#SUM-Total".
                return "#" + Name + "-" + Description;
            }
        }
    }

    /// <summary>
    /// Filled from METRICS.PresetFunctionList; the next collection holds the same row type read
    /// from METRICS.ResultFunctionList.
    /// </summary>
    [RReadCollection("METRICS.PresetFunctionList", AutoAddErrorParam=false)]
    public class RStandartMetricProceduresCollection : RBaseObjectCollection<RStandartMetricProcedure>
    {
    }

    [RReadCollection("METRICS.ResultFunctionList", AutoAddErrorParam=false)]
    public class RStandartResultsMetricListProceduresCollection:RBaseObjectCollection<RStandartMetricProcedure>
    {
    }

    /// <summary>
    /// A sign as listed for a metric type. Its "EMPTY" load and save procedures mean it is read
    /// through RMetricTypeAvailableAnaliticSignsForFunctionCollection and persisted only as the
    /// metric-level subclass.
    /// </summary>
    [RLoadProcedure("EMPTY"), RSavedProcedure("EMPTY")]
    public class RFunctionAnaliticalSign:RBaseObject
    {
        public RFunctionAnaliticalSign()
        {
            Initialize();
        }
        /// <summary>
        /// Fills every field directly without Initialize; m_DataTypeAvailableValues stays null
        /// until DataTypeAvailableValues is read.
        /// </summary>
        public RFunctionAnaliticalSign(string name, string desc, string servAttr, decimal ownerid, decimal signdatatype, decimal type)
        {
            m_Name = name;
            m_Description = desc;
            m_ServiceAttribute = servAttr;
            m_OwnerID = ownerid;
            m_SignDataType = signdatatype;
            m_SignType = type;
        }

        protected string m_Name;
        protected string m_Description;
        protected string m_ServiceAttribute;
        protected decimal m_SignDataType;
        protected decimal m_SignType;
        protected decimal m_OwnerID;
        protected QUARATOR.TypeManager.Report.SetOfValues m_DataTypeAvailableValues;

        protected void Initialize()
        {
            m_Name = string.Empty;
            m_Description = string.Empty;
            m_ServiceAttribute = string.Empty;
            m_OwnerID = 0;
            m_SignDataType = 0;
            m_SignType = 0;
            m_SignDataType = 0;
        }

        /// <summary>
        /// Name and SignType both carry a DeleteName, and the subclass adds METRIC_ID, so a sign
        /// row is deleted by code, type and metric.
        /// </summary>
        [RSavedProperty("SHORTNAME", "CODE", DeleteName = "CODE"), XmlElement("Name", Order = 1)]
        public virtual string Name
        {
            get
            {
                CheckLoad();
                return m_Name;
            }
            set
            {
                m_Name = value;
                // Name, Description, SignDataType, SignType and DataTypeAvailableValues raise
                // PropertyChanged; ServiceAttribute and OwnerID do not.
                RaisePropertyChanged(() => Name);
            }
        }
        [RSavedProperty("FLAGS", "PATTR"), XmlElement("ServiceAttribute", Order = 2)]
        public virtual string ServiceAttribute
        {
            get
            {
                CheckLoad();
                return m_ServiceAttribute;
            }
            set
            {
                m_ServiceAttribute = value;
            }
        }
        [RSavedProperty("NAME", "TEXT"), XmlElement("Description", Order = 3)]
        public virtual string Description
        {
            get
            {
                CheckLoad();
                return m_Description;
            }
            set
            {
                m_Description = value;
                RaisePropertyChanged(() => Description);
            }
        }
        [RSavedProperty("PARENTATTRID", "IDLS"), XmlElement("SignDataType", Order = 4)]
        public decimal SignDataType
        {
            // Unlike Name, ServiceAttribute and Description, the three decimal properties return
            // their fields without calling CheckLoad.
            get { return m_SignDataType; }
            set
            {
                m_SignDataType = value;
                RaisePropertyChanged(() => SignDataType);
            }
        }

        [RSavedProperty("ID", "TYPE", DeleteName = "TYPE"), XmlElement("SignType", Order = 5)]
        public decimal SignType
        {
            get { return m_SignType; }
            set
            {
                m_SignType = value;
                RaisePropertyChanged(() => SignType);
            }
        }

        [RSavedProperty("TYPEID", ""), XmlElement("OwnerID", Order = 6)]
        public decimal OwnerID
        {
            get { return m_OwnerID; }
            set
            {
                m_OwnerID = value;
            }
        }

        [XmlIgnore]
        public string NameAndDescription
        {
            get
            {
                return Name + "-" + Description;
            }
        }

		[XmlIgnore]
        public QUARATOR.TypeManager.Report.SetOfValues DataTypeAvailableValues
        {
            get
            {
                // Each read fetches the value set again through the factory and loads it, so a
                // value assigned through the setter is replaced on the next read. A SignDataType
                // of 0 gives null.
                QUARATOR.TypeManager.Report.SetOfValues setOfValues = (SignDataType != 0) ? RBusinessObjectFactory.Current.GetObject(SignDataType, typeof(QUARATOR.TypeManager.Report.SetOfValues)) as QUARATOR.TypeManager.Report.SetOfValues : null;
                if (setOfValues != null) setOfValues.Load();
                m_DataTypeAvailableValues = setOfValues;
                return m_DataTypeAvailableValues;
            }
            set
            {
                m_DataTypeAvailableValues = value;
                RaisePropertyChanged(() => DataTypeAvailableValues);
            }
        }
    }
    /// <summary>
    /// A sign stored for one metric. It is inserted through METRICS.ADD_ANALITIC_NAME with the New
    /// flag as p_nNew and deleted through METRICS.DEL_ANALITIC_NAME. Its XmlType name matches the
    /// XmlArrayItem type that RMetric uses for its AnaliticalSigns.
    /// </summary>
    [RSavedProcedure("METRICS.ADD_ANALITIC_NAME", ThisOnly = true), RLoadProcedure("EMPTY")
    , RDeleteProcedure("METRICS.DEL_ANALITIC_NAME", ThisOnly = true, AutoAddErrorParam=false)]
    [XmlType("RMetricFunctionAnaliticalSign"), XmlRoot(ElementName = "MetricAvailableAnaliticalSign")]
    [RSavedClassProperty("", "p_nNew", "New")]
    public class RMetricFunctionAnaliticalSign : RFunctionAnaliticalSign
    {
        internal void InitializeMetric(RMetric metric)
        {
            m_Metric = metric;
        }

        /// <summary>
        /// Reads the six elements written by serialization; absent ones keep their values. The
        /// metric link is not read and is set later by the owning metric.
        /// </summary>
        protected  override void VirtLoadFromXML(XmlNode node)
        {
            XmlNode xNode = node.SelectSingleNode("Name"); if (xNode != null) Name = xNode.InnerText;
            xNode = node.SelectSingleNode("ServiceAttribute"); if (xNode != null) ServiceAttribute = xNode.InnerText;
            xNode = node.SelectSingleNode("Description"); if (xNode != null) Description = xNode.InnerText;
            // The numeric elements are parsed as Int64, so text with a fractional part makes
            // Convert throw.
            xNode = node.SelectSingleNode("SignDataType"); if (xNode != null) SignDataType = Convert.ToInt64(xNode.InnerText);
            xNode = node.SelectSingleNode("SignType"); if (xNode != null) SignType = Convert.ToInt64(xNode.InnerText);
            xNode = node.SelectSingleNode("OwnerID"); if (xNode != null) OwnerID = Convert.ToInt64(xNode.InnerText);
        }

        /// <summary>
        /// Copies only the six data fields in a LowLevel merge; the metric link and the New and
        /// Deleted flags stay as they are.
        /// </summary>
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            RMetricFunctionAnaliticalSign sourceAttr = source as RMetricFunctionAnaliticalSign;
            if (mode == MergeMode.LowLevel && sourceAttr != null)
            {
                Name = sourceAttr.Name;
                ServiceAttribute = sourceAttr.ServiceAttribute;
                Description = sourceAttr.Description;
                SignDataType = sourceAttr.SignDataType;
                SignType = sourceAttr.SignType;
                OwnerID = sourceAttr.OwnerID;
            }
        }

        /// <summary>
        /// Null, another type, or any difference in SignType, Name, Description, SignDataType or
        /// OwnerID gives false. ServiceAttribute is not part of the comparison.
        /// </summary>
        public override bool SimpleEquals(object obj)
        {
            bool result = true;
            if (obj != null)
            {
                RMetricFunctionAnaliticalSign scr = obj as RMetricFunctionAnaliticalSign;
                if (scr == null || SignType != scr.SignType || Name != scr.Name || Description != scr.Description
                    || SignDataType != scr.SignDataType || OwnerID != scr.OwnerID)
                    result = false;
            }
            else
                result = false;
            return result;
        }

        #region XmlSerialization

        /// <summary>
        /// Saved as METRIC_ID, taken from the metric's ID. When no metric was attached, the first
        /// read fetches one through the factory, using OwnerID as the metric's ID.
        /// </summary>
        [XmlIgnore,
        RSavedProperty("", "METRIC_ID", "ID", SavedDirection = ParameterDirection.Input, DeleteName = "METRIC_ID")]
        public RMetric Metric
        {
            get
            {
                if (m_Metric == null)
                {
                    m_Metric = RBusinessObjectFactory.Current.GetObject(m_OwnerID, typeof(RMetric)) as RMetric;
                }
                return m_Metric;
            }
            set
            {
                m_Metric = value;
            }
        }

        [XmlIgnore]
        public QUARATOR.Financial.TypicalAnaliticalFeatures.RTypicalAnaliticalFeature TypicalAnaliticFeature
        {
            get
            {
                // Built from OwnerID, SignType and Name and loaded on first read, then cached;
                // later changes to those three values do not refresh it.
                if (m_TypicalAnaliticFeature == null)
                {
                    m_TypicalAnaliticFeature = new QUARATOR.Financial.TypicalAnaliticalFeatures.RTypicalAnaliticalFeature(OwnerID, SignType, Name);
                    m_TypicalAnaliticFeature.Load();
                }
                return m_TypicalAnaliticFeature;
            }
            set { m_TypicalAnaliticFeature = value; }
        }
        private RMetric m_Metric;
        private QUARATOR.Financial.TypicalAnaliticalFeatures.RTypicalAnaliticalFeature m_TypicalAnaliticFeature;

        public RMetricFunctionAnaliticalSign()
        {
            Initialize();
        }

        /// <summary>
        /// Turns a type-level sign into a metric-level sign by copying its six data fields through
        /// the properties and attaching the metric. The source's getters may call its CheckLoad.
        /// </summary>
        public RMetricFunctionAnaliticalSign(RMetric metric, RFunctionAnaliticalSign functionAnaliticalSign)
        {
            Name = functionAnaliticalSign.Name;
            Description = functionAnaliticalSign.Description;
            ServiceAttribute = functionAnaliticalSign.ServiceAttribute;
            SignType = functionAnaliticalSign.SignType;
            SignDataType = functionAnaliticalSign.SignDataType;
            OwnerID = functionAnaliticalSign.OwnerID;
            Metric = metric;
        }
        #endregion
    }

    /// <summary>
    /// Reads the signs available for a metric type through METRICS.GET_AVAILABLE_NAMES_CRS, with
    /// TypeID sent as METRICTYPE. The parameterless constructor leaves the type at 0.
    /// </summary>
    [RReadCollection("METRICS.GET_AVAILABLE_NAMES_CRS", AutoAddErrorParam=false)]
    public class RMetricTypeAvailableAnaliticSignsForFunctionCollection : RBaseObjectCollection<RFunctionAnaliticalSign>
    {
        public RMetricTypeAvailableAnaliticSignsForFunctionCollection()
        {
            m_TypeID = 0;
        }

        public RMetricTypeAvailableAnaliticSignsForFunctionCollection(decimal typeID)
        {
            m_TypeID = typeID;
        }

        private decimal m_TypeID;

        [RServiceProperty("METRICTYPE", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal TypeID
        {
            get { return m_TypeID; }
            set { m_TypeID = value; }
        }
    }

    /// <summary>
    /// Reads the signs stored for one metric through METRICS.GET_METRIC_NAMES_CRS, with MetricID
    /// sent as METRIC_ID. RMetric fills MetricID from its own ID through the link attribute and
    /// again before saving.
    /// </summary>
    [RReadCollection("METRICS.GET_METRIC_NAMES_CRS", AutoAddErrorParam=false)]
    [XmlRoot(ElementName = "MetricAvailableAnaliticalSign")]
    public class RMetricAvailableAnaliticSignsForFunctionCollection : RBaseObjectCollection<RMetricFunctionAnaliticalSign>
    {
        public RMetricAvailableAnaliticSignsForFunctionCollection()
        {
            m_MetricID = 0;
        }

        public RMetricAvailableAnaliticSignsForFunctionCollection(decimal metricID)
        {
            m_MetricID = metricID;
        }

        private decimal m_MetricID;

        /// <summary>
        /// Kept out of XML, so a collection read back from XML has MetricID 0 until the owning
        /// metric sets it during save.
        /// </summary>
        [RServiceProperty("METRIC_ID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal), 
        XmlIgnore]
        public decimal MetricID
        {
            get { return m_MetricID; }
            set { m_MetricID = value; }
        }
    }

    /// <summary>
    /// Runs METRICS.CheckMetricNameExists with the name as the input p_Name; the procedure's p_Ex
    /// output lands in IsExists.
    /// </summary>
    [RServiceName("METRICS.CheckMetricNameExists", AutoAddErrorParam = true)]
    public class RCheckMetricNameExistsAdapter : RExecServiceAdapter
    {
        private string m_Name;
        private decimal m_IsExists;

        public RCheckMetricNameExistsAdapter(string name)
        {
            m_Name = name;
            m_IsExists = 0;
        }

        [RServiceProperty("p_Name", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NVarChar)]
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Starts at 0 from the constructor and holds the p_Ex output value once the service has
        /// run.
        /// </summary>
        [RServiceProperty("p_Ex", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal IsExists
        {
            get { return m_IsExists; }
            set { m_IsExists = value; }
        }
    }
}
