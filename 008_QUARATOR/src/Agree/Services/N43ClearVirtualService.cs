/*
 * Adapter for VIRTUAL_TABLES.CLEAR_VIRTUAL_N43 that declares no parameters of its own.
 */
using QUARATOR.Common;
using QUARATOR.Business.PaymentTemplate;

namespace QUARATOR.Agree.Services
{
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_N43", AutoAddErrorParam = false)] 
    internal class N43ClearVirtualService : RExecServiceAdapter { } 
}
