namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Режим работы с прикреплёнными файлами (образами) документов.
    /// </summary>
    public enum ImageFilesWorkModes
    {
        None = 0,
        View,
        Edit,
        Verify,
        Controller,
        ServiceClient
    }

    /// <summary>
    /// Решение контролёра по прикреплённому файлу.
    /// </summary>
    public enum ControllerDocAttachedFilesAction
    {
        None = 0,
        Approve,
        Cancel
    }
}
