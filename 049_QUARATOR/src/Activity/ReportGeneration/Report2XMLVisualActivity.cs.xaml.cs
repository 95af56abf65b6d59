/*
 * Turns a named report into its XML representation as a visual phase activity. On start it checks
 * the report name, loads the report and parses any preset parameter string. It then either shows
 * the report's filter window or starts generation at once. Each child's end comes back through
 * OnTerminatingChildActivity, which decides whether this activity ends too. An accepted filter
 * starts the generation child and keeps this activity open, while the generation result fills
 * ClobID or leaves an error in the script state. m_Report and m_SQLCollection are set in
 * OnStarting, and the view model and both child launchers read them.
 */
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.View.ReportGeneration;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Unity.Core;
using QUARATOR.ViewModel.ReportGeneration;

namespace QUARATOR.Activity.ReportGeneration
{
    /// <summary>
    /// Активность перевода отчета в xml представление
	/// 
	/// Входные параметры:
	/// ИмяОтчета – символьный код отчета.
	/// ПараметрыОтчета – отформатированные параметры отчета 
	/// (т.е. строка, в которой параметры отделены друг от друга запятыми) формат <НомерПараметраВКоллекции>:<ФорматЗначенияПараметра>(<ЗначениеПараметра>)
	/// ПоказатьФильтр – показ окна фильтра и установка параметров в соответствии с введенным пользователем. Да, Нет, Указывается в случае если известны какие-либо параметры, и в фильтре параметров, нужно их показать, иначе параметры не будут установлены.
	/// 
	/// Выходные параметры: 
	/// ИдентификаторCLOB – идентификатор CLOB объекта с XML-представлением отчета. 
    /// </summary>
    public class Report2XMLVisualActivity : RBasePhaseActivity
    {
        private CydaLixReport m_Report;
        private CYDALIXCollection m_SQLCollection;

        /// <summary>
        /// This is the answer returned when a child ends. It is set just before
        /// base.OnTerminatingChildActivity runs, and it is false only after an accepted filter,
        /// while the generation child is still to come.
        /// </summary>
        private bool m_bCanTerminate;

        /// <summary>
        /// Название отчета
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяОтчета")]
        public virtual StringWrapper ReportName
        {
            get;
            set;
        }

