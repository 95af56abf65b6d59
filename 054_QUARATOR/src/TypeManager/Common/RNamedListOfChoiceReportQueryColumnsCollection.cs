/*
 * Reads the columns of one report through TREE.GetReportQueryColumnsInfo and yields
 * RNamedListOfChoiceReportQueryColumn elements. Its only parameter, p_ReportShortName, is tagged
 * InputOutput rather than Input.
 */
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.TypeManager.Common
{
    [RReadCollection("TREE.GetReportQueryColumnsInfo", ThisOnly = true)]
    public class RNamedListOfChoiceReportQueryColumnsCollection : RBaseObjectCollection<RNamedListOfChoiceReportQueryColumn>
    {
        #region contsructors
        /// <summary>
        /// The report name starts as an empty string, so it is not null unless a caller assigns
        /// null.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumnsCollection()
        {
            m_ReportShortName = string.Empty;
        }

        #endregion constructors

        #region Passing Parameters
        private string m_ReportShortName;
        [RServiceProperty("p_ReportShortName", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2)]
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
