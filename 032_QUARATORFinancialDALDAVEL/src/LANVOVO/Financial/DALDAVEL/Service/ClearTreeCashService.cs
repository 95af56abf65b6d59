namespace LANVOVO.Financial.DALDAVEL.Service
{
    using QUARATOR.Common;
    using QUARATOR.Core;

    /// <summary>
    /// Сервис очистки кэша дерева
    /// </summary>
    [RServiceName("TREE.ClearCash", AutoAddErrorParam = false)]
    class ClearTreeCashService : RExecServiceAdapter
    {
    }
}
