using System;
using Oracle.DataAccess.Client;

namespace QUARATOR.CYDALIX
{
    /// <summary>
    /// Fills data tables from a query run on the session of a connection; the parameters are bound
    /// by name.
    /// </summary>
    internal class RDataAdapter : IDisposable
    {
        private readonly OracleDataAdapter m_DataAdapter;

        public RDataAdapter(string selectCommandText, CYDALIXConnection connection)
        {
            OracleCommand command = new OracleCommand(selectCommandText, connection.Connection);
            command.BindByName = true;
            m_DataAdapter = new OracleDataAdapter(command);
        }

        public OracleDataAdapter DataAdapter { get { return m_DataAdapter; } }

        public void Dispose()
        {
            m_DataAdapter.SelectCommand.Dispose();
            m_DataAdapter.Dispose();
        }
    }
}
