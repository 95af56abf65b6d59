/*
 * Event manager that carries messages as multicast UDP datagrams encoded in code page 1251.
 * Register starts a listener thread that joins the group on ReceivePort. Each listener hands
 * received text through a locked queue and an AutoResetEvent to its own dispatcher thread, which
 * calls DispatchSingleMessage. Operation messages use a separate fixed port and a separate
 * listener that is started on demand. Sending also checks whether reception keeps pace and
 * dispatches locally when it does not. Unregistering aborts a listener thread; the thread then
 * drops the group, closes its socket, and aborts and joins its dispatcher before ending.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;
using System.Diagnostics;
using QUARATOR.Unity.Core;

namespace QUARATOR.Core.Event
{
    /// <summary>
    /// Диспетчер событий, обеспечивающий транспорт на основе multicast на UDP
    /// </summary>
    internal class UDPEventManager : RBaseEventManager
    {
        private Thread m_IPListenerThread;
        private Thread m_IPListenerOperationsThread;
        /// <summary>
        /// One static Windows-1251 encoding is shared by the sender and every listener, so the
        /// bytes sent decode back to the same text.
        /// </summary>
        private static Encoding m_Encoding;
        private IPAddress m_GroupAddress;
        private Int32 m_nTTL;
        private Int32 m_nReceivePort;

        static UDPEventManager()
        {
            m_Encoding = System.Text.Encoding.GetEncoding(1251);
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public UDPEventManager()
        {
            m_IPListenerThread = null;
            // произвольное значение IP адреса группы, могут быть другие варианты
            m_GroupAddress = IPAddress.Parse("234.5.6.11");
            // порт может быть любой
            m_nReceivePort = 7777;
            // 12 - это Region, т.е. весь регион распространения сообщений
            m_nTTL = 12;
        }

        protected override void VirtRegister()
        {
            // Запуск потока прослушивания сети с получением и рассылкой сообщений
            m_IPListenerThread = new Thread(IPListenerThread);
            m_IPListenerThread.Priority = ThreadPriority.BelowNormal;
            m_IPListenerThread.Name = "UDP Listener";
            // The listener gets GroupAddress and ReceivePort as values at start. Changing these
            // properties later alters where messages are sent, but not where this running thread
            // listens.
            m_IPListenerThread.Start(new object[] { this, GroupAddress, ReceivePort, "ListenerThread" });
        }

        protected override void VirtRegisterOperations()
        {
            // Double-checked under SyncObject so that concurrent calls start at most one
            // operations listener.
            if (m_IPListenerOperationsThread == null)
            {
                lock (SyncObject)
                {
                    if (m_IPListenerOperationsThread == null)
                    {
                        RProtocolManager.Current.PutMessage(RProtocolMessageTypes.TechInformation,
                            String.Format("Event Manager: Запустить поток приема сообщений по событиям изменения операций"));
                        // Запуск потока прослушивания сети с получением и рассылкой сообщений изменения операций
                        m_IPListenerOperationsThread = new Thread(IPListenerThread);
                        m_IPListenerOperationsThread.Name = "UDP Operations Listener";
                        m_IPListenerOperationsThread.Priority = ThreadPriority.Lowest;
                        m_IPListenerOperationsThread.Start(new object[] { this, GroupAddress, ReceiveOperationsPort, "ListenerOperationsThread" });
                    }
                }
            }
        }

        protected override void VirtUnregisterOperations()
        {
            // Interlocked.Exchange takes the thread and clears the field in one step. Only one
            // caller therefore aborts and joins it, and senders see null at once, which switches
            // operation messages to local dispatch.
            Thread operationsThread = Interlocked.Exchange<Thread>(ref m_IPListenerOperationsThread, null);
            if (operationsThread != null && operationsThread.IsAlive)
            {
                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.TechInformation,
                    String.Format("Event Manager: Остановить поток приема сообщений по событиям изменения операций"));
                // Останов потока
                operationsThread.Abort();
                // Join waits until the aborted listener has run its cleanup, including stopping
                // its dispatcher thread.
                operationsThread.Join();
            }
        }

        public IPAddress GroupAddress
        {
            get
            {
                return m_GroupAddress;
            }
            set
            {
                m_GroupAddress = value;
            }
        }

        public Int32 TTL
        {
            get
            {
                return m_nTTL;
            }
            set
            {
                m_nTTL = value;
            }
        }

        public int ReceivePort
        {
            get
            {
                return m_nReceivePort;
            }
            set
            {
                m_nReceivePort = value;
            }
        }

        /// <summary>
        /// Fixed port for operation messages. SendMessageToUDPPort tells message kinds apart by
        /// comparing the port with this value, so a ReceivePort of 6666 would make ordinary
        /// messages count as operation messages.
        /// </summary>
        private int ReceiveOperationsPort
        {
            get
            {
                return 6666;
            }
        }

        protected override void VirtUnregister()
        {
            // Same exchange-then-abort pattern as VirtUnregisterOperations. It stops only the main
            // listener; the operations listener is left to VirtUnregisterOperations.
            Thread pulseThread = Interlocked.Exchange<Thread>(ref m_IPListenerThread, null);
            if (pulseThread != null && pulseThread.IsAlive)
            {
                // Останов потока
                pulseThread.Abort();
                pulseThread.Join();
            }
            base.VirtUnregister();
        }

        protected override void VirtSendMessage(string originMessage)
        {
            // Отсылка сообщения в сеть
            SendMessageToUDPPort(originMessage, GroupAddress, ReceivePort);
        }

        protected override void VirtSendOperationMessage(string originMessage)
        {
            // Отсылка сообщения в сеть
            SendMessageToUDPPort(originMessage, GroupAddress, ReceiveOperationsPort);
        }

        /// <summary>
        /// Sends one datagram to the group, then decides whether this process must also dispatch
        /// the message itself. It does so when sending throws a SocketException, when an ordinary
        /// message sees reception lagging, or when an operation message has no operations listener
        /// running.
        /// </summary>
        private void SendMessageToUDPPort(string originMessage, IPAddress groupAddress, Int32 port)
        {
            bool bDispatchMessageManually = false;
            string strMessage = String.Empty;
            // True only when sending to the operations port.
            bool bOperationsRowMessage = ReceiveOperationsPort == port;
            try
            {
                strMessage = originMessage;

                // Отправка данных
                lock (SyncObject)
                {
                    using (UdpClient u = new UdpClient())
                    {
                        // Sets the multicast TTL on the sending socket so datagrams travel as far
                        // as the TTL property allows.
                        u.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, TTL);
                        IPEndPoint iep = new IPEndPoint(groupAddress, port);
                        byte[] buffer = m_Encoding.GetBytes(strMessage);
                        u.Send(buffer, buffer.Length, iep);
                    }
                }
                if (!bOperationsRowMessage)
                {
                    // The balance comes from the base class and is compared before
                    // NetworkFixSendLastDate records this send. For example, a balance of 3.5
                    // seconds exceeds the 2-second limit and triggers local dispatch plus a
                    // warning, while 1.5 seconds does not.
                    TimeSpan balance = NetworkSendAndReceiveBalance;
                    bDispatchMessageManually = balance.TotalSeconds > 2;
                    NetworkFixSendLastDate();
                    if (bDispatchMessageManually)
                    {
                        // Что-то случилось. Сообщения нам надо рассылать как обычно, но обработчик событий их не получит из-за ошибки,
                        // произошедшей в момент отсылки в UDP
                        RProtocolManager.Current.PutMessage(RProtocolMessageTypes.TechWarning,
                            String.Format("Event Manager: Сообщения UDP в сеть посылаются, но приема не происходит.\nРазница во времени последнего посланного и принятого сообщения: {0}", balance));
                    }
                }
            }
            catch (SocketException se)
            {
                // When the send fails, the message is still dispatched in this process, so local
                // handlers receive it even though the network did not.
                bDispatchMessageManually = true;
                RProtocolManager.Current.PutExceptionMessage(se);
            }
            if (bOperationsRowMessage && m_IPListenerOperationsThread == null)
            {
                // With no operations listener running, this process would never receive its own
                // operation message from the network, so it dispatches it directly.
                bDispatchMessageManually = true;
            }
            if (bDispatchMessageManually)
            {
                DispatchSingleMessage(strMessage, false);
            }
            if (!bOperationsRowMessage)
            {
                // Only ordinary messages are logged after sending; operation messages are not
                // logged here.
                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.TechInformation,
                    String.Format("Event Manager: Разослано сообщение\n{0}", strMessage));
            }
        }

        /// <summary>
        /// Главный метод входящего в многопоточную рассылку
        /// после инициализации, этот метод запускает два потока:
        /// 1- поток ожидания сообщений из сети;
        /// 2- поток обработки сообщений.
        /// Последний запускается отдельным методом в другом потоке.
        /// </summary>
        private static void IPListenerThread(object obj)
        {
            // The argument array holds, in order, the manager, group address, port and thread
            // name, matching the arrays built in VirtRegister and VirtRegisterOperations.
            object[] arr = obj as Object[];
            UDPEventManager dataProcessor = arr[0] as UDPEventManager;
            IPAddress groupAddress = arr[1] as IPAddress;
            Int32 port = (Int32)arr[2];
            string strThreadName = (string)arr[3];

            RProtocolManager.Current.PutMessage(RProtocolMessageTypes.TechInformation,
                String.Format("Event Manager: Поток '{0}' запущен с приоритетом {1}", strThreadName, Thread.CurrentThread.Priority));

            // Синхронизация 2-х потоков между собой 
            AutoResetEvent are = new AutoResetEvent(false);
            // Shared with the dispatcher thread. Every access is under lock on the queue itself,
            // and the AutoResetEvent wakes the dispatcher after each enqueue.
            Queue<string> queueMessages = new Queue<string>();

            // создаем поток по рассылке полученных из очереди сообщений
            Thread threadSendEvents = new Thread(DispatchEventsThread);
            threadSendEvents.Name = "Events Dispatcher";
            threadSendEvents.Priority = Thread.CurrentThread.Priority;
            threadSendEvents.Start(new object[] { queueMessages, dataProcessor, are });
            string strMsg;
            bool bJoined = false;
            bool bActiveLoop = true;
            UdpClient u = null;
            int nSleepInMilliSeconds = 100;
            // Idle polling interval: 100 ms normally, 500 ms when REnvironment reports a remote
            // machine.
            if (REnvironment.Current.IsRemoteMachine)
            {
                nSleepInMilliSeconds = 500;
            }
            try
            {
                try
                {
                    int ttl = dataProcessor.TTL;
                    IPEndPoint iep1 = new IPEndPoint(IPAddress.Any, port);
                    u = new UdpClient();
                    StringBuilder sb = new StringBuilder(1000);
                    try
                    {
                        sb.AppendLine(String.Format("Event Manager:"));
                        // ReuseAddress lets several sockets on this host bind the same port, so
                        // more than one listener can share a group port.
                        u.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                        sb.AppendLine("\tSocketOptionName.ReuseAddress: SUCCESS");
                        u.Client.SetSocketOption(SocketOptionLevel.Udp, SocketOptionName.NoChecksum, true);
                        sb.AppendLine("\tSocketOptionName.NoChecksum: SUCCESS");
                        u.Client.ReceiveBufferSize = 65535;
                        sb.AppendLine("\tSocketOptionName.ReceiveBuffer: SUCCESS");
                        // Binds to all local interfaces on the group port before joining, so
                        // datagrams sent to the group on that port reach this socket.
                        u.Client.Bind(iep1);
                        sb.AppendLine("\tBind: SUCCESS");
                        u.JoinMulticastGroup(groupAddress, ttl);
                        sb.AppendLine("\tJoinMulticastGroup: SUCCESS");
                        // Set only after JoinMulticastGroup succeeds, so the finally drops the
                        // membership only when it was actually taken.
                        bJoined = true;
                        sb.AppendLine(String.Format("\tMulticastGroup: {0}:{1}", groupAddress, port));
                        sb.AppendLine("\tПрисоединились к рассылке");
                    }
                    finally
                    {
                        // Runs even when a setup step throws, so the log shows which steps
                        // reported SUCCESS before the failure.
                        RProtocolManager.Current.PutMessage(RProtocolMessageTypes.TechInformation, sb.ToString());
                        sb = null;
                    }

                    // основной цикл потока
                    while (bActiveLoop)
                    {
                        IPEndPoint iepSender = null;
                        // Polls Available instead of blocking in Receive, so each idle pass sleeps
                        // and the thread stays responsive to Abort between checks.
                        int nBytesAvailable = u.Available;
                        if (nBytesAvailable > 0)
                        {
                            byte[] buffer = u.Receive(ref iepSender);
                            if (RProtocolManager.Current.DebugMode)
                            {
                                RProtocolManager.Current.PutMessage(
                                    RProtocolMessageTypes.TechInformation,
                                    String.Format("Event Manager: Доступно {0} байт для чтения.\nСформирован массив длиною {1} байт", 
                                    nBytesAvailable, buffer.LongLength));
                            }

                            strMsg = m_Encoding.GetString(buffer);
                            // The lock guards against the dispatcher thread dequeuing at the same
                            // moment.
                            lock (queueMessages)
                            {
                                // Поступившее по событию сообщение кладем в очередь
                                queueMessages.Enqueue(strMsg);
                            }
                            // Запуск потока по отсылке сообщения
                            are.Set();
                            if (RProtocolManager.Current.DebugMode)
                            {
                                RProtocolManager.Current.PutMessage(
                                    RProtocolMessageTypes.TechInformation,
                                    String.Format("Event Manager: Получено новое сообщение размером {0} байт\n{1}", strMsg.Length, strMsg));
                            }
                            buffer = null;
                            strMsg = null;
                        }
                        else
                        {
                            Thread.Sleep(nSleepInMilliSeconds);
                        }
                    }
                }
                catch (SocketException e)
                {
                    RProtocolManager.Current.PutMessage(
                        RProtocolMessageTypes.TechError,
                        "Event Manager: " + e.Message + "\n" + e.StackTrace);
                }
                catch (ThreadAbortException)
                {
                    // Нормальная работа. Поток завершен принудительно
                    // нужно для того чтобы поток окончательно завершился
                    bActiveLoop = false;
                    // ResetAbort cancels the pending abort so the code after this try, which stops
                    // the dispatcher thread, still runs.
                    Thread.ResetAbort();
                    RProtocolManager.Current.PutMessage(
                        RProtocolMessageTypes.TechInformation,
                        String.Format("Event Manager: Поток '{0}' прерван", strThreadName));
                }
                catch (Exception e)
                {
                    RProtocolManager.Current.PutMessage(
                        RProtocolMessageTypes.TechError,
                        "Event Manager: " + e.Message + "\n" + e.StackTrace);
                }
            }
            finally
            {
                if (bJoined)
                {
                    // Leaves the group before closing the socket.
                    u.DropMulticastGroup(groupAddress);
                    RProtocolManager.Current.PutMessage(
                        RProtocolMessageTypes.TechInformation,
                        "Event Manager: Отсоединились от рассылки");
                }
                if (u != null)
                {
                    u.Close();
                }
            }
            RProtocolManager.Current.PutMessage(
                RProtocolMessageTypes.TechInformation,
                "Event Manager: Прервать поток 'SendEventsThread'");
            // The dispatcher is aborted and joined only after the socket is closed. The dispatcher
            // catches the abort, which lets Join return.
            threadSendEvents.Abort();
            threadSendEvents.Join();
            RProtocolManager.Current.PutMessage(
                RProtocolMessageTypes.TechInformation,
                String.Format("Event Manager: Поток '{0}' завершен", strThreadName));
        }

        /// <summary>
        /// Метод запускается в потоке рассылки полученных сообщений
        /// по событиям в других потоках
        /// </summary>
        private static void DispatchEventsThread(object obj)
        {
            // Read by the inner drain loop, so an abort caught inside it also ends the outer wait
            // loop.
            bool bActiveLoop = true;
            try
            {
                object[] arr = obj as Object[];
                Queue<string> queueMessages = arr[0] as Queue<string>;
                UDPEventManager dataProcessor = arr[1] as UDPEventManager;
                AutoResetEvent are = (AutoResetEvent)arr[2];

                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.TechInformation,
                    String.Format("Event Manager: Поток 'SendEventsThread' запущен с приортетом '{0}'", Thread.CurrentThread.Priority));

                // основной цикл потока
                while (bActiveLoop)
                {
                    // Спящий режим потока до тех пор, пока не возникнет некоторое
                    // событие в других потоках, когда можно будет начать работу
                    are.WaitOne();

                    // Разбираем всю очередь сообщений
                    while (true)
                    {
                        // Also stops draining once an abort has cleared bActiveLoop, even if
                        // messages remain in the queue.
                        if (queueMessages.Count <= 0 || !bActiveLoop)
                            break;
                        string strMsg = null;
                        lock (queueMessages)
                        {
                            strMsg = queueMessages.Dequeue();
                        }
                        try
                        {
                            // Exceptions from handling one message are logged and draining
                            // continues, so one failing message does not stop the rest.
                            dataProcessor.DispatchSingleMessage(strMsg, true);
                        }
                        catch (ThreadAbortException)
                        {
                            // Нормальная работа. Поток завершен принудительно
                            // нужно для того чтобы поток окончательно завершился
                            bActiveLoop = false;
                            // Resets an abort that arrives while a message is being handled.
                            // Clearing bActiveLoop then makes both loops exit.
                            Thread.ResetAbort();
                            RProtocolManager.Current.PutMessage(
                                RProtocolMessageTypes.TechInformation,
                                "Event Manager: Поток 'SendEventsThread' прерван");
                        }
                        catch (Exception e)
                        {
                            RProtocolManager.Current.PutExceptionMessage(e);
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Нормальная работа. Поток завершен принудительно
                // нужно для того чтобы поток окончательно завершился
                bActiveLoop = false;
                // Handles an abort that arrives while the thread is blocked in WaitOne, outside
                // the per-message catch.
                Thread.ResetAbort();
                RProtocolManager.Current.PutMessage(
                    RProtocolMessageTypes.TechInformation,
                    "Event Manager: Поток 'SendEventsThread' прерван");
            }
            finally
            {
                RProtocolManager.Current.PutMessage(
                    RProtocolMessageTypes.TechInformation,
                    "Event Manager: Поток 'SendEventsThread' завершен");
            }
        }
    }
}
