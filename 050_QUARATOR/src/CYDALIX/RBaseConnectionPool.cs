using System;
using QUARATOR.Common;
using System.Data.SqlClient;
using System.Threading;
using QUARATOR.Protocol.Core;
using QUARATOR.Core;

namespace QUARATOR.CYDALIX
{
    /// <summary>
    /// Pool slot that wraps one connection. m_UseCount greater than zero means the slot is taken.
    /// </summary>
    internal class RConnectionPoolItem 
    {
        // поля
		protected CYDALIXConnection    m_Connection;
		protected DateTime			m_LastTimeReleased;
		protected int				m_UseCount;

        internal RConnectionPoolItem( CYDALIXConnection oraConn, Boolean busy )
		{
			m_UseCount = 0;
			Connection = oraConn;
			IsBusy = busy;
			// The connection holds a back-reference to its slot so that it can be marked released
			// later.
			oraConn.ConnectionPoolItem = this;
		}

		// свойства
		internal int UseCount {get {return m_UseCount;}}
		internal Boolean IsBusy
		{
			get { return m_UseCount > 0; }
			set
			{
				if (value) 
				{
					// The increment is atomic, but the decrement below is not. Both are safe only
					// while callers hold the pool lock.
					Interlocked.Increment(ref m_UseCount);
				}
				else
				{
					m_UseCount--;
					// The count is clamped at zero, so an extra release cannot make the slot look
					// busier than free.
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
	/// Pool that gives each caller a connection of its own. A busy slot is never shared, and a free
	/// one is reused before a new connection is opened.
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

            // Searching and marking a slot busy happen under one lock, so two callers cannot claim
            // the same slot. A new connection is also opened while the lock is held, which blocks
            // other callers for that time.
            lock (this.Connections) 
            {
                for (j=0; j<Connections.Length; j++) 
                {
					if ((Connections[j]!=null) && (!Connections[j].IsBusy))
					{
						// Найдено свободное соединение в пуле
						Connections[j].IsBusy = true;
						exclConn = Connections[j].Connection;
                        Protocol.PutMessage(RProtocolMessageTypes.Trace, "Connection Pool: Выделено монопольное соединение из пула");
						break;
					}
				}
		
				if (exclConn == null) 
				{
					for (j=0; j<Connections.Length; j++)
					{
						if (Connections[j] == null) 
						{
							// В пуле найдено пустое место
							try 
							{
								// The connection is opened before it is placed in the array. If
								// Open fails, the slot stays null and can be filled on a later
								// call.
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
								if (toReturn != null) toReturn.InternalClose(true);
                                Protocol.PutMessage(RProtocolMessageTypes.Error, "Connection Pool: Ошибка соединения с сервером базы данных");
                                Protocol.PutExceptionMessage(e);
                                // Only OracleException is caught here. Other exceptions leave the
                                // connection without InternalClose being called.
                                throw new CYDALIXException(e.Message, e);
							}
						}
					}
				}
			}

			// Every slot is filled and busy. The pool never grows past maxConnections and does not
			// wait for a slot to free up.
			if (exclConn == null)
			{
                Protocol.PutMessage(RProtocolMessageTypes.Error, "Connection Pool: Не удалось получить монопольное соединение из пула");
                throw new CYDALIXException("Не удалось получить монопольное соединение из пула");
			}

			return exclConn;
		}

		
	}
}
