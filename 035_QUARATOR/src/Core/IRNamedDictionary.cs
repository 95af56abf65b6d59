namespace QUARATOR.Core
{
    /// <summary>
    /// Интерфейс словаря, работающий в legacy
    /// </summary>
    public interface IRNamedDictionary
    {
        /// <summary>
        /// Read-only lookup by name.
        /// </summary>
        object this[string name] { get; }
    }
}
