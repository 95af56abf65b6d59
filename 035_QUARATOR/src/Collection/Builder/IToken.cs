namespace QUARATOR.Collection.Builder
{
    /// <summary>
    /// Токен.
    /// </summary>
    public interface IToken
    {
        /// <summary>
        /// Имя токена.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Выражение токена.
        /// </summary>
        IExpression Expression { get; }
    }
}
