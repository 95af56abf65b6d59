namespace RunDll
{
    /// <summary>
    /// Object types of the events that the start filters before it hands them on to the host
    /// window. The type ID of enquiry requests is a placeholder for the database's key, one that no
    /// object type uses.
    /// </summary>
    internal enum EnumObjectTypes : long
    {
        REnquiryRequest = long.MinValue
    }
}
