namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Действие над файлами обмена с клиентом.
    /// </summary>
    public enum ClientFilesWorkModes
    {
        SendForward,
        SendRollback,
        ReceiveRollback
    }
}
