/*
 * Tracks one background process of a long procedure on the server by its Stidd. Each Refresh asks
 * the server for the process state, progress and error, then reads only the part of the protocol
 * written since the previous read and appends it to the full protocol text. When the server
 * reports the process as ended, the procedure's output parameter string is read once. Interrupt
 * asks the server to stop the process, and End releases it; the owner calls Refresh repeatedly
 * until IsEnded, then End.
 */
using System;
using System.Text;
using QUARATOR.Activity.Core.LongProcedure.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Activity.Core.LongProcedure
{
    /// <summary>
    /// Один фоновый процесс (поток) длительной процедуры: его состояние, ход выполнения и протокол.
    /// </summary>
    public class LongProcedureThreadViewModel : ObservableObject
    {
        private readonly decimal m_Stidd;
        private readonly string m_UniqueName;
        private readonly decimal m_OPID;
        private readonly StringBuilder m_Protocol = new StringBuilder();
        /// <summary>
        /// Position in the server protocol reached by the last read, so each poll fetches only new
        /// text.
        /// </summary>
        private int m_ProtocolOffset;
        private decimal m_Progress;
        private LongProcedureProcessState m_State = LongProcedureProcessState.Starting;

        public LongProcedureThreadViewModel(decimal stidd, string uniqueName, decimal opid)
        {
            m_Stidd = stidd;
            m_UniqueName = uniqueName;
            m_OPID = opid;
        }

        /// <summary>
        /// Идентификатор фонового процесса.
        /// </summary>
        public decimal Stidd
        {
            get { return m_Stidd; }
        }

        public string Name
        {
            // Converts the decimal id to a whole number for display, so an Stidd of 42 shows as 42
            // without a fractional part.
            get { return Convert.ToInt64(m_Stidd).ToString(); }
        }

        public LongProcedureProcessState State
        {
            get { return m_State; }
            private set
            {
                m_State = value;
                NotifyPropertyChanged(() => State);
            }
        }

        /// <summary>
        /// Выполнено: процент или количество обработанных записей.
        /// </summary>
        public decimal Progress
        {
            get { return m_Progress; }
            private set
            {
                m_Progress = value;
                NotifyPropertyChanged(() => Progress);
            }
        }

        /// <summary>
        /// Весь прочитанный протокол процесса.
        /// </summary>
        public string Protocol
        {
            get { return m_Protocol.ToString(); }
        }

        /// <summary>
        /// Часть протокола, прочитанная последним опросом.
        /// </summary>
        public string LastProtocol { get; private set; }

        /// <summary>
        /// Строка параметров процесса, прочитанная по его окончании: в ней процедура возвращает
        /// выходные параметры.
        /// </summary>
        public string OutputProcedureParameter { get; private set; }

        public string Error { get; private set; }

        public string ErrorParam { get; private set; }

        public bool IsEnded
        {
            // Interrupting is not treated as ended, so after an interrupt request polling
            // continues until the server reports Ended or NotExists.
            get { return State == LongProcedureProcessState.Ended || State == LongProcedureProcessState.NotExists; }
        }

        public bool HasError
        {
            // Whitespace-only error text counts as no error.
            get { return !string.IsNullOrWhiteSpace(Error); }
        }

        /// <summary>
        /// Опрашивает процесс: состояние, ход выполнения и новую часть протокола.
        /// Возвращает true, если прочитан новый протокол.
        /// </summary>
        internal bool Refresh(IRSaveProvider provider, int timeOut)
        {
            // timeOut is passed through to the server request with the process identifiers.
            var info = new LongProcedureInfo(m_UniqueName, m_OPID, m_Stidd, timeOut);
            info.Execute(provider);
            Progress = info.Progress;
            // An error is only ever set, never cleared, so an error from an earlier poll survives
            // later polls that report none.
            if (!string.IsNullOrWhiteSpace(info.Error))
            {
                Error = info.Error;
                ErrorParam = info.ErrorParam;
            }

            var reader = new ReadLongProcedureProtocol(m_Stidd, m_ProtocolOffset);
            // The reader starts at the stored offset and reports the new offset, which is stored
            // so the next poll continues from there.
            LastProtocol = reader.ReadProtocol(provider);
            m_ProtocolOffset = reader.Offset;
            // Appending a null LastProtocol adds nothing to the builder.
            m_Protocol.Append(LastProtocol);

            // A return code that is not a defined state is treated as Running, so an unknown code
            // keeps the process in the polling loop.
            var state = Enum.IsDefined(typeof(LongProcedureProcessState), info.Ret)
                ? (LongProcedureProcessState)info.Ret : LongProcedureProcessState.Running;
            if (state == LongProcedureProcessState.Ended)
            {
                // Read before State is set, so anything reacting to the Ended state already finds
                // OutputProcedureParameter filled.
                OutputProcedureParameter = ReadProcedureParameter(provider);
            }
            State = state;
            // Null and empty protocol both count as no new text.
            return !string.IsNullOrEmpty(LastProtocol);
        }

        private string ReadProcedureParameter(IRSaveProvider provider)
        {
            var table = new RBackgroundWorkerLoadService(Convert.ToInt64(m_Stidd)).ReadCollection(provider);
            // No table, no rows or no d03parm column gives null; only the first row is used.
            if (table == null || table.Rows.Count == 0 || !table.Columns.Contains("d03parm"))
            {
                return null;
            }
            var value = table.Rows[0]["d03parm"];
            // A database null is also returned as null rather than an empty string.
            return value == DBNull.Value ? null : Convert.ToString(value);
        }

        internal void Interrupt(IRSaveProvider provider)
        {
            var interrupt = new LongProcedureInterrupt(m_Stidd);
            interrupt.Execute(provider);
            if (!string.IsNullOrWhiteSpace(interrupt.Error))
            {
                Error = interrupt.Error;
                ErrorParam = interrupt.ErrorParam;
            }
            // Set even when the request returned an error; the real end state comes from later
            // Refresh calls.
            State = LongProcedureProcessState.Interrupting;
        }

        /// <summary>
        /// Освобождает фоновый процесс на сервере.
        /// </summary>
        internal void End(IRSaveProvider provider)
        {
            new LongProcedureEnd(m_Stidd).Execute(provider);
        }
    }
}
