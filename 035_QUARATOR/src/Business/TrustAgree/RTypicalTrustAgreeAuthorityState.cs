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
        Inactive,

        // The state a newly created typical authority takes
        Create = Active
    } // enum RTypicalTrustAgreeAuthorityState
} // namespace QUARATOR.Business.TrustAgree
