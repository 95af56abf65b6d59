/*
 * Wraps one ODP.NET OracleCommand for a CYDALIXConnection, running SQL text and stored procedures,
 * logging them and mapping Oracle errors to the application's exception types. ExecuteNonQuery and
 * Priv_ExecuteReader share one path: optional bind-value inlining for CREATE TABLE text, a debug
 * log of the statement, a monitor lock on the OracleConnection (with a wait cursor on the WPF
 * thread), then one retry after a reconnect or an OnConnect call for selected error codes. The
 * higher-level calls (Service, GetObject, GetDataReader, ExecuteDml) turn ISavedParamCollection or
 * IDynamicPropertyCollection entries into OracleParameters, execute, and copy output values back.
 * CommandType must be set before CommandText, because the text setter decides from the current
 * type whether to normalise the SQL. Schema-only reads skip the command entirely and build a
 * schema table from a server-side describe query.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using QUARATOR.Common;
using QUARATOR.Core.Security;
using Oracle.DataAccess.Client;
using QUARATOR.Protocol.Core;
using System.Diagnostics;
using QUARATOR.Core;
using Oracle.DataAccess.Types;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.IO;
using QUARATOR.SQL.Service;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

namespace QUARATOR.CYDALIX
{
    using Mouse = System.Windows.Input.Mouse;
    using Cursor = System.Windows.Input.Cursor;
    using Application = System.Windows.Application;
    using Dispatcher = System.Windows.Threading.Dispatcher;

    /// <summary>
    /// Each instance owns one OracleCommand for its lifetime; the CYDALIXConnection given to the
    /// constructor supplies the OracleConnection, the protocol used for logging and the object used
    /// as the execution lock.
    /// </summary>
    internal class CYDALIXCommand : RDisposableObject, IRCommandProvider
    {
        /// <summary>
        /// Set to null exactly once by Disposing through Interlocked.Exchange; the property
        /// accessors dereference it directly, so they are only usable before disposal.
        /// </summary>
        private OracleCommand m_OracleCommand;
        /// <summary>
        /// Holds the object actually entered by EnterSyncObject so that ExitSyncObject releases
        /// that object even if a reconnect has since replaced the command's connection.
        /// EnterSyncObject and ExitSyncObject must be paired per execution, because this field is
        /// overwritten by each entry.
        /// </summary>
        private OracleConnection m_SyncConnection;

        /// <summary>
        /// None on the first attempt; the OracleException handler switches to Reconnect or
        /// OnConnect, and that action is run once before the single retry.
        /// </summary>
        private enum AdditionalActionsBeforeExecute
        {
            None,
            Reconnect,
            OnConnect
        };

        /// <summary>
        /// The numeric value of each member is used as a column index into the schema DataTable, so
        /// this order must match the order in which Priv_ExecuteSchemaOnlyReader adds the columns.
        /// </summary>
        private enum SchemaDefinitionColumns
        {
            ColumnName,                 // string 
            ColumnOrdinal,              // int
            ColumnSize,                 // int
            NumericPrecision,           // short
            NumericScale,               // short
            IsUnique,                   // bool
            IsKey,                      // bool
            IsRowID,                    // bool
            BaseColumnName,             // string
            BaseSchemaName,             // string
            BaseTableName,              // string
            DataType,                   // Type
            ProviderType,               // OracleDbType
            AllowDBNull,                // bool
            IsAliased,                  // bool
            IsByteSemantic,             // bool
            IsExpression,               // bool
            IsHidden,                   // bool
            IsReadOnly,                 // bool
            IsLong                      // bool
        };

        /// <summary>
        /// Typed view of the connection passed in; used for Reconnect, the Provider's OnConnect and
        /// for marking the currently executing command.
        /// </summary>
        private CYDALIXConnection m_OracleConnection;
        /// <summary>
        /// Taken from the connection at construction; its DebugMode flag gates all statement and
        /// timing logging.
        /// </summary>
        private IProtocol      m_Protocol;

        /// <summary>
        /// Set by SetParamBeforeExecute(ISavedParamCollection) when any parameter is not Input;
        /// SetParamAfterExecute skips copying values back when it is false.
        /// </summary>
        private bool           m_HasOutputParameters;

        #region Получение типов данных для метода ExecuteReader(CommandBehavior.SchemaOnly)
        /// <summary>
        /// The numeric values are the col_type codes returned by the describe query; a code not
        /// listed here is still cast to this enum and falls through to the default branches of the
        /// switches.
        /// </summary>
        enum DBMS_SQL_ColumnType
        {
            Varchar2 = 1,
            Number = 2,
            Long = 8,                   // Deprecated datatype. Use Clob instead
            RowID = 11,
            Date = 12,
            Char = 96,
            Xmltype = 109,
            Clob = 112,
            Blob = 113,
            Timestamp = 180
        }
        #endregion

        /// <summary>
        /// Created lazily on first use and then shared by all instances.
        /// </summary>
        static Regex g_CreateTableRegex;
        /// <summary>
        /// Matches "create", one or more whitespace characters, then "table" in any case and
        /// anywhere in the text, so "CREATE   TABLE" also sets IsDDLPresent.
        /// </summary>
        static Regex CreateTableRegex
        {
            get
            {
                if (g_CreateTableRegex == null)
                {
                    g_CreateTableRegex = new Regex(@"create\s+table", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                }
                return g_CreateTableRegex;
            }
        }

        #region Курсор для обработки ожидания монопольного доступа в сессии
        /// <summary>
        /// Built once from the embedded resource bytes and shared process-wide.
        /// </summary>
        static Cursor g_SQLWaitCursor;

        /// <summary>
        /// Double-checked initialisation: the outer null test avoids taking the lock once the
        /// cursor exists, and the inner test stops two threads that both saw null from building it
        /// twice.
        /// </summary>
        static Cursor SQLWaitCursor
        {
            get
            {
                if (g_SQLWaitCursor == null)
                {
                    lock (typeof(Cursor))
                    {
                        if (g_SQLWaitCursor == null)
                        {
                            using (MemoryStream memStream = new MemoryStream(Resources.sqlwait))
                            {
                                g_SQLWaitCursor = new Cursor(memStream);
                            }
                        }
                    }
                }
                return g_SQLWaitCursor;
            }
        }
        #endregion

        /// <summary>
        /// Chains to the connection constructor first, so the OracleCommand exists before the
        /// CommandText setter runs; CommandType is still the default Text here, so sSQL is
        /// normalised.
        /// </summary>
        public CYDALIXCommand(string sSQL, IRSaveProvider connection)
            : this(connection)
        {
            this.CommandText = sSQL;
        }


        /// <summary>
        /// The connection must be an CYDALIXConnection. Any other IRSaveProvider makes the as-cast
        /// return null and the constructor fails. BindByName is on by default, so parameters match
        /// by name rather than by position.
        /// </summary>
        public CYDALIXCommand(IRSaveProvider connection)
        {
            m_OracleConnection = connection as CYDALIXConnection;

            // The command starts with empty text, bound to the OracleConnection current at
            // construction time.
            m_OracleCommand = new OracleCommand(String.Empty, m_OracleConnection.Connection);
            m_OracleCommand.BindByName = true;
            m_Protocol = m_OracleConnection.Protocol;
            // Applied to every new command so LONG columns are prefetched up to this many
            // characters.
            InitialLONGFetchSize = 64000;
        }

        public IRSaveProvider Connection
        {
            get
            {
                return m_OracleConnection;
            }
        }


        public bool BindByName
        {
            get
            {
                return m_OracleCommand.BindByName;
            }
            set
            {
                m_OracleCommand.BindByName = value;
            }
        }

        /// <summary>
        /// Only a direct dispose releases the OracleCommand; disposal from a finaliser leaves
        /// managed objects alone and goes straight to the base class.
        /// </summary>
        protected override void Disposing(bool bDirectlyDispose)
        {
            if (bDirectlyDispose)
            {
                // Interlocked.Exchange hands the command to exactly one caller, so concurrent or
                // repeated Dispose calls cannot dispose it twice; each parameter is disposed
                // before the command itself.
                OracleCommand oracleCommand = Interlocked.Exchange(ref m_OracleCommand, null);
                if (oracleCommand != null)
                {
                    foreach (OracleParameter oraParam in oracleCommand.Parameters)
                    {
                        oraParam.Dispose();
                    }

                    oracleCommand.Dispose();
                }
            }

            base.Disposing(bDirectlyDispose);
        }

        /// <summary>
        /// Cancels only while this command is the connection's ExecutingCommand, which is set just
        /// before the driver call and cleared in a finally block; once ExecuteReader has returned
        /// and rows are being fetched, Cancel does nothing.
        /// </summary>
        public void Cancel()
        {
            CYDALIXConnection conn = m_OracleConnection;
            if (conn != null && conn.ExecutingCommand == this)
            {
                OracleCommand oraCommand = m_OracleCommand;
                if (oraCommand != null)
                {
                    oraCommand.Cancel();
                }
            }
        }

        /// <summary>
        /// Set this before CommandText: SetCommandText reads it to decide whether to normalise the
        /// SQL and scan it for CREATE TABLE.
        /// </summary>
        public CommandType CommandType
        {
            get
            {
                return m_OracleCommand.CommandType;
            }
            set
            {
                m_OracleCommand.CommandType = value;
            }
        }

        /// <summary>
        /// Reading returns the stored text, which for Text commands is the normalised form, not
        /// necessarily the string that was assigned.
        /// </summary>
        public string CommandText
        {
            get
            {
                return m_OracleCommand.CommandText;
            }
            set
            {
                SetCommandText(value);
            }
        }

        /// <summary>
        /// Sorts longer names first: returns -1 when x is longer, 1 when shorter and 0 for equal
        /// lengths. With names "ID" and "ID2", "ID2" sorts first.
        /// </summary>
        static int CompareStringByLengthDesc(OracleParameter x, OracleParameter y)
        {
            int ret = -1;
            if (x.ParameterName.Length == y.ParameterName.Length)
            {
                ret = 0;
            }
            else if (x.ParameterName.Length<y.ParameterName.Length)
            {
                ret = 1;
            }
            return ret;
        }

        // Для выполнения оператора с параметрами в операторе create table
        // надо выполнить явную подстановку параметров
        private void ReplaceBindVariablesToConstantValues()
        {
            // Inlines Input parameters as SQL literals and removes them from the command, so the
            // statement runs with constants in place of bind variables.
            StringBuilder sqlType = new StringBuilder(m_OracleCommand.CommandText);

            // Only Input parameters are inlined; output and return parameters stay bound.
            List<OracleParameter> parameterDef = new List<OracleParameter>();
            foreach (OracleParameter param in Parameters)
            {
                if (param.Direction == ParameterDirection.Input)
                {
                    parameterDef.Add(param);
                }
            }
            // Longest names are replaced first so a short name cannot overwrite part of a longer
            // one: with "ID" and "ID2", ":ID2" is replaced before ":ID" would turn it into the ID
            // value followed by "2".
            parameterDef.Sort(CompareStringByLengthDesc);

            foreach (OracleParameter param in parameterDef)
            {
                // Null and DBNull values keep the text NULL and are wrapped by type further down.
                String constval = "NULL";

                if (param.Value != null && param.Value != DBNull.Value)
                {
                    switch (param.DbType)
                    {
                        case DbType.Date:
                        case DbType.DateTime:
                        case DbType.DateTime2:
                            {
                                DateTime fld = Convert.ToDateTime(param.Value);
                                // The .NET format and the Oracle mask describe the same layout
                                // (day-month-year, 24-hour time), and the invariant culture keeps
                                // the digits and separators independent of the user's locale.
                                constval = string.Format("to_date('{0}', 'dd-MM-yyyy hh24:mi:ss')", fld.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
                            }
                            break;
                        case DbType.Boolean:
                            {
                                // Booleans become numeric literals: true gives 1 and false gives
                                // 0.
                                Int32 fld = Convert.ToInt32(param.Value);
                                constval = fld.ToString();
                            }
                            break;
                        case DbType.Decimal:
                        case DbType.Double:
                        case DbType.Int16:
                        case DbType.Int32:
                        case DbType.Int64:
                        case DbType.Single:
                        case DbType.UInt16:
                        case DbType.UInt32:
                        case DbType.UInt64:
                            // Uses the current culture's ToString, then turns a decimal comma into
                            // a point; for example 3.5 printed as "3,5" becomes 3.5 in the SQL.
                            constval = param.Value.ToString().Replace(",", ".");
                            break;
                        default:
                            // Everything else becomes a quoted string literal with embedded quotes
                            // doubled, so it's becomes 'it''s'.
                            constval = string.Format("'{0}'", param.Value.ToString().Replace("'", "''"));
                            break;
                    }
                }

                // Only the unquoted null literal matches here, since quoted strings always carry
                // their quotes. A null Decimal becomes to_number(NULL) and a null Date becomes
                // to_date(NULL), giving the column a type in CREATE TABLE ... AS SELECT; other
                // types stay plain NULL.
                if (string.Compare(constval, "NULL", /*ignoreCase*/ true) == 0)
                {
                    switch (param.DbType)
                    {
                        case DbType.Date:
                        case DbType.DateTime:
                        case DbType.DateTime2:
                            constval = string.Format("to_date({0})", constval);
                            break;
                        case DbType.Decimal:
                        case DbType.Double:
                        case DbType.Int16:
                        case DbType.Int32:
                        case DbType.Int64:
                        case DbType.Single:
                        case DbType.UInt16:
                        case DbType.UInt32:
                        case DbType.UInt64:
                            constval = string.Format("to_number({0})", constval);
                            break;
                    }
                }

                // Replaces every occurrence of the colon-prefixed name in the text.
                sqlType.Replace(":" + param.ParameterName, constval);
            }

            // The text and parameter list change only if something was inlined; the removed
            // parameters are no longer sent to the driver.
            if (parameterDef.Count > 0)
            {
                m_OracleCommand.CommandText = sqlType.ToString();
                foreach(OracleParameter param in parameterDef)
                {
                    m_OracleCommand.Parameters.Remove(param);
                }
            }
        }

        /// <summary>
        /// Each assignment resets IsDDLPresent, so the flag always reflects the latest text.
        /// </summary>
        private void SetCommandText(string sql)
        {
            IsDDLPresent = false;
            if (CommandType == CommandType.Text)
            {
                // Text commands are stored in the form returned by
                // StringExtensions.RemoveCommentAndNormalaze, and the CREATE TABLE test runs on
                // that form.
                string sqlType = StringExtensions.RemoveCommentAndNormalaze(sql);

                m_OracleCommand.CommandText = sqlType;

                if (CreateTableRegex.IsMatch(sqlType))
                {
                    IsDDLPresent = true;
                }
            }
            else
            {
                // Stored-procedure names are kept as given and never flag DDL.
                m_OracleCommand.CommandText = sql;
            }
        }

        /// <summary>
        /// Passed to CYDALIXDataReader when a reader is wrapped.
        /// </summary>
        public long RowSize
        {
            get
            {
                return m_OracleCommand.RowSize;
            }
        }

        /// <summary>
        /// The live driver collection; SetParamBeforeExecute appends to it and
        /// ReplaceBindVariablesToConstantValues removes from it.
        /// </summary>
        public OracleParameterCollection Parameters
        {
            get
            {
                return m_OracleCommand.Parameters;
            }
        }

        /// <summary>
        /// Type is set before text, so the procedure name is not normalised; runs through the full
        /// lock, retry and error-mapping path.
        /// </summary>
        public void ExecuteStoredProcedure(string procedureName)
        {
            this.CommandType = CommandType.StoredProcedure;
            this.CommandText = procedureName;
            this.ExecuteNonQuery();
        }

        /// <summary>
        /// True when the current Text command contains CREATE TABLE; both execute paths then inline
        /// bind values before running.
        /// </summary>
        Boolean IsDDLPresent { get; set; }

        /// <summary>
        /// Logs with default security options, meaning both SQL text and parameter values are
        /// written.
        /// </summary>
        private void PutMessageToProrocolBefore()
        {
            PutMessageToProrocolBefore(SQLSecurityOptions.Default);
        }

        private void PutMessageToProrocolBefore(SQLSecurityOptions securityOptions)
        {
            // The combined ValueMaskingAndSqlHiding option suppresses the whole message;
            // individual flags only hide the SQL text or the parameter values.
            bool useMessage = securityOptions != SQLSecurityOptions.ValueMaskingAndSqlHiding;
            if (m_Protocol.DebugMode)
            {
                if (useMessage)
                {
                    StringBuilder strBuilder = new StringBuilder(500);
                    strBuilder.AppendLine("---- Execute SQL: ----");

                    // Nothing is logged unless the protocol is in debug mode.
                    if ((securityOptions & SQLSecurityOptions.HideSQLText) != SQLSecurityOptions.HideSQLText)
                    {
                        strBuilder.AppendLine(m_OracleCommand.CommandText);
                    }
                    // Each parameter is written as three spaces, its name, a colon and its value,
                    // one parameter per line.
                    if ((securityOptions & SQLSecurityOptions.HideParameterValue) != SQLSecurityOptions.HideParameterValue)
                    {
                        Int32 paramCount = m_OracleCommand.Parameters.Count;
                        for (int i = 0; i < paramCount; i++)
                        {
                            if (i > 0)
                            {
                                strBuilder.AppendLine(string.Empty);
                            }

                            OracleParameter param = m_OracleCommand.Parameters[i];
                            strBuilder.Append(' ', 3);
                            strBuilder.Append(param.ParameterName);
                            strBuilder.Append(':');
                            strBuilder.Append(' ');
                            if (param.Value != null)
                            {
                                if (param.Direction == ParameterDirection.Input || param.Direction == ParameterDirection.InputOutput)
                                {
                                    // String values for CLOB or BLOB parameters up to 10,000
                                    // characters are written in full; longer ones are shown only
                                    // as a length, so a 25,000-character value logs as "<CLOB>
                                    // 25000" followed by the word for characters.
                                    if (param.OracleDbType == OracleDbType.Clob || param.OracleDbType == OracleDbType.Blob)
                                    {
                                        string paramValueString = param.Value as String;
                                        if (paramValueString != null)
                                        {
                                            if (paramValueString.Length > 10 * 1000)
                                            {
                                                strBuilder.Append("<CLOB> " + paramValueString.Length.ToString() + " символов");
                                            }
                                            else
                                            {
                                                strBuilder.Append(paramValueString);
                                            }
                                        }
                                        else
                                        {
                                            strBuilder.Append(param.Value.ToString());
                                        }
                                    }
                                    else
                                    {
                                        // Array-bound values are listed by index; an int array {5,
                                        // null} logs as [0]:5,[1]:NULL. Strings are excluded
                                        // because they are enumerable as characters.
                                        IEnumerable enumerable = param.Value as IEnumerable;
                                        if (enumerable != null && !(param.Value is String))
                                        {
                                            int counter = 0;
                                            foreach (Object obj in enumerable)
                                            {
                                                if (counter > 0)
                                                {
                                                    strBuilder.Append(',');
                                                }
                                                if (obj != null)
                                                {
                                                    strBuilder.Append(String.Format("[{0}]:{1}", counter, obj));
                                                }
                                                else
                                                {
                                                    strBuilder.Append(String.Format("[{0}]:NULL", counter));
                                                }
                                                counter++;
                                            }
                                        }
                                        else
                                        {
                                            strBuilder.Append(param.Value.ToString());
                                        }
                                    }
                                }
                                else
                                {
                                    // Output and ReturnValue parameters have no meaningful value
                                    // before execution, so they always log NULL.
                                    strBuilder.Append("NULL");
                                }
                            }
                            else
                            {
                                strBuilder.Append("NULL");
                            }
                        }
                    }

                    strBuilder.AppendLine(" ");

                    // Sent at Debug level, so with the default options the SQL text and values
                    // reach the protocol.
                    m_Protocol.PutMessage(RProtocolMessageTypes.Debug, strBuilder.ToString());
                }
            }
        }

        private void PutMessageToProrocolAfter()
        {
            PutMessageToProrocolAfter(SQLSecurityOptions.Default);
        }

        /// <summary>
        /// Logs output, input-output and return values after a successful execution, under the same
        /// security options as the pre-execution message.
        /// </summary>
        private void PutMessageToProrocolAfter(SQLSecurityOptions securityOptions)
        {
            bool useMessage = securityOptions != SQLSecurityOptions.ValueMaskingAndSqlHiding;
            if (m_Protocol.DebugMode)
            {
                if (useMessage)
                {
                    StringBuilder strBuilder = new StringBuilder(500);

                    if ((securityOptions & SQLSecurityOptions.HideParameterValue) != SQLSecurityOptions.HideParameterValue)
                    {
                        foreach (OracleParameter param in m_OracleCommand.Parameters)
                        {
                            if (param.Direction == ParameterDirection.InputOutput || param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.ReturnValue)
                            {
                                // The header is added only when the first output-type parameter is
                                // found, so a command with only Input parameters writes nothing
                                // here.
                                if (strBuilder.Length == 0)
                                {
                                    strBuilder.AppendLine("---- After Execute SQL: ----");
                                }
                                strBuilder.Append(' ', 3);
                                strBuilder.Append(param.ParameterName);
                                strBuilder.Append(':');
                                strBuilder.Append(' ');
                                if (param.Value != null)
                                {
                                    // LOB outputs, including BLOBs, are shown only as a
                                    // placeholder and never read.
                                    if (param.OracleDbType == OracleDbType.Clob || param.OracleDbType == OracleDbType.Blob)
                                    {
                                        strBuilder.AppendLine("<CLOB>");
                                    }
                                    else
                                    {
                                        String paramValueString = param.Value.ToString();

                                        // Values whose text is longer than 10,000 characters are
                                        // logged only as a length.
                                        if (paramValueString.Length > 10 * 1000)
                                        {
                                            strBuilder.AppendLine("Длина " + paramValueString.Length);
                                        }
                                        else
                                        {
                                            strBuilder.AppendLine(paramValueString);
                                        }
                                    }
                                }
                                else
                                {
                                    strBuilder.AppendLine("NULL");
                                }
                            }
                        }
                    }
                    // Empty when there were no output parameters or values are hidden; then
                    // nothing is written.
                    if (strBuilder.Length > 0)
                    {
                        strBuilder.AppendLine(" ");

                        m_Protocol.PutMessage(RProtocolMessageTypes.Debug, strBuilder.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Serialises execution on one OracleConnection by taking its monitor. The first
        /// non-blocking TryEnter records whether the lock was free. If not, the WPF thread gets the
        /// SQL wait cursor and polls, while other threads block. The four ref values tell
        /// ExitSyncObject what to undo.
        /// </summary>
        private void EnterSyncObject(ref bool enteredConnection, ref bool restoreCursor, ref bool enteredConnectionFirstTime, ref Cursor saveCursor)
        {
            enteredConnection = false;
            saveCursor = null;
            restoreCursor = false;
            enteredConnectionFirstTime = false;

            // IsGuiThread
            bool isGuiThread = true;
            // With no WPF Application the calling thread is treated as a GUI thread, so it polls
            // rather than blocking in Monitor.Enter.
            if (System.Windows.Application.Current != null)
            {
                isGuiThread = System.Windows.Threading.Dispatcher.FromThread(Thread.CurrentThread) == System.Windows.Application.Current.Dispatcher;
            }

            // Monitor
            m_SyncConnection = m_OracleCommand.Connection;
            // The lock object is the OracleConnection instance itself, so every CYDALIXCommand on
            // the same connection contends for the same monitor.
            enteredConnection = Monitor.TryEnter(m_OracleCommand.Connection);
            enteredConnectionFirstTime = enteredConnection;
            if (!enteredConnection)
            {
                // The cursor is swapped only on the WPF thread when the lock was busy; if setting
                // it throws, restoreCursor stays false and the cursor is left alone.
                if (isGuiThread && System.Windows.Application.Current != null)
                {
                    try
                    {
                        saveCursor = Mouse.OverrideCursor;
                        Mouse.OverrideCursor = SQLWaitCursor;
                        restoreCursor = true;
                    }
                    catch(Exception)
                    {
                        //NOP
                    }
                }
            }

            if (enteredConnection == false)
            {
                if (enteredConnection == false)
                {
                    REnvironment.Current.Protocol.PutDebugMessage("---- SQL: Ожидание монопольного доступа к соединению ...");
                }
                // Times the wait so the debug log can report how long the connection was held by
                // another command.
                Stopwatch sw = new Stopwatch();
                sw.Start();
                while (!enteredConnection)
                {
                    // The GUI thread retries TryEnter after each one-millisecond Join rather than
                    // entering a blocking Monitor.Enter.
                    if (isGuiThread)
                    {
                        // Хитрит с msec и пытается не освобождать родительский диспетчер
                        Thread.CurrentThread.Join(1);
                        enteredConnection = Monitor.TryEnter(m_OracleCommand.Connection);
                    }
                    else
                    {
                        // Non-GUI threads wait in Monitor.Enter until the lock is free, so one
                        // pass is enough.
                        Monitor.Enter(m_OracleCommand.Connection);
                        enteredConnection = true;
                    }
                }
                sw.Stop();

                // The wait time is reported only when the first attempt failed, keeping
                // uncontended executions quiet.
                if (!enteredConnectionFirstTime && m_Protocol.DebugMode)
                {
                    TimeSpan elapsed = sw.Elapsed;
                    REnvironment.Current.Protocol.PutDebugMessage(String.Format("---- SQL: Получен монопольный доступ к соединению за {0}", elapsed));
                }
            }
        }

        /// <summary>
        /// Undoes EnterSyncObject: releases the monitor only if it was entered and restores the
        /// previous override cursor only if it was replaced.
        /// </summary>
        private void ExitSyncObject(bool enteredConnection, bool restoreCursor, bool enteredConnectionFirstTime, Cursor saveCursor)
        {
            if (enteredConnection == true)
            {
                if (!enteredConnectionFirstTime && m_Protocol.DebugMode)
                {
                    REnvironment.Current.Protocol.PutDebugMessage("---- SQL: Снят монопольный доступ к соединению");
                }
                // Monitor.Exit has to receive the same object that was entered, which is the
                // connection recorded in EnterSyncObject.
                Monitor.Exit(m_SyncConnection);
            }
            // saveCursor may be null, which clears any override cursor.
            if (restoreCursor)
            {
                Mouse.OverrideCursor = saveCursor;
            }
        }

        public int ExecuteNonQuery()
        {
            return ExecuteNonQuery(SQLSecurityOptions.Default);
        }

        /// <summary>
        /// Runs the command once, retrying at most once after a reconnect or OnConnect, and returns
        /// the driver's affected-row count. Parameter logging, locking, cursor handling and error
        /// mapping all happen here; output parameter values stay in Parameters for
        /// SetParamAfterExecute to read.
        /// </summary>
        internal int ExecuteNonQuery(SQLSecurityOptions securityOptions)
        {
            int ret = 0;
            bool useMessage = securityOptions != SQLSecurityOptions.ValueMaskingAndSqlHiding;

            // Not reset between attempts: a failed attempt leaves it running, so after a retry the
            // reported time also covers the failed attempt and the reconnect.
            Stopwatch sw = new Stopwatch();

            bool debugMode = m_Protocol.DebugMode;
            AdditionalActionsBeforeExecute additionalActions = AdditionalActionsBeforeExecute.None;

            try
            {
                // Inlining happens before logging, so the debug message shows the SQL with
                // literals and without the removed parameters.
                if (IsDDLPresent)
                {
                    ReplaceBindVariablesToConstantValues();
                }
                PutMessageToProrocolBefore(securityOptions);

                bool enteredConnection = false;
                bool enteredConnectionFirstTime = false;
                Cursor saveCursor = null;
                bool restoreCursor = false;
                try
                {
                    // The lock is taken once for all attempts and released by the finally block,
                    // including when a mapped exception leaves the loop.
                    EnterSyncObject(ref enteredConnection, ref restoreCursor, ref enteredConnectionFirstTime, ref saveCursor);
                    // Runs once normally and a second time only when the catch block sets
                    // repeatReexec.
                    while (true)
                    {
                        bool repeatReexec = false;
                        try
                        {              
                            if (additionalActions == AdditionalActionsBeforeExecute.Reconnect)
                            {
                                m_OracleConnection.Reconnect();
                                // Reconnect replaces the underlying OracleConnection, so the
                                // command must be pointed at the new one. Otherwise the retry
                                // would run on the dead connection. The monitor entered earlier
                                // locked the old connection object, and ExitSyncObject exits
                                // that same recorded object.
                                m_OracleCommand.Connection = m_OracleConnection.Connection;
                            }
                            else if (additionalActions == AdditionalActionsBeforeExecute.OnConnect)
                            {
                                // Lets the connection's provider repeat its connection-time setup
                                // on the same session before the retry.
                                m_OracleConnection.Provider.OnConnect(m_OracleConnection);
                            }

                            sw.Start();
                            (Connection as CYDALIXConnection).ExecutingCommand = this;
                            // ExecutingCommand was marked just above, so Cancel from another
                            // thread can reach the driver command during this call; the inner
                            // finally clears the mark after success or failure.
                            ret = m_OracleCommand.ExecuteNonQuery();
                            sw.Stop();

                            // Костыль для того, чтобы не произошло закрытие временных LOB-объектов
                            foreach (OracleParameter param in m_OracleCommand.Parameters)
                            {
                                // Only output-type parameters with a real value are touched; Input
                                // parameters and null or DBNull results are skipped.
                                if (param.Direction != ParameterDirection.Input && param.Value != null && param.Value != DBNull.Value)
                                {
                                    // For a temporary CLOB result, two private driver fields are
                                    // set to true by reflection; if either field is not found by
                                    // name, that step is silently skipped.
                                    if (param.OracleDbType == OracleDbType.Clob)
                                    {
                                        OracleClob orclob = param.Value as OracleClob;
                                        if (orclob.IsTemporary)
                                        {
                                            Type clobType = typeof(OracleClob);

                                            FieldInfo fi = clobType.GetField("m_isTemporaryLob", BindingFlags.NonPublic | BindingFlags.Instance);
                                            if (fi != null)
                                            {
                                                fi.SetValue(orclob, true);
                                            }

                                            fi = clobType.GetField("m_doneTempLobCreate", BindingFlags.NonPublic | BindingFlags.Instance);
                                            if (fi != null)
                                            {
                                                fi.SetValue(orclob, true);
                                            }
                                        }
                                    }
                                    else if (param.OracleDbType == OracleDbType.Blob)
                                    {
                                        // Same reflection steps as the CLOB branch, applied to a
                                        // temporary BLOB result.
                                        OracleBlob orblob = param.Value as OracleBlob;
                                        if (orblob.IsTemporary)
                                        {
                                            Type blobType = typeof(OracleBlob);

                                            FieldInfo fi = blobType.GetField("m_isTemporaryLob", BindingFlags.NonPublic | BindingFlags.Instance);
                                            if (fi != null)
                                            {
                                                fi.SetValue(orblob, true);
                                            }

                                            fi = blobType.GetField("m_doneTempLobCreate", BindingFlags.NonPublic | BindingFlags.Instance);
                                            if (fi != null)
                                            {
                                                fi.SetValue(orblob, true);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (OracleException excep)
                        {
                            // The retry only happens while additionalActions is still None, so
                            // each execution reconnects or re-initialises at most once. A second
                            // lost-session error after Reconnect falls through to the final else
                            // and is thrown as CYDALIXException.
                            if (additionalActions == AdditionalActionsBeforeExecute.None &&
                                (excep.Number == 3135 || excep.Number == 12571 || excep.Number == 3114 || excep.Number == 3113))
                            {
                                // The error codes in this group lead to one reconnect and a retry.
                                additionalActions = AdditionalActionsBeforeExecute.Reconnect;
                                repeatReexec = true;
                            }
                            else if (additionalActions == AdditionalActionsBeforeExecute.None &&
                                (excep.Number == 4068 || excep.Number == 4061))
                            {
                                m_Protocol.PutMessage(RProtocolMessageTypes.Warning, excep.Message);
                                // The codes in this group are logged as a warning and lead to one
                                // OnConnect call and a retry.
                                additionalActions = AdditionalActionsBeforeExecute.OnConnect;
                                repeatReexec = true;
                            }
                            else
                            {
                                // Every non-retried error is logged at Error level before being
                                // converted.
                                m_Protocol.PutMessage(RProtocolMessageTypes.Error, excep.Message);
                                if (excep.Number == 1403)   // No data found
                                {
                                    throw new RDBNotFoundException(excep.Message);
                                }
                                else if (excep.Number == 1422) // Too many rows
                                {
                                    throw new RDBTooManyRowsException(excep.Message);
                                }
                                else if (excep.Number == 1013) // Oracle session aborted
                                {
                                    throw new RUserBreakException(excep);
                                }
                                else
                                {
                                    throw new CYDALIXException(excep.Message, excep);
                                }
                            }
                        }
                        finally
                        {
                            (Connection as CYDALIXConnection).ExecutingCommand = null;
                        }

                        // continue repeats the attempt with the chosen action; break ends the loop
                        // after success.
                        if (repeatReexec)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    ExitSyncObject(enteredConnection, restoreCursor, enteredConnectionFirstTime, saveCursor);
                }
            }
            catch (OracleException excep)
            {
                // Catches OracleExceptions raised outside the retry loop (bind inlining, logging,
                // locking); the mapped exceptions thrown inside are not OracleExceptions and pass
                // straight through.
                m_Protocol.PutMessage(RProtocolMessageTypes.Error, excep.Message);
                throw new CYDALIXException(excep.Message, excep);
            }

            // Reached only after success, so output values are logged only when the statement
            // completed.
            PutMessageToProrocolAfter(securityOptions);

            // The timing message goes through RProtocolManager.Current rather than m_Protocol, but
            // is gated by the same debug flag captured at the start.
            if (debugMode)
            {
                if (useMessage)
                {
                    TimeSpan elapsed = sw.Elapsed;
                    RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, String.Format("---- SQL: Процедура выполнена за {0}", elapsed));
                }
            }

            return ret;
        }

        /// <summary>
        /// SchemaOnly is tested as a bit, so any behaviour that includes it, such as SchemaOnly
        /// combined with KeyInfo, takes the describe path and never executes the statement.
        /// </summary>
        public IRDataReader ExecuteReader(CommandBehavior behavior)
        {
            IRDataReader ret = null;
            // For example SchemaOnly|CloseConnection masked with SchemaOnly still equals
            // SchemaOnly and is routed to the schema reader.
            if ((int)CommandBehavior.SchemaOnly == ((int)CommandBehavior.SchemaOnly & (int)behavior))
            {
                ret = Priv_ExecuteSchemaOnlyReader();
            }
            else
            {
                ret = Priv_ExecuteReader(behavior);
            }
            return ret;
        }

        /// <summary>
        /// This follows the same lock, retry and error mapping as ExecuteNonQuery. The returned
        /// CYDALIXDataReader wraps the open OracleDataReader. The lock is released before rows are
        /// read, so fetching is not serialised by this monitor.
        /// </summary>
        private IRDataReader Priv_ExecuteReader(CommandBehavior behavior)
        {
            IRDataReader ret = null;
            OracleDataReader reader = null;
            // Captured once so the error-path logging and the timing message use the same setting
            // even if the protocol changes during execution.
            bool debugMode = m_Protocol.DebugMode;
            AdditionalActionsBeforeExecute additionalActions = AdditionalActionsBeforeExecute.None;
            try
            {
                if (IsDDLPresent)
                {
                    ReplaceBindVariablesToConstantValues();
                }
                // Uses default security options; there is no way to hide reader SQL or values from
                // the debug log.
                PutMessageToProrocolBefore();
                
                Stopwatch sw = new Stopwatch();
                bool enteredConnection = false;
                bool enteredConnectionFirstTime = false;
                Cursor saveCursor = null;
                bool restoreCursor = false;
                try
                {
                    EnterSyncObject(ref enteredConnection, ref restoreCursor, ref enteredConnectionFirstTime, ref saveCursor);
                    while (true)
                    {
                        bool repeatReexec = false;
                        try
                        {
                            if (additionalActions == AdditionalActionsBeforeExecute.Reconnect)
                            {
                                m_OracleConnection.Reconnect();
                                m_OracleCommand.Connection = m_OracleConnection.Connection;
                            }
                            else if (additionalActions == AdditionalActionsBeforeExecute.OnConnect)
                            {
                                m_OracleConnection.Provider.OnConnect(m_OracleConnection);
                            }
                            
                            sw.Start();
                            try
                            {
                                // Asks the driver to fetch whole LOB values with the rows; older
                                // drivers reject -1 with ArgumentException, which is ignored so
                                // the default fetch size stays in effect.
                                m_OracleCommand.InitialLOBFetchSize = -1;
                            }
                            catch (ArgumentException)
                            {
                                // Some obsolete Oracle driver
                            }
                            (Connection as CYDALIXConnection).ExecutingCommand = this;
                            // The reader is created under the lock, but rows are fetched after the
                            // lock is released.
                            reader = m_OracleCommand.ExecuteReader(behavior);
                            sw.Stop();
                        }
                        catch (OracleException excep)
                        {
                            if (additionalActions == AdditionalActionsBeforeExecute.None &&
                                (excep.Number == 3135 || excep.Number == 12571 || excep.Number == 3114 || excep.Number == 3113))
                            {
                                additionalActions = AdditionalActionsBeforeExecute.Reconnect;
                                repeatReexec = true;
                            }
                            else if (additionalActions == AdditionalActionsBeforeExecute.None &&
                                (excep.Number == 4068 || excep.Number == 4061))
                            {
                                m_Protocol.PutMessage(RProtocolMessageTypes.Warning, excep.Message);
                                additionalActions = AdditionalActionsBeforeExecute.OnConnect;
                                repeatReexec = true;
                            }
                            else
                            {
                                // Outside debug mode the SQL text was never logged, so it is
                                // written at Error level here so the failing statement can be
                                // identified.
                                if (!debugMode)
                                {
                                    m_Protocol.PutMessage(RProtocolMessageTypes.Error, m_OracleCommand.CommandText);
                                }
                                m_Protocol.PutMessage(RProtocolMessageTypes.Error, excep.Message);
                                if (excep.Number == 1403)   // No data found
                                {
                                    throw new RDBNotFoundException(excep.Message);
                                }
                                else if (excep.Number == 1422) // Too many rows
                                {
                                    throw new RDBTooManyRowsException(excep.Message);
                                }
                                else if (excep.Number == 1013) // Oracle session aborted
                                {
                                    throw new RUserBreakException(excep);
                                }
                                else
                                {
                                    throw new CYDALIXException(excep.Message, excep);
                                }
                            }
                        }
                        finally
                        {
                            (Connection as CYDALIXConnection).ExecutingCommand = null;
                        }

                        // Same single-retry control as in ExecuteNonQuery.
                        if (repeatReexec)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    ExitSyncObject(enteredConnection, restoreCursor, enteredConnectionFirstTime, saveCursor);
                }
                
                // Output parameters, such as a returned ref cursor, are logged once the reader is
                // open and before any row is read.
                PutMessageToProrocolAfter();

                if (debugMode)
                {
                    TimeSpan elapsed = sw.Elapsed;
                    RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, String.Format("---- SQL: SQL-запрос выполнен за {0}", elapsed));
                }
            }
            catch (OracleException excep)
            {
                m_Protocol.PutMessage(RProtocolMessageTypes.Error, excep.Message);
                throw new CYDALIXException(excep.Message, excep);
            }
            // Ownership of the open OracleDataReader passes to the wrapper, which the caller must
            // dispose.
            ret = new CYDALIXDataReader(m_OracleConnection, reader, this.RowSize);
            return ret;
        }

        #region Схема запроса: https://docs.oracle.com/database/121/ARPLS/d_sql.htm#ARPLS72290
        /// <summary>
        /// Maps a describe-query column type to the driver type reported as ProviderType. RowID and
        /// any unknown code become Varchar2, and Number becomes Decimal.
        /// </summary>
        private OracleDbType GetProviderType(DBMS_SQL_ColumnType columnType)
        {
            OracleDbType ret = OracleDbType.Varchar2;
            switch (columnType)
            {
                case DBMS_SQL_ColumnType.Varchar2:
                    {
                        ret = OracleDbType.Varchar2;
                    }
                    break;
                case DBMS_SQL_ColumnType.Number:
                    {
                        ret = OracleDbType.Decimal;
                    }
                    break;
                case DBMS_SQL_ColumnType.Long:
                    {
                        ret = OracleDbType.Long;
                    }
                    break;
                case DBMS_SQL_ColumnType.RowID:
                    {
                        ret = OracleDbType.Varchar2;
                    }
                    break;
                case DBMS_SQL_ColumnType.Date:
                    {
                        ret = OracleDbType.Date;
                    }
                    break;
                case DBMS_SQL_ColumnType.Char:
                    {
                        ret = OracleDbType.Char;
                    }
                    break;
                case DBMS_SQL_ColumnType.Xmltype:
                    {
                        ret = OracleDbType.XmlType;
                    }
                    break;
                case DBMS_SQL_ColumnType.Clob:
                    {
                        ret = OracleDbType.Clob;
                    }
                    break;
                case DBMS_SQL_ColumnType.Blob:
                    {
                        ret = OracleDbType.Blob;
                    }
                    break;
                case DBMS_SQL_ColumnType.Timestamp:
                    {
                        ret = OracleDbType.TimeStamp;
                    }
                    break;
                default:
                    {
                        ret = OracleDbType.Varchar2;
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Builds the schema without running the command: the server describes the statement's
        /// columns, and each described column becomes one row of a standard schema table. The
        /// returned reader holds only that table.
        /// </summary>
        private IRDataReader Priv_ExecuteSchemaOnlyReader()
        {
            IRDataReader ret = null;
            // Формирование схемы
            DataTable columns = new DataTable("SchemaTable");

            // Columns are added in the order of SchemaDefinitionColumns, because rows are filled
            // by casting those enum members to column indexes.
            columns.Columns.Add(SchemaTableColumn.ColumnName, typeof(String));                  // string
            columns.Columns.Add(SchemaTableColumn.ColumnOrdinal, typeof(Int32));                // int
            columns.Columns.Add(SchemaTableColumn.ColumnSize, typeof(Int32));                   // int
            columns.Columns.Add(SchemaTableColumn.NumericPrecision, typeof(Int16));             // short
            columns.Columns.Add(SchemaTableColumn.NumericScale, typeof(Int16));                 // short
            columns.Columns.Add(SchemaTableColumn.IsUnique, typeof(bool));                      // bool
            columns.Columns.Add(SchemaTableColumn.IsKey, typeof(bool));                         // bool
            columns.Columns.Add("IsRowID", typeof(bool));                                       // bool
            columns.Columns.Add("BaseColumnName", typeof(String));                              // string
            columns.Columns.Add("BaseSchemaName", typeof(String));                              // string
            columns.Columns.Add(SchemaTableColumn.BaseTableName, typeof(String));               // string
            columns.Columns.Add(SchemaTableColumn.DataType, typeof(Type));                      // Type
            columns.Columns.Add(SchemaTableColumn.ProviderType, typeof(OracleDbType));          // OracleDbType
            columns.Columns.Add(SchemaTableColumn.AllowDBNull, typeof(bool));                   // bool
            columns.Columns.Add("IsAliased", typeof(bool));                                     // bool
            columns.Columns.Add("IsByteSemantic", typeof(bool));                                // bool
            columns.Columns.Add("IsExpression", typeof(bool));                                  // bool
            columns.Columns.Add("IsHidden", typeof(bool));                                      // bool
            columns.Columns.Add("IsReadOnly", typeof(bool));                                    // bool
            columns.Columns.Add("IsLong", typeof(bool));                                        // bool

            // Populate the schema table
            IRSaveProvider saveProvider = Connection;
            // The statement text is sent to a server-side package function whose rows describe the
            // result columns; it runs through the connection rather than this command.
            string sql = @"select * from table(cast(DINAMIC_SELECT.DescribeColumns(:sql) as DESCRIBE_COL_T))";
            RBaseCommand command = new RBaseCommand(sql);
            // Texts over 4,000 characters are first passed to SetSQLForParsingService and the :sql
            // parameter is bound as an empty string; shorter texts are bound directly.
            if (CommandText.Length > 4000)
            {
                SetSQLForParsingService setSQLService = new SetSQLForParsingService(CommandText);
                setSQLService.Execute(saveProvider);
                command.Parameters.Add("sql", String.Empty);
            }
            else
            {
                command.Parameters.Add("sql", CommandText);
            }

            // The reader is disposed even if a row conversion throws.
            using (IDataReader reader = saveProvider.ExecuteReader(command.SQL, command.Parameters))
            {
                Int32 columnOrdinal = 0;
                while (reader.Read())
                {
                    // Allocate some space: 
                    columns.MinimumCapacity = columnOrdinal + 1;

                    // Fields not set for a given column type stay DBNull, for example
                    // NumericPrecision on a string column.
                    DataRow row = columns.NewRow();

                    row[(int)SchemaDefinitionColumns.ColumnName] = Convert.ToString(reader["col_name"]);
                    // Ordinals are zero-based in the order the describe query returns the columns.
                    row[(int)SchemaDefinitionColumns.ColumnOrdinal] = columnOrdinal;
                    row[(int)SchemaDefinitionColumns.IsRowID] = false;
                    row[(int)SchemaDefinitionColumns.IsLong] = false;

                    // col_null_ok equal to 1 allows nulls; any other value does not.
                    if (Convert.ToInt32(reader["col_null_ok"]) == 1)
                    {
                        row[(int)SchemaDefinitionColumns.AllowDBNull] = true;
                    }
                    else
                    {
                        row[(int)SchemaDefinitionColumns.AllowDBNull] = false;
                    }

                    // -==================================-
                    // DATA TYPE
                    // -==================================-
                    Int32 colType = Convert.ToInt32(reader["col_type"]);
                    Int32 maxLen = Convert.ToInt32(reader["col_max_len"]);
                    Int32 presision = Convert.ToInt32(reader["col_precision"]);
                    Int32 scale = Convert.ToInt32(reader["col_scale"]);
                    // An unknown col_type still casts to the enum and takes the default branches:
                    // size is set from col_max_len, DataType stays DBNull and ProviderType becomes
                    // Varchar2.
                    DBMS_SQL_ColumnType dbmsType = (DBMS_SQL_ColumnType)colType;

                    switch (dbmsType)
                    {
                        // BLOBs report the maximum Int32 size, are flagged as long, and map to
                        // byte arrays.
                        case DBMS_SQL_ColumnType.Blob:
                            row[(int)SchemaDefinitionColumns.ColumnSize] = Int32.MaxValue;
                            row[(int)SchemaDefinitionColumns.IsLong] = true;
                            row[(int)SchemaDefinitionColumns.DataType] = typeof(byte[]);
                            break;
                        // LONG, XMLType and CLOB are all read as strings of unbounded size and
                        // flagged as long.
                        case DBMS_SQL_ColumnType.Long:
                        case DBMS_SQL_ColumnType.Xmltype:
                        case DBMS_SQL_ColumnType.Clob:
                            row[(int)SchemaDefinitionColumns.ColumnSize] = Int32.MaxValue;
                            row[(int)SchemaDefinitionColumns.IsLong] = true;
                            row[(int)SchemaDefinitionColumns.DataType] = typeof(String);
                            break;
                        case DBMS_SQL_ColumnType.Varchar2:
                        case DBMS_SQL_ColumnType.Char:
                            {
                                row[(int)SchemaDefinitionColumns.ColumnSize] = maxLen;
                                // Character columns report col_max_len as their size and are
                                // marked as not byte-semantic.
                                row[(int)SchemaDefinitionColumns.IsByteSemantic] = false;
                                row[(int)SchemaDefinitionColumns.DataType] = typeof(String);
                            }
                            break;
                        // Date reports a fixed size of 7 and Timestamp a fixed size of 11,
                        // regardless of what the describe query returns.
                        case DBMS_SQL_ColumnType.Date:
                            row[(int)SchemaDefinitionColumns.ColumnSize] = 7;
                            row[(int)SchemaDefinitionColumns.DataType] = typeof(DateTime);
                            break;
                        // ROWID is reported as an 18-character non-null string and overrides the
                        // AllowDBNull value set above.
                        case DBMS_SQL_ColumnType.RowID:
                            row[(int)SchemaDefinitionColumns.ColumnSize] = 18;
                            row[(int)SchemaDefinitionColumns.IsRowID] = true;
                            row[(int)SchemaDefinitionColumns.AllowDBNull] = false;
                            row[(int)SchemaDefinitionColumns.DataType] = typeof(String);
                            break;
                        case DBMS_SQL_ColumnType.Timestamp:
                            row[(int)SchemaDefinitionColumns.ColumnSize] = 11;
                            row[(int)SchemaDefinitionColumns.DataType] = typeof(DateTime);
                            break;
                        // Number columns also land here, so their size comes from col_max_len
                        // before the second switch adds precision, scale and Decimal.
                        default:
                            row[(int)SchemaDefinitionColumns.ColumnSize] = maxLen;
                            break;
                    }

                    // Adds precision, scale and the Decimal type for Number columns only.
                    switch (dbmsType)
                    {
                        case DBMS_SQL_ColumnType.Number:
                            row[(int)SchemaDefinitionColumns.NumericPrecision] = presision;
                            row[(int)SchemaDefinitionColumns.NumericScale] = scale;
                            row[(int)SchemaDefinitionColumns.DataType] = typeof(Decimal);
                            break;
                    }

                    //-================================================-
                    row[(int)SchemaDefinitionColumns.IsUnique] = false;
                    row[(int)SchemaDefinitionColumns.IsKey] = false;
                    row[(int)SchemaDefinitionColumns.BaseColumnName] = Convert.ToString(reader["col_name"]);
                    row[(int)SchemaDefinitionColumns.BaseSchemaName] = String.Empty;
                    row[(int)SchemaDefinitionColumns.BaseTableName] = String.Empty;
                    // Every column is reported as aliased and not a key, unique, hidden, read-only
                    // or expression, and without base table or schema, since the describe query
                    // supplies no such information.
                    row[(int)SchemaDefinitionColumns.ProviderType] = GetProviderType(dbmsType);
                    row[(int)SchemaDefinitionColumns.IsAliased] = true;
                    row[(int)SchemaDefinitionColumns.IsExpression] = false;
                    row[(int)SchemaDefinitionColumns.IsHidden] = false;
                    row[(int)SchemaDefinitionColumns.IsReadOnly] = false;

                    // AcceptChanges after the loop marks all added rows as unchanged before the
                    // table is handed to the reader.
                    columns.Rows.Add(row);
                    columnOrdinal++;
                }
            }

            // "Load" the rowset from the datareader 
            columns.AcceptChanges();

            // The schema-only reader exposes this table; no rows of the described statement are
            // ever fetched.
            ret = new CYDALIXSchemaOnlyDataReader(columns);
            return ret;
        }
        #endregion

        /// <summary>
        /// Default behaviour never includes SchemaOnly, so this always executes the statement.
        /// </summary>
        public IRDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        /// <summary>
        /// Returns a new table filled from the command's result set.
        /// </summary>
        public DataTable ExecuteAndGetTable()
        {
            DataTable ret = new DataTable();
            ExecuteAndGetTable(ret);
            return ret;
        }

        /// <summary>
        /// Fills through an OracleDataAdapter on the same driver command; this path logs the
        /// statement but skips bind inlining, the connection lock, the retry and the error mapping,
        /// so OracleExceptions reach the caller unchanged.
        /// </summary>
        public void ExecuteAndGetTable(DataTable tbl)
        {
            PutMessageToProrocolBefore();

            using (OracleDataAdapter adapter = new OracleDataAdapter(this.Command))
            {
                adapter.Fill(tbl);
            }
        }

        /// <summary>
        /// Like ExecuteAndGetTable, this logs the statement and calls the driver directly, without
        /// locking, retrying or error mapping.
        /// </summary>
        public Object ExecuteScalar()
        {
            PutMessageToProrocolBefore();
            return this.Command.ExecuteScalar();
        }

        /// <summary>
        /// Exposes the wrapped driver command to other classes in the assembly.
        /// </summary>
        internal OracleCommand Command
        {
            get
            {
                return m_OracleCommand;
            }
        }

        /// <summary>
        /// LONG prefetch size in characters, initialised to 64,000 by the constructor.
        /// </summary>
        public int InitialLONGFetchSize
        {
            get
            {
                return m_OracleCommand.InitialLONGFetchSize;
            }
            set
            {
                m_OracleCommand.InitialLONGFetchSize = value;
            }
        }

        /// <summary>
        /// Priv_ExecuteReader sets this to -1 before every reader execution, overriding any value
        /// assigned here.
        /// </summary>
        internal int InitialLOBFetchSize
        {
            get
            {
                return m_OracleCommand.InitialLOBFetchSize;
            }
            set
            {
                m_OracleCommand.InitialLOBFetchSize = value;
            }
        }

        /// <summary>
        /// Maps each named application parameter type to the driver type of the same name; Auto and
        /// any other unlisted value fall back to Varchar2.
        /// </summary>
        static OracleDbType ToORA(DbParameterType dbt)
        {
            OracleDbType ret = OracleDbType.Varchar2;
            switch (dbt)
            {
                case DbParameterType.BFile:
                    ret = OracleDbType.BFile;
                    break;
                case DbParameterType.Blob:
                    ret = OracleDbType.Blob;
                    break;
                case DbParameterType.Byte:
                    ret = OracleDbType.Byte;
                    break;
                case DbParameterType.Char:
                    ret = OracleDbType.Char;
                    break;
                case DbParameterType.Clob:
                    ret = OracleDbType.Clob;
                    break;
                case DbParameterType.Date:
                    ret = OracleDbType.Date;
                    break;
                case DbParameterType.Decimal:
                    ret = OracleDbType.Decimal;
                    break;
                case DbParameterType.Double:
                    ret = OracleDbType.Double;
                    break;
                case DbParameterType.Int16:
                    ret = OracleDbType.Int16;
                    break;
                case DbParameterType.Int32:
                    ret = OracleDbType.Int32;
                    break;
                case DbParameterType.Int64:
                    ret = OracleDbType.Int64;
                    break;
                case DbParameterType.IntervalDS:
                    ret = OracleDbType.IntervalDS;
                    break;
                case DbParameterType.IntervalYM:
                    ret = OracleDbType.IntervalYM;
                    break;
                case DbParameterType.Long:
                    ret = OracleDbType.Long;
                    break;
                case DbParameterType.LongRaw:
                    ret = OracleDbType.LongRaw;
                    break;
                case DbParameterType.NChar:
                    ret = OracleDbType.NChar;
                    break;
                case DbParameterType.NClob:
                    ret = OracleDbType.NClob;
                    break;
                case DbParameterType.NVarchar2:
                    ret = OracleDbType.NVarchar2;
                    break;
                case DbParameterType.Raw:
                    ret = OracleDbType.Raw;
                    break;
                case DbParameterType.RefCursor:
                    ret = OracleDbType.RefCursor;
                    break;
                case DbParameterType.Single:
                    ret = OracleDbType.Single;
                    break;
                case DbParameterType.TimeStamp:
                    ret = OracleDbType.TimeStamp;
                    break;
                case DbParameterType.TimeStampLTZ:
                    ret = OracleDbType.TimeStampLTZ;
                    break;
                case DbParameterType.TimeStampTZ:
                    ret = OracleDbType.TimeStampTZ;
                    break;
                case DbParameterType.Varchar2:
                    ret = OracleDbType.Varchar2;
                    break;
                case DbParameterType.XmlType:
                    ret = OracleDbType.XmlType;
                    break;
                default:
                    ret = OracleDbType.Varchar2;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Converts saved parameters to driver parameters and appends them to Parameters, so it
        /// must run before the command executes. It also records whether any parameter is an
        /// output, which SetParamAfterExecute needs.
        /// </summary>
        void SetParamBeforeExecute(ISavedParamCollection param)
        {
            // Reset on each call so the flag describes only this parameter set.
            m_HasOutputParameters = false;
            foreach (ISavedParam param_i in param)
            {
                Object val = param_i.Value;
                OracleParameter ora_param = null;
                if (param_i.Direct == ParameterDirection.Input)
                {
                    // With Auto the driver infers the type from the value; when it picks Raw (as
                    // for a byte array) the parameter is switched to Blob.
                    if (param_i.OraType == DbParameterType.Auto)
                    {
                        ora_param = new OracleParameter(param_i.Name, val);
                        if (ora_param.OracleDbType == OracleDbType.Raw)
                        {
                            ora_param.OracleDbType = OracleDbType.Blob;
                        }
                    }
                    else
                    {
                        ora_param = new OracleParameter(param_i.Name, ToORA(param_i.OraType), val, param_i.Direct);
                    }

                    if (val != null)
                    {
                        Type valType = val.GetType();
                        // Arrays other than BLOB data are bound as PL/SQL associative arrays sized
                        // to their length, so an int array of 3 elements gives Size 3.
                        if (valType.IsArray && ora_param.OracleDbType != OracleDbType.Blob)
                        {
                            System.Array valArray = val as System.Array;
                            ora_param.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
                            ora_param.Size = valArray.Length;
                        }
                    }
                }
                else
                {
                    // Output, InputOutput and ReturnValue are all handled in this branch.
                    m_HasOutputParameters = true;
                    if (param_i.OraType == DbParameterType.Auto)
                    {
                        // Адский костыль
                        // Если тип сделать с AUTO, то не подходит для чтения строковых параметров OUT
                        ora_param = new OracleParameter(param_i.Name, val)
                        {
                            Direction = param_i.Direct,
                            Size = param_i.Size
                        };

                        // For Auto outputs the driver type is chosen from TypeVal: DateTime gives
                        // Date, string gives Varchar2, and anything else, including a null
                        // TypeVal, gives Decimal.
                        Type valType = param_i.TypeVal;
                        if (valType == typeof(DateTime))
                        {
                            ora_param.OracleDbType = OracleDbType.Date;
                        }
                        else if (valType == typeof(string))
                        {
                            ora_param.OracleDbType = OracleDbType.Varchar2;
                        }
                        else
                        {
                            ora_param.OracleDbType = OracleDbType.Decimal;
                        }
                    }
                    else
                    {
                        // Explicit output types carry the caller's Size, which limits how much the
                        // driver returns for variable-length values.
                        ora_param = new OracleParameter(param_i.Name, ToORA(param_i.OraType), param_i.Size, val, param_i.Direct);
                    }
                }

                // Added to any parameters already present; nothing clears the collection between
                // calls.
                Parameters.Add(ora_param);
            }
        }

        /// <summary>
        /// Copies output values back into the saved parameters after execution; does nothing when
        /// the last SetParamBeforeExecute call found no outputs.
        /// </summary>
        void SetParamAfterExecute(ISavedParamCollection param)
        {
            if (m_HasOutputParameters)
            {
                foreach (ISavedParam param_i in param)
                {
                    if (param_i.IsOutput == true)
                    {
                        // Looks up the driver parameter by the saved name and converts it to
                        // TypeVal, or to the type of the saved parameter's current value when
                        // TypeVal is null.
                        OracleParameter ora_param = Parameters[param_i.Name];
                        param_i.Value = ROraParamConverter.ToObject(
                                ora_param,
                                (param_i.TypeVal == null) ? param_i.Value.GetType() : param_i.TypeVal);
                    }
                }
            }
        }

        /// <summary>
        /// Binds every entry as an Input parameter with its type inferred from the value; these
        /// parameters are never read back.
        /// </summary>
        void SetParamBeforeExecute(IDynamicPropertyCollection param)
        {
            foreach (KeyValuePair<String, Object> item in (IEnumerable<KeyValuePair<String, Object>>)param)
            {
                Object val = item.Value;
                // Booleans are sent as numbers, so true binds as 1 and false as 0.
                if (val != null && (val is bool))
                {
                    val = Convert.ToInt32(val);
                }
                OracleParameter ora_param = new OracleParameter(item.Key, val);
                if (val != null)
                {
                    Type valType = val.GetType();
                    // Arrays other than byte arrays become associative arrays sized to their
                    // length; byte arrays stay ordinary binary values.
                    if (valType.IsArray && !(val is byte[]))
                    {
                        System.Array valArray = val as System.Array;
                        ora_param.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
                        ora_param.Size = valArray.Length;
                    }

                    // DateTime values are forced to Oracle Date.
                    if (valType == typeof(DateTime))
                    {
                        ora_param.OracleDbType = OracleDbType.Date;
                    }
                }
                Parameters.Add(ora_param);
            }
        }

        /// <summary>
        /// Calls a function returning a ref cursor and expects exactly one row: no rows raise
        /// RDBNotFoundException and a second row raises RDBTooManyRowsException.
        /// </summary>
        public IDynamicPropertyCollection GetObject(string datareadprocedure, ISavedParamCollection param)
        {
            RDynamicPropertyCollection ret = null;
            SetParamBeforeExecute(param);
            // The ref cursor is the function's return value, added after the caller's parameters.
            Parameters.Add(new OracleParameter("RETURN_VALUE", OracleDbType.RefCursor, null, ParameterDirection.ReturnValue));
            CommandType = CommandType.StoredProcedure;
            CommandText = datareadprocedure;
            using (IDataReader reader = ExecuteReader())
            {
                // Output parameters are copied back once the cursor is open and before any row is
                // read.
                SetParamAfterExecute(param);
                // The first row is turned into an RDynamicPropertyCollection, and reading once
                // more detects a second row.
                if (reader.Read())
                {
                    ret = new RDynamicPropertyCollection(reader);
                    if (reader.Read())
                    {
                        throw new RDBTooManyRowsException("Tоо Many Rows", datareadprocedure);
                    }
                }
                else
                {
                    throw new RDBNotFoundException("No Data Found", datareadprocedure);
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads every row of the returned cursor into a DataTable, with no row limit beyond
        /// Int32.MaxValue, and disposes the reader afterwards.
        /// </summary>
        public DataTable GetCollection(string datareadprocedure, ISavedParamCollection param)
        {
            DataTable ret = null;
            using (IRDataReader reader = GetDataReader(datareadprocedure, param))
            {
                ret = reader.FetchInDataTable(Int32.MaxValue);
            }
            return ret;
        }

        public void Service(string namedservice, ISavedParamCollection param)
        {
            Service(namedservice, param, SQLSecurityOptions.Default);
        }

        /// <summary>
        /// Runs a stored procedure with the saved parameters and copies outputs back only after a
        /// successful execution; if ExecuteNonQuery throws, the saved parameters keep their old
        /// values.
        /// </summary>
        public void Service(string namedservice, ISavedParamCollection param, SQLSecurityOptions securityOptions)
        {
            SetParamBeforeExecute(param);
            CommandType = CommandType.StoredProcedure;
            CommandText = namedservice;
            ExecuteNonQuery(securityOptions);
            // Applies the same securityOptions value that was used for logging during execution.
            SetParamAfterExecute(param);
        }

        /// <summary>
        /// Returns the open cursor reader; the caller owns it and must dispose it. Output
        /// parameters are copied back before the reader is returned.
        /// </summary>
        public IRDataReader GetDataReader(string datareadprocedure, ISavedParamCollection param)
        {
            SetParamBeforeExecute(param);
            Parameters.Add(new OracleParameter("RETURN_VALUE", OracleDbType.RefCursor, null, ParameterDirection.ReturnValue));
            CommandType = CommandType.StoredProcedure;
            CommandText = datareadprocedure;
            IRDataReader ret = ExecuteReader();
            SetParamAfterExecute(param);

            return ret;
        }

        /// <summary>
        /// Text is assigned before CommandType here, so normalisation depends on the type left by
        /// the previous use of this command.
        /// </summary>
        public Int32 ExecuteDml(String dmlstring, IDynamicPropertyCollection bindarray)
        {
            CommandText = dmlstring;
            CommandType = CommandType.Text;
            SetParamBeforeExecute(bindarray);
            return ExecuteNonQuery();
        }

        /// <summary>
        /// Runs DML text with saved parameters, honouring securityOptions in the log, and copies
        /// output values back on success.
        /// </summary>
        public Int32 ExecuteDml(String dmlstring, ISavedParamCollection bindarray, SQLSecurityOptions securityOptions)
        {
            CommandText = dmlstring;
            CommandType = CommandType.Text;
            SetParamBeforeExecute(bindarray);
            int ret = ExecuteNonQuery(securityOptions);
            SetParamAfterExecute(bindarray);
            return ret;
        }

        public Int32 ExecuteDml(String dmlstring, ISavedParamCollection bindarray)
        {
            return ExecuteDml(dmlstring, bindarray, SQLSecurityOptions.Default);
        }

        /// <summary>
        /// Type is set before text, so the SQL is normalised and scanned for CREATE TABLE before
        /// the dynamic parameters are bound.
        /// </summary>
        public IRDataReader ExecuteReader(String sql, IDynamicPropertyCollection param, CommandBehavior behavior)
        {
            CommandType = CommandType.Text;
            CommandText = sql;
            SetParamBeforeExecute(param);
            return ExecuteReader(behavior);
        }

        public IRDataReader ExecuteReader(String sql, IDynamicPropertyCollection param)
        {
            return ExecuteReader(sql, param, CommandBehavior.Default);
        }
    }
}
