namespace QUARATOR.Business.ProviderServices
{
    /// <summary>
    /// Направление платежа
    /// </summary>
    public enum PayDirection
    {
        /// <summary>
        /// входящий
        /// </summary>
        Incoming = 1,
        /// <summary>
        /// исходящий
        /// </summary>
        Outgoing = -1
    }
}
