/*
 * Describes a call to the REPORT_MANAGER.SetReportLastExecutionData service, carrying one
 * parameter, the report identifier given at construction.
 */
using QUARATOR.Common;
using QUARATOR.Core.Caching.ServiceWrapper.Report;

namespace QUARATOR.Business.TypeManager.Report.Internal.Service
{
    [RServiceName("REPORT_MANAGER.SetReportLastExecutionData", AutoAddErrorParam = false)]
    internal class ReportLastExecutionDataAdapter : QUARATOR.Common.RExecServiceAdapter
    {
        #region Parameters

        /// <summary>
        /// Sent to the service as the parameter named ReportID, holding the value passed to the
        /// constructor.
        /// </summary>
        [RServicePropertyAttribute("ReportID")]
        public decimal ReportId { get; set; }
      

        #endregion

        #region Constructor
        public ReportLastExecutionDataAdapter(decimal reportID)
        {
            this.ReportId = reportID;
        }
        #endregion


    }
}
