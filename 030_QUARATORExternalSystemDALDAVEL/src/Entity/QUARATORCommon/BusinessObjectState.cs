namespace Entity.QUARATORCommon
{
    /// <summary>
    /// Application states of a received file record while it is checked and loaded: new, under
    /// the internal check, under the external check, and rejected with an error. The error is the
    /// record's own (RPostReceiveFile.RApplicationStateID.Error), which the load screen takes back;
    /// the codes of the others are not in the code, and these values match no real state.
    /// </summary>
    public enum BusinessObjectState
    {
        New = -25102,
        Internal_Verify = -25103,
        External_Verify = -25104,
        Error = (int)QUARATOR.Business.ExternalSystem.RPostReceiveFile.RApplicationStateID.Error
    }
}
