/*
 * Runs report generation as a long-running child action: a database service builds the report's
 * XML representation into a large-object record, and that record is then loaded as a business
 * object and set as the Ok result. The service call runs in one transaction on a provider taken
 * from the save-provider pool and locked while in use. A failure stores the exception as the
 * result and rolls back, and the later fetch is skipped because the identifier is still zero.
 */
using System;
using QUARATOR.Core;
using QUARATOR.TypeManager.Report.Service;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Activity.ReportGeneration
{
    /// <summary>
    /// Активность перевода отчета в xml представление
	/// 
	/// Выходные параметры: 
	/// ИдентификаторCLOB – идентификатор CLOB объекта с XML-представлением отчета. 
    /// </summary>
    internal class Report2XMLActivity: RLongActionActivity
    {
        private CydaLixReport m_Report;
        private CydaLixParameterCollection m_Parameters;

        public Report2XMLActivity(CydaLixReport report, CydaLixParameterCollection parameters)
        {
            m_Report = report;
            m_Parameters = parameters;
        }

        protected override void Process(IActivityParameters parameters)
        {            
            decimal nClobID = 0;
            QUARATOR.Common.RLargeStringObject clob = null;

            using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (prov)
                {
                    prov.BeginTransaction(null);

                    try
                    {
                        // The report goes by short name; the service serializes m_Parameters into
                        // its parameter string and returns the new record's ID through
                        // LargeObjectID.
                        RGenerateReport2CLOBService service = new RGenerateReport2CLOBService(m_Report.ShortName, m_Parameters);                        
                        service.Execute(prov);
                        nClobID = service.LargeObjectID;

                        prov.Commit();
                    }
                    catch (Exception ex)
                    {
                        SetResult(new RActivityResult(ex));
                        prov.Rollback();
                    }
                }
            }


            // Zero means no record was produced, for example after the exception branch, so no Ok
            // result replaces the error result.
            if (nClobID != 0)
            {
            	clob = RBusinessObjectFactory.Current.GetObject(nClobID, typeof(QUARATOR.Common.RLargeStringObject)) as QUARATOR.Common.RLargeStringObject;                
                SetResult(new RActivityResult(ActivityResultStatus.Ok, clob));
            }
        }
    }
}
