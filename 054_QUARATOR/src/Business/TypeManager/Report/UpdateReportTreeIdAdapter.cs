/*
 * Parameters for the REPORT_MANAGER.UpdateReportTreeId service. The constructor copies the
 * report's id and form tree id, and ReportID is declared InputOutput as in the full save adapter.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Report
{
    [RServiceName("REPORT_MANAGER.UpdateReportTreeId", AutoAddErrorParam = false)]
    internal class UpdateReportTreeIdAdapter : RExecServiceAdapter
    {
        public UpdateReportTreeIdAdapter(CydaLixReport report)
        {
            // Only these two values are sent, and no error parameter is added automatically.
            ReportID = report.ID;
            FormTree = report.FormTreeID;
        }

        #region Параметры

        /// <summary>
        /// Идентификатор записи в базе
        /// </summary>
        [RServiceProperty("ReportID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal ReportID
        {
            get;
            set;
        }
        /// <summary>
        /// Идентификатор дерева форм
        /// </summary>
        [RServiceProperty("FormTreeID")]
        public decimal FormTree
        {
            get;
            set;
        }
        #endregion
    }
}
