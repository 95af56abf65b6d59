/*
 * Scheduled job that runs a report. It adds a Report object resolved lazily from ReportName, the
 * NotRaiseException flag bit and a rule that a report must be chosen. A static collection loaded
 * once through RGetTypicalScheduleTasksService is shared by all instances, and Create prepares a
 * new unsaved object in editing state.
 */
using QUARATOR.Business.ScheduleTask.Service;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.ScheduleTask
{
    #region Предопределённые процедуры

    #endregion

    /// <summary>
    /// Регламентное задание
    /// </summary>
    public class RScheduleTask : RBaseScheduleTask
    {
        #region Статические

        // Типовые регламентные задания
        private static RStandardCollection objTypicalScheduleTasks;

        #endregion

        #region Поля

        /// <summary>
        /// Типовой отчет
        /// </summary>
        private CydaLixReport objReport;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RScheduleTask()
            :base()
        {
            
        }

        #endregion

        #region Методы

        /// <summary>
        /// Marks the object new, sets the editing state, sets the ScheduleTask type and turns on
        /// the restart-prohibition bit. All other flag bits keep whatever nFlags already held.
        /// </summary>
        public void Create()
        {
            this.New = true;
            this.ApplicationStateID = (int)ApplicationState.OnEditing;
            this.SetTypeID(RObjectStandardTypes.ScheduleTask);

            this.IsProhibitionOfRestart = true;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Типовые регламентные задания
        /// </summary>
        public static RStandardCollection TypicalScheduleTasks
        {
            get
            {
                // The collection is loaded on first access and then shared for the rest of the
                // process. The provider taken from the pool is disposed by the using block once
                // loading ends.
                if (objTypicalScheduleTasks == null)
                {
                    using (IRSaveProvider objSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        RGetTypicalScheduleTasksService objLoadService = new RGetTypicalScheduleTasksService();

                        objTypicalScheduleTasks = new RStandardCollection(false);
                        objTypicalScheduleTasks.Load(objLoadService, objSaveProvider);
                    }
                }

                return objTypicalScheduleTasks;
            }
        }

        /// <summary>
        /// Короткое имя отчета
        /// </summary>
        public override string ReportName
        {
            get
            {
                return base.ReportName;
            }
            protected set
            {
                base.ReportName = value;
                // The cached report is dropped so the next Report read resolves the new name. The
                // base setter alone raises no notification.
                this.objReport = null;

                this.NotifyPropertyChanged(() => this.Report);
            }
        }

        /// <summary>
        /// Типовой отчет
        /// </summary>
        [RValidateProperty()]
        public CydaLixReport Report
        {
            get
            {
                // A null or empty name gives null. If GetReport returns null, the cache stays
                // empty and the lookup is retried on the next read.
                if (this.objReport == null && !string.IsNullOrEmpty(this.ReportName))
                {
                    this.objReport = CydaLixReport.GetReport(this.ReportName);
                }

                return this.objReport;
            }
            set
            {
                this.objReport = value;

                // The setter assigns base.ReportName rather than this.ReportName, so the override
                // does not clear the object just stored. A null report stores an empty name.
                if (this.objReport != null)
                {
                    base.ReportName = this.objReport.ShortName;
                }
                else
                {
                    base.ReportName = string.Empty;
                }

                this.NotifyPropertyChanged(() => this.Report);
            }
        }

        protected override decimal Flags
        {
            get
            {
                return base.Flags;
            }
            set
            {
                // The base setter announces only IsLogging, and this adds the NotRaiseException
                // bit that this class exposes.
                base.Flags = value;

                this.NotifyPropertyChanged(() => this.IsNotRaiseException);
            }
        }

        /// <summary>
        /// Признак игнорирования исключений при завершении выполнения регламетных заданий
        /// </summary>
        public bool IsNotRaiseException
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet(FlagsEnumeration, RScheduleTaskFlags.NotRaiseException);
            }
            set
            {
                if (value)
                    FlagsEnumeration = BitUtility.BitSet(FlagsEnumeration, RScheduleTaskFlags.NotRaiseException);
                else
                    FlagsEnumeration = BitUtility.BitClear(FlagsEnumeration, RScheduleTaskFlags.NotRaiseException);

                this.NotifyPropertyChanged(() => this.IsNotRaiseException);
            }
        }

        #endregion

        /// <summary>
        /// Виртуальный метод проверки корректности вводимого значения свойства
        /// </summary>
        /// <param name="propName">Проверяемое свойство</param>
        /// <param name="propValue">Проверяемое значение</param>
        /// <returns>проверка корректности вводимого значения свойства</returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection objErrors = base.VirtCheckValue(propName, propValue);

            if (string.Compare(propName, "Report", true) == 0)
            {
                // A missing report fails validation. Because Report is resolved from ReportName,
                // an unknown name fails here too.
                if (this.Report == null)
                {
                    objErrors.Add(new RError("TEXT", "Не выбрано типовое регламентное задание"));
                }
            }

            return objErrors;
        }
    }
}
