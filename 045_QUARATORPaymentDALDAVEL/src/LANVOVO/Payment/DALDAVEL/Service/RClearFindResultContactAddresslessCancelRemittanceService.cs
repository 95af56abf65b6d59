/*
 * Service class with no members of its own; its attribute supplies the routine name and
 * error-parameter flag.
 */
using QUARATOR.Common;

namespace LANVOVO.Payment.DALDAVEL.Service
{
    [RServiceName("CONTACTNG_ONLINE.ClearAddresslessCancelResult", AutoAddErrorParam = false)]
    internal class RClearFindResultContactAddresslessCancelRemittanceService : RExecServiceAdapter
    {
    }
}
