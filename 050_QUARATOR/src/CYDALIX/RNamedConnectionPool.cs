using System;
using System.Collections.Generic;
using Oracle.DataAccess.Client;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;

namespace QUARATOR.CYDALIX
{
	/// <summary>
	/// Пул соединений, у которых присвоены имена к ним. Фактически он наследован от пула
	/// соединений разделяемых между потоками, но отличается методом извлечения соединений из пула
	/// (у него такой же имеется: GetConnection())
	/// </summary>
	//--------------------------------------------------------------------------
	public class RNamedConnectionPool : RSharedConnectionPool
	{
		/// <summary>
		/// Таблица имен (пулов), имеющая наборы свойств для подключения к СУБД
		/// </summary>
		private IRNamedDictionary m_NameSource;

		//--------------------------------------------------------------------------
		/// <summary>
		/// Имя подключения для текущего потока
		/// </summary>
		[ThreadStatic]
		private static string m_sThreadConnectionName = String.Empty;

		//--------------------------------------------------------------------------
		/// <summary>
		/// Создание экземпляра класса пула соединений
		/// </summary>
		/// <param name="nameSource">Таблица имен (пулов), имеющая набор свойств для подключения к СУБД</param>
		/// <param name="connProvider">Интерфейс получения информации для подключения к СУБД</param>
		/// <param name="maxConnections">Максимальное количество подключений в пуле</param>
		/// <param name="liveTimeUnusedConnection">Время жизни неиспользуемого подключения</param>
		/// <param name="protocol">Объект протоколирования. При значении Null объектом протоколирования 
		/// выступает синглтон RProtocolManager.Current</param>
		/// <param name="sqlTraceParams">Параметры протоколирования SQL. Наборы параметров,
		/// разделенные запятой в следующем порядке:<para>- 0 элемент - IsActive ("1" или "0") - признак "включен-выключен"</para>
		///														 <para>- 1 элемент - ExecutingTimeout - допустимое время выполнения SQL</para>
		///														 <para>- 2 элемент - IsProfile ("1" или "0") - код профилировщика</para>
		///														 <para>- 3 элемент - IsDebug ("1" или "0") - признак режима отладки</para>
		///														 <para>- 4 элемент - IsSessionTrace ("1" или "0") - программное включение-выключение протоколирования SQL</para></param>
		public RNamedConnectionPool( IRNamedDictionary nameSource, IRConnectionInfoProvider connProvider, int maxConnections,
			int liveTimeUnusedConnection, IProtocol protocol, string[] sqlTraceParams ) :
			base( connProvider, maxConnections, liveTimeUnusedConnection, protocol, sqlTraceParams )
		{
			// A null name source skips name checks, and connections are then created with no bound
			// object.
			m_NameSource = nameSource;
		}

		/// <summary>
		/// Создание экземпляра класса пула соединений без указания объекта протоколирования -
		/// в этом случае это будет синглтон RProtocolManager.Current
		/// </summary>
		/// <param name="connProvider">Интерфейс получения информации для подключения к СУБД</param>
		/// <param name="maxConnections">Максимальное количество подключений в пуле</param>
		/// <param name="liveTimeUnusedConnection">Время жизни неиспользуемого подключения</param>
		public RNamedConnectionPool( IRConnectionInfoProvider connProvider, int maxConnections,
			int liveTimeUnusedConnection ) :
			this( null, connProvider, maxConnections, liveTimeUnusedConnection, null, new string[] { } )
		{ }
		//--------------------------------------------------------------------------
		/// <summary>
		/// Переопределенный метод GetConnection(). Его отличие от метода родительского класса
		/// что он использует ранее установленное имя connectionName
		/// </summary>
		public override IRSaveProvider GetConnection()
		{
			// The name is per thread, so each thread must call GetConnection(string) once before
			// this overload works.
			if ( String.IsNullOrEmpty( m_sThreadConnectionName ) )
				throw new InvalidOperationException(
					"Перед вызовом метода GetConnection() необходимо вызвать метод GetConnection(string connectionName)" );

			// Reuses the thread's last name, so a second call returns the same named connection.
			return this.GetConnection( m_sThreadConnectionName );
		}

