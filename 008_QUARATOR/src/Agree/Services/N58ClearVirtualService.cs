using QUARATOR.Common;

namespace QUARATOR.Agree.Services
{
    /// <summary>
    /// Удаление всех ВЗ Прочие условия для документа
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_N58", AutoAddErrorParam = false)]
    internal class N58ClearVirtualService : RExecServiceAdapter
    {
        /// <summary>
        /// Takes no parameters, so the call clears every row of this temporary table rather than
        /// one agreement's.
        /// </summary>
        public N58ClearVirtualService(){}
    }
}
