namespace QUARATOR.Business.TrustAgree
{
    public enum TrustAgreeState
    {
        /// <summary>
        /// UserDefined is -1, outside the 0 to 5 range of the fixed states.
        /// </summary>
        UserDefined = -1,
        New = 0,
        Active = 1,
        Blocked = 2,
        Control = 3,
        Edit = 4,
        Close = 5,
        // Termination of a trust, apart from Close; its code is not given, so it matches no stored state
        Termination = -2
    }
}
