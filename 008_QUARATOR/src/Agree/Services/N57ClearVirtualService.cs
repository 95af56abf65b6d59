/*
 * Adapter for VIRTUAL_TABLES.CLEAR_VIRTUAL_N57, with no parameters of its own.
 */
using QUARATOR.Common;
using QUARATOR.Business.Agree;

namespace QUARATOR.Agree.Services
{
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_N57", AutoAddErrorParam = false)] 
    internal class N57ClearVirtualService : RExecServiceAdapter { } 
}
