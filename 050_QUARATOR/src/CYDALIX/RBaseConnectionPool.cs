/*
 * Keeps a fixed-size array of pooled connections, each wrapped in an item that counts its current
 * users, and guards every change to that array with a lock on the array itself. A subclass hands
 * connections out through GetConnection, reusing an idle slot or opening a new connection in an
 * empty one. IncrementUseCount adds a user and ReleaseConnection removes one; ReleaseConnection is
 * also where idle connections past the lifetime are closed. SQLTrace and Refresh act on a copy of
 * the filled slots taken under the lock, and Dispose closes and empties every slot.
 */
using System;
using QUARATOR.Common;
using System.Data.SqlClient;
using System.Threading;
using QUARATOR.Protocol.Core;
using QUARATOR.Core;
using System.Text;
using Oracle.DataAccess.Client;

namespace QUARATOR.CYDALIX
{
    /// <summary>
    /// Pairs one pooled connection with its user count and the time it was last given back; the
    /// count, not a separate flag, decides whether the slot is free.
    /// </summary>
    internal class RConnectionPoolItem 
    {
        // поля
		protected CYDALIXConnection    m_Connection;
		protected DateTime			m_LastTimeReleased;
		protected int				m_UseCount;

        /// <summary>
        /// The back reference set on the connection is how IncrementUseCount and ReleaseConnection
        /// find the slot from a connection alone; busy true starts the count at 1, false leaves it
        /// at 0.
        /// </summary>
        internal RConnectionPoolItem( CYDALIXConnection oraConn, Boolean busy )
		{
			m_UseCount = 0;
			Connection = oraConn;
			IsBusy = busy;
			oraConn.ConnectionPoolItem = this;
		}

		// свойства
		internal int UseCount {get {return m_UseCount;}}
		/// <summary>
		/// Setting true adds one user atomically; setting false removes one and clamps at zero, so
		/// with a count of 2 two releases free the slot and a third leaves it at 0.
		/// </summary>
		internal Boolean IsBusy
		{
			get { return m_UseCount > 0; }
			set
			{
				if (value) 
				{
					Interlocked.Increment(ref m_UseCount);
				}
				else
				{
					m_UseCount--;
					if (m_UseCount < 0) m_UseCount = 0;
				}
			}
		}
		internal DateTime LastTimeReleased
		{
			get {return m_LastTimeReleased;}
			set {m_LastTimeReleased = value;}
		}
		internal CYDALIXConnection Connection {get {return m_Connection;} set {m_Connection = value;}}

	}

	/// <summary>
	/// Base of the connection pools: holds up to maxConnections slots, creates each connection with
	/// the provider's connection string, takes connections back on release and closes those left
	/// unused longer than liveTimeUnusedConnection seconds (0 keeps them).
	/// </summary>
	public abstract class RBaseConnectionPool : IRSaveProviderPool
	{
		internal const string ConnectionPoolMessage1 = "Connection Pool: a connection is taken from the pool";

		private readonly IRConnectionInfoProvider m_ConnectionInfoProvider;
		private readonly int m_LiveTimeUnusedConnection;
		private readonly IProtocol m_Protocol;
		private readonly string[] m_SQLTraceParameters;
		/// <summary>
		/// A null entry is an empty slot; the array is also the lock object for every member here
		/// and in the subclass.
		/// </summary>
		private readonly RConnectionPoolItem[] m_Connections;
		private bool m_bSQLTrace;

		protected RBaseConnectionPool(IRConnectionInfoProvider connProvider, int maxConnections,
			int liveTimeUnusedConnection, IProtocol protocol, String[] sqlTraceParams)
		{
			if (connProvider == null)
			{
				throw new ArgumentNullException("connProvider");
			}
			m_ConnectionInfoProvider = connProvider;
			// A maxConnections of 0 gives an empty array, so every GetConnection fails; a negative
			// value makes the allocation throw OverflowException.
			m_Connections = new RConnectionPoolItem[maxConnections];
			m_LiveTimeUnusedConnection = liveTimeUnusedConnection;
			m_Protocol = protocol ?? RProtocolManager.Current;
			m_SQLTraceParameters = sqlTraceParams ?? new String[0];
		}

		internal RConnectionPoolItem[] Connections { get { return m_Connections; } }

		internal IProtocol Protocol { get { return m_Protocol; } }

