namespace QUARATOR.View.Core.CalcBinding
{
    /// <summary>
    /// Contract for expression parser to broke dependency of CalulatedBindigs on Expresson library
    /// </summary>
    public interface IExpressionParser
    {
        /// <summary>
        /// Parse expression
        /// </summary>
        DynamicExpresso.Lambda Parse(string expressionText, params DynamicExpresso.Parameter[] parameters);
    }
}
