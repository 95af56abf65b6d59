/*
 * Adapter for VIRTUAL_TABLES.CLEAR_VIRTUAL_N32 that declares no parameters of its own.
 */
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankServices.BankTopology;

namespace QUARATOR.Agree.Services
{
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_N32", AutoAddErrorParam = false)] 
    internal class RAgreeAccountClearVirtualService : RExecServiceAdapter { } 
}
