using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Common
{
    [
        RSavedClassProperty("p_typeNamedListOfChoiceID", "p_nCNMK", "ID",
                                                 LoadOraType = DbParameterType.QREF, LoadDirection = ParameterDirection.Input,
                                                 SavedOraType = DbParameterType.QREF, SavedDirection = ParameterDirection.InputOutput),
    
        RLoadProcedure("TREE.GetTypicalNamedListOfChoice", ThisOnly = true),

        RSavedProcedure("TREE.SaveTypicalNamedListOfChoice", ThisOnly = true),

        RDeleteProcedure("TREE.DeleteTypicalNamedListOfChoice", ThisOnly = true),

        RSavedClassProperty("T80CSTK", "p_nCSTK", "Name"),
#if JAVA 
        XmlRoot(ElementName="RTypicalNamedListOfChoice")
#else
        XmlRoot("RTypicalNamedListOfChoice")
#endif
    ]
    public class RTypicalNamedListOfChoice : RObject
    {
        private decimal m_IdMetaType;
        private String m_Description;
        private String m_FlagsWithAbbreveationesOfSystemsWhereUse;
        private String m_QueryWithSetOfAnaliticalSigns;
        private String m_Properties;
        private string m_DescriptionOfMainTableInQuery;
        private RTypicalNamedListOfChoiceResultAvailableValuesCollection m_Results;

        public RTypicalNamedListOfChoice()
        {
            Initialize();
        }

        public RTypicalNamedListOfChoice(decimal id)
            : base(id)
        {
            Initialize();
        }
        private void Initialize()
        {
            m_Properties = string.Empty;
            m_Description = string.Empty;
            SetTypeID(RObjectStandardTypes.TypicalNamedListOfChoice);
            m_FlagsWithAbbreveationesOfSystemsWhereUse = "A";
            m_DescriptionOfMainTableInQuery = string.Empty;
            m_QueryWithSetOfAnaliticalSigns = string.Empty;
        }
        
        [
        RSavedProperty("T80CTYP", "p_nCTYP", LoadDirection = ParameterDirection.InputOutput),
#if JAVA
        XmlElement(ElementName = "IdMetaType", Order = 9)]
#else
        XmlElement("IdMetaType", Order = 9)]
#endif
        public decimal IdMetaType 
        { 
            set { m_IdMetaType = value; } 
            get { CheckLoad();  return m_IdMetaType; } 
        }
        
        [
        RSavedProperty("T80CLDS", "p_nCLDS"),
#if JAVA
        XmlElement(ElementName = "Description", Order = 10)]
#else
        XmlElement("Description", Order = 10)]
#endif
        public String Description 
        { 
            set { m_Description = value; } 
            get { CheckLoad();  return m_Description; } 
        }
        
        [
#if JAVA
        XmlElement(ElementName = "Systems", Order = 11),
#else
        XmlElement("Systems", Order = 11),
#endif
        RSavedProperty("T80SUSE", "p_nSUSE")]
        public String FlagsWithAbbreveationesOfSystemsWhereUse 
        { 
            set { m_FlagsWithAbbreveationesOfSystemsWhereUse = value; } 
            get { CheckLoad(); return m_FlagsWithAbbreveationesOfSystemsWhereUse; } 
        }
         
        [
#if JAVA
        XmlElement(ElementName = "QueryWithSetOfAnaliticalSigns", Order = 12),
#else
         XmlElement("QueryWithSetOfAnaliticalSigns",Order = 12),
#endif
         RSavedProperty("T80CLDS_Q", "p_nCLDS_Q")]
        public String QueryWithSetOfAnaliticalSigns 
        { 
            set { m_QueryWithSetOfAnaliticalSigns = value; } 
            get { CheckLoad(); return m_QueryWithSetOfAnaliticalSigns; } 
        }
        
        [
        RSavedProperty("T80CSTK_Q", "p_nCSTK_Q"),
#if JAVA
        XmlElement(ElementName = "DescriptionOfMainTableInQuery", Order = 13),
#else
        XmlElement("DescriptionOfMainTableInQuery", Order = 13),
#endif
        ]
        public string DescriptionOfMainTableInQuery 
        {
             set { m_DescriptionOfMainTableInQuery = value; }
             get { CheckLoad(); return m_DescriptionOfMainTableInQuery; } 
        }
        
        [
            RLinkCollectionProperty("IdTypicalNamedListOfChoice", "ID"),
#if JAVA
        XmlIgnore()]
