namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Known address templates (the ID of an RAddressTemplate).
    /// </summary>
    public static class AddressTemplate
    {
        public enum AddressTemplateID
        {
            /// <summary>
            /// The address in one line, as the historical legal entity formats its full address.
            /// </summary>
            AddressLine1 = 16
        }
    }
}
