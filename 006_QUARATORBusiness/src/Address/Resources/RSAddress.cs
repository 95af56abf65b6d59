namespace QUARATOR.Business.Address.Resources
{
    /// <summary>
    /// Field names, captions and messages of the address objects, grouped by object. The contact
    /// info type imports its groups under short aliases; they hold no entries.
    /// </summary>
    public static class RSAddress
    {
        public static class RHContactInfoType
        {
            public static class RFieldDefs
            {
            }

            public static class RFieldCaptions
            {
            }

            public static class RMsgDefs
            {
            }
        }
    }
}
