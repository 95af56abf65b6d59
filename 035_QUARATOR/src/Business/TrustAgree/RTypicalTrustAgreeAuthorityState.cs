namespace QUARATOR.Business.TrustAgree
{
    /// <summary>
    /// Состояние типового экземпляра доверенности.
    /// </summary>
    public enum RTypicalTrustAgreeAuthorityState
    {
        /// <summary>
        /// Доверенность является действительной.
        /// </summary>
        Active,

        /// <summary>
        /// Доверенность является недействительной.
        /// </summary>
        Inactive
    } // enum RTypicalTrustAgreeAuthorityState
} // namespace QUARATOR.Business.TrustAgree
