/*
 * Holds three enums: branch-entry comparisons, text-condition error kinds and variable kinds; the
 * first two give each member a DisplayString with its shown text.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.Common
{
    public enum RTypesBranchEnterCondition
    {
        [DisplayString("=")]
        Equal,

        [DisplayString("!=")]
        NotEqual,

        [DisplayString("F#")]
        Expression,

        [DisplayString("[..]")]
        ClosedInterval
    }

    public enum TextConditionErrorType
    {
        [DisplayString("Не разобранно")]
        DoNotParsed,

        [DisplayString("Не соответствие типа")]
        TypeMismatch,

        [DisplayString("Не соответствие количества аргументов")]
        WrongNumberOfArguments,

        [DisplayString("Не найдено возможное значение ")]
        DontFindPossibleValue
    }

    public enum VariableType
    {
        Variable = 0,
        /// <summary>
        /// CommonVariable is an alias of Variable, so both are 0 and formatting the value may yield
        /// either name.
        /// </summary>
        CommonVariable = Variable,
        LogicalFunction,
        OperatorFunction,
        /// <summary>
        /// LogicalFunction and OperatorFunction take 1 and 2 implicitly, so no member has the value
        /// 3.
        /// </summary>
        CommonFunction = 4,                
        PossibleValue = 5,        
        Empty = 6,
        Constant = 7,
        REnum = 8
    }
}
