/*
 * Names a service through RServiceName and declares p_nCount as its decimal output parameter,
 * exposed as the nullable ServerBPCount. RBackgroundProcess.GetServerBPCount creates one, executes
 * it on a pooled provider and returns this value.
 */
namespace QUARATOR.Business.BackgroundProcess.Service
{
    
    [QUARATOR.Common.RServiceName("JOBUTILS.BackgroundWorker_GetSrvCntProp", AutoAddErrorParam=false)]
    internal class GetServerBPCountAdapter : QUARATOR.Common.RExecServiceAdapter
    {
        private System.Nullable<decimal> nServerBPCount;
        
        public GetServerBPCountAdapter()
        {
        }
        
        [QUARATOR.Common.RServiceProperty("p_nCount", OutDbType=QUARATOR.Common.DbParameterType.Decimal, Direction=System.Data.ParameterDirection.Output)]
        public System.Nullable<decimal> ServerBPCount
        {
            get
            {
                return this.nServerBPCount;
            }
            private set
            {
                this.nServerBPCount = value;
            }
        }
    }
}
