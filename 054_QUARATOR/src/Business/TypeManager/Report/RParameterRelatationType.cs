/*
 * Relation kinds between report parameters. Depends, DependsMinKey, DependsMaxKey and
 * DefaultDepends reuse the values 2, 3, 4 and 5, so ToString of 2 may print either name. Values 6
 * and 7 are unassigned.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    public enum RParameterRelatationType
    {
        ReportRelatation = 1,
        ParameterRelatation = 2,
        MinParameterRelatation = 3,
        MaxParameterRelatation = 4,
        DefaultParameterRelatation = 5,
        Formula = 8,
        Depends = ParameterRelatation,
        DependsMinKey = MinParameterRelatation,
        DependsMaxKey = MaxParameterRelatation,
        DefaultDepends = DefaultParameterRelatation,
    }
}
