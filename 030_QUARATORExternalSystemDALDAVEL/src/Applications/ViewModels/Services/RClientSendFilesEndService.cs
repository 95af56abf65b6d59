/*
 * Adapter for FILE_SEND.Client_SendEnd: it sends the two counts given to the constructor, files
 * handled without errors and files with errors, as p_nOkFile and p_nErrorFile.
 */
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services
{
    [RServiceName("FILE_SEND.Client_SendEnd", AutoAddErrorParam = false)]
    class RClientSendFilesEndService : RExecServiceAdapter
    {
        public RClientSendFilesEndService(int okCount, int errorCount)
        {
            OkCount = okCount;
            ErrorCount = errorCount;
        }

        [RServiceProperty("p_nOkFile")]
        public int OkCount { get; set; }

        [RServiceProperty("p_nErrorFile")]
        public int ErrorCount { get; set; }
    }
}
