namespace QUARATOR.Collection.Builder
{
    /// <summary>
    /// Выражение, в структуре которого имеются строковые токены.
    /// </summary>
    /// <remarks>Токены в строковом выражении вида "text[token].text[token]", 
    /// например:
    /// "select [Column1], [Column2] form [Table] where [Column3] = [Param]".
    /// </remarks>
    public interface ITokenExpression : IStringExpression, IExpression
    {
        /// <summary>
        /// Коллекция токенов строкового выражения.
        /// </summary>
        ITokenCollection Tokens { get; }
    }
}
