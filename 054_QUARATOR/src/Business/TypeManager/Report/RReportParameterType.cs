using System;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Values 0 to 3 match CydaLixType. Report (4) and Type (5) have no CydaLixType counterpart.
    /// </summary>
    public enum RReportParameterType
    {
        Number				= 0,
        Date				= 1,
        String				= 2,
        Bool				= 3,
        Report				= 4,
        Type				= 5,
    }
}
