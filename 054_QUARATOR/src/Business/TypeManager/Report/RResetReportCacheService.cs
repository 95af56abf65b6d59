/*
 * Binds the REPORT_MANAGER.ResetCache service with no parameters and without the automatic error
 * parameter.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Report
{
    [RServiceName("REPORT_MANAGER.ResetCache", AutoAddErrorParam = false)]
    internal class RResetReportCacheService : RExecServiceAdapter
    {
        public RResetReportCacheService()
        {
        }
    }
}