		internal String[] SQLTraceParameters { get { return m_SQLTraceParameters; } }

		public IRConnectionInfoProvider ConnectionInfoProvider { get { return m_ConnectionInfoProvider; } }

		/// <summary>
		/// Часовой пояс сессии, как его сообщил сервер при первом подключении
		/// </summary>
		public string TimeZone { get; internal set; }

		public int LiveTimeUnusedConnection { get { return m_LiveTimeUnusedConnection; } }

		/// <summary>
		/// Turns the SQL trace on or off on every connection of the pool; new connections take the
		/// value when they are created.
		/// </summary>
		public bool SQLTrace
		{
			get { return m_bSQLTrace; }
			set
			{
				// The field is written before the loop, so a connection created after the copy is
				// taken still gets the new value when GetConnection builds it.
				m_bSQLTrace = value;
				foreach (RConnectionPoolItem item in GetItems())
				{
					item.Connection.SQLTrace = value;
				}
			}
		}

		public abstract IRSaveProvider GetConnection();

		public IRSaveProvider GetProvider()
		{
			return GetConnection();
		}

		public void ReleaseProvider(IRSaveProvider conn)
		{
			conn.Dispose();
		}

		/// <summary>
		/// Reopens every connection of the pool with a fresh connection string.
		/// </summary>
		public void Refresh()
		{
			// The reconnects run on the copy from GetItems, outside the pool lock, and a
			// connection added meanwhile is not reopened.
			foreach (RConnectionPoolItem item in GetItems())
			{
				item.Connection.Reconnect();
			}
		}

		/// <summary>
		/// The connection must come from this pool, since its item back reference is what gets
		/// counted.
		/// </summary>
		internal void IncrementUseCount(CYDALIXConnection connection)
		{
			lock (m_Connections)
			{
				connection.ConnectionPoolItem.IsBusy = true;
			}
		}

		/// <summary>
		/// Takes a connection back: its slot is freed, and connections that have stayed unused
		/// longer than the pool's lifetime are closed and their slots emptied.
		/// </summary>
		internal void ReleaseConnection(CYDALIXConnection connection)
		{
			lock (m_Connections)
			{
				RConnectionPoolItem released = connection.ConnectionPoolItem;
				released.IsBusy = false;
				released.LastTimeReleased = DateTime.Now;
				// A lifetime of 0 or less turns idle closing off; with 300, a free connection last
				// released 400 seconds ago is closed, one released 200 seconds ago is kept.
				if (m_LiveTimeUnusedConnection > 0)
				{
					for (int i = 0; i < m_Connections.Length; i++)
					{
						RConnectionPoolItem item = m_Connections[i];
						// The connection just released and any busy one are never closed here, so
						// only other idle slots are candidates.
						if (item != null && item != released && !item.IsBusy
							&& (DateTime.Now - item.LastTimeReleased).TotalSeconds > m_LiveTimeUnusedConnection)
						{
							// The slot is emptied before the close, so it is free for
							// GetConnection even if closing throws.
							m_Connections[i] = null;
							item.Connection.InternalClose(true);
							m_Protocol.PutMessage(RProtocolMessageTypes.Debug, "Connection Pool: an unused connection is closed");
						}
					}
				}
			}
		}

		protected void SQLTrace_Changed(object sender, EventArgs e)
		{
			// Wired to each new connection's SQLTraceChanged; a sender of another type makes this
			// cast throw.
			CYDALIXConnection connection = (CYDALIXConnection)sender;
			m_Protocol.PutMessage(RProtocolMessageTypes.Debug, "Connection Pool: SQL trace of a connection is " + (connection.SQLTrace ? "on" : "off"));
		}

		/// <summary>
		/// Пишет настройки национальной поддержки сессии
		/// </summary>
		internal static void PutGlobalizationInfoMessage(StringBuilder sb, OracleGlobalization info)
		{
			// Each setting becomes one tab-indented "Name = value" line; any heading above them is
			// left to the caller.
			sb.AppendLine("\tLanguage = " + info.Language);
			sb.AppendLine("\tTerritory = " + info.Territory);
			sb.AppendLine("\tNumericCharacters = " + info.NumericCharacters);
			sb.AppendLine("\tDateFormat = " + info.DateFormat);
			sb.AppendLine("\tCurrency = " + info.Currency);
			sb.AppendLine("\tCalendar = " + info.Calendar);
			sb.AppendLine("\tSort = " + info.Sort);
			sb.AppendLine("\tTimeZone = " + info.TimeZone);
		}

