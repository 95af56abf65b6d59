using System;
using System.Text;
using System.Threading;
using System.Xml;
using Oracle.DataAccess.Client;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Protocol.Core;
using QUARATOR.Core.Event.Service;
using QUARATOR.CYDALIX;
using QUARATOR.Unity.Core;

namespace QUARATOR.Activity.Event
{
	/// <summary>
	/// Класс реализующий сервис получения сообщений от базы данных через очередь
	/// </summary>
	internal class QueueActivity : RBaseActivity, IQueueActivity
	{
		/// <summary>
		/// Объект рассылающий события клиентам доступа
		/// </summary>
		private IEventManager m_EventManager;
		/// <summary>
		/// Очередь с которой работает данный объект
		/// </summary>
		private OracleAQQueue m_Queue;
		/// <summary>
		/// Переменная поставщика доступа к базе данных
		/// </summary>
		private IRSaveProvider m_Provider;
		/// <summary>
		/// Количество операторов, подписавшихся на события
		/// </summary>
		private int m_RegisterOperationEventSubscribersCount = 0;
		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public QueueActivity()
		{
			// The event manager is resolved once when the object is built and used for every
			// received message.
			m_EventManager = ServiceLocator.Instance.Resolve<IEventManager>();
		}

		#region Реализация базового класса
		/// <summary>
		/// Обработка запуска сервиса
		/// </summary>
		/// <param name="parameters">Параметры запуска</param>
		protected override void OnStarting( IActivityParameters parameters )
		{
			string QueueName = null;
			if ( parameters != null )
			{
				// The "QUEUE" parameter is optional; a missing or blank value falls back to
				// EVENTS_QUEUE.
				INamedNullableValue argQueueName = parameters[ "QUEUE" ];
				if ( argQueueName != null )
					QueueName = ( string ) argQueueName.Value.GetValue();
			}
			// The provider is held for the service's lifetime because the queue listens on its
			// connection.
			m_Provider = REnvironment.Current.SaveProviderPool.GetProvider();

			RUserConnectionInfoProvider provider = REnvironment.Current.SaveProviderPool.ConnectionInfoProvider as RUserConnectionInfoProvider;

			//Имя очереди по умолчанию
			if ( String.IsNullOrWhiteSpace( QueueName ) )
				QueueName = "EVENTS_QUEUE";
			// With a user connection, the name is qualified by the schema owner, for example
			// "OWNER.EVENTS_QUEUE".
			if ( provider != null )
				QueueName = provider.BaseCreator + "." + QueueName;

			if ( RProtocolManager.Current.DebugMode )
			{
				StringBuilder startMessage = new StringBuilder( 500 );
				startMessage.AppendLine( "Queue Service Manager: Параметры запуска" );
				startMessage.AppendLine( String.Format( "\tQueueName = {0}", QueueName ) );
				RProtocolManager.Current.PutMessage( RProtocolMessageTypes.Debug, startMessage.ToString() );
			}

			// The listener is set up only if some event type is delivered through the queue;
			// otherwise the provider is released at once.
			if ( CheckQueueListenerNeeding( m_Provider ) )
			{
				// The cast assumes the pool returns CYDALIXConnection; the queue needs its underlying
				// OracleConnection.
				CYDALIXConnection ORASvrCon = ( CYDALIXConnection ) m_Provider;
				try
				{
					m_Queue = new OracleAQQueue( QueueName, ORASvrCon.Connection );
					m_Queue.MessageAvailable += MsgReceived;
				}
				catch ( Exception ex )
				{
					// If the queue cannot be created, the error is logged and the service still
					// starts, but without a listener.
					RProtocolManager.Current.PutExceptionMessage( ex );
				}
			}
			else
			{
				ReleaseProvider();
				RProtocolManager.Current.PutMessage( RProtocolMessageTypes.Debug,
					String.Format( "Queue Service Manager: Ни один тип событий не настроен на доставку через очередь Oracle" ) );
			}
			base.OnStarting( parameters );
		}
		#endregion
		#region Реализация интерфейса IQueueActivity
		/// <summary>
		/// Вызывается при подписке оператора на события регистрации объекта
		/// </summary>
		void IQueueActivity.RegisterOperationEventSubscriber()
		{
			// Interlocked is used because subscribers change this count from other threads while
			// MsgReceived reads it.
			Interlocked.Increment( ref m_RegisterOperationEventSubscribersCount );
		}
		/// <summary>
		/// Вызывается при отписке оператора от событий регистрации объекта
		/// </summary>
		void IQueueActivity.UnRegisterOperationEventSubscriber()
		{
			Interlocked.Decrement( ref m_RegisterOperationEventSubscribersCount );
		}
		#endregion

