namespace QUARATOR.Collection.Builder
{
    /// <summary>
    /// Поставщик метаданных sql-запроса.
    /// </summary>
    public interface ISQLMetadataProvider
    {
        /// <summary>
        /// Выражение запроса.
        /// </summary>
        ISqlQueryExpression SqlExpression { get; }
    }
}