		private RConnectionPoolItem[] GetItems()
		{
			lock (m_Connections)
			{
				// Only filled slots are copied, so callers can loop over the result without
				// holding the lock.
				return Array.FindAll(m_Connections, item => item != null);
			}
		}

		public void Dispose()
		{
			// Slots are closed whether busy or not, so connections callers still hold are closed
			// too.
			lock (m_Connections)
			{
				for (int i = 0; i < m_Connections.Length; i++)
				{
					if (m_Connections[i] != null)
					{
						m_Connections[i].Connection.InternalClose(true);
						m_Connections[i] = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Gives each GetConnection caller a connection that was idle or newly opened, marked busy with
	/// a count of 1, so two such callers never get the same one at once.
	/// </summary>
	public class RExclusiveConnectionPool : RBaseConnectionPool 
	{
        // конструкторы
        public RExclusiveConnectionPool(IRConnectionInfoProvider connProvider, int maxConnections,
            int liveTimeUnusedConnection, IProtocol protocol, String[] sqlTraceParams) : 
            base(connProvider, maxConnections, liveTimeUnusedConnection, protocol, sqlTraceParams) { }

        public RExclusiveConnectionPool(IRConnectionInfoProvider connProvider, int maxConnections,
			int liveTimeUnusedConnection) : this(connProvider, maxConnections, liveTimeUnusedConnection, null, new String[0]) { }
		
		// методы 

		public override IRSaveProvider GetConnection()
		{
            CYDALIXConnection toReturn = null;
            CYDALIXConnection exclConn = null;
			RConnectionPoolItem item = null;

			int j;

            // Search and creation both run under the pool lock so two callers cannot claim the
            // same slot; the Open of a new connection therefore also holds up other callers of the
            // pool.
            lock (this.Connections) 
            {
                for (j=0; j<Connections.Length; j++) 
                {
					// First pass: reuse the first filled slot that has no users.
					if ((Connections[j]!=null) && (!Connections[j].IsBusy))
					{
						// Найдено свободное соединение в пуле
						Connections[j].IsBusy = true;
						exclConn = Connections[j].Connection;
                        Protocol.PutMessage(RProtocolMessageTypes.Trace, "Connection Pool: Выделено монопольное соединение из пула");
						break;
					}
				}
		
				// Second pass, only if no idle slot was found: open a new connection in the first
				// empty slot.
				if (exclConn == null) 
				{
					for (j=0; j<Connections.Length; j++)
					{
						if (Connections[j] == null) 
						{
							// В пуле найдено пустое место
							try 
							{
								// The connection is opened before it is stored, so a failed Open
								// leaves the slot empty for a later call.
								toReturn = new CYDALIXConnection(this);
								toReturn.SQLTraceChanged += new EventHandler(SQLTrace_Changed);
								toReturn.SQLTrace = SQLTrace;
								toReturn.Open();
								item = new RConnectionPoolItem(toReturn, true);
								Connections[j] = item;
								exclConn = toReturn;
                                Protocol.PutMessage(RProtocolMessageTypes.Trace, "Connection Pool: Выделено монопольное соединение из пула");
								break;
							} 
							catch (Oracle.DataAccess.Client.OracleException e)
							{
								// The partly built connection is closed before the error is logged
								// and rethrown as CYDALIXException, and the search stops at this
								// first failure.
								if (toReturn != null) toReturn.InternalClose(true);
                                Protocol.PutMessage(RProtocolMessageTypes.Error, "Connection Pool: Ошибка соединения с сервером базы данных");
                                Protocol.PutExceptionMessage(e);
                                throw new CYDALIXException(e.Message, e);
							}
						}
					}
				}
			}

			// Reached when every slot is filled and busy, for example maxConnections 2 with both
			// connections in use.
			if (exclConn == null)
			{
                Protocol.PutMessage(RProtocolMessageTypes.Error, "Connection Pool: Не удалось получить монопольное соединение из пула");
                throw new CYDALIXException("Не удалось получить монопольное соединение из пула");
			}

			return exclConn;
		}

		
	}
}
