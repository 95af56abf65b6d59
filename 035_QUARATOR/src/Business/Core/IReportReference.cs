namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Report reference: an ID/TypeID pair with a short display name.
    /// </summary>
    public interface IReportReference:IBDObjectReference 
    {
        /// <summary>
        /// Краткое имя
        /// </summary>
        string ShortName { get; }
    }
}
