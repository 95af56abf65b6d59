namespace QUARATOR.TypeManager
{
    /// <summary>
    /// The two modes choose between loading standard metadata and loading user metadata.
    /// </summary>
    public enum LoadMetadataFromXMLMode
    {
        LoadStandardMetadata,
        LoadUserMetadata,
        // A type loaded by the overloader from its file is taken as user metadata
        FromXMLLoader = LoadUserMetadata,
    }
}
