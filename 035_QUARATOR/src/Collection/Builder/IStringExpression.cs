namespace QUARATOR.Collection.Builder
{
    /// <summary>
    /// Строковое выражение.
    /// </summary>
    public interface IStringExpression : IExpression
    {
        /// <summary>
        /// Текст в sql-выражении, описывающий некоторый объект базы.
        /// </summary>
        string Text { get; }
    }
}
