namespace QUARATOR.Collection.Builder
{
    /// <summary>
    /// Интефейс атрибута, содержащего различные выражения.
    /// </summary>
    public interface IConditionExpression : IExpression
    {
        /// <summary>
        /// Левая часть условного выражения.
        /// </summary>
        IExpression LeftExpression { get; }
        /// <summary>
        /// Правая часть выражения.
        /// </summary>
        IExpression RightExpression { get; }
        /// <summary>
        /// Операция сравнения.
        /// </summary>
        IExpression CompareExpression { get; }
    }
}
