using QUARATOR.Common;

namespace QUARATOR.Agree.Services
{
    /// <summary>
    /// Удаление всех ВЗ Правила ЭПС
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_N44", AutoAddErrorParam = false)]
    internal class N44ClearVirtualService : RExecServiceAdapter
    {
        public N44ClearVirtualService(){}
    }
}
