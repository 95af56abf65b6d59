using QUARATOR.Interfaces.Script;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Fixed int values 0 to 5. Renumbering changes the meaning of any index already stored or
    /// passed.
    /// </summary>
    public enum DopVariables : int
    {
		SelectedCount = 0,
		CurrentTypicalOperationId = 1,
		CurrentOperationId = 2,
        CurrentTypicalPhaseNr = 3,
        TargetObjectId = 4,
        TargetObjectType = 5,
        // The variables a report's query may name (the report editor lists them)
        TypeSelectedObject = 6,
        IdSelectedObject = 7,
        FromDate = 8,
        ToDate = 9,
        FromDateTime = 10,
        ToDateTime = 11,
    }
}
