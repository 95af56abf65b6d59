/*
 * Trace listener that keeps all written text in a buffer exposed as Trace, copies it to
 * LogFileName when that name is non-blank, and raises PropertyChanged for Message and Trace after
 * every write; Write and WriteLine both fill the buffer before calling the shared write helper.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QUARATOR.Business.TypeManager.Test
{
    public class RTestTraceListener : TraceListener, INotifyPropertyChanged
    {
        private string _logFileName;
        /// <summary>
        /// Файл лога
        /// </summary>
        public string LogFileName
        {
            get { return _logFileName; } 
            set { _logFileName = value; }
        }

        private readonly StringBuilder _builder;

        public event PropertyChangedEventHandler PropertyChanged;

        public RTestTraceListener() : base()
        {
            _builder = new StringBuilder();
        }

        public RTestTraceListener(string fileName)
            : this()
        {
            LogFileName = fileName;         
        }

        public string Trace
        {
            get
            {
                // Returns null rather than an empty string when nothing has been written or after
                // Clear.
                if (_builder != null && _builder.Length > 0)
                {
                    return _builder.ToString();
                }

                return null;
            }
        }

        public string Message { set; get; }

        public override void Write(string message)
        {
            _builder.Append(message);

            write(message);
        }

        private void write(string message)
        {
            Message = message;

            NotifyPropertyChanged("Message");
            NotifyPropertyChanged("Trace");

            if (!string.IsNullOrWhiteSpace(LogFileName))
            {
                File.AppendAllText(LogFileName, message);
            }
        }

        public override void WriteLine(string message)
        {
            _builder.AppendLine(message);

            write(message);

            // The helper writes only the bare message, so the line break goes to the file here:
            // WriteLine("ok") leaves "ok" plus a newline in the file while Message is just "ok".
            if (!string.IsNullOrWhiteSpace(LogFileName))
            {
                File.AppendAllText(LogFileName, System.Environment.NewLine);
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Clear()
        {
            // Empties only the buffer; the log file and Message keep their contents and no change
            // is notified.
            _builder.Clear();
        }
    }
}