		/// <summary>
		/// Проверяет, есть ли необходимость настраивать слушатель очереди на данном рабочем месте
		/// (нужен, если есть типы событий доставляемые через очередь)
		/// </summary>
		/// <param name="provider">Поставщик доступа к базе данных</param>
		/// <returns>True - если нужно запускать процесс слушателя</returns>
		private bool CheckQueueListenerNeeding( IRSaveProvider provider )
		{
			CheckQueueListenerNeedingService checkQueueListenerNeedingService = 
				new CheckQueueListenerNeedingService();
			checkQueueListenerNeedingService.Execute( provider );
			// Any positive result means at least one event type uses the queue.
			return checkQueueListenerNeedingService.Result > 0;

		}
		/// <summary>
		/// Освобождает ссылку на поставщик доступа к базе данных и вызывает Dispose для освобождения занятых им ресурсов базы данных
		/// </summary>
		private void ReleaseProvider()
		{
			// Exchange makes release happen once, even if termination and startup both call it.
			IRSaveProvider oldSaveProvider = System.Threading.Interlocked.Exchange( ref m_Provider, null );
			if ( oldSaveProvider != null )
				oldSaveProvider.Dispose();
		}
		/// <summary>
		/// Обработка остановки сервиса
		/// </summary>
		protected override void OnTerminating()
		{
            // Exchange lets only one caller detach and dispose the queue; the handler is removed
            // first so no notification arrives during disposal.
            OracleAQQueue oldQueue = Interlocked.Exchange(ref m_Queue, null);
            if (oldQueue != null)
			{
				try
				{
					oldQueue.MessageAvailable -= MsgReceived;
					oldQueue.Dispose();
				}
				catch ( Exception ex )
				{
					RProtocolManager.Current.PutExceptionMessage( ex );
				}
			}
			// The provider is released after the queue, because the queue uses the provider's
			// connection.
			ReleaseProvider();
			base.OnTerminating();
		}

		/// <summary>
		/// Метод, позволяющий конвертировать массив байтов в строку
		/// </summary>
		/// <param name="byteArray">Байтовый массив</param>
		/// <returns>Строка</returns>
		private static string ByteArrayToString( byte[] byteArray )
		{
			StringBuilder hex = new StringBuilder();
			for ( int i = 0; i < byteArray.Length; i++ )
			{
				// Each byte becomes uppercase hex with no padding, so 10 gives "A" and 255 gives
				// "FF"; the output cannot be split back into bytes.
				hex.Append( int.Parse( byteArray[ i ].ToString() ).ToString( "X" ) );
			}
			return hex.ToString();
		}

