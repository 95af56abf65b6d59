using QUARATOR.Common;
namespace QUARATOR.Core.Metadata.Internal.Service
{
    /// <summary>
    /// Сервис загрузки всех классов
    /// </summary>
    [RReadCollection("TYPE_MANAGER.Class_LoadAll_SRC", Method = RReadMethod.Procedure)]
    internal class RTypesAllLoadService : RCollectionServiceAdapter
    {
    }
}
