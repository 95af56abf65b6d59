namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// A parameter of a report's SQL query as the filter holds it; the filter is valid only when
    /// every such parameter is.
    /// </summary>
    public interface IsqlParameter
    {
        string Name { get; }
        bool IsValid { get; }
    }
}
