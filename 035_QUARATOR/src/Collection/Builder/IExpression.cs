namespace QUARATOR.Collection.Builder
{
    /// <summary>
    /// Унифицированное выражение.
    /// </summary>
    public interface IExpression
    {
        /// <summary>
        /// Выражение строкой, предшествующее текста выражения.
        /// </summary>
        /// <remarks>Может быть использовано для отступа.</remarks>
        string LeftUnionString { get; }
        /// <summary>
        /// Выражение строкой, являющееся продолжением текста выражения.
        /// </summary>
        /// <remarks>Может быть использовано для отступа.</remarks>
        string RightUnionString { get; }
        /// <summary>
        /// Выражение, предшествующее текста выражения.
        /// </summary>
        /// <remarks>Может быть использовано для отступа.</remarks>
        IExpression LeftUnionExpression { get; }
        /// <summary>
        /// Выражение, являющееся продолжением текста выражения.
        /// </summary>
        /// <remarks>Может быть использовано для отступа.</remarks>
        IExpression RightUnionExpression { get; }
    }
}
