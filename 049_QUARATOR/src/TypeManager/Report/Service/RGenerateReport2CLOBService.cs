using QUARATOR.Common;
using System.Data;
using QUARATOR.Collection.Builder;
using QUARATOR.Business;
using QUARATOR.BusinessFactory;

namespace QUARATOR.TypeManager.Report.Service
{
	/// <summary>
	/// Сервис формирования отчета
	/// </summary>
	[RServiceName("REPORT_MANAGER.GenerateReport2CLOB", AutoAddErrorParam = true)]
	internal class RGenerateReport2CLOBService: RExecServiceAdapter
	{
		/// <summary>
		/// Название отчета
		/// </summary>
		private string m_sReportName;

		/// <summary>
		/// Идентификатор CLOB для сформированного отчета
		/// </summary>
		private decimal m_nLargeObjectID;

        /// <summary>
        /// Параметры отчета
        /// </summary>
        private CydaLixParameterCollection m_Parameters;

		/// <summary>
		/// Сервис формирования отчета
		/// </summary>
		/// <param name="reportName">Название отчета</param>
        /// <param name="parameters">Параметры отчета</param>
        public RGenerateReport2CLOBService(string reportName, CydaLixParameterCollection parameters)
		{
			// Stored for the p_sShortName service input.
			m_sReportName = reportName;
            m_Parameters = parameters;
		}

        /// <summary>
        /// Параметры
        /// </summary>
        [RNonServiceProperty]
        public CydaLixParameterCollection ParametersList
        {
            get
            {
                return m_Parameters;
            }
        }
        /// <summary>
        /// Название отчета
        /// </summary>
        [RServiceProperty("p_sShortName")]
        public string ReportName
		{
			get
			{
				return m_sReportName;
			}
		}

        /// <summary>
        /// Строковый формат параметров отчета
        /// </summary>
        [RServiceProperty("p_sParameters")]
        private string ReportParameters
        {
            get
            {
                // The parameter collection must not be null; it is serialised for p_sParameters.
                return ParametersList.GetSerializedFormat();
            }
        }

		/// <summary>
		/// Основной идентификатор CLOB для сформированного отчета
		/// </summary>
		[RServiceProperty("p_nClobID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
		public decimal LargeObjectID
		{
			get
			{
				return m_nLargeObjectID;
			}

			// Internal setter so the service framework can write the p_nClobID output back after
			// Execute.
			internal set
			{
				m_nLargeObjectID = value;
			}
		}
	}
}
