/*
 * Reads report data as XML strings. Each method runs one of three database queries through
 * GetObjectAsString, passing the id as the :ID bind parameter to a REPORT_MANAGER_Xml function
 * selected from dual.
 */
using System.Linq;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.TypeManager.Report
{
    public static class ReportXml
    {
        static readonly string sSQL = @"select REPORT_MANAGER_Xml.ReportClob(:ID) as xml from dual";
        static readonly string genSQL = @"select REPORT_MANAGER_Xml.GeneralParameters_Clob(:ID) as xml from dual";
        static readonly string ColumnValuesRef = @"select REPORT_MANAGER_Xml.GetXML_ColumnValuesRef(:ID) as xml from dual";

        /// <summary>
        /// получить отчет в xml строке
        /// </summary>
        /// <param name="id">идетнификатор отчета</param>
        /// <returns></returns>
        public static string ReportToXml(decimal id)
        {
            // Besides the query result, the report object is loaded so that its extra info and its
            // external subscription collection are added to the content before it is returned.
            var getAsString = new GetObjectAsString(id, sSQL);
            var report = CydaLixReport.GetReport(id);
            getAsString.SetAddInfo(report);
            getAsString.SetExternalSystemSubscribeCollection(report);
            return getAsString.Content;
        }
        /// <summary>
        /// получить общие параметры отчетов в xml строке
        /// </summary>
        /// <param name="id">идетнификатор отчета</param>
        /// <returns></returns>
        public static string GeneralParamAsXml(string id)
        {
            var getAsString = new GetObjectAsString(id, genSQL);
            // Non-empty content is wrapped in a GeneralParameters root element. Null or empty
            // content gives an empty string rather than an empty element.
            if (!string.IsNullOrEmpty(getAsString.Content))
            {
                return "<GeneralParameters>" + getAsString.Content + "</GeneralParameters>";
            }
            return string.Empty;
        }

        /// <summary>
        /// получить колонки типов отчетов в формате xml
        /// </summary>
        /// <param name="id">идетнификатор отчета</param>
        /// <returns></returns>
        public static string ColumnValuesRefXml(string id)
        {
            var getAsString = new GetObjectAsString(id, ColumnValuesRef);
            // Wrapped in a ColumnValuesRef root the same way; an empty result again yields an
            // empty string.
            if (!string.IsNullOrEmpty(getAsString.Content))
            {
                return "<ColumnValuesRef>" + getAsString.Content + "</ColumnValuesRef>";
            }
            return string.Empty;
        }
    }
}
