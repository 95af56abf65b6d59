/*
 * Adapter for VIRTUAL_TABLES.CLEAR_VIRTUAL_N30, with no parameters of its own.
 */
using QUARATOR.Common;
using QUARATOR.Business.Agree;

namespace QUARATOR.Agree.Services
{
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_N30", AutoAddErrorParam = false)] 
    public class RCearVirtualTablesAdapter : RExecServiceAdapter { } 
}
