/*
 * Holds one protocol entry (type, timestamp, creating thread, text and an optional context object)
 * and renders it as text. ToString and WriteTo both start with a header made of a one-letter type
 * code, the time as HH:mm:ss and the thread id in hex. They then split the message into lines and
 * indent each later line by a fixed run of spaces so it lines up under the first line's text.
 * FormatedMessage gives the same line layout without the header.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;

using System.Runtime.Remoting;

namespace QUARATOR.Protocol.Core
{
    /// <summary>
    /// Представляет собой сообщение протокола
    /// </summary>
    public class RProtocolMessage : IProtocolMessage
    {
        /// <summary>
        /// Splitting on both CR and LF with empty entries removed treats \r\n, \n and \r alike and
        /// drops blank lines: "a\r\n\r\nb" becomes "a" and "b".
        /// </summary>
        private static char[] _lineDelimiters = new char[] { '\r', '\n' };
        /// <summary>
        /// Sixteen spaces, the length of the sample string. That matches the header width 1 + 1 + 8
        /// + 1 + 4 + 1 for a one-letter type code, HH:mm:ss and a four-digit thread id, so
        /// continuation lines align with the first line's text. An empty type code or a thread id
        /// above FFFF shifts the alignment.
        /// </summary>
        private static string _outlinePrefix  = new string(' ', "ддмммм ччннсс SS".Length);

        /// <summary>
        /// Текст сообщения
        /// </summary>
        private string m_sMessage;

        /// <summary>
        /// Тип сообщения
        /// </summary>
        private RProtocolMessageTypes m_MessageType;

        /// <summary>
        /// Время создания сообщения
        /// </summary>
        private DateTime m_DateTime;

        /// <summary>
        /// Номер потока
        /// </summary>
        private Int32 m_nThreadID;

        private long? _contextID;

        private long? _contextTypeID;
        
        /// <summary>
        /// Инициализация нового экземпляра класса RProtocolMessage
        /// </summary>
        /// <param name="messageType">типы сообщений, добавляемых в протокол</param>
        /// <param name="message"> сообщение без времени!!! (всегда добавляется текущее время)</param>
        public RProtocolMessage(RProtocolMessageTypes messageType, string message)
            : this(messageType, DateTime.Now, message)
        {
        }

        /// <summary>
        /// Инициализация нового экземпляра класса RProtocolMessage
        /// </summary>
        /// <param name="messageType">типы сообщений, добавляемых в протокол</param>
        /// <param name="dateTime">время сообщения</param>
        /// <param name="message">сообщение без времени</param>
        public RProtocolMessage(RProtocolMessageTypes messageType, DateTime dateTime, string message)
        {
            this.m_MessageType = messageType;
            this.m_sMessage = message;
            this.m_DateTime = dateTime;
            // The thread is taken when the message is built, so it names the creating thread even
            // if the message is written later on another one.
            this.m_nThreadID = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Получить текст сообщения
        /// </summary>
        public string Message
        {
            get { return this.m_sMessage; }
        }

        /// <summary>
        /// Получить дату сообщения
        /// </summary>
        public DateTime DateAndTime
        {
            get { return this.m_DateTime; }
        }

        /// <summary>
        /// Получить тип сообщения
        /// </summary>
        public RProtocolMessageTypes MessageType
        {
            get { return this.m_MessageType; }
        }

        /// <summary>
        /// Получить строку, содержащую как наименоване типа сообщения
        /// </summary>
        public string MessageTypeName
        {
            get
            {
                String s = String.Empty;
                // Types outside the five listed cases keep the empty name.
                switch (this.m_MessageType)
                {
                    case RProtocolMessageTypes.Error:
                        s = "Ошибка";
                        break;
                    case RProtocolMessageTypes.Warning:
                        s = "Предупреждение";
                        break;
                    case RProtocolMessageTypes.Information:
                        s = "Информация";
                        break;
                    case RProtocolMessageTypes.Debug:
                        s = "Отладка";
                        break;
                    case RProtocolMessageTypes.Splash:
                        s = "Сообщение";
                        break;
                }

                return s;
            }
        }

        /// <summary>
        /// Получить строку, содержащую короткое наименоване типа сообщения
        /// </summary>
        public string MessageTypeShortName
        {
            get
            {
                String s = null;

                switch (this.m_MessageType)
                {
                    case RProtocolMessageTypes.Debug:
                        s = "D";
                        break;
                    case RProtocolMessageTypes.Error:
                        s = "E";
                        break;
                    case RProtocolMessageTypes.Warning:
                        s = "W";
                        break;
                    case RProtocolMessageTypes.Information:
                        s = "I";
                        break;
                    case RProtocolMessageTypes.Splash:
                        s = "S";
                        break;

                    default:
                        s = String.Empty;
                        break;
                }

                return s;
            }
        }






        /// <summary>
        /// Writes the header before the first line and the padding before each later one, ending
        /// every line with a newline. A message with no non-empty lines writes nothing, not even
        /// the header, and a null message throws on its Length.
        /// </summary>
        public void WriteTo(TextWriter writer)
        {
            String[] lines = null;

            // Messages of 1,000,000 characters or more are not split and go out as one line, so
            // line breaks inside them get no padding.
            if (m_sMessage.Length < 1000000)
                lines = m_sMessage.Split(_lineDelimiters, StringSplitOptions.RemoveEmptyEntries);
            else
            {
                lines = new string[] { m_sMessage };
            }

            int n = lines.Length;

            for (int i = 0; i < n; i++)
            {
                if (i == 0)
                {
                    writer.Write(this.MessageTypeShortName);
                    writer.Write(' ');
                    writer.Write(this.m_DateTime.ToString("HH:mm:ss"));
                    writer.Write(' ');
                    // X4 pads to at least four hex digits: thread 26 prints as 001A.
                    writer.Write(this.m_nThreadID.ToString("X4"));
                    writer.Write(' ');
                }
                else
                {
                    writer.Write(_outlinePrefix);
                }

                writer.WriteLine(lines[i]);
            }

            lines = null;
        }

        /// <summary>
        /// Gives the header and the formatted lines as one string with no trailing newline; unlike
        /// WriteTo, an empty message still yields the header.
        /// </summary>
        public override string ToString()
        {
            String result = null;
            StringBuilder sResult = new StringBuilder(1000);

            sResult.Append(this.MessageTypeShortName);
            sResult.Append(' ');
            sResult.Append(this.DateAndTime.ToString("HH:mm:ss"));
            sResult.Append(' ');
            sResult.Append(this.m_nThreadID.ToString("X4"));
            sResult.Append(' ');

            PutFormatedMessage(sResult);

            result = sResult.ToString();
            sResult = null;

            return result;
        }

        private void PutFormatedMessage(StringBuilder sResult)
        {
            String[] lines = null;

            if (m_sMessage.Length < 1000000)
                lines = m_sMessage.Split(_lineDelimiters, StringSplitOptions.RemoveEmptyEntries);
            else
            {
                lines = new string[] { m_sMessage };
            }

            int n = lines.Length;

            if (n > 0)
            {
                sResult.Append(lines[0]);
                // The line break is appended before each later line rather than after each line,
                // so the result never ends with a newline.
                for (int i = 1; i < n; i++)
                {
                    sResult.AppendLine();
                    sResult.Append(_outlinePrefix);
                    sResult.Append(lines[i]);
                }


            }
        }

        /// <summary>
        /// Same line layout as ToString without the header, so lines after the first still carry
        /// the sixteen-space padding.
        /// </summary>
        public string FormatedMessage
        {
            get
            {
                StringBuilder sResult = new StringBuilder(1000);

                PutFormatedMessage(sResult);

                return sResult.ToString();
            }
        }

        /// <summary>
        /// Set by callers such as RBaseProtocol.PutMessage; nothing in this class reads it.
        /// </summary>
        public object Context { get; set; }
    }
}
