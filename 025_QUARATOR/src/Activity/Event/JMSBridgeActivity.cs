/*
 * Runs a long-lived JMS listener that feeds broker messages into the event manager. Process builds
 * a JMSReceiverSession and retries every RetryConnectionPeriodSeconds until the broker accepts. It
 * then loops on ReceiveMessage and passes each non-blank message to
 * RBaseEventManager.DispatchSingleMessage. The typed JMSBridge exceptions steer the loop: a
 * timeout means "keep waiting", a closed server means dispose and reconnect, and any other error
 * is logged and skipped. The loop has no normal exit, so the method stays inside it until an
 * exception escapes. The finally block then disposes whatever session is current.
 */
using System;
using System.Text;
using System.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Configuration.Core;
using QUARATOR.Common;
using QUARATOR.Core.Event;
using QUARATOR.Core.Event.JMSBridge;
using QUARATOR.Unity.Core;

namespace QUARATOR.Activity.Event
{
    internal class JMSBridgeActivity : RLongActionActivity
    {
        /// <summary>
        /// Delay between connection attempts, shared by the initial connect loop and the reconnect
        /// loop after the server closes. It is multiplied by 1000 for Thread.Sleep, so 30 gives
        /// 30000 ms pauses.
        /// </summary>
        private static int RetryConnectionPeriodSeconds = 30;

        public JMSBridgeActivity()
            : base()
        {
        }

