using QUARATOR.Common;

namespace QUARATOR.Business.Address.Services
{
    /// <summary>
    /// Сервис очистки виртуальной таблицы H_N40
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_H_N40", AutoAddErrorParam = false)]
    internal class ClearVirtualH_N40Service : RExecServiceAdapter
    {
    }
}
