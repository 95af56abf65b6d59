namespace QUARATOR.Business.TypeManager.Report
{
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Tells how IReportReportMapping.Source is interpreted.
    /// </summary>
    public enum ReportMappingSourceType
    {
        /// <summary>
        /// Zero, so a mapping with no type set is read as a constant.
        /// </summary>
        [DisplayString("Константа")]
        Constant = 0,
        [DisplayString("Параметр")]
        Param = 1,
        [DisplayString("Колонка")]
        Column = 2,
        Parameter = Param,
        // No source: the mapping takes no value from the report
        None = -1,
        Empty = None,
        // A value from the report that opened this one, and from the master report; their codes are not given in the code
        ParentReport = -27213,
        MasterReport = -27214
    }
}
