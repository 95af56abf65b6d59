namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// An action on the files exchanged with a client.
    /// </summary>
    public enum ClientFilesWorkModes
    {
        SendForward,
        SendRollback,
        ReceiveRollback
    }
}
