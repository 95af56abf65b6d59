/*
 * Models one available value of a named list result column. It is handled by the load, save and
 * delete procedures in its attributes and is serialized to XML as Result, with Code before Name.
 * The Code and Name getters skip CheckLoad when the code is "-1" and swallow RDBNotFoundException.
 * VirtLoadFromXML and VirtMerge move Code and Name, while SimpleEquals compares Code alone.
 */
using System;
using QUARATOR.Common;
using System.Data;
using System.Xml;
using System.Windows.Input;
using System.Xml.Serialization;
using QUARATOR.Business.Core;

namespace QUARATOR.TypeManager.Common
{
    [XmlRoot(ElementName = "Result")]
    [RLoadProcedure("TREE.GetResultColumnAVInfo", ThisOnly = true)]
    [XmlType("RNamedListOfChoiceResultAvailableValue")]
    [RSavedProcedure("TREE.SaveResultColumnAVInfo", ThisOnly = true)]
    [RDeleteProcedure("TREE.DeleteResultColumnAVInfo", ThisOnly = true)]
    public class RNamedListOfChoiceResultAvailableValue : QUARATOR.Common.RBaseObject
    {
        #region Members
        protected string m_Name;
        protected string m_Code;
        protected string m_ReportShortName;
        protected bool m_IsUsed;
        private decimal m_IdNamedListOfChoice;
        private ICommand m_CheckUncheckCommand;

        #endregion
        
        #region Constructors

        public RNamedListOfChoiceResultAvailableValue()
            : base()
        {
        }

        /// <summary>
        /// Writes both fields directly, so no load runs. A code of "-1" later keeps three getters
        /// from calling CheckLoad.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValue(string Code, decimal IDNListOfChoice)
            : this()
        {
            this.m_Code = Code;
            this.m_IdNamedListOfChoice = IDNListOfChoice;
        }

        #endregion Constructors     

        #region Saved Properties

        [XmlElement("Code", Order = 1)]
        [RSavedProperty("CODE", "")]
        [RSavedProperty("p_CODE", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Varchar2, DeleteName = "p_CODE")]
        public virtual string Code
        {
            get
            {
                // A missing row raises RDBNotFoundException inside CheckLoad. It is caught here
                // and the field is returned as it stands, which may be null.
                if (m_Code != "-1")
                {
                    try
                    {
                        CheckLoad();
                    }
                    catch (RDBNotFoundException)
                    { }
                }
                return m_Code;
            }
            set
            {
                m_Code = value;
            }
        }

        [XmlElement("Name", Order = 2)]
        [RSavedProperty("TEXT", "")]
        public virtual string Name
        {
            get
            {
                if (m_Code != "-1")
                {
                    try
                    {
                        CheckLoad();
                    }
                    catch (RDBNotFoundException)
                    { }
                }
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        [XmlIgnore]
        [RSavedProperty("p_IdNamedListOfChoice", "p_IdNamedListOfChoice", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Decimal, DeleteName = "p_IdNamedListOfChoice")]
        public virtual decimal IdNamedListOfChoice
        {
            get
            {
                if (m_Code != "-1")
                {
                    // Unlike Code and Name, this getter does not catch RDBNotFoundException, so a
                    // missing row reaches the caller.
                    CheckLoad();
                }
                return m_IdNamedListOfChoice;
            }
            set
            {
                m_IdNamedListOfChoice = value;
            }
        }

        [XmlIgnore]
        public virtual string ReportShortName 
        {
            get
            {
                // Calls CheckLoad even when the code is "-1", and the property carries no saved
                // attribute.
                CheckLoad();
                return m_ReportShortName; 
            }
            set 
            { 
                m_ReportShortName = value; 
            }
        }

        #endregion Properties

        #region Unsaved Propeties
        [XmlIgnore]
        public string CodeAndName
        {
            get
            {
                // Tests the field, not the Code getter, and then reads both getters. Code "5" with
                // Name "Red" gives "5 Red", and an empty code gives "Red". A null Name gives "" in
                // either branch.
                if (m_Code != null && m_Code != string.Empty && Name != null)
                {
                    return (string)Code + " " + Name;
                }
                else
                {
                    return string.Empty + Name;
                }
            }
        }


        [XmlIgnore]
        public ICommand CheckUncheckCommand
        {
            get { return m_CheckUncheckCommand; }
            set { m_CheckUncheckCommand = value; }
        }

        [XmlIgnore]
        public bool IsUsed
        {
            get { return m_IsUsed; }
            set { m_IsUsed = value; }
        }

        #endregion Unsaved Propeties

        #region Public Methods

        protected override void VirtLoadFromXML(XmlNode node)
        {
            // Reads the Name child and then the Code child. A missing child leaves that value
            // unchanged, and the setters assign the fields without calling CheckLoad.
            XmlNode child = node.SelectSingleNode(nameof(Name));
            if (child != null)
            {
                Name = child.InnerText;
            }

            child = node.SelectSingleNode(nameof(Code));
            if (child != null)
            {
                Code = child.InnerText;
            }
        }

        #endregion Public Methods

        #region Virtual Methods

        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            RNamedListOfChoiceResultAvailableValue sourceAv = source as RNamedListOfChoiceResultAvailableValue;
            // Copies only in Overwrite mode and only from another instance of this type; any other
            // mode or source leaves the object untouched. Reading sourceAv.Code and sourceAv.Name
            // goes through the source's getters, which may call CheckLoad on it.
            if (mode == MergeMode.Overwrite && sourceAv != null)
            {
                Code = sourceAv.Code;
                Name = sourceAv.Name;
            }
        }

        public override bool SimpleEquals(object obj)
        {
            bool result = false;
            try
            {
                // Equal only when obj is this type and the two Code strings match. Codes "7" and
                // "7" are equal whatever the names, two null codes also compare equal, and an
                // RDBNotFoundException gives false.
                result = obj is RNamedListOfChoiceResultAvailableValue && this.Code == (obj as RNamedListOfChoiceResultAvailableValue).Code;
            }
            catch (RDBNotFoundException)
            { }
            return result;
        }

        #endregion Virtual methods
    }
}
