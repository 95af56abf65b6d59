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
            /// The address in one line. Its code is not given; this value matches no real template.
            /// </summary>
            AddressLine1 = -1
        }
    }
}