#else
         XmlIgnore]        
#endif
        public RTypicalNamedListOfChoiceResultAvailableValuesCollection Results 
        {
            set { m_Results = value; } 
            get { CheckLoad(); m_Results = (RTypicalNamedListOfChoiceResultAvailableValuesCollection)StdGet(m_Results, "Results"); return m_Results; } 
        }
        
        [
        RSavedProperty("T80CSDS_Q", "p_nCSDS_Q"),
#if JAVA 
        XmlIgnore()]
#else
         XmlIgnore]        
#endif
        public string Properties
        {
            set { m_Properties = value; }
            get { CheckLoad(); return m_Properties; }
        }

        [
#if JAVA
        XmlElement(ElementName = "IsMoreThenOneValueOnBranchTree", Order = 14),
#else
        XmlElement("IsMoreThenOneValueOnBranchTree", Order = 14),
#endif
        ]
        public bool IsMoreThenOneValueOnBranchTree
        {
            get
            {
                return Properties.Contains("L");
            }
            set
            {
                workStringMaskInTypeNamedChoiceTree(value, "L");
            }
        }

        [
#if JAVA
        XmlElement(ElementName = "IsNotCreateMoreThenOneNamedChoiceTree", Order = 15),
#else
        XmlElement("IsNotCreateMoreThenOneNamedChoiceTree", Order = 15),
#endif
        ]
        public bool IsNotCreateMoreThenOneNamedChoiceTree
        {
            get
            {
                return Properties.Contains("U");
            }
            set
            {
                workStringMaskInTypeNamedChoiceTree(value, "U");
            }
        }        
        
        [
#if JAVA
        XmlElement(ElementName = "IsWholeTreeWalkOnNamedChoiceTree", Order = 16),
#else
        XmlElement("IsWholeTreeWalkOnNamedChoiceTree", Order = 16),
#endif
        ]
        public bool IsWholeTreeWalkOnNamedChoiceTree
        {
            get
            {
                return Properties.Contains("M");
            }
            set
            {
                workStringMaskInTypeNamedChoiceTree(value, "M");
            }            
        }
        
        [
#if JAVA
        XmlElement(ElementName = "IsNamedTreeChoiceAlwaysWithNodes", Order = 17),
#else
        XmlElement("IsNamedTreeChoiceAlwaysWithNodes", Order = 17),
#endif
        ]
        public bool IsNamedTreeChoiceAlwaysWithNodes
        {
            get
            {
                return Properties.Contains("T");
            }
            set
            {
                workStringMaskInTypeNamedChoiceTree(value, "T");
            }
        }

        private void workStringMaskInTypeNamedChoiceTree(Boolean flagValue, String symb)
        {
            if (flagValue && !Properties.Contains(symb))
            {
                Properties += symb;
            }
            else 
            { 
                if (!flagValue)
                {
                    Properties = Properties.Replace(symb, "");
                }
            }
        }
        #region XML
#if JAVA
        [XmlIgnore()]
#else
        [XmlIgnore]
