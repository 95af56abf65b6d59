/*
 * Adapter for the FILE_SEND.Client_BackSendEnd service; it declares no parameters of its own.
 */
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services
{
    [RServiceName("FILE_SEND.Client_BackSendEnd", AutoAddErrorParam = false)]
    class RClientBackSendFilesEndService : RExecServiceAdapter
    {
        public RClientBackSendFilesEndService()
        {
        }
    }
}
