using QUARATOR.Common;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Очистить виртуальные таблицы
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_H_N31", AutoAddErrorParam = false)]
    internal class ClearVirtualH_N31Service : RExecServiceAdapter
    {
    }
}
