namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Known address types (the Type of an RAddressType).
    /// </summary>
    public static class AddressType
    {
        public enum AddressTypeID
        {
            /// <summary>
            /// Registration address: type 1, the first of the types a client's full address prefers
            /// (the legal entity's full address prefers 1, then 2; screens give a person's address type 1).
            /// </summary>
            Registration = 1,
            /// <summary>
            /// Actual address: type 2, the second preferred.
            /// </summary>
            Fact = 2,
            /// <summary>
            /// Postal address. Its code is not given; this value matches no real type.
            /// </summary>
            Postal = -3
        }
    }
}
