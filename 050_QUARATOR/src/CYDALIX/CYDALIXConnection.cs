/*
 * Wraps one Oracle connection obtained from a connection pool and carries the transaction state
 * that data-saving services read through the save-provider interfaces. BeginTransaction waits for
 * any running transaction on the same connection, then opens an Oracle transaction and resets
 * per-transaction collections. Commit first records changed-object history and checks the error
 * collection, then commits, raises commit handlers and sends queued event messages. Rollback ends
 * the transaction and clears those queued messages. Short-lived CYDALIXCommand objects do the
 * actual SQL on this connection, and SQL tracing is reference-counted so that nested on/off
 * requests issue the server-side trace services only once each.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;
using System.Reflection;
using QUARATOR.Core;
using QUARATOR.Core.Service;
using QUARATOR.Core.Security;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;
using QUARATOR.Business.Core;
using QUARATOR.Activity.Core;
using Oracle.DataAccess.Client;
using System.Data;
using System.Data.Common;
using System.Runtime.Remoting.Messaging;
using QUARATOR.Core.Event;
using QUARATOR.Core.Event.Service;
using QUARATOR.Core.Event.Internal.Service;
using System.Threading;
using QUARATOR.SQL.Service;

namespace QUARATOR.CYDALIX
{
    /// <summary>
    /// Most mutable state is changed under SyncObject; pool, protocol and the Oracle connection are
    /// fixed by the constructor and replaced only by Reconnect and InternalClose.
    /// </summary>
    public class CYDALIXConnection : RDisposableObject, IRSaveProviderInternal
    {
        /// <summary>
        /// Header line written before each logged transaction command when the protocol is in debug
        /// mode.
        /// </summary>
        internal const string ResourceStringExecuteSQL = @"---- Execute SQL: ----";
        internal const string ResourceStringSpace = @" ";

        /// <summary>
        /// Signature used to run RaiseNeedToSavePropertyChanged asynchronously through BeginInvoke
        /// after a successful commit.
        /// </summary>
        internal delegate void RaiseNeedToSavePropertyChangedDelegate(IList<RBaseObject> savedObjects);
        /// <summary>
        /// These three objects are only identity keys into the Events handler list; each key
        /// selects one event's handler chain.
        /// </summary>
        private static readonly object EVENT_ONCOMMIT = new object();
        private static readonly object EVENT_ONROLLBACK = new object();
        private static readonly object EVENT_SQLTRACECHANGED = new object();

        public event EventHandler OnCommit
        {
            add { Events.AddHandler(EVENT_ONCOMMIT, value); }
            remove { Events.RemoveHandler(EVENT_ONCOMMIT, value); }
        }

        public event EventHandler OnRollback
        {
            add { Events.AddHandler(EVENT_ONROLLBACK, value); }
            remove { Events.RemoveHandler(EVENT_ONROLLBACK, value); }
        }

        public event EventHandler SQLTraceChanged
        {
            add        { Events.AddHandler(EVENT_SQLTRACECHANGED, value); }
            remove { Events.RemoveHandler(EVENT_SQLTRACECHANGED, value); }
        }

        /// <summary>
        /// Static, so it is shared by every connection: only the first Open in the process logs the
        /// server version and session settings and copies the time zone and decimal separator into
        /// shared settings.
        /// </summary>
        static private bool m_bLoggedServerInformation = false;

        /// <summary>
        /// Maps the provider-neutral parameter type one to one onto the ODP.NET type of the same
        /// name; any value without a case falls back to Varchar2.
        /// </summary>
        private OracleDbType ToORA(DbParameterType dbt)
        {
            OracleDbType eDB = OracleDbType.Varchar2;
            switch (dbt)
            {
                case DbParameterType.BFile:
                    eDB = OracleDbType.BFile;
                    break;
                case DbParameterType.Blob:
                    eDB = OracleDbType.Blob;
                    break;
                case DbParameterType.Byte:
                    eDB = OracleDbType.Byte;
                    break;
                case DbParameterType.Char:
                    eDB = OracleDbType.Char;
                    break;
                case DbParameterType.Clob:
                    eDB = OracleDbType.Clob;
                    break;
                case DbParameterType.Date:
                    eDB = OracleDbType.Date;
                    break;
                case DbParameterType.Decimal:
                    eDB = OracleDbType.Decimal;
                    break;
                case DbParameterType.Double:
                    eDB = OracleDbType.Double;
                    break;
                case DbParameterType.Int16:
                    eDB = OracleDbType.Int16;
                    break;
                case DbParameterType.Int32:
                    eDB = OracleDbType.Int32;
                    break;
                case DbParameterType.Int64:
                    eDB = OracleDbType.Int64;
                    break;
                case DbParameterType.IntervalDS:
                    eDB = OracleDbType.IntervalDS;
                    break;
                case DbParameterType.IntervalYM:
                    eDB = OracleDbType.IntervalYM;
                    break;
                case DbParameterType.Long:
                    eDB = OracleDbType.Long;
                    break;
                case DbParameterType.LongRaw:
                    eDB = OracleDbType.LongRaw;
                    break;
                case DbParameterType.NChar:
                    eDB = OracleDbType.NChar;
                    break;
                case DbParameterType.NClob:
                    eDB = OracleDbType.NClob;
                    break;
                case DbParameterType.NVarchar2:
                    eDB = OracleDbType.NVarchar2;
                    break;
                case DbParameterType.Raw:
                    eDB = OracleDbType.Raw;
                    break;
                case DbParameterType.RefCursor:
                    eDB = OracleDbType.RefCursor;
                    break;
                case DbParameterType.Single:
                    eDB = OracleDbType.Single;
                    break;
                case DbParameterType.TimeStamp:
                    eDB = OracleDbType.TimeStamp;
                    break;
                case DbParameterType.TimeStampLTZ:
                    eDB = OracleDbType.TimeStampLTZ;
                    break;
                case DbParameterType.TimeStampTZ:
                    eDB = OracleDbType.TimeStampTZ;
                    break;
                case DbParameterType.Varchar2:
                    eDB = OracleDbType.Varchar2;
                    break;
                case DbParameterType.XmlType:
                    eDB = OracleDbType.XmlType;
                    break;
                default:
                    eDB = OracleDbType.Varchar2;
                    break;
            }
            return eDB;
        }

        /// <summary>
        /// Builds the Oracle connection object but does not open it; Open must be called before any
        /// command or transaction is used.
        /// </summary>
        internal CYDALIXConnection(RBaseConnectionPool connectionPool)
        {
            if (connectionPool == null)
            {
                throw new ArgumentNullException(@"Не передан параметр 'connectionPool'");
            }
            m_ConnectionPool = connectionPool;
            // The connection string comes from the pool's info provider, so the pool decides which
            // database and credentials are used.
            string sConnectionString = m_ConnectionPool.ConnectionInfoProvider.GetConnectionString(m_ConnectionPool);
            m_Protocol = m_ConnectionPool.Protocol;
            m_OracleConnection = new OracleConnection(sConnectionString);
            m_OracleTransaction = null;
            m_TransactionState = CYDALIXTransactionState.NoTransaction;
            m_bSQLTrace = false;
            m_nSQLTraceCount = 0;
        }

        private OracleConnection m_OracleConnection = null;
        internal RConnectionPoolItem ConnectionPoolItem
        {
            get
            {
                return m_ConnectionPoolItem;
            }
            set
            {
                m_ConnectionPoolItem = value;
            }
        }

        /// <summary>
        /// Discards the current Oracle connection and opens a fresh one built from a newly fetched
        /// connection string.
        /// </summary>
        internal void Reconnect()
        {
            if (m_OracleConnection.State == ConnectionState.Open)
            {
                m_OracleConnection.Close();
            }
            // Transaction state is reset to NoTransaction without a rollback call, so
            // IsTransactionActive is false afterwards and a waiting BeginTransaction can proceed.
            m_OracleTransaction = null;
            m_TransactionState = CYDALIXTransactionState.NoTransaction;
            string sConnectionString = m_ConnectionPool.ConnectionInfoProvider.GetConnectionString(m_ConnectionPool);
            m_OracleConnection = new OracleConnection(sConnectionString);
            Open();
        }

        /// <summary>
        /// Opens the physical connection, logs server details once per process, notifies the info
        /// provider, then re-applies the trace flag.
        /// </summary>
        internal void Open()
        {
            m_OracleConnection.Open();

            if (!m_bLoggedServerInformation)
            {
                m_bLoggedServerInformation = true;
                Protocol.PutMessage(RProtocolMessageTypes.Information, @"ODP: Версия Oracle - " + m_OracleConnection.ServerVersion);
                using(OracleGlobalization gS = m_OracleConnection.GetSessionInfo())
                {
                    // Session time zone and numeric characters are copied into the pool and the
                    // environment; because of the static flag this happens only for the first
                    // connection opened.
                    m_ConnectionPool.TimeZone = gS.TimeZone;

                    REnvironment.Current.OracleDecimalSeparator = gS.NumericCharacters;

                    StringBuilder sbNLSOut = new StringBuilder(2000);
                    sbNLSOut.AppendLine(@"ODP: Настройки сессии с Oracle");
                    RBaseConnectionPool.PutGlobalizationInfoMessage(sbNLSOut, gS);
                    Protocol.PutMessage(RProtocolMessageTypes.Information, sbNLSOut.ToString());
                }
            }

            // The provider's OnConnect hook runs on every Open, including those made by Reconnect.
            m_ConnectionPool.ConnectionInfoProvider.OnConnect(this);

            // Self-assignment runs the SQLTrace setter so that a connection whose flag is already
            // true issues the turn-on trace service for the new session.
            SQLTrace = SQLTrace;
        }

        /// <summary>
        /// The three shorter overloads chain down to the options overload with a null script state,
        /// no warnings suppression, or a bool converted to TransactionOptions.IgnoreWarnings.
        /// </summary>
        public IRTransaction BeginTransaction()
        {
            return BeginTransaction((IScriptState)null);
        }

        public IRTransaction BeginTransaction(IScriptState scriptState)
        {
            return BeginTransaction(scriptState, false);
        }

        public IRTransaction BeginTransaction(IScriptState scriptState, bool ignoreWarnings)
        {
            return BeginTransaction(scriptState, (ignoreWarnings) ? TransactionOptions.IgnoreWarnings : TransactionOptions.None);
        }

        /// <summary>
        /// The returned value is the local tResult, which no statement here assigns, so callers
        /// receive null and must use Commit and Rollback on the connection itself.
        /// </summary>
        public IRTransaction BeginTransaction(IScriptState scriptState, TransactionOptions options)
        {
            IRTransaction tResult = null;
            
            if (Protocol.DebugMode)
            {
                StringBuilder sbSQL = new StringBuilder(100);
                sbSQL.AppendLine(ResourceStringExecuteSQL).AppendLine(@"Begin transaction").AppendLine(ResourceStringSpace);
                Protocol.PutMessage(RProtocolMessageTypes.Information, sbSQL.ToString());
                sbSQL = null;
            }

            // A transaction already open on this connection blocks a new one: a wait-transaction
            // activity is started with this connection as the PROVIDER parameter, and the loop
            // repeats until IsTransactionActive turns false.
            while (IsTransactionActive)
            {
                ActivityParameters parameters = new ActivityParameters();
                RNamedNullableValue provider = new RNamedNullableValue(@"PROVIDER", new ObjectWrapper(this));
                parameters.Add(provider);
                IActivityFactory activityFactory = RActivityFactory.Current;
                IWaitTransactionActivity activity = activityFactory.CreateActivity<IWaitTransactionActivity>();
                activity.Start(parameters);

                try
                {
                    // When the calling thread holds no lock on this instance, Monitor.Wait throws
                    // SynchronizationLockException; it is ignored and control falls through to
                    // polling the activity.
                    Monitor.Wait(this);
                }
                catch (SynchronizationLockException) { }

                // Polls in short sleeps until the activity reaches Terminated, so its Result is
                // final before being read.
                while (activity.State != ActivityState.Terminated)
                {
                    REnvironment.Current.Sleep(10);
                }

                ActivityResultStatus nStatus = activity.Result.Status;

                // Any result other than Ok means the wait was refused, and BeginTransaction throws
                // instead of starting a transaction.
                if (nStatus != ActivityResultStatus.Ok)
                {
                    throw new RGeneralException(@"Отказ пользователя от выполнения действия");
                }
            }

            // Everything tied to the previous transaction is reset before the Oracle transaction
            // starts: options, errors, history objects, call depth and commit handlers registered
            // earlier.
            lock (SyncObject)
            {
                m_Options = options;

                ResetErrorCollection();

                ResetHistoryObjects();
                CallStackLevel = 0;
                this.Events[EVENT_ONCOMMIT] = null;
                m_OracleTransaction = m_OracleConnection.BeginTransaction();
                m_TransactionState = CYDALIXTransactionState.Started;
                m_ScriptState = scriptState;
                // A fresh list per transaction; Commit and Rollback set it back to null.
                m_ValidatableAttributes = new List<Int64>();
            };

            // Queued UDP messages from earlier work are dropped so that only messages produced in
            // this transaction are sent at commit.
            ClearUDPMessages();

            // The changed-object list is cleared only for a script state that is not in rollback
            // mode; a null script state skips all changed-list bookkeeping here and in Commit.
            if (scriptState != null && !scriptState.Rollback)
            {
                RClearObjectChangedListService clearChangedList = new RClearObjectChangedListService(scriptState);
                clearChangedList.Execute(this);
            }

            return tResult;
        }

        public bool IsTransactionActive
        {
            get
            {
                // Only the Started state counts; Committed and Rollbacked both read as inactive.
                return m_TransactionState == CYDALIXTransactionState.Started;
            }
        }

        bool IRSaveProvider.IsIgnoreWarnings
        {
            get
            {
                // Outside an active transaction this is false regardless of the stored options,
                // because m_Options is not cleared when a transaction ends.
                return IsTransactionActive && BitUtility.BitGet<TransactionOptions>(m_Options, TransactionOptions.IgnoreWarnings);
            }
        }

        bool IRSaveProviderInternal.IsValidate
        {
            get
            {
                // Validation is on by default during a transaction and turned off only by the
                // NoValidate option; with no active transaction it is always false.
                return IsTransactionActive && !BitUtility.BitGet<TransactionOptions>(m_Options, TransactionOptions.NoValidate);
            }
        }

        ICollection<Int64> IRSaveProviderInternal.ValidateableAttributes
        {
            get
            {
                // Null when no transaction is running, since Commit and Rollback reset this list.
                return m_ValidatableAttributes;
            }
        }

        public void ResetCache(string cacheName)
        {
            // The named cache is reset by a service executed through this connection.
            ResetCacheByNameService service = new ResetCacheByNameService(cacheName);
            service.Execute(this);
        }

        public IScriptState ScriptState
        {
            get
            {
                // Throws rather than returning a stale value once the transaction has ended.
                if (!this.IsTransactionActive)
                {
                    throw new System.InvalidOperationException(@"Свойство ScriptState доступно только при активной транзакции");
                }
                return m_ScriptState;
            }
        }

        /// <summary>
        /// Reset to 0 by every BeginTransaction.
        /// </summary>
        public int CallStackLevel { get; set; }

        /// <summary>
        /// Set by the command that is currently running; Cancel uses it to reach that command.
        /// </summary>
        internal IRCommandProvider ExecutingCommand
        {
            get { return m_ExecutingCommand; }
            set { m_ExecutingCommand = value; }
        }

        /// <summary>
        /// Requires an open Oracle transaction and a non-blank savepoint name; otherwise an
        /// RGeneralException is thrown before anything reaches the server.
        /// </summary>
        public void RollbackToSavepoint(string savepointName)
        {
            lock (SyncObject)
            {
                if (m_OracleTransaction == null)
                {
                    throw new RGeneralException(@"Недопустимая операция: RollbackToSavepoint без вызова 'Begin Transaction'");
                }

                if (string.IsNullOrWhiteSpace(savepointName))
                {
                    throw new RGeneralException(@"Недопустимая операция: Не передано имя точки сохранения");
                }

                if (Protocol.DebugMode)
                {
                    StringBuilder sbSQL = new StringBuilder(100);
                    sbSQL.AppendLine(ResourceStringExecuteSQL).AppendLine(@"Rollback to savepoint " + savepointName).AppendLine(ResourceStringSpace);
                    Protocol.PutMessage(RProtocolMessageTypes.Information, sbSQL.ToString());
                    sbSQL = null;
                }
                m_OracleTransaction.Rollback(savepointName);
            }
        }

        /// <summary>
        /// Same preconditions as RollbackToSavepoint; the savepoint is created inside the current
        /// Oracle transaction.
        /// </summary>
        public void Savepoint(string savepointName)
        {
            lock (SyncObject)
            {
                if (m_OracleTransaction == null)
                {
                    throw new RGeneralException(@"Недопустимая операция: Savepoint без вызова 'Begin Transaction'");
                }

                if (string.IsNullOrWhiteSpace(savepointName))
                {
                    throw new RGeneralException(@"Недопустимая операция: Не передано имя точки сохранения");
                }

                if (Protocol.DebugMode)
                {
                    StringBuilder sbSQL = new StringBuilder(100);
                    sbSQL.AppendLine(ResourceStringExecuteSQL).AppendLine(@"Savepoint " + savepointName).AppendLine(ResourceStringSpace);
                    Protocol.PutMessage(RProtocolMessageTypes.Information, sbSQL.ToString());
                    sbSQL = null;
                }
                m_OracleTransaction.Save(savepointName);
            }
        }

        /// <summary>
        /// Order matters: history is written and errors are checked while the Oracle transaction is
        /// still open, so a failure here leaves it uncommitted for the caller to roll back.
        /// </summary>
        public void Commit()
        {
            lock (SyncObject)
            {
                if (m_OracleTransaction == null)
                {
                    throw new RGeneralException(@"Недопустимая операция: Commit без вызова 'Begin Transaction'");
                }

                // Each distinct object collected in HistoryObjects is added to the script's
                // changed list, then the whole list is saved in the same transaction.
                if (this.ScriptState != null && !this.ScriptState.Rollback)
                {
                    foreach (IObject historyObject in this.HistoryObjects)
                    {
                        RAddObjectToChangedListService addChangedObject = new RAddObjectToChangedListService(historyObject, this.ScriptState);
                        addChangedObject.Execute(this);
                    }

                    RSaveObjectChangedListService saveChangedList = new RSaveObjectChangedListService(this.ScriptState);
                    saveChangedList.Execute(this);
                }
                // Any entry other than a warning aborts the commit with an exception that carries
                // the whole error collection.
                if (!ErrorCollection.ContainsOnlyWarnings)
                {
                    throw new RGeneralException(ErrorCollection);
                }

                if (Protocol.DebugMode)
                {
                    StringBuilder sbSQL = new StringBuilder(100);
                    sbSQL.AppendLine(ResourceStringExecuteSQL).AppendLine(@"Start Commit").AppendLine(ResourceStringSpace);
                    Protocol.PutMessage(RProtocolMessageTypes.Information, sbSQL.ToString());
                    sbSQL = null;
                }
                m_OracleTransaction.Commit();
                m_OracleTransaction = null;
                // State becomes Committed before handlers run; if a handler throws, the resets
                // below are skipped and the state stays Committed, which Rollback accepts even
                // though no Oracle transaction is left.
                m_TransactionState = CYDALIXTransactionState.Committed;
                try
                {
                    RaiseOnCommitEvent();
                }
                catch (Exception e)
                {
                    Protocol.PutExceptionMessage(e);
                    throw;
                }
                finally
                {
                    // Handlers are removed whether or not they succeeded, so they never fire for a
                    // later transaction.
                    this.Events[EVENT_ONCOMMIT] = null;
                    this.Events[EVENT_ONROLLBACK] = null;
                }
                
                ResetErrorCollection();
                ResetHistoryObjects();
                m_ScriptState = null;
                m_TransactionState = CYDALIXTransactionState.NoTransaction;
                m_ValidatableAttributes = null;
            };

            if (Protocol.DebugMode)
            {
                StringBuilder sbSQL = new StringBuilder();
                sbSQL.AppendLine(ResourceStringExecuteSQL).AppendLine(@"Commit").AppendLine(ResourceStringSpace);
                Protocol.PutMessage(RProtocolMessageTypes.Information, sbSQL.ToString());
            }

            // Event messages go out only after the database commit; a sending failure is logged
            // but not rethrown, because the data is already committed.
            try
            {
                SendEventMessages();
            }
            catch (Exception e)
            {
                Protocol.PutExceptionMessage(e);
            }
        }

        /// <summary>
        /// Allowed either with an open Oracle transaction or right after a commit whose handlers
        /// failed; for example, after a thrown commit handler the state is Committed and
        /// m_OracleTransaction is null, so only the reset part runs.
        /// </summary>
        public void Rollback()
        {
            lock (SyncObject)
            {
                if (m_OracleTransaction == null && m_TransactionState != CYDALIXTransactionState.Committed)
                {
                    throw new RGeneralException(@"Недопустимая операция: Rollback без вызова 'Begin Transaction'");
                }

                if (Protocol.DebugMode)
                {
                    StringBuilder sbSQL = new StringBuilder();
                    sbSQL.AppendLine(ResourceStringExecuteSQL).AppendLine(@"Start Rollback").AppendLine(ResourceStringSpace);
                    Protocol.PutMessage(RProtocolMessageTypes.Information, sbSQL.ToString());
                }

                // Rollback handlers run only when there was an Oracle transaction to roll back;
                // commit and rollback handlers are cleared either way.
                if (m_OracleTransaction != null)
                {
                    m_OracleTransaction.Rollback();
                    m_OracleTransaction = null;
                    m_TransactionState = CYDALIXTransactionState.Rollbacked;
                    try
                    {
                        RaiseOnRollbackEvent();
                    }
                    finally
                    {
                        this.Events[EVENT_ONCOMMIT] = null;
                        this.Events[EVENT_ONROLLBACK] = null;
                    }
                }

                // Errors, history, script state and attribute list are cleared in both rollback
                // paths; the state is left as Rollbacked or Committed, so IsTransactionActive
                // reads false.
                ResetErrorCollection();
                ResetHistoryObjects();
                m_ScriptState = null;
                m_ValidatableAttributes = null;
            };

            if (Protocol.DebugMode)
            {
                StringBuilder sbSQL = new StringBuilder();
                sbSQL.AppendLine(ResourceStringExecuteSQL).AppendLine(@"Rollback").AppendLine(ResourceStringSpace);
                Protocol.PutMessage(RProtocolMessageTypes.Information, sbSQL.ToString());
            }

            // Messages queued during the abandoned transaction are discarded; a failure here is
            // only logged.
            try
            {
                ClearUDPMessages();
            }
            catch (Exception e)
            {
                Protocol.PutExceptionMessage(e);
            }
        }

        /// <summary>
        /// Close is Dispose, which returns the connection to the pool rather than closing the
        /// Oracle session.
        /// </summary>
        public void Close()
        {
            this.Dispose();
        }

        public void Cancel()
        {
            // Only a CYDALIXCommand can be cancelled; with no executing command or another
            // provider type nothing happens.
            CYDALIXCommand cydalixCommand = ExecutingCommand as CYDALIXCommand;
            if (cydalixCommand != null)
            {
                cydalixCommand.Cancel();
            }
        }


        /// <summary>
        /// Calls every commit handler even if earlier ones throw; the last exception seen is
        /// rethrown after all have run.
        /// </summary>
        private void RaiseOnCommitEvent()
        {
            EventHandler eventItem = (EventHandler)this.Events[EVENT_ONCOMMIT];
            if (eventItem != null)
            {
                Exception eOuterException = null;

                Delegate[] handlers = eventItem.GetInvocationList();
                List<RBaseObject> savedObjectList = new List<RBaseObject>();
                foreach(Delegate handler in handlers)
                {
                    EventHandler eh = (EventHandler)handler;
                    // Handlers whose target is an RBaseObject mark that object for the later
                    // need-to-save notification.
                    if(eh.Target is RBaseObject)
                    {
                        savedObjectList.Add((RBaseObject)eh.Target);
                    }
                    try
                    {
                        eh(this, EventArgs.Empty);
                    }
                    catch(Exception e)
                    {
                        eOuterException = e;
                        REnvironment.Current.Protocol.PutExceptionMessage(e);
                    }
                }
                // An exception from any handler stops the notification step below.
                if (eOuterException != null)
                {
                    throw eOuterException;
                }

                if(savedObjectList.Count > 0)
                {
                    // BeginInvoke runs the notifications on a thread-pool thread, so Commit does
                    // not wait for them and their exceptions never reach the caller.
                    RaiseNeedToSavePropertyChangedDelegate raiseNTSPC = new RaiseNeedToSavePropertyChangedDelegate(RaiseNeedToSavePropertyChanged);
                    raiseNTSPC.BeginInvoke(savedObjectList, null, null);
                }
            }
        }

        private void RaiseNeedToSavePropertyChanged(IList<RBaseObject> savedObjects)
        {
            // Each object is notified separately, so one failing object does not stop the rest;
            // failures are only logged.
            foreach (var item in savedObjects)
            {
                try
                {
                    item.RaiseNeedToSavePropertyChanged();
                }
                catch (Exception e)
                {
                    REnvironment.Current.Protocol.PutExceptionMessage(e);
                }
            }
        }

        /// <summary>
        /// Unlike the commit path, one throwing rollback handler stops the handlers after it, and
        /// the exception propagates to Rollback.
        /// </summary>
        private void RaiseOnRollbackEvent()
        {
            EventHandler eventItem = (EventHandler)this.Events[EVENT_ONROLLBACK];
            if (eventItem != null)
            {
                eventItem(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reference-counts trace requests: only the change from 0 to 1 issues the turn-on service
        /// and only the change from 1 to 0 issues the turn-off one. Example: true, true, false
        /// leaves the count at 1 and tracing on.
        /// </summary>
        private void SetSQLTrace(bool bSet)
        {
            bool? traceSwitchedOn = null;
            RTurnOnSQLTraceService serviceTurnOn = null;
            RTurnOffSQLTraceService serviceTurnOff = null;
            lock(SyncObject)
            {
                if(bSet)
                {
                    // A closed connection is not counted at all, so turn-on requests made before
                    // Open are applied later only through the re-assignment in Open.
                    if(((DbConnection)m_OracleConnection).State != ConnectionState.Closed)
                    {
                        if(m_nSQLTraceCount == 0)
                        {
                            string sIdentifier = string.Empty;
                            // Each pass overwrites sIdentifier, so the identifier comes from the
                            // last entry of SQLTraceParameters; with no entries it stays empty.
                            foreach (string item in m_ConnectionPool.SQLTraceParameters)
                            {
                                using (MemoryStream ms = new MemoryStream(10))
                                {
                                    // ASCII encoding turns non-ASCII characters into '?', and
                                    // every non-letter, non-digit byte then becomes '_'; for
                                    // example "app.log 1" becomes "app_log_1".
                                    using (StreamWriter sw = new StreamWriter(ms, Encoding.ASCII))
                                    {
                                        sw.Write(item);
                                        sw.Flush();
                                        byte[] array = ms.ToArray();
                                        char[] carray = new char[array.Length];
                                        array.CopyTo(carray, 0);
                                        for (int i = 0; i < carray.Length; i++)
                                        {
                                            if(!char.IsLetterOrDigit(carray[i]))
                                            {
                                                carray[i] = '_';
                                            }
                                        }

                                        sIdentifier = new string(carray);
                                    }
                                }
                            }
                            serviceTurnOn = new RTurnOnSQLTraceService(sIdentifier, 0m);
                        }
                        m_nSQLTraceCount++;
                    }
                }
                else if(m_nSQLTraceCount > 0 && ((DbConnection)m_OracleConnection).State != ConnectionState.Closed)
                {
                    m_nSQLTraceCount--;
                    if(m_nSQLTraceCount == 0)
                    {
                        serviceTurnOff = new RTurnOffSQLTraceService();
                    }
                }
            };
            // The trace services run outside the lock, after the counter has already been updated.
            if(bSet)
            {
                if(serviceTurnOn != null)
                {
                    serviceTurnOn.Execute(this);
                    traceSwitchedOn = true;
                }
            }
            else if(serviceTurnOff != null)
            {
                serviceTurnOff.Execute(this);
                traceSwitchedOn = false;
            }

            // The protocol message and SQLTraceChanged are raised only when a service actually
            // ran, not on every setter call.
            if (traceSwitchedOn != null)
            {
                if (traceSwitchedOn.Value)
                {
                    Protocol.PutMessage(RProtocolMessageTypes.Information, @"Connection: Включена SQL-трассировка");
                }
                else
                {
                    Protocol.PutMessage(RProtocolMessageTypes.Information, @"Connection: Выключена SQL-трассировка");
                }

                RaiseSQLTraceChanged();
            }
        }

        public bool SQLTrace
        {
            get
            {
                return m_bSQLTrace;
            }
            // The flag is stored even when the connection is closed and nothing is counted, so the
            // getter can report true while no trace is running on the server.
            set
            {
                m_bSQLTrace = value;
                SetSQLTrace(value);
            }
        }

        internal IProtocol Protocol
        {
            get
            {
                return (IProtocol)m_Protocol;
            }
        }

        /// <summary>
        /// The use count is kept by the pool, which receives this connection as the key.
        /// </summary>
        internal void IncrementUseCount()
        {
            m_ConnectionPool.IncrementUseCount(this);
        }

        /// <summary>
        /// Only an explicit Dispose returns the connection to the pool; the finalizer path does
        /// nothing here.
        /// </summary>
        protected override void Disposing(bool bDirectlyDispose)
        {
            if (bDirectlyDispose)
            {
                m_ConnectionPool.ReleaseConnection(this);
            }
        }

        /// <summary>
        /// Final teardown: handler lists are disposed, the pool reference is dropped and the Oracle
        /// transaction and connection are disposed.
        /// </summary>
        internal void InternalClose(bool closeOnly)
        {
            // With closeOnly, the counter is forced to 1 so the following SQLTrace = false reaches
            // zero and issues the turn-off service even when nested requests had raised it higher.
            if(SQLTrace)
            {
                if(closeOnly)
                {
                    m_nSQLTraceCount = 1;
                    SQLTrace = false;
                }
            }

            this.Events.Dispose();
            m_ConnectionPool = null;
            m_TransactionState = CYDALIXTransactionState.NoTransaction;
            // Interlocked.Exchange takes each object and nulls the field in one step, so each one
            // is disposed once even if InternalClose is entered twice.
            OracleTransaction tempOracleTransaction = Interlocked.Exchange(ref m_OracleTransaction, null);
            if (tempOracleTransaction != null)
            {
                tempOracleTransaction.Dispose();
            }
            OracleConnection tempOracleConnection = Interlocked.Exchange(ref m_OracleConnection, null);
            if (tempOracleConnection != null)
            {
                if(closeOnly)
                {
                    tempOracleConnection.Dispose();
                    return;
                }
                tempOracleConnection.Dispose();
            }
        }

        /// <summary>
        /// Read from the live Oracle connection, so it needs the connection to be open and not yet
        /// torn down.
        /// </summary>
        public string ServerVersion
        {
            get
            {
                return m_OracleConnection.ServerVersion;
            }
        }

        public string ConnectionString
        {
            get
            {
                return m_OracleConnection.ConnectionString;
            }
        }

        public OracleConnection Connection
        {
            get
            {
                return m_OracleConnection;
            }
        }

        internal IRConnectionInfoProvider Provider
        {
            get
            {
                return m_ConnectionPool.ConnectionInfoProvider;
            }
        }

        private void RaiseSQLTraceChanged()
        {
            EventHandler eventItem = (EventHandler)this.Events[EVENT_SQLTRACECHANGED];
            if (eventItem != null)
            {
                eventItem(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads the queued messages through a service, then sends UDP and operation messages
        /// asynchronously through the event manager and JMS messages synchronously through another
        /// service.
        /// </summary>
        private void SendEventMessages()
        {
            GetUDPMessageListService serviceUDP = new GetUDPMessageListService();
            serviceUDP.Execute((IRSaveProvider)this);

            // Each channel is used only when its count is positive, so an empty queue sends
            // nothing.
            if (serviceUDP.UDPCount > 0)
            {
                REnvironment.Current.EventManager.BeginSendMessage(serviceUDP.UDPXML, EndSendMessage, null);
            }

            if (serviceUDP.OperationsXMLCount > 0)
            {
                REnvironment.Current.EventManager.BeginSendOperationMessage(serviceUDP.OperationsXML, EndSendMessage, null);
            }

            if (serviceUDP.JMSCount > 0)
            {
                RSendJMSMessagesService serviceJMS = new RSendJMSMessagesService(serviceUDP.JMSXML);
                serviceJMS.Execute((IRSaveProvider)this);
            }
        }

        /// <summary>
        /// Completion callback for both asynchronous sends; it recovers the delegate from the
        /// AsyncResult, calls EndInvoke to observe the outcome and logs any exception instead of
        /// letting it escape on a pool thread.
        /// </summary>
        private void EndSendMessage(IAsyncResult ar)
        {
            try
            {
                AsyncResult result = ar as AsyncResult;
                SendMessageHandler sender = (SendMessageHandler)result.AsyncDelegate;
                sender.EndInvoke(ar);
            }
            catch(Exception e)
            {
                REnvironment.Current.Protocol.PutExceptionMessage(e);
            }
        }

        private void ClearUDPMessages()
        {
            RClearUDPMessagesService service = new RClearUDPMessagesService();
            service.Execute((IRSaveProvider)this);
        }

        

        /// <summary>
        /// Each helper below opens a short-lived CYDALIXCommand on this connection and disposes it
        /// before returning. The returned reader or table must not rely on that command still being
        /// alive.
        /// </summary>
        public IDynamicPropertyCollection GetObject(string datareadprocedure, ISavedParamCollection param)
        {
            // Returns null when the command's GetObject returns null.
            IDynamicPropertyCollection tResult = null;
            using (CYDALIXCommand cydalixCommand = new CYDALIXCommand(this))
            {
                tResult = cydalixCommand.GetObject(datareadprocedure, param);
            }
            return tResult;
        }

        public DataTable GetCollection(string datareadprocedure, ISavedParamCollection param)
        {
            // The empty table is replaced by the command's result, so the caller receives whatever
            // GetCollection returns.
            DataTable tResult = new DataTable();

            using (CYDALIXCommand cydalixCommand = new CYDALIXCommand(this))
            {
                tResult = cydalixCommand.GetCollection(datareadprocedure, param);
            }
            return tResult;
        }

        /// <summary>
        /// Overload without security options uses SQLSecurityOptions.None.
        /// </summary>
        public void Service(string namedservice, ISavedParamCollection param)
        {
            Service(namedservice, param, SQLSecurityOptions.None);
        }

        public void Service(string namedservice, ISavedParamCollection param, SQLSecurityOptions securityOptions)
        {
            using (CYDALIXCommand cydalixCommand = new CYDALIXCommand(this))
            {
                cydalixCommand.Service(namedservice, param, securityOptions);
            }
        }

        /// <summary>
        /// Unlike the helpers, the command returned here is not disposed; the caller owns it.
        /// </summary>
        public IRCommandProvider GetCommand()
        {
            return new CYDALIXCommand(this);
        }

        /// <summary>
        /// Runs the given SQL text directly and returns the result as a table.
        /// </summary>
        public DataTable ExecuteAndGetTable(string sql)
        {
            DataTable tResult = null;
            using (CYDALIXCommand cydalixCommand = new CYDALIXCommand(sql, this))
            {
                tResult = cydalixCommand.ExecuteAndGetTable();
            }
            return tResult;
        }

        public IRDataReader GetDataReader(string datareadprocedure, ISavedParamCollection param)
        {
            IRDataReader tResult = null;

            using (CYDALIXCommand cydalixCommand = new CYDALIXCommand(this))
            {
                tResult = cydalixCommand.GetDataReader(datareadprocedure, param);
            }

            return tResult;
        }

        public int ExecuteDml(string dmlstring, IDynamicPropertyCollection bindarray)
        {
            // Holds -1 only until the command returns its count.
            int iResult = -1;

            using (CYDALIXCommand cydalixCommand = new CYDALIXCommand(this))
            {
                iResult = cydalixCommand.ExecuteDml(dmlstring, bindarray);
            }

            return iResult;
        }

        public int ExecuteDml(string dmlstring, ISavedParamCollection bindarray, SQLSecurityOptions securityOptions)
        {
            int iResult = -1;

            using (CYDALIXCommand cydalixCommand = new CYDALIXCommand(this))
            {
                iResult = cydalixCommand.ExecuteDml(dmlstring, bindarray, securityOptions);
            }

            return iResult;
        }

        /// <summary>
        /// Same as the overload with security options, using SQLSecurityOptions.None.
        /// </summary>
        public int ExecuteDml(string dmlstring, ISavedParamCollection bindarray)
        {
            return ExecuteDml(dmlstring, bindarray, SQLSecurityOptions.None);
        }

        /// <summary>
        /// Uses CommandBehavior.Default.
        /// </summary>
        public IRDataReader ExecuteReader(string sql, IDynamicPropertyCollection param)
        {
            return ExecuteReader(sql, param, CommandBehavior.Default);
        }

        public IRDataReader ExecuteReader(string sql, IDynamicPropertyCollection param, CommandBehavior behavior)
        {
            IRDataReader tResult = null;

            using (CYDALIXCommand cydalixCommand = new CYDALIXCommand(this))
            {
                tResult = cydalixCommand.ExecuteReader(sql, param, behavior);
            }

            return tResult;
        }

        /// <summary>
        /// Setting the field to null is enough, because the ErrorCollection getter creates a fresh
        /// empty collection on the next read.
        /// </summary>
        private void ResetErrorCollection()
        {
            m_ErrorCollection = null;
        }

        public IErrorCollection ErrorCollection
        {
            get
            {
                // Created lazily, so a transaction without errors never allocates one; after a
                // reset the next read returns an empty collection.
                if(m_ErrorCollection == null)
                {
                    m_ErrorCollection = new RErrorCollection();
                }
                return m_ErrorCollection;
            }
        }

        private void ResetHistoryObjects()
        {
            m_HistoryObjects = null;
        }

        /// <summary>
        /// Backed by a HashSet, so adding the same object twice keeps one entry and Commit writes
        /// it to the changed list once.
        /// </summary>
        public ICollection<IObject> HistoryObjects
        {
            get
            {
                if(m_HistoryObjects == null)
                {
                    m_HistoryObjects = new HashSet<IObject>();
                }
                return m_HistoryObjects;
            }
        }

        /// <summary>
        /// Reports two components: the data provider, versioned by its assembly, and the database
        /// server, versioned by the live connection; each minimal version is set equal to its
        /// current version and the status is always Ok.
        /// </summary>
        public List<ISystemComponent> Components
        {
            get
            {
                List<ISystemComponent> tResult = new List<ISystemComponent>();

                Type t = typeof(OracleGlobalization);
                Assembly assembly = t.Assembly;
                AssemblyName assemblyName = assembly.GetName();

                ODPComponent component = new ODPComponent();
                component.Name = @"Oracle Data Provider for .NET";
                component.Status = SystemComponentStatus.Ok;
                component.Version = assemblyName.Version.ToString();
                component.MinimalVersion = component.Version;
                component.Comment = component.Name;
                tResult.Add(component);

                component = new ODPComponent();
                component.Name = @"Oracle SQL Server";
                component.Status = SystemComponentStatus.Ok;
                component.Version = m_OracleConnection.ServerVersion;
                component.MinimalVersion = component.Version;
                component.Comment = component.Name;
                tResult.Add(component);

                return tResult;
            }
        }

        /// <summary>
        /// Non-null only between BeginTransaction and the end of Commit or Rollback; every
        /// savepoint and commit check tests this field.
        /// </summary>
        private OracleTransaction m_OracleTransaction = null;
        /// <summary>
        /// Moves NoTransaction, Started, then Committed or Rollbacked; only Started makes
        /// IsTransactionActive true.
        /// </summary>
        private CYDALIXTransactionState m_TransactionState = CYDALIXTransactionState.NoTransaction;
        private RBaseConnectionPool m_ConnectionPool = null;
        /// <summary>
        /// Bit flags set by BeginTransaction and read through IsIgnoreWarnings and IsValidate.
        /// </summary>
        private TransactionOptions m_Options;

        private RConnectionPoolItem m_ConnectionPoolItem = null;
        private bool m_bSQLTrace = false;
        /// <summary>
        /// Number of outstanding trace-on requests counted while the connection was open; see
        /// SetSQLTrace.
        /// </summary>
        private int m_nSQLTraceCount = 0;

        /// <summary>
        /// Null until first read through HistoryObjects, and reset to null by BeginTransaction,
        /// Commit and Rollback.
        /// </summary>
        private HashSet<IObject> m_HistoryObjects = null;

        private IRCommandProvider m_ExecutingCommand = null;

        private IScriptState m_ScriptState = null;

        private IProtocol m_Protocol = null;

        private ICollection<long> m_ValidatableAttributes = null;

        private IErrorCollection m_ErrorCollection = null;

        /// <summary>
        /// Transaction wrapper that commits or rolls back its Oracle transaction once; later calls
        /// do nothing once it has left the Started state.
        /// </summary>
        private class RTransaction : RDisposableObject, IRTransaction
        {
            private CYDALIXConnection m_Connection;
            private OracleTransaction m_OracleTransaction;
            private CYDALIXTransactionState m_State = CYDALIXTransactionState.Started;

            public RTransaction(CYDALIXConnection connection, OracleTransaction oracleTransaction)
            {
                m_Connection = connection;
                m_OracleTransaction = oracleTransaction;
                // Starts as Started, so the first Commit or Rollback call acts on the Oracle
                // transaction.
                m_State = CYDALIXTransactionState.Started;
            }

            public void Commit()
            {
                // A second Commit, or a Commit after Rollback, does nothing because the state has
                // left Started.
                if (m_State == CYDALIXTransactionState.Started)
                {
                    m_OracleTransaction.Commit();
                    m_OracleTransaction = null;
                    m_State = CYDALIXTransactionState.Committed;
                }
            }

            public void Rollback()
            {
                if (m_State == CYDALIXTransactionState.Started)
                {
                    m_OracleTransaction.Rollback();
                    m_OracleTransaction = null;
                    m_State = CYDALIXTransactionState.Rollbacked;
                }
            }

            /// <summary>
            /// Disposing rolls back only a transaction that was neither committed nor rolled back,
            /// so disposal after Commit leaves committed work intact.
            /// </summary>
            protected override void Disposing(bool bDirectlyDispose)
            {
                Rollback();
                base.Disposing(bDirectlyDispose);
            }
        }

    }
}