        protected override void Process(IActivityParameters parameters)
        {
            // These settings apply to whichever thread calls Process. Once connected, Process
            // never returns normally, so they stay in force for the whole receive loop.
            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
            Thread.CurrentThread.Name = "JMS Listener";

            // HOST and PORT select the broker, QUEUE becomes the destination name and TOPIC is
            // passed as the destination type. PORT goes through Convert.ToInt32, so a boxed number
            // or a numeric string both work.
            string host = (string)parameters["HOST"].Value.GetValue();
            int port = Convert.ToInt32(parameters["PORT"].Value.GetValue());
            string queueType = (string)parameters["TOPIC"].Value.GetValue();
            string queueName = (string)parameters["QUEUE"].Value.GetValue();
            string strBaseCreator = (string)parameters["BASE_CREATOR"].Value.GetValue();
            string strLogin = (string)parameters["LOGIN"].Value.GetValue();

            // Empty selector handed to every session created below; JMSSession forwards it to the
            // native SetConsumer call.
            string strMessageSelector = String.Empty;

            var protocol = QUARATOR.Protocol.Core.RProtocolManager.Current;
            if (protocol.DebugMode)
            {
                var sb = new StringBuilder(500);
                sb.AppendLine("Message Service Manager: Параметры запуска");
                sb.AppendLine(String.Format("\tHost = {0}", host));
                sb.AppendLine(String.Format("\tJMSPort = {0}", port));
                sb.AppendLine(String.Format("\tQueueType = {0}", queueType));
                sb.AppendLine(String.Format("\tQueueName = {0}", queueName));
                protocol.PutMessage(
                    QUARATOR.Protocol.Core.RProtocolMessageTypes.TechInformation,
                    sb.ToString());
                sb = null;
            }
            // получаем обработчик событий (не должен быть null)
            var eventManager = ServiceLocator.Instance.Resolve<IEventManager>();

            // Both checks must pass to connect. For example, port 0 or a host made only of spaces
            // skips all connection work and goes straight to the final error message.
            bool bConnectionParamsIsPresent = true;
            if (String.IsNullOrWhiteSpace(host))
                bConnectionParamsIsPresent = false;
            if (port <= 0)
                bConnectionParamsIsPresent = false;
            if (bConnectionParamsIsPresent)
            {
                JMSReceiverSession session = null;
                // There is no attempt limit: any exception from the constructor is logged,
                // followed by a pause, and the loop tries again.
                while (session == null)
                {
                    try
                    {
                        session = new JMSReceiverSession(host, port, queueName, queueType, strMessageSelector);
                    }
                    catch (JMSBridgeCouldNotConnectException)
                    {
                        // Касается только начала работы - при запуске происходит ожидание установления соединения
                        REnvironment.Current.Protocol.PutMessage(
                            QUARATOR.Protocol.Core.RProtocolMessageTypes.TechInformation,
                            String.Format("Message Service Manager: Ошибка при установлении соединения. Ожидание {0} сек. перед следующей попыткой", RetryConnectionPeriodSeconds));
                        // The CouldNotConnect type comes from native code 1900 and is logged as
                        // information rather than as an error, since waiting for the broker at
                        // startup is expected.
                        Thread.Sleep(RetryConnectionPeriodSeconds * 1000);
                        continue;
                    }
                    catch (Exception e)
                    {
                        REnvironment.Current.Protocol.PutMessage(
                            QUARATOR.Protocol.Core.RProtocolMessageTypes.TechError,
                            String.Format("Message Service Manager: Ошибка при установлении соединения."));
                        REnvironment.Current.Protocol.PutExceptionMessage(e);

                        Thread.Sleep(RetryConnectionPeriodSeconds * 1000);
                        continue;
                    }
                }
                try
                {
                    REnvironment.Current.Protocol.PutMessage(
                        QUARATOR.Protocol.Core.RProtocolMessageTypes.TechInformation,
                        "Message Service Manager: Успешно запущен");

                    // ожидание сообщений
                    while (true)
                    {
                        try
                        {
                            // Waits up to 32000 in JMSBridge's timeout units. When nothing
                            // arrives, ReceiveMessage throws JMSBridgeTimeoutException (native
                            // code 2103) instead of returning, and the catch below turns that into
                            // another wait.
                            string strMessage = session.ReceiveMessage(32000);
                            if (REnvironment.Current.Protocol.DebugMode)
                            {
                                var sb = new StringBuilder(2000);
                                sb.AppendLine("Message Service Manager: Получено сообщение");
                                sb.AppendLine(String.Format("\t{0}", strMessage));
                                REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.TechInformation, sb.ToString());
                                sb = null;
                            }
                            // Blank messages are dropped. Only non-blank ones reach
                            // DispatchSingleMessage, through a cast to the RBaseEventManager base
                            // type.
                            if (!String.IsNullOrWhiteSpace(strMessage) && eventManager != null)
                            {
                                (eventManager as RBaseEventManager).DispatchSingleMessage(strMessage, false);
                            }
                        }
                        catch (JMSBridgeWasClosedException)
                        {
                            // если broker/сервер был остановлен
                            try
                            {
                                // Errors from Dispose are ignored because the old session is
                                // abandoned either way. Setting it to null in the finally is what
                                // lets the reconnect loop below start.
                                session.Dispose();
                            }
                            catch
                            { }
                            finally
                            {
                                session = null;
                            }
                            // Из-за того, что активность может работать частично только, ее статус
                            // не будет RStatus.Error... хотя пользователь может не догадаться посмотреть в лог
                            REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.TechInformation,
                                "Message Service Manager: Сервер JMS остановлен. Периодически будет происходить попытка восстановить соединение");
                            // периодически в цикле пытаемся восстановить соединение
                            while (session == null)
                            {
                                try
                                {
                                    // This loop runs inside the catch block, so no messages are
                                    // received until a new session is built. On success, the loop
                                    // logs, breaks, and the outer receive loop carries on with the
                                    // new session.
                                    session = new JMSReceiverSession(host, port, queueName, queueType, strMessageSelector);
                                    REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.TechInformation,
                                        "Message Service Manager: Успешно запущен");
                                    break;
                                }
                                catch (JMSBridgeCouldNotConnectException)
                                {
                                    // пользователю нужно отметить, что брокер не доступен
                                    REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.TechInformation,
                                        String.Format("Message Service Manager: Ошибка при восстановлении соединения. Ожидание {0} сек. перед следующей попыткой", RetryConnectionPeriodSeconds));
                                    Thread.Sleep(RetryConnectionPeriodSeconds * 1000);
                                    continue;
                                }
                            }
                        }
                        catch (JMSBridgeTimeoutException)
                        {
                            // это штатная ситуация, "ждем-с" до тех пор, пока активность не будет остановлена внешними средствами
                            continue;
                        }
                        catch (Exception e)
                        {
                            // The session is kept after such failures, and the next iteration
                            // simply calls ReceiveMessage again.
                            REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.TechError,
                                "Message Service Manager: Ошибка при получении сообщения");
                            REnvironment.Current.Protocol.PutExceptionMessage(e);
                        }
                    }
                }
                finally
                {
                    // Runs only when an exception escapes the receive loop. A session set to null
                    // during a failed reconnect is skipped here.
                    if (session != null) session.Dispose();
                }
            }
            // Reached only when the connection parameters are missing, because the receive loop
            // above has no path that ends it normally.
            REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.TechError,
                "Message Service Manager: Не указаны параметры для запуска");
        }
    }
}
