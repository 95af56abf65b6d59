/*
 * Adapter for VIRTUAL_TABLES.CLEAR_VIRTUAL_N62, with no parameters of its own.
 */
using QUARATOR.Common;
using QUARATOR.Business.Agree;

namespace QUARATOR.Agree.Services
{
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_N62", AutoAddErrorParam = false)] 
    internal class N62ClearVirtualService : RExecServiceAdapter { } 
}
