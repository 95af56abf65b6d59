namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Метка параметра: имя, под которым параметр стоит в тексте запроса отчета.
    /// </summary>
    public class RReportParameterLabel : RReportParameterRelatation
    {
        public RReportParameterLabel(RReportParameter reportParameter, bool isNew)
            : base(reportParameter, isNew)
        {
            RelatationType = RParameterRelatationType.ReportRelatation;
            Flags = RReportParameterRelatationFlags.IsLabel;
        }
    }
}
