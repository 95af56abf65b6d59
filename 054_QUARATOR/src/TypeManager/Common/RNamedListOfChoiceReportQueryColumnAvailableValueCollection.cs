/*
 * Reads the available values of one report query column through TREE.GetReportQueryColumnAVsInfo.
 * It passes ShortName and ReportShortName as the Varchar2 inputs p_ShortName and
 * p_ReportShortName, and each element is a RNamedListOfChoiceReportQueryColumnAvailableValue.
 */
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.TypeManager.Common
{
    [RReadCollection("TREE.GetReportQueryColumnAVsInfo", ThisOnly = true)]
    public class RNamedListOfChoiceReportQueryColumnAvailableValueCollection : RBaseObjectCollection<RNamedListOfChoiceReportQueryColumnAvailableValue>
    {
        #region contsructors
        /// <summary>
        /// Both inputs start as empty strings, so a collection created on its own passes "" rather
        /// than null until a caller or the linking column sets them.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumnAvailableValueCollection()
        {
            m_ShortName = string.Empty;
            m_ReportShortName = string.Empty;
        }

        #endregion constructors

        #region Passing Parameters
        
        /// <summary>
        /// Holds the value linked from the column's ShortName; it is not a name belonging to this
        /// collection.
        /// </summary>
        private string m_ShortName;
        [RServiceProperty("p_ShortName", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
            public string ShortName
            {
                get
                {
                    return m_ShortName;
                }
                set
                {
                    m_ShortName = value;
                }
            }


        private string m_ReportShortName;
        [RServiceProperty("p_ReportShortName", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string ReportShortName
        {
            get
            {
                return m_ReportShortName;
            }
            set
            {
                m_ReportShortName = value;
            }
        }

        #endregion
    }
}
