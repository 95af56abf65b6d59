/*
 * Lists options that carry display text through DisplayString: a sum sign condition, and the
 * methods for evaluating an assignment and an economic content.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Financial
{
    public enum AppropriateSummSignCondition
    {
        [DisplayString("Любой")]
        Any = 0,
        [DisplayString("Положительный")]
        Plus = 1,
        [DisplayString("Отрицательный")]
        Minus = 2,
    }

    public enum AssignmentEvaluationMethod
    {
        [DisplayString("<Не задается>")]
        None = 0,
        [DisplayString("Выражение")]
        Expression = 1,
        [DisplayString("По шаблону")]
        Template = 2,
    }

    public enum EconomicContentEvaluationMethod
    {
        [DisplayString("<Не задается>")]
        None = 0,
        [DisplayString("Выражение")]
        Expression = 1,
        /// <summary>
        /// Template is 3 here but 2 in AssignmentEvaluationMethod, so the two enums cannot be cast
        /// into each other by value.
        /// </summary>
        [DisplayString("По шаблону")]
        Template = 3,
        [DisplayString("По общему шаблону")]
        CommonTemplate = 4,
    }
}
