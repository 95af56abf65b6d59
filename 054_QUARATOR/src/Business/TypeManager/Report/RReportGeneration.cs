using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Unity.Core;
using QUARATOR.Unity.Services;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Print;
using QUARATOR.TypeManager.Report.Service;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Business.TypeManager.Report
{
	/// <summary>
	/// Класс по генерации отчета
	/// </summary>
	public class RReportGeneration : IReportGeneration
	{
		private CydaLixReport m_Report;
		/// <summary>
		/// Коллекция отчета
		/// </summary>
		private CYDALIXCollection m_Collection;
		#region Конструкторы
		public RReportGeneration(CydaLixReport report)
		{
            m_Report = report;
            // The SQL collection and its parameters are built from the report when this object is
            // created. Parameters reads through this collection.
            Collection = new CYDALIXCollection(report);
		}
		#endregion Конструкторы

		#region Методы
		#region Парамерты
		/// <summary>
		/// Коллекция параметров отчета
		/// </summary>
		public CydaLixParameterCollection Parameters
		{
			get
			{
				return Collection.Parameters;
			}
		}
		public CydaLixReport Report
		{
			get
			{
				return m_Report;
			}

		}
		/// <summary>
		/// Коллекция отчета
		/// </summary>
		public CYDALIXCollection Collection
		{
			get
			{
				return m_Collection;
			}
			set
			{
				m_Collection = value;
			}
		}
		#endregion Парамерты
		/// <summary>
		/// Runs the report's query with the current parameter values and returns its rows.
		/// </summary>
		public object Generate()
		{
			Collection.Fill();
			return Collection;
		}

		/// <summary>
		/// Generates a report to xml.
		/// </summary>
		/// <returns></returns>
		public RLargeStringObject GenerateToXML(IRSaveProvider prov)
		{
			RLargeStringObject currentRLargeStringObject = null;

			// The report runs on the server under its ShortName with the current parameter values.
			// The result is referenced by a large-object ID.
			RGenerateReport2CLOBService service = new RGenerateReport2CLOBService(m_Report.ShortName, Parameters);
			service.Execute(prov);
			decimal resID = service.LargeObjectID;

			// An ID of zero means no result was produced, and null is returned.
			if (resID != 0.0M)
			{
				currentRLargeStringObject = RBusinessObjectFactory.Current.GetObject(resID, typeof(RLargeStringObject)) as RLargeStringObject;
			}

			return currentRLargeStringObject;
		}

		#endregion Методы
	}
}
