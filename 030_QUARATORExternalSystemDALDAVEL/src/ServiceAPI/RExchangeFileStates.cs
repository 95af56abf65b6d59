namespace QUARATOR.ExternalSystem.DALDAVEL.ServiceAPI.RExchangeFileService
{
    /// <summary>
    /// Processing state of a received exchange file; zero means not processed yet.
    /// </summary>
    public enum RExchangeFileStates
    {
        Processed = 1,
        Error = 2
    }
}
