using QUARATOR.Common;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Очистить виртуальные таблицы Клиента и удостоверений
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_H_N37", AutoAddErrorParam = false)]
    internal class ClearVirtualH_N37Service : RExecServiceAdapter
    {
    }
}
