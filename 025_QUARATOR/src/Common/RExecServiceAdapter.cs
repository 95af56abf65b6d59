/*
 * Runs the base execution between GetAdapterPropertys and SetAdapterPropertys, in that fixed
 * order.
 */
using QUARATOR.Core.Security;

namespace QUARATOR.Common
{
    public class RExecServiceAdapter : RBaseExecServiceAdapter
    {
        public RExecServiceAdapter()
        {
        }

        protected override void VirtExecute(IRSaveProvider provider, SQLSecurityOptions securityOptions)
        {
            GetAdapterPropertys(provider);
            base.VirtExecute(provider, securityOptions);
            SetAdapterPropertys();
        }
    }
}
