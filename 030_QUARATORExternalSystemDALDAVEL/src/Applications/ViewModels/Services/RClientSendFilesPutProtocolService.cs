/*
 * Adapter for FILE_SEND.PutSendProcessProtocol: it sends the text given to the constructor as
 * p_sText, together with a p_nProcFlag parameter that is always 1.
 */
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services
{
    [RServiceName("FILE_SEND.PutSendProcessProtocol", AutoAddErrorParam = false)]
    class RClientSendFilesPutProtocolService : RExecServiceAdapter
    {
        public RClientSendFilesPutProtocolService(string text)
        {
            Text = text;
        }

        [RServiceProperty("p_sText")]
        public string Text { get; set; }

        [RServiceProperty("p_nProcFlag")]
        public decimal? flag
        {
            get
            {
                return 1;
            }
        }
    }
}
