using System;
using System.Text;
using Oracle.DataAccess.Client;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;

namespace QUARATOR.CYDALIX
{
	/// <summary>
	/// Пул соединений разделяемых между потоками.
	/// Т.е. одно соединение (IRSaveProvider), созданное для конкретного потока может
	/// быть использовано в другом потоке.
	/// </summary>
	public class RSharedConnectionPool : RBaseConnectionPool
	{
		//--------------------------------------------------------------------------
		/// <summary>
		/// Создание экземпляра класса пула соединений не связанного с переданными именами
		/// </summary>
		/// <param name="connProvider">Интерфейс получения информации для подключения к СУБД</param>
		/// <param name="maxConnections">Максимальное количество подключений в пуле</param>
		/// <param name="liveTimeUnusedConnection">Время жизни неиспользуемого подключения</param>
		public RSharedConnectionPool( IRConnectionInfoProvider connProvider, int maxConnections, int liveTimeUnusedConnection ) :
			this( connProvider, maxConnections, liveTimeUnusedConnection, null, new string[] { } )
		{ }

		/// <summary>
		/// Создание экземпляра класса пула соединений не связанного с переданными именами
		/// </summary>
		/// <param name="connProvider">Интерфейс получения подключения к СУБД</param>
		/// <param name="maxConnections">Максимальное количество подключений в пуле</param>
		/// <param name="liveTimeUnusedConnection">Время жизни неиспользуемого подключения</param>
		/// <param name="protocol">Объект протоколирования.<para>Если параметр имеет значение</para>Null, 
		/// то объект протоколирования связанный с синглтоном RProtocolManager.Current</param>
		/// <param name="sqlTraceParams">Параметры протоколирования SQL. Наборы параметров,
		/// разделенные запятой в следующем порядке:<para>- 0 элемент - IsActive ("1" или "0") - признак "включен-выключен"</para>
		///														 <para>- 1 элемент - ExecutingTimeout - допустимое время выполнения SQL</para>
		///														 <para>- 2 элемент - IsProfile ("1" или "0") - код профилировщика</para>
		///														 <para>- 3 элемент - IsDebug ("1" или "0") - признак режима отладки</para>
		///														 <para>- 4 элемент - IsSessionTrace ("1" или "0") - программное включение-выключение протоколирования SQL</para></param>
		public RSharedConnectionPool( IRConnectionInfoProvider connProvider, int maxConnections, int liveTimeUnusedConnection, IProtocol protocol, params string[] sqlTraceParams ) :
			base( connProvider, maxConnections, liveTimeUnusedConnection, protocol, sqlTraceParams )
		{ }
		//--------------------------------------------------------------------------
		/// <summary>
		/// Метод, возвращающий подключение из пула. Если оно в пуле есть, то выделяется оно, если его
		/// нет, то создается новое с добавлением в кэш пула
		/// </summary>
		public override IRSaveProvider GetConnection()
		{
			// Only the new-connection branch sets conn, and it is closed on an Oracle failure so a
			// half-opened connection never takes a pool slot.
			CYDALIXConnection conn = null;
			CYDALIXConnection retConn = null;
			RConnectionPoolItem cur = null;
			StringBuilder message = new StringBuilder( 100 );

			try
			{
				// Holding the lock over all three passes keeps two threads from taking the same
				// free item or filling the same empty slot.
				lock ( Connections )
				{
					// Перебираем все элементы и ищем свободное соединение. Если
					// свободное соединение найдено, то выходим из цикла
					foreach ( RConnectionPoolItem item in Connections )
						if ( item != null && !item.IsBusy )
						{
							// The item is marked busy under the lock before the loop breaks, so a
							// second caller cannot pick it in the first pass.
							item.IsBusy = true;
							retConn = item.Connection;
							message.Append( ConnectionPoolMessage1 );
							break;
						}

					// Если мы нашли свободное, то это здесь ничего не будет происходить
					if ( retConn == null )
						for ( int i = 0; i < Connections.Length; i++ )
						{
							// Если встретили пустую ячейку, то добавляем к ней соединение 
							if ( Connections[ i ] == null )
							{
								try
								{
									//Создаем соединение
									conn = new CYDALIXConnection( this );
									// The handler is attached before SQLTrace is set, so the
									// connection's first trace setting already reaches the pool.
									conn.SQLTraceChanged += new EventHandler( this.SQLTrace_Changed );
									conn.SQLTrace = this.SQLTrace;

									//Открываем созданное соединение
									conn.Open();
								}
								catch ( OracleException ex )
								{
									// если исключение, то закрываем только что созданное соединение и перевыводим исключение наружу
									if ( conn != null )
										conn.InternalClose( true );
									Protocol.PutMessage( RProtocolMessageTypes.Error, "Connection Pool: Ошибка соединения с сервером базы данных" );
									Protocol.PutExceptionMessage( ex );
									throw new CYDALIXException( ex.Message, ex );
								}

								// The new item starts busy, so a connection just opened for this
								// caller is not handed to another thread by the first pass.
								cur = new RConnectionPoolItem( conn, true );
								Connections[ i ] = cur;
								retConn = conn;

								message.Append( ConnectionPoolMessage1 );

								break;
							}
						}

					// Если мы не добавили новое, то выделяем первое из пула
					if ( retConn == null )
						for ( int i = 0; i < Connections.Length; i++ )
						{
							// Third pass: the pool is full and every item is busy, so the first
							// existing connection is shared even though it is in use. This is what
							// makes the pool shared between threads.
							if ( Connections[ i ] != null )
							{
								Connections[ i ].IsBusy = true;
								retConn = Connections[ i ].Connection;

								message.Append( ConnectionPoolMessage1 );
								break;
							}
						}
				}
			}
			catch ( Exception )
			{
				// Any failure inside the lock, including the wrapped Oracle error, is logged at
				// debug level here and rethrown unchanged.
				REnvironment.Current.Protocol.PutDebugMessage( "Попытка доступа к удаленному соединению" );
				throw;
			}

			// Если в результате операций мы не смогли достать свободное соединение
			// или создать новое, то выбрасываем исключение
			if ( retConn == null )
			{
				// Reached only when the array has no items and no empty slots, for example a
				// zero-length array.
				string exceptionMessage = "Не удалось получить разделяемое соединение из пула";
				Protocol.PutMessage( RProtocolMessageTypes.Error, "Connection Pool: " + exceptionMessage );
				throw new CYDALIXException( exceptionMessage );
			}

			// Отображаем информацию о действии с пулом
			if ( message.Length > 0 )
				this.Protocol.PutMessage( RProtocolMessageTypes.Debug, message.ToString() );
			// Returned connections may still be busy for another thread; callers must allow for
			// that.
			message = null;

			return retConn;
		}
	}
}
