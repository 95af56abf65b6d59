namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Keys of the operation engine's resource strings.
    /// </summary>
    internal enum ResourceCodes
    {
        SQL_BULKCREATEDOCUMENTS
    }
}
