namespace Entity.QUARATORCommon
{
    /// <summary>
    /// Application states of a received file record while it is checked and loaded: new, under
    /// the internal check, under the external check, and rejected with an error. Their state
    /// codes are not in the code; these values match no real state.
    /// </summary>
    public enum BusinessObjectState
    {
        New = -25102,
        Internal_Verify = -25103,
        External_Verify = -25104,
        Error = -25105
    }
}
