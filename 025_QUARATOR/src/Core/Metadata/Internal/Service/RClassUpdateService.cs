namespace QUARATOR.Core.Metadata.Internal.Service
{
    using QUARATOR.Common;

    /// <summary>
    /// Сервис обновления сведений о классе
    /// </summary>
    [RServiceName("TYPE_MANAGER.Class_Update", AutoAddErrorParam = false)]
    internal class RClassUpdateService : RClassInsertService
    {
    }
}
