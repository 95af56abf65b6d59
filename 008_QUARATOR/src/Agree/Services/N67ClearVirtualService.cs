/*
 * Adapter for VIRTUAL_TABLES.CLEAR_VIRTUAL_N67 that declares no parameters of its own.
 */
using QUARATOR.Common;
using QUARATOR.Business.BankServices.BankTopology;

namespace QUARATOR.Agree.Services
{
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_N67", AutoAddErrorParam = false)] 
    internal class N67ClearVirtualService : RExecServiceAdapter { } 
}
