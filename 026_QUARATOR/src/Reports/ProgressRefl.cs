/*
 * Holds the state of one report run for binding. The report and its template and output paths are
 * fixed at construction. The step counters, step description, error flag and indeterminate flag
 * each raise a change notification through ObservableObject in their setters, so a bound progress
 * indicator updates.
 */
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;

namespace QUARATOR.Reports
{
    /// <summary>
    /// Ход формирования отчета, к которому привязывается индикатор выполнения: текущий шаг,
    /// число шагов, описание шага и признак ошибки.
    /// </summary>
    public class ProgressRefl : ObservableObject
    {
        private int m_Progress;
        private int m_ProgressMax;
        private string m_ProgressDescr;
        private bool m_Error;
        private bool m_IsIndeterminate;

        public ProgressRefl(IReport report)
            : this(report, null, null)
        {
        }

        /// <summary>
        /// Report and both paths can only be set here; the one-argument constructor leaves both
        /// paths null, so code reading them must allow for that.
        /// </summary>
        public ProgressRefl(IReport report, string templatePath, string savePath)
        {
            Report = report;
            TemplatePath = templatePath;
            SavePath = savePath;
        }

        public IReport Report { get; private set; }

        public string TemplatePath { get; private set; }

        public string SavePath { get; private set; }

        public int Progress
        {
            get { return m_Progress; }
            // The setter notifies even when the value is unchanged. Nothing keeps Progress between
            // zero and ProgressMax; the code that sets them must do so.
            set
            {
                m_Progress = value;
                NotifyPropertyChanged(() => Progress);
            }
        }

        public int ProgressMax
        {
            get { return m_ProgressMax; }
            set
            {
                m_ProgressMax = value;
                NotifyPropertyChanged(() => ProgressMax);
            }
        }

        public string ProgressDescr
        {
            get { return m_ProgressDescr; }
            set
            {
                m_ProgressDescr = value;
                NotifyPropertyChanged(() => ProgressDescr);
            }
        }

        public bool Error
        {
            get { return m_Error; }
            set
            {
                m_Error = value;
                NotifyPropertyChanged(() => Error);
            }
        }

        public bool IsIndeterminate
        {
            get { return m_IsIndeterminate; }
            set
            {
                m_IsIndeterminate = value;
                NotifyPropertyChanged(() => IsIndeterminate);
            }
        }
    }
}
