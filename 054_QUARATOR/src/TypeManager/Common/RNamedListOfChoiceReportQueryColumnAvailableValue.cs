/*
 * Models one available value of a report query column, loaded by TREE.GetReportQueryColumnAVInfo.
 * Code, ColumnShortName and ReportShortName carry InputOutput load parameters, and the
 * three-argument constructor fills exactly those fields. Every saved getter calls CheckLoad before
 * returning its field. IsUsed and IsHandmade carry no saved attribute and exist only on the
 * object.
 */
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.TypeManager.Common
{
    [RLoadProcedure("TREE.GetReportQueryColumnAVInfo", ThisOnly = true)]
    public class RNamedListOfChoiceReportQueryColumnAvailableValue : QUARATOR.Common.RBaseObject
    {
        #region Members
        private string m_ColumnShortName;
        protected string m_Name;
        protected string m_Code;
        protected string m_ReportShortName;
        protected bool m_IsUsed;
        private decimal m_IdNamedListOfChoice;
        private bool m_IsHandmade;
        #endregion

        #region constructors
        public RNamedListOfChoiceReportQueryColumnAvailableValue()
            : base()
        { 

        }

        /// <summary>
        /// Parameter order is Code, then the column short name, then the report short name. The
        /// fields are written directly, so CheckLoad does not run here.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumnAvailableValue(string Code, string ColumnShortName, string ReportShortName)
            :this()
        {
            m_Code = Code;
            m_ColumnShortName = ColumnShortName;
            m_ReportShortName = ReportShortName;
        }


        #endregion constructors
        
        #region Saved Properties
        [RSavedProperty("TEXT")]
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

        /// <summary>
        /// Code maps to the ATTR column and the p_ATTR parameter, while ColumnShortName below maps
        /// to CODE and p_CODE. The names cross, so match on the attribute and not on the property
        /// name.
        /// </summary>
        [RSavedProperty("ATTR")]
        [RSavedProperty("p_ATTR", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Varchar2)]
        public string Code
        {
            get
            {
                CheckLoad();
                return m_Code;
            }
            set
            {
                m_Code = value;
            }
        }

        [RSavedProperty("p_CODE", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Varchar2)]
        [RSavedProperty("CODE")]
        public string ColumnShortName
        {
            get
            {
                CheckLoad();
                return m_ColumnShortName;
            }
            set
            {
                m_ColumnShortName = value;
            }
        }

        [RSavedProperty("ReportName")]
        [RSavedProperty("p_REPORTNAME", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Varchar2)]
        public string ReportShortName
        {
            get
            {
                CheckLoad();
                return m_ReportShortName;
            }
            set
            {
                m_ReportShortName = value;
            }
        }


        #endregion Saved Properties
        
        #region Unsaved Properties

        public string CodeAndName
        {
            get
            {
                // Reads both parts through their getters, so CheckLoad is called. Code "A1" with
                // Name "Alpha" gives "A1 Alpha", and a null Name gives "A1 ".
                return Code + " " + Name;
            }
        }
        /// <summary>
        /// Has no saved attribute, so its value stays in memory only.
        /// </summary>
        public bool IsUsed
        {
            get { return m_IsUsed; }
            set { m_IsUsed = value; }
        }

        public bool IsHandmade
        {
            get { return m_IsHandmade; }
            set
            {
                m_IsHandmade = value;
            }
        }
                
        #endregion Unsaved Properties



    }
}
