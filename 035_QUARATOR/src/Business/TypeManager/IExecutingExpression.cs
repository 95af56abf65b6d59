/*
 * Describes an expression in a script language whose text may need a value before it can be
 * evaluated.
 */
namespace QUARATOR.Business.TypeManager
{
    public interface IExecutingExpression
    {
        LanguagesOfScript Language { get; }

        string Expression { get; }

        bool IsNeedValueForEvaluate { get; }

        string GetExpressionForObject(object val);
    }
}