        /// <summary>
        /// Параметры отчета
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыОтчета")]
        public virtual StringWrapper ReportParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Показать фильтр
        /// </summary>
        [ActivityParameter(AlternativeName = "ПоказатьФильтр")]
        public BoolWrapper ShowFilter
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор CLOB
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторCLOB")]
        public NumberWrapper ClobID
        {
            get;
            set;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Скрипт-State</param>
        public Report2XMLVisualActivity(IScriptState scriptState)
            : base(scriptState) 
        {
            // The output wrapper is created up front, so it exists even when generation fails or
            // is cancelled. Its Value is only set on success.
            ClobID = new NumberWrapper();
        }

        protected override IView OnGetView()
        {
            return new Report2XMLWindow();
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // Reads m_Report, so it relies on OnStarting having loaded the report.
            return new RReport2XMLViewModel(this, m_Report.Name);
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // A missing or blank name records ERROR_PARAMS with the parameter's name and returns
            // before base.OnStarting.
            if (ReportName == null || string.IsNullOrWhiteSpace(ReportName.Value))
            {
                ScriptState.ErrorCollection.Add(new RError("ERROR_PARAMS", "ИмяОтчета"));
                Terminate();
                return;
            }

            string reportName = ReportName.Value;
            // GetReport gives a report or throws RReportNotFoundException for an unknown name, which
            // ends the start with that error, so m_Report is not null below.
            m_Report = CydaLixReport.GetReport(reportName) as CydaLixReport;

            m_SQLCollection = new CYDALIXCollection(m_Report);
            // The preset string fills the collection that both the filter and generation use. An
            // empty string leaves the collection as built from the report.
            if (ReportParameters != null && !string.IsNullOrEmpty(ReportParameters.Value))
            {
                m_SQLCollection.ParseParametersString(ReportParameters.Value, false);
            }
            
            base.OnStarting(parameters);
        }

        protected override bool CanTerminateOnTerminateChildActivity(IActivity activity)
        {
            return m_bCanTerminate;
        }

        protected override void OnTerminatingChildActivity(IActivity activity)
        {
            // Filter and generation children are told apart by type: only the filter is cast to
            // IFilterActivity here.
            var filter = activity as IFilterActivity;

            // By default a child's end also ends this activity. Only the accepted-filter branch
            // below turns that off.
            m_bCanTerminate = true;
            if (filter != null)
            {
                if (filter.Result.Status == ActivityResultStatus.Ok)
                {
                    // Filter Ok: this activity stays open and generation starts with the
                    // parameters as the filter left them.
                    m_bCanTerminate = false;
                    this.StartReport2XMLActivity();
                }
                else
                {
                    // A filter ending with any other status counts as a user cancel, and this
                    // activity ends.
                    ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
                }
            }
            else if (activity.Result.Status == ActivityResultStatus.Ok)
            {
                QUARATOR.Common.RLargeStringObject clob = activity.Result.ResultObject as QUARATOR.Common.RLargeStringObject;
                if (clob != null)
                    this.ClobID.Value = clob.ID;

                // Success clears errors collected earlier. If the result object is not a
                // large-string object, ClobID keeps its previous value.
                this.ScriptState.ErrorCollection.Clear();
            }            
            else if (activity.Result.ActivityException != null)
            {
                // Failure replaces earlier errors with the child's exception. A non-Ok end without
                // an exception is recorded as USER_BREAK.
                ScriptState.ErrorCollection.Clear();
                ScriptState.ErrorCollection.Add(activity.Result.ActivityException);
            }
            else
            {
                ScriptState.ErrorCollection.Add(RError.USER_BREAK);
            }

            base.OnTerminatingChildActivity(activity);
        }

        protected override void OnFinallyStarted()
        {
            // Showing the filter is the default: a null wrapper or a null value both show it, and
            // only an explicit false skips it.
            bool bShowFilter = true;
            if (ShowFilter != null)
            {
                if (ShowFilter.Value != null)
                    bShowFilter = (bool)ShowFilter.Value;
            }

            if (bShowFilter)
                this.StartReportFilter();
            else
                this.StartReport2XMLActivity();

            base.OnFinallyStarted();
        }

        private void StartReport2XMLActivity()
        {
            Report2XMLActivity activity = new Report2XMLActivity(m_Report, m_SQLCollection.Parameters);
            base.AddChildActivity(activity);

            // Puts the view model into its long-action state with a text naming the report.
            ViewModel.IsLongAction = true;
            ViewModel.LongActionText = "Формирование XML-представления для отчета " + m_Report.Name;

            activity.Start();
        }

        private void StartReportFilter()
        {
            // The filter implementation comes from the service locator. It receives the report,
            // m_SQLCollection.Parameters and the report's filter XAML under these parameter names.
            IFilterActivity filter = ServiceLocator.Instance.Resolve<IFilterActivity>();

            ActivityParameters actParameters = new ActivityParameters();
            RNamedNullableValue p = new RNamedNullableValue("Report", new ObjectWrapper(m_Report));
            actParameters.Add(p);
            p = new RNamedNullableValue("ParameterCollection", new ObjectWrapper(m_SQLCollection.Parameters));
            actParameters.Add(p);
            p = new RNamedNullableValue("FilterFormXaml", new StringWrapper(m_Report.AnyFilterXAML));
            actParameters.Add(p);

            base.AddChildActivity(filter);
            ViewModel.IsLongAction = true;
            ViewModel.LongActionText = "Фильтр отчета " + m_Report.Name;
            filter.Start(actParameters);
        }
    }
}
