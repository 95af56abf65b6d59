namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// default(FunctionPresentationType) is Common, because Common is 0.
    /// </summary>
    public enum FunctionPresentationType
    {
        Common = 0,
        Logical = 1,
        Operator = 2,

        // A function written before its arguments, as the common form is
        PrefixStandard = Common,
        // A comparison is written as an operator
        Comparable = Operator,
        // A function of none of these kinds; its database id is not in the code
        Other = 3,
    }
}
