/*
 * Reads results for a named report through TREE.GetResultsFromReport, with the read method set to
 * RService. The one-argument constructor sets the report name, and the two-argument constructor
 * chains to it and then sets the parameters. Both values are passed as Varchar2 inputs.
 */
using QUARATOR.Common;
using System.Data;
using System.Xml.Serialization;
using QUARATOR.Business.Core;

namespace QUARATOR.TypeManager.Common
{
    [RReadCollection("TREE.GetResultsFromReport", Method = RReadMethod.RService)]
    public class RResultsCollectionFromChangedResultsReport : RBaseCollectionServiceAdapter
    {

        public RResultsCollectionFromChangedResultsReport(string RepName)
            : base()
        {
            this.m_ReportName = RepName;
        }

        public RResultsCollectionFromChangedResultsReport(string RepName, string RepParameters)
            : this(RepName)
        {
            ReportParameters = RepParameters;
        }

        private string m_ReportName;
        [RServiceProperty("p_ReportName", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string ReportName
        {
            get { return m_ReportName; }
            set { m_ReportName = value; }
        }

        private string m_ReportParameters;
        [RServiceProperty("p_ReportParameters", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string ReportParameters
        {
            get
            {
                // Replaces null with "" and stores it, so this getter never returns null. For an
                // object built with only a report name, it returns "" and the field then holds "".
                if (string.IsNullOrEmpty(m_ReportParameters))
                {
                    m_ReportParameters = string.Empty;
                }
                return m_ReportParameters;
            }
            set
            {
                m_ReportParameters = value;
            }
        }
    }
}
