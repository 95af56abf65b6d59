namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Types of the relations of a transition's parameters as they are saved with the parameter
    /// relations (R03TYPE): 5 and 11 for transitions to a report, 6 and 7 for transitions to an
    /// operation, each with a value taken from the report or a saved one.
    /// </summary>
    public enum RelatationReportParameterType
    {
        ReportTransitionFromReportValue = 5,
        ParameterTransitionFromReportValue = 6,
        ParameterTransitionFromSavedValue = 7,
        ReportTransitionFromSavedValue = 11,
    }
}
