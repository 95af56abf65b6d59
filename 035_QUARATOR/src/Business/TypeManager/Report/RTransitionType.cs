/*
 * Codes for transition kinds: 7 is a transition to an operation and 5 is a transition to a report,
 * and the aliases share those values.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    public enum RTransitionType
    {
        ToOperation = 7,
        ToReport = 5,
        Report2Operation = ToOperation,
        Report2Report = ToReport,
        ValidateFromPortAddress = ToReport
    }
}
