namespace QUARATOR.Collection.Builder
{
    /// <summary>
    /// Выражение параметра, указанного в запросе.
    /// </summary>
    public interface IParameterExpression : IExpression
    {
        /// <summary>
        /// Имя параметра.
        /// </summary>
        string ParameterName { get; }
        /// <summary>
        /// как есть
        /// </summary>
        bool AsIs { get; }
        /// <summary>
        /// строка, если пусто
        /// </summary>
        string IfEmptyString { get; }
    }
}
