// Stand-in for Oracle.DataAccess.Client.OracleCommand: a statement or stored procedure call on an open
// connection. No server runs it here: it returns no rows, affects none, and leaves its output
// parameters unset (the null of their type).
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleCommand : DbCommand
    {
        private OracleConnection m_Connection;
        private OracleTransaction m_Transaction;
        private readonly OracleParameterCollection m_Parameters = new OracleParameterCollection();

        public OracleCommand(string cmdText, OracleConnection conn)
        {
            CommandText = cmdText;
            m_Connection = conn;
            CommandType = CommandType.Text;
            UpdatedRowSource = UpdateRowSource.Both;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public bool BindByName { get; set; }

        public int InitialLONGFetchSize { get; set; }

        public int InitialLOBFetchSize { get; set; }

        /// <summary>The size of one fetched row: no columns come back here.</summary>
        public long RowSize { get { return 0; } }

        public new OracleConnection Connection
        {
            get { return m_Connection; }
            set { m_Connection = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return m_Connection; }
            set { m_Connection = (OracleConnection)value; }
        }

        public new OracleParameterCollection Parameters { get { return m_Parameters; } }

        protected override DbParameterCollection DbParameterCollection { get { return m_Parameters; } }

        protected override DbTransaction DbTransaction
        {
            get { return m_Transaction; }
            set { m_Transaction = (OracleTransaction)value; }
        }

        public override void Cancel() { }

        public override void Prepare() { }

        protected override DbParameter CreateDbParameter()
        {
            return new OracleParameter();
        }

        /// <summary>Runs the statement: no rows are affected (-1 for a procedure call, as the client reports it).</summary>
        public override int ExecuteNonQuery()
        {
            Execute();
            // ODP.NET reports the rows an insert, update or delete affected; here that count is
            // always 0.
            return CommandType == CommandType.StoredProcedure ? -1 : 0;
        }

        public override object ExecuteScalar()
        {
            Execute();
            // ODP.NET returns the first column of the first row; this always gives null.
            return null;
        }

        public new OracleDataReader ExecuteReader(CommandBehavior behavior)
        {
            Execute();
            return new OracleDataReader();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        private void Execute()
        {
            if (m_Connection == null)
                throw new InvalidOperationException("The command has no connection");
            m_Connection.CheckOpen();
            if (string.IsNullOrEmpty(CommandText))
                throw new InvalidOperationException("The command text is not set");
            foreach (OracleParameter parameter in m_Parameters)
            {
                if (parameter.Direction != ParameterDirection.Input)
                    parameter.SetUnsetOutput();
            }
        }
    }
}
