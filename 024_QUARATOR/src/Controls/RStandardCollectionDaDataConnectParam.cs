namespace QUARATOR.Controls
{
    /// <summary>
    /// The entries of the standard collection of the address suggestion service's connection
    /// (RStandardCollectionTypes.DaDataConnectParam); their ids are not given in the code.
    /// </summary>
    public enum RStandardCollectionDaDataConnectParam
    {
        Dadata_Token = -27208,
        Dadata_Url = -27209
    }
}
