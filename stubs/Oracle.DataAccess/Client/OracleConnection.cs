// Stand-in for Oracle.DataAccess.Client.OracleConnection, the Oracle client's session. The bank's Oracle
// server can't be had here: the connection keeps the connection string that the program's settings
// give, opens and closes, and its commands return no rows and unset output parameters.
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleConnection : DbConnection
    {
        private string m_ConnectionString;
        private ConnectionState m_State = ConnectionState.Closed;

        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return m_ConnectionString; }
            set
            {
                if (m_State != ConnectionState.Closed)
                    throw new InvalidOperationException("The connection is open");
                m_ConnectionString = value;
            }
        }

        public override string DataSource
        {
            get
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = m_ConnectionString ?? string.Empty;
                object dataSource;
                return builder.TryGetValue("Data Source", out dataSource) ? Convert.ToString(dataSource) : string.Empty;
            }
        }

        public override string Database { get { return string.Empty; } }

        /// <summary>No server answers here, so no version is known.</summary>
        public override string ServerVersion
        {
            get
            {
                if (m_State != ConnectionState.Open)
                    throw new InvalidOperationException("The connection is not open");
                return string.Empty;
            }
        }

        public override ConnectionState State { get { return m_State; } }

        public override void Open()
        {
            if (m_State == ConnectionState.Open)
                throw new InvalidOperationException("The connection is already open");
            if (string.IsNullOrEmpty(m_ConnectionString))
                throw new InvalidOperationException("The connection string is not set");
            m_State = ConnectionState.Open;
        }

        public override void Close()
        {
            m_State = ConnectionState.Closed;
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public new OracleTransaction BeginTransaction()
        {
            return (OracleTransaction)BeginDbTransaction(IsolationLevel.ReadCommitted);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            CheckOpen();
            return new OracleTransaction(this, isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OracleCommand(string.Empty, this);
        }

        /// <summary>The session's language settings: those of this client.</summary>
        public OracleGlobalization GetSessionInfo()
        {
            CheckOpen();
            return OracleGlobalization.FromCulture(CultureInfo.CurrentCulture);
        }

        internal void CheckOpen()
        {
            if (m_State != ConnectionState.Open)
                throw new InvalidOperationException("The connection is not open");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }

    /// <summary>The language, territory and formats of a session.</summary>
    public sealed class OracleGlobalization : IDisposable
    {
        public string Calendar { get; set; }
        public string Currency { get; set; }
        public string DateFormat { get; set; }
        public string Language { get; set; }
        public string NumericCharacters { get; set; }
        public string Sort { get; set; }
        public string Territory { get; set; }
        public string TimeZone { get; set; }

        /// <summary>
        /// ODP.NET reads these from the server session as Oracle language names and Oracle format
        /// models. This stub fills them from the client's culture instead, so DateFormat is a .NET
        /// pattern, and Language and Territory are culture names. TimeZone is the local base
        /// offset, which ignores daylight saving.
        /// </summary>
        internal static OracleGlobalization FromCulture(CultureInfo culture)
        {
            TimeSpan offset = System.TimeZoneInfo.Local.BaseUtcOffset;
            return new OracleGlobalization
            {
                Calendar = "GREGORIAN",
                Currency = culture.NumberFormat.CurrencySymbol,
                DateFormat = culture.DateTimeFormat.ShortDatePattern,
                Language = culture.EnglishName,
                NumericCharacters = culture.NumberFormat.NumberDecimalSeparator + culture.NumberFormat.NumberGroupSeparator,
                Sort = "BINARY",
                Territory = culture.Name,
                TimeZone = (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm")
            };
        }

        public void Dispose() { }
    }

    public sealed class OracleTransaction : DbTransaction
    {
        private OracleConnection m_Connection;
        private readonly IsolationLevel m_IsolationLevel;

        internal OracleTransaction(OracleConnection connection, IsolationLevel isolationLevel)
        {
            m_Connection = connection;
            m_IsolationLevel = isolationLevel;
        }

        protected override DbConnection DbConnection { get { return m_Connection; } }

        public override IsolationLevel IsolationLevel { get { return m_IsolationLevel; } }

        /// <summary>
        /// Nothing reaches a server here: Commit and Rollback only end the transaction, whereas
        /// ODP.NET commits or undoes the work on the server.
        /// </summary>
        public override void Commit()
        {
            CheckActive();
            m_Connection = null;
        }

        public override void Rollback()
        {
            CheckActive();
            m_Connection = null;
        }

        /// <summary>Rolls back to a savepoint; the transaction stays open.</summary>
        public void Rollback(string savepointName)
        {
            // No work is undone in this stub, unlike ODP.NET, which rolls back to the named
            // savepoint on the server.
            CheckActive();
        }

        public void Save(string savepointName)
        {
            CheckActive();
        }

        private void CheckActive()
        {
            if (m_Connection == null)
                throw new InvalidOperationException("The transaction has already been committed or rolled back");
        }
    }

    [Serializable]
    public sealed class OracleException : DbException
    {
        private readonly int m_Number;

        internal OracleException(int number, string message) : base(message)
        {
            m_Number = number;
        }

        public int Number { get { return m_Number; } }
    }
}