		/// <summary>
		/// Метод, возвращающий подключение из пула. Если оно в пуле есть, то выделяется оно, если его
		/// нет, то создается новое с добавлением в кэш пула
		/// </summary>
		/// <param name="connectionName">Имя запрашиваемого подключения</param>
		public IRSaveProvider GetConnection( string connectionName )
		{
			RNamedSQLConnection retConn = null;
			RNamedSQLConnection rConn = null;
			RNamedSQLConnection conn = null;
			RConnectionPoolItem cur = null;
			Object info = null;

			// Empty names are refused because an empty thread name is the "no name set" marker
			// checked above.
			if ( String.IsNullOrEmpty( connectionName ) )
				throw new ArgumentException( "Не передан параметр connectionName" );

			// Запоминаем имя нашего подключения, если есть оно получим информацию для подключения к базе данных
			m_sThreadConnectionName = connectionName;

			// The name is stored before the lookup, so an unknown name is still remembered for
			// this thread even though the call then throws.
			if ( m_NameSource != null )
			{
				//Если в словаре нет ключа с передаваемым именем бросаем исключение
				try
				{
					// The value found for the name becomes the connection's AdditionalObject and
					// is kept for the connection's lifetime.
					info = this.m_NameSource[ connectionName ];
				}
				catch ( KeyNotFoundException )
				{
					throw new RNameIsNotValidException( connectionName );
				}
			}

			lock ( Connections )
			{
				// Перебираем все соединения и ищем соединение 
				// с переданным connectionName и резервируем его
				for ( int i = 0; i < Connections.Length; i++ )
				{
					// The lookup ignores IsBusy, so every thread asking for one name gets the same
					// connection.
					if ( Connections[ i ] != null )
					{
                        // Every item in this pool is created as RNamedSQLConnection below, which
                        // the cast depends on; any other type here would make rConn null.
                        rConn = Connections[i].Connection as RNamedSQLConnection;
						if ( rConn.Name == connectionName )
						{
							Connections[ i ].IsBusy = true;
							retConn = rConn;
							Protocol.PutMessage( RProtocolMessageTypes.Debug,
								"Named Connection Pool: Выделено соединение с именем " + connectionName + " из пула" );
							break;
						}
					}
				}

				//----------------------------------------------------------------------
				// Если соединения с таким именем нет, то пытаемся создать новое соединение
				if ( retConn == null )
					for ( int i = 0; i < Connections.Length; i++ )
					{
						if ( Connections[ i ] == null )
						{
							// Unlike the shared pool, there is no fallback to an existing
							// connection; if the array is full and the name is new, the call
							// fails.
							try
							{
								// Создаем именованное соединение
								conn = new RNamedSQLConnection( this, connectionName, info );
								conn.SQLTraceChanged += new EventHandler( this.SQLTrace_Changed );
								conn.SQLTrace = this.SQLTrace;

								conn.Open();
							}
							catch ( OracleException ex )
							{
								// если исключение, то закрываем только что созданное соединение и перевыводим исключение наружу
								if ( conn != null )
									conn.InternalClose( true );
								Protocol.PutMessage( RProtocolMessageTypes.Error,
									"Named Connection Pool: Ошибка соединения с сервером базы данных" );
								Protocol.PutExceptionMessage( ex );
								throw new CYDALIXException( ex.Message, ex );
							}

							// The item is stored busy so the shared pool's first pass skips it.
							cur = new RConnectionPoolItem( conn, true );
							Connections[ i ] = cur;
							retConn = conn;

							Protocol.PutMessage( RProtocolMessageTypes.Debug,
								"Named Connection Pool: Выделено соединение с именем " + connectionName + " из пула" );
							break;
						}
					}
			}

			// Если в результате операций мы не смогли достать свободное соединение
			// или создать новое, то выбрасываем исключение
			if ( retConn == null )
			{
				// Reached when no item has this name and the array has no empty slot.
				Protocol.PutMessage( RProtocolMessageTypes.Error,
					"Named Connection Pool: Не удалось получить разделяемое соединение из пула" );
				throw new CYDALIXException( "Не удалось получить соединение с именем " + connectionName + " из пула" );
			}

			return retConn;
		}
	}
}
