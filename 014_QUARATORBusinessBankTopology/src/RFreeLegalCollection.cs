using QUARATOR.Common;
using QUARATOR.Business.Legal;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Legal entities not yet bound to a department. A department with status code 130 or 131
    /// can only be created while at least one of them exists.
    /// </summary>
    [RReadCollection("DIVISION.GetFreeLegals", ThisOnly = true)]
    public class RFreeLegalCollection : RBaseObjectCollection<RLegal>
    {
    }
}
