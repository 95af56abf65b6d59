using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;
using QUARATOR.Core;
using System.Globalization;


namespace QUARATOR.Protocol.Core
{
    /// <summary>
    /// Представляет базовый класс протокола, доступного всей программе.
    /// </summary>
    public class RBaseProtocol : RDisposableObject, IApplicationProtocol
    {
        public string ProtocolFileName { get; set; }
        
        /// <summary>
        /// Событие которое можно привязать к BeginInvoke
        /// для обработки RProtocolMessage в ихтришнем потоке
        /// </summary>
        public event NewMessageHandler NewMessage;

        /// <summary>
        /// Признак того, что необходимо выдавать отладочную информацию
        /// </summary>
        private bool m_bDebugMode;

        /// <summary>
        /// Признак того, что разрешено меять статус DegubMode
        /// </summary>
        private bool m_bCanChangeDebugMode;

        /// <summary>
        /// Признак того, что подключен отладчик
        /// </summary>
        private bool m_bDebuggerAttached;

        /// <summary>
        /// Количество фаз, для которых требуется выдавать отладочную информацию
        /// </summary>
        private Int32 m_PhaseDebugCount;

        /// <summary>
        /// Инициализация нового экземпляра класса RProtocol с определенным в параметре debugMode режимом отлдки.
        /// </summary>
        public RBaseProtocol(Boolean debugMode)
        {
            this.NewMessage = null;

            this.DebugMode = debugMode;
            this.m_bDebuggerAttached = Debugger.IsAttached;
        }

        /// <summary>
        /// Инициализация нового экземпляра класса RProtocol
        /// </summary>
        public RBaseProtocol()
        {
            this.NewMessage = null;

            RProtocolSection protocolSection = null;
            try
            {
                protocolSection = RConfigurationManager.Instance.GetProtocolSection();
            }
            catch (Exception)
            {
            }

            // A missing section turns debug on; in that case, or with "Y" in the config, the user
            // cannot switch it off.
            this.DebugMode = protocolSection == null || protocolSection.DebugProtocol.ToUpper() == "Y";
            this.CanChangeDebugMode = !this.DebugMode;
            this.m_bDebuggerAttached = Debugger.IsAttached;
        }

        /// <summary>
        /// Получить или установить признак того, что необходимо выдавать отладочную информацию
        /// </summary>
        public bool DebugMode
        {
            // Debug output is on while the session flag is set or while any phase still asks for
            // debug information.
            get { return this.m_bDebugMode || this.m_PhaseDebugCount > 0; }
            set { this.m_bDebugMode = value; }
        }

        /// <summary>
        /// Получить признак того, что для текущей сессии отображается вся информация протокола.
        /// </summary>
        public bool SessionDebugMode
        {
            get { return this.m_bDebugMode; }
        }

        /// <summary>
        /// Признак того, что разрешено меять статус DegubMode
        /// </summary>
        public bool CanChangeDebugMode
        {
            get { return this.m_bCanChangeDebugMode; }
            private set { this.m_bCanChangeDebugMode = value; }
        }

        internal void IncrementPhaseDebugCount()
        {
        }

        internal void DecrementPhaseDebugCount()
        {
        }

        /// <summary>
        /// Меняет режим отладки для текущего экземпляра сессии.
        /// </summary>
        /// <returns>Возвращает false, если запрещено изменять статус DebugMode.</returns>
        /// <remarks>Данный метод позволяет пользователю управлять режимом отладки, полезен для локализации ошибок.</remarks>
        public bool ExchangeDebugMode()
        {
            bool v = CanChangeDebugMode;
            if (v)
            {
                // Toggles the session flag only; while a phase counter is positive, DebugMode can
                // still read true after switching off.
                DebugMode = !m_bDebugMode;
                PutMessage(RProtocolMessageTypes.Information, String.Format("Отладочный протокол {0}", DebugMode ? "включен" : "выключен"));
            }
            return v;
        }

        /// <summary>
        /// Вывод сообщения в протокол с уровнем messageType
        /// </summary>
        public void PutMessage(RProtocolMessageTypes messageType, string message)
        {
            this.PutMessage(messageType, message, null);
        }

        /// <summary>
        /// Вывод сообщения в протокол с уровнем messageType
        /// </summary>
        public void PutMessage(RProtocolMessageTypes messageType, string message, object context)
        {
            RProtocolMessage m = new RProtocolMessage(messageType, message);
            m.Context = context;

            this.PutMessage(m);
        }
                
        /// <summary>
        /// Вывод сообщения отладки в протокол
        /// </summary>
        public void PutDebugMessage( String message)
        {
            this.PutDebugMessage(message, null);
        }


        /// <summary>
        /// Вывод сообщения отладки в протокол
        /// </summary>
        public void PutDebugMessage(String message, object context)
        {
            this.PutMessage(RProtocolMessageTypes.Debug, message, context);
        }

        /// <summary>
        /// Помещает в протокол информацию об исключении, содержащемся в параметре ex
        /// </summary>
        public void PutExceptionMessage(System.Exception ex)
        {
            this.PutExceptionMessage(ex, null);
        }

        /// <summary>
        /// Помещает в протокол информацию об исключении, содержащемся в параметре ex
        /// </summary>
        public void PutExceptionMessage(System.Exception ex, object context)
        {
            // Inner exceptions are written first, so the log lists the root cause before the outer
            // exception.
            if (ex.InnerException != null)
                this.PutExceptionMessage(ex.InnerException, context);

            StringBuilder sb = new StringBuilder(1000);

            sb.AppendLine(ex.Message);

            ExternalException extEx = ex as ExternalException;
            if (extEx != null)
                sb.AppendLine(string.Format("ErrorCode: 0x{0}", extEx.ErrorCode.ToString("X8", CultureInfo.InvariantCulture)));

            sb.Append(ex.StackTrace);

            this.PutMessage(RProtocolMessageTypes.Error, sb.ToString(), context);

            sb = null;
        }

        /// <summary>
        /// Добавить сообщение в протокол.
        /// </summary>
        public void PutMessage(IProtocolMessage mess)
        {
            // Debug messages are dropped unless DebugMode is on; all other types are always
            // written.
            if ((this.DebugMode && mess.MessageType == RProtocolMessageTypes.Debug) || (mess.MessageType != RProtocolMessageTypes.Debug))
                this.VirtPutMessage(mess);

            // Copy to a local so a subscriber removed on another thread cannot leave a null
            // handler to call; subscribers get even debug messages that were not written.
            NewMessageHandler dp = this.NewMessage;
            if (dp != null)
                dp(mess);
        }


        /// <summary>
        /// Base output does nothing lasting; subclasses override this to write the message
        /// somewhere.
        /// </summary>
        public virtual void VirtPutMessage(IProtocolMessage mess)
        {
            if (this.m_bDebuggerAttached)
            {
                string s = mess.ToString();
                int n = s.Length;
            }
        }
    }
}
