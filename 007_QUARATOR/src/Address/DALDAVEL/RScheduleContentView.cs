using System.Windows.Input;

namespace QUARATOR.Address.DALDAVEL
{
    /// <summary>
    /// A schedule record's model as the record editor shows it: how the record is worked on, whether it
    /// is only viewed, and the commands that apply the record and drop it, which its creator hands in.
    /// </summary>
    public class RScheduleContentView
    {
        /// <summary>
        /// Режим работы с записью расписания
        /// </summary>
        public RScheduleContentEditActivity.RScheduleContentRecordWorkModes RecordWorkMode { get; set; }

        /// <summary>
        /// Запись только для просмотра
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Применить запись
        /// </summary>
        public ICommand OkRecordCommand { get; set; }

        /// <summary>
        /// Закрыть запись
        /// </summary>
        public ICommand CloseRecordCommand { get; set; }
    }
}
