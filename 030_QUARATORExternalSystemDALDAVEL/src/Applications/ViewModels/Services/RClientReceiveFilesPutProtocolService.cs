/*
 * Adapter for FILE_RECEIVE.PutReceiveProcessProtocol: it sends the text given to the constructor
 * as p_sText, together with a PROC_FLAG parameter that is always 1.
 */
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services
{
    [RServiceName("FILE_RECEIVE.PutReceiveProcessProtocol", AutoAddErrorParam = false)]
    class RClientReceiveFilesPutProtocolService : RExecServiceAdapter
    {
        public RClientReceiveFilesPutProtocolService(string text)
        {
            Text = text;
        }

        [RServiceProperty("p_sText")]
        public string Text { get; set; }

        [RServiceProperty("PROC_FLAG")]
        public decimal? flag
        {
            get
            {
                return 1;
            }
        }
    }
}
