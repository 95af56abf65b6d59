/*
 * Adapter for the FILE_RECEIVE.Client_BackReceiveEnd service; it declares no parameters of its
 * own.
 */
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services
{
    [RServiceName("FILE_RECEIVE.Client_BackReceiveEnd", AutoAddErrorParam = false)]
    class RClientBackReceiveFilesEndService : RExecServiceAdapter
    {
        public RClientBackReceiveFilesEndService()
        {
        }
    }
}
