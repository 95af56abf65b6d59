/*
 * Loads the rows returned by a report's SQL query into a caller-supplied collection. The report is
 * wrapped in a CYDALIXCollection whose Parameters are exposed to callers. Fill reads that
 * wrapper's SqlQuery only when it is called, runs it on a provider from the environment's pool and
 * streams the reader into the source collection.
 */
using System.Data.SqlClient;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection.Builder;
using QUARATOR.Collection.Builder.Service;
using QUARATOR.Common;
using QUARATOR.Common.Caching;

namespace QUARATOR.Collection
{
    internal class ParameterizedCollectionHelper
    {
        private IRCollection m_SourceCollection;

        private CYDALIXCollection m_SQLCollection;

        public ParameterizedCollectionHelper(IReport report,IRCollection sourceCollection)
        {
            // The cast requires the report to be a CydaLixReport; any other IReport implementation
            // throws InvalidCastException here.
            m_SQLCollection = new CYDALIXCollection((CydaLixReport)report);
            m_SourceCollection = sourceCollection;
        }

        public CydaLixParameterCollection Parameters
        {
            get
            {
                return m_SQLCollection.Parameters;
            }
        }
        /// <summary>
        /// Load Data in Collection
        /// </summary>
        public void Fill()
        {
            using(var dataReader = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RDynamicSqlQueryDataAdapter adapter = new RDynamicSqlQueryDataAdapter(m_SQLCollection.SqlQuery);
                using (var reader = adapter.ExecuteReader(dataReader))
                {
                    m_SourceCollection.Load((System.Data.IDataReader)reader);
                }
            }
        }

        public IReport Report
        {
            get 
            {
                return m_SQLCollection.Report;
            }
        }
    }
}