#endif
        public string Xml
        {
            set { }
            get
            {
                StringBuilder sb = new StringBuilder();
                String result = String.Empty;
                try
                {
                    // A serializer built with overrides is a new assembly, so it is built once
                    // per type and cached.
                    XmlSerializer serializer = s_Serializers.GetOrAdd(GetType(), t => new XmlSerializer(t, getAttributes()));
                    StringWriter stringWriter = new StringWriter(sb, CultureInfo.InvariantCulture);
                    serializer.Serialize(stringWriter, this);
                    result = sb.ToString();

                }
                catch (Exception)
                {
                }
                return result;
            }
        }

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<Type, XmlSerializer> s_Serializers = new System.Collections.Concurrent.ConcurrentDictionary<Type, XmlSerializer>();

        private XmlAttributeOverrides getAttributes()
        {
            XmlAttributeOverrides xao = new XmlAttributeOverrides();
            XmlAttributes xatts = new XmlAttributes();
            xatts.XmlIgnore = false;

            xatts = new XmlAttributes();
            XmlElementAttribute forID = new XmlElementAttribute(typeof(decimal));
            forID.Order = 1;
            forID.ElementName = "ID";
            xatts.XmlElements.Add(forID);
            xao.Add(typeof(RObjectReference), "ID", xatts);

            xatts = new XmlAttributes();
            XmlElementAttribute forTID = new XmlElementAttribute(typeof(Int64));
            forTID.Order = 2;
            forTID.ElementName = "TypeID";
            xatts.XmlElements.Add(forTID);
            xao.Add(typeof(RObjectReference), "TypeID", xatts);

            xatts = new XmlAttributes();
            XmlElementAttribute forN = new XmlElementAttribute(typeof(String));
            forN.Order = 3;
            forN.ElementName = "Name";
            xatts.XmlElements.Add(forN);
            xao.Add(typeof(RObject), "Name", xatts);

            return xao;
        }

        public string GetXMLString()
        {
            return Xml;
        }
        #endregion

        #region virtual functions

        protected override void VirtLoadFromXML(XmlNode node)
        {
            XmlNode idNode = node.SelectSingleNode("ID");
            if (idNode != null) this.ID = System.Convert.ToDecimal(idNode.InnerText);
            idNode = node.SelectSingleNode("TypeID");
            if (idNode != null) this.TypeID = System.Convert.ToInt64(idNode.InnerText);
            idNode = node.SelectSingleNode("IdMetaType");
            if (idNode != null) this.IdMetaType = System.Convert.ToDecimal(idNode.InnerText, CultureInfo.InvariantCulture);
            idNode = node.SelectSingleNode("Name");

            if (idNode != null) this.Name = idNode.InnerText;
            idNode = node.SelectSingleNode("Description");
            if (idNode != null) this.Description = idNode.InnerText;
            idNode = node.SelectSingleNode("Systems");
            if (idNode != null) this.FlagsWithAbbreveationesOfSystemsWhereUse = idNode.InnerText;
            idNode = node.SelectSingleNode("QueryWithSetOfAnaliticalSigns");
            if (idNode != null) this.QueryWithSetOfAnaliticalSigns = idNode.InnerText;
            idNode = node.SelectSingleNode("DescriptionOfMainTableInQuery");
            if (idNode != null) this.DescriptionOfMainTableInQuery = idNode.InnerText;
            idNode = node.SelectSingleNode("IsMoreThenOneValueOnBranchTree");
            if (idNode != null) this.IsMoreThenOneValueOnBranchTree = Boolean.Parse(idNode.InnerText);
            idNode = node.SelectSingleNode("IsNotCreateMoreThenOneNamedChoiceTree");
            if (idNode != null) this.IsNotCreateMoreThenOneNamedChoiceTree = Boolean.Parse(idNode.InnerText);
            idNode = node.SelectSingleNode("IsWholeTreeWalkOnNamedChoiceTree");
            if (idNode != null) this.IsWholeTreeWalkOnNamedChoiceTree = Boolean.Parse(idNode.InnerText);
            idNode = node.SelectSingleNode("IsNamedTreeChoiceAlwaysWithNodes");
            if (idNode != null) this.IsNamedTreeChoiceAlwaysWithNodes = Boolean.Parse(idNode.InnerText);
        }


        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            RTypicalNamedListOfChoice srcTNLoC = source as RTypicalNamedListOfChoice;

            this.SetTypeID(srcTNLoC.TypeID);
            this.Name = srcTNLoC.Name;
            this.IdMetaType = srcTNLoC.IdMetaType;
            this.Description = srcTNLoC.Description;
            this.FlagsWithAbbreveationesOfSystemsWhereUse = srcTNLoC.FlagsWithAbbreveationesOfSystemsWhereUse;
            this.QueryWithSetOfAnaliticalSigns = srcTNLoC.QueryWithSetOfAnaliticalSigns;
            this.DescriptionOfMainTableInQuery = srcTNLoC.DescriptionOfMainTableInQuery;
            this.IsMoreThenOneValueOnBranchTree = srcTNLoC.IsMoreThenOneValueOnBranchTree;
            this.IsNotCreateMoreThenOneNamedChoiceTree = srcTNLoC.IsNotCreateMoreThenOneNamedChoiceTree;
            this.IsWholeTreeWalkOnNamedChoiceTree = srcTNLoC.IsWholeTreeWalkOnNamedChoiceTree;
            this.IsNamedTreeChoiceAlwaysWithNodes = srcTNLoC.IsNamedTreeChoiceAlwaysWithNodes;
        }
        #endregion
    }

    [
        RReadCollection("TREE.GetSetOfTypicalNListOfChoice", ColID= "T80CNMK", ThisOnly = true) 
     ]
    public class RCollectionOfTypicalNamedListOfChoice : RObjectCollection<RTypicalNamedListOfChoice>{};

}
