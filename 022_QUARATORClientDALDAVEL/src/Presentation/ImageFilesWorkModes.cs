namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Mode of work with the files (images) attached to documents.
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
    /// The controller's decision on an attached file.
    /// </summary>
    public enum ControllerDocAttachedFilesAction
    {
        None = 0,
        Approve,
        Cancel
    }
}