		/// <summary>
		/// Обработчик события поступления сообщения в очередь
		/// </summary>
		private void MsgReceived( object src, OracleAQMessageAvailableEventArgs arg )
		{
			const string loggingSource = "Queue Listener";
			bool skipMessage = false;
			bool isRealEvent = false;
			try
			{
				//  Определяет количество операторов, подписанных на события
				int registerOperationEventSubscribersCount = m_RegisterOperationEventSubscribersCount;
				//  Полученное из очереди сообщение
				Message msg = new Message();
				//  Если строка условий не пусто
				if ( !String.IsNullOrEmpty( arg.Correlation ) )
				{
					// Correlation format:
					// EventType;ObjectID;ObjectTypeID;ParentObjectID;SourceWorkstationID;realEvent.
					// A string with fewer than six parts throws here and the message is logged and
					// dropped.
					string correlation = arg.Correlation;
					// До появления realEvent correlation выглядел так: EventType + ";" + ObjectID + ";" + ObjectTypeID + ";" + ParentObjectID + ";" + SourceWorkstationID
					// после появления realEvent correlation выглядит так: EventType + ";" + ObjectID + ";" + ObjectTypeID + ";" + ParentObjectID + ";" + SourceWorkstationID + ";" + (realEvent ? "1" : "0");
					string[] correlationItems = correlation.Split( new char[] { ';' } );
					if ( correlationItems.Length > 0 )
					{
						msg.EventType = int.Parse( correlationItems[ 0 ] );
						msg.ObjectID = long.Parse( correlationItems[ 1 ] );
						msg.ObjectTypeID = long.Parse( correlationItems[ 2 ] );
						msg.ParentObjectID = long.Parse( correlationItems[ 3 ] );
						msg.SourceWorkstationID = long.Parse( correlationItems[ 4 ] );
						int realEvent = int.Parse( correlationItems[ 5 ] );
						isRealEvent = (realEvent > 0);
					}
				}

				//  Если подписанных операторов нет и идет сообщение REGISTER_OPERATION, то пропускаем это сообщение
				if ( registerOperationEventSubscribersCount <= 0 && msg.ObjectTypeID == 202 )
				{
					skipMessage = true;
				}

				if ( !skipMessage )
				{
					if ( isRealEvent )
					{
						// Real events carry their data in the payload, so the message is read by
						// ID; the correlation fields are then replaced.
						byte[] messageID = arg.MessageId[ 0 ];
						OracleAQQueue queue = this.m_Queue;
						queue.MessageType = OracleAQMessageType.Udt;
						queue.UdtTypeName = "MESSAGE_REC";
						queue.DequeueOptions.Visibility = OracleAQVisibilityMode.Immediate;
						// Browse mode reads the message without removing it from the queue.
						queue.DequeueOptions.DequeueMode = OracleAQDequeueMode.Browse;
						queue.DequeueOptions.NavigationMode = OracleAQNavigationMode.FirstMessage;
						queue.DequeueOptions.DeliveryMode = OracleAQMessageDeliveryMode.PersistentOrBuffered;
						queue.DequeueOptions.MessageId = messageID;
						queue.DequeueOptions.Wait = 1;
						OracleAQMessage oMessage = null;
						// The lock keeps two handlers from using the shared connection at the same
						// time.
						lock ( queue.Connection )
						{
							oMessage = queue.Dequeue();
						}
						msg = ( Message ) oMessage.Payload;
					}
					XmlNode xmlAdditionalInfo = null;

					if ( !String.IsNullOrWhiteSpace( msg.AddInfo ) )
					{
						XmlDocument doc = new XmlDocument();
						// With a null resolver, AddInfo XML cannot load external entities.
						doc.XmlResolver = null;
						doc.LoadXml( msg.AddInfo );
						xmlAdditionalInfo = doc.SelectSingleNode( "AddInfo" );
					}
					if ( REnvironment.Current.Protocol.DebugMode )
					{
						StringBuilder sMsg = new StringBuilder( 1000 );
						sMsg.AppendLine( String.Format( "{0}: Получено сообщение", loggingSource ) );
						sMsg.AppendLine(
							String.Format(
							"\tEventType = {0}, ObjectID = {1}, ObjectTypeID = {2}, SourceWorkstationID = {3}, AddInfo = {4}",
							( REventType ) msg.EventType, msg.ObjectID, msg.ObjectTypeID, msg.SourceWorkstationID, msg.AddInfo ) );
						REnvironment.Current.Protocol.PutDebugMessage( sMsg.ToString() );
						sMsg = null;
					}

					//Создаем событие с его параметрами и рассылаем
					IEvent newEvent = REvent.CreateEvent( this, ( REventType ) msg.EventType, msg.ObjectID, msg.ParentObjectID,
						msg.ObjectTypeID, msg.SourceWorkstationID, xmlAdditionalInfo );

					// A list that is present but empty means no restriction; the login list is
					// checked first, then the computer list.
					bool needSend = true;

					ITargetingEvent targetingEvent = newEvent as ITargetingEvent;
					if ( targetingEvent != null )
					{
						string currentLogin = REnvironment.Current.User.Login;
						if ( needSend && targetingEvent.DestinationLogins.Count > 0 && !targetingEvent.DestinationLogins.Contains( currentLogin ) )
						{
							needSend = false;
							if ( RProtocolManager.Current.DebugMode )
							{
								// xmlAdditionalInfo is dereferenced here when DebugMode is on,
								// which assumes the message had AddInfo.
								RProtocolManager.Current.PutMessage( RProtocolMessageTypes.Debug, String.Format( "Event Manager: Сообщение отброшено по условию списка пользователей-получателей\n{0}", xmlAdditionalInfo.InnerXml ) );
							}
						}
						if ( needSend && targetingEvent.DestinationComputers.Count > 0 && !targetingEvent.DestinationComputers.Contains( REnvironment.Current.ComputerName ) )
						{
							needSend = false;

							if ( RProtocolManager.Current.DebugMode )
							{
								RProtocolManager.Current.PutMessage( RProtocolMessageTypes.Debug, String.Format( "Event Manager: Сообщение отброшено по условию списка рабочих мест-получателей\n{0}", xmlAdditionalInfo.InnerXml ) );
							}
						}
					}

					if ( needSend )
					{
						// Sent asynchronously so the queue callback is not held up by subscribers.
						m_EventManager.BeginSetEvent( newEvent, null, null );
					}
				}
			}
			catch ( OracleException ex )
			{
                // Oracle error 25263 is not logged, so a message that is gone before the read is
                // dropped quietly.
                if (ex.Number != 25263)
                {
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, String.Format("{0}:", loggingSource));
                    REnvironment.Current.Protocol.PutExceptionMessage(ex);
                }
			}
			catch ( Exception ex )
			{
				REnvironment.Current.Protocol.PutMessage( RProtocolMessageTypes.Error, String.Format( "{0}:", loggingSource ) );
				REnvironment.Current.Protocol.PutExceptionMessage( ex );
			}
		}
	}
}
