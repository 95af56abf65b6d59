namespace QUARATOR.Business.Core.Service
{
    /// <summary>
    /// Ответ проверки возможности создания связи.
    /// </summary>
    public enum RCheckLinkPermissionResult
    {
        Allow,
        Forbid,
        CheckLinkError
    }
}
