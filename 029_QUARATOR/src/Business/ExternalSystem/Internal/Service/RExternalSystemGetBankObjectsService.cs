using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Business.ExternalSystem.Internal.Service
{
    /// <summary>
    /// Сервис получения списка связанных внешних систем
    /// </summary>
    [RReadCollection("EXTERNAL_SYSTEM.ExternalSystem_GetBankObjects")]
    public class RExternalSystemGetBankObjectsService : RCollectionServiceAdapter
    {
    }
}
