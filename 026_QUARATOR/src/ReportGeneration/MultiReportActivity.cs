/*
 * Hosts a multi-report view as a script phase. OnStarting checks the report name, copies the
 * script parameters into the MultiReportModel created by OnGetViewModel, and gives it the
 * MultiReportView as its container. It then queues the model's Init on the WPF dispatcher at
 * Background priority. The private underscore properties turn parameter wrappers into plain values
 * with defaults. OnTerminating disposes the model and drops USER_CANCEL from the script's errors.
 */
using System;
using System.Windows;
using QUARATOR.Core;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using QUARATOR.Common;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Protocol.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ReportGeneration
{
    public class MultiReportActivity : RBasePhaseActivity
    {
        private string _tableFormName;
        private string _reportParameters;
        private string _phaseWindowHeader;
        /// <summary>
        /// Default 1 maps to Dock.Top, since WPF's Dock is Left = 0, Top = 1, Right = 2, Bottom =
        /// 3.
        /// </summary>
        private int _tabPosition = 1;
        private bool _igioreTabErrors;
        private NumberWrapper _showMetaDataMenu;
        private RShowMenuFlags flags;

        [ActivityParameter(AlternativeName = "ИмяОтчета")]
        public virtual StringWrapper ReportName { get; set; }

        /// <summary>
        /// Caches the first non-empty value. A null or empty parameter leaves the cache null, so it
        /// is checked again on every read.
        /// </summary>
        private string _TableFormName
        {
            get
            {
                if (_tableFormName == null && TableFormName != null && !string.IsNullOrEmpty(TableFormName.Value))
                {
                    _tableFormName = TableFormName.Value;
                }
                return _tableFormName;
            }
        }

        [ActivityParameter(AlternativeName = "ИмяФормыТаблицы")]
        public virtual StringWrapper TableFormName { get; set; }

        private string _ReportParameters
        {
            get
            {
                if (_reportParameters == null && ReportParameters != null && !string.IsNullOrEmpty(ReportParameters.Value))
                {
                    _reportParameters = ReportParameters.Value;
                }
                return _reportParameters;
            }
        }

        [ActivityParameter(AlternativeName = "ПараметрыОтчета")]
        public virtual StringWrapper ReportParameters { get; set; }

        private string _PhaseWindowHeader
        {
            get
            {
                if (_phaseWindowHeader == null && PhaseWindowHeader != null && !string.IsNullOrEmpty(PhaseWindowHeader.Value))
                {
                    _phaseWindowHeader = PhaseWindowHeader.Value;
                }
                return _phaseWindowHeader;
            }
        }

        [ActivityParameter(AlternativeName = "ЗаголовокОкнаЭтапа")]
        public virtual StringWrapper PhaseWindowHeader { get; set; }

        /// <summary>
        /// Unlike the string properties, this overwrites the cached value on every read whenever
        /// the parameter is set. Convert.ToInt16 throws for values outside the short range, for
        /// example 40000.
        /// </summary>
        private int _TabStripPlacement
        {
            get
            {
                if (TabPosition != null && !TabPosition.IsNull)
                {
                    _tabPosition = Convert.ToInt16(TabPosition.Value);
                }
                return _tabPosition;
            }
        }

        [ActivityParameter(AlternativeName = "РасположениеТаба")]
        public virtual NumberWrapper TabPosition { get; set; }


        /// <summary>
        /// Keeps false when ПродолжатьЕслиОшибкаВкладки is not supplied.
        /// </summary>
        private bool _IgioreTabErrors
        {
            get
            {
                if (IgioreTabErrors != null && !IgioreTabErrors.IsNull)
                {
                    _igioreTabErrors = IgioreTabErrors.Value.Value;
                }
                return _igioreTabErrors;
            }
        }

        [ActivityParameter(AlternativeName = "ПродолжатьЕслиОшибкаВкладки")]
        public virtual BoolWrapper IgioreTabErrors { get; set; }


        [ActivityParameter(AlternativeName = "ФлагиНастройкиМеню")]
        /// <summary>
        /// Флаги для отображения номенклатуры меню 
        /// 1 bit - пункты меню конструктора 
        /// 2 bit - пункты меню для выделенных объектов 
        /// 3 bit - пункты меню начитанные из отчета 
        /// </summary>
        public NumberWrapper ShowMenuFlags
        {
            get { return _showMetaDataMenu; }
            set { _showMetaDataMenu = value; }
        }

        public MultiReportActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // Base start runs first, so the checks below run after it and can still terminate the
            // phase.
            base.OnStarting(parameters);
            //проверяем имя отчета
            if (ReportName.IsNull || string.IsNullOrWhiteSpace(ReportName.Value))
            {
                ScriptState.AddError("ERROR_PARAMS", "Не задано имя  отчета");
                Terminate();
                return;
            }
            var currentViewModel = ViewModel as MultiReportModel;
            currentViewModel.ReportName = ReportName.Value;
            currentViewModel.ReportParameters = _ReportParameters;
            currentViewModel.TableFormName = _TableFormName;
            currentViewModel.IgioreTabErrors = _IgioreTabErrors;
            // The catch covers the Convert.ToInt16 overflow in _TabStripPlacement and anything the
            // model's setter throws. The cast to Dock itself does not range-check, so a value such
            // as 7 is not caught here.
            try
            {
                currentViewModel.TabStripPlacement = (Dock)_TabStripPlacement;
            }
            catch (Exception)
            {
                ScriptState.AddError("ERROR_PARAMS", "Не корректно задан параметр \"РасположениеТаба\"");
                Terminate();
                return;
            }
            // Null when the view is not a FrameworkElement.
            currentViewModel.MainConteiner = View as FrameworkElement;

            if (!string.IsNullOrWhiteSpace(_PhaseWindowHeader))
            {
                currentViewModel.Title = _PhaseWindowHeader;
            }

            if (ShowMenuFlags != null && !ShowMenuFlags.IsNull)
            {
                // Formats the number with at least two digits, so 5 becomes "05", which
                // Enum.TryParse reads as 5. A numeric string parses even when it matches no named
                // flag combination. This phase reports a failed parse by throwing, not by
                // terminating.
                string metaDataMenu = string.Format("{0:0#}", ShowMenuFlags.Value);
                if (Enum.TryParse<RShowMenuFlags>(metaDataMenu, out flags))
                    currentViewModel.ShowMetaDataMenu = flags;
                else
                    throw new Exception(string.Format("Не смог преобразовать {0} в RShowMenuFlags {1}" +
                        "допустимые значения" +
                        "1 bit  пункты меню конструктора {1}" +
                        "2 bit  пункты меню для выделенных объектов {1}3 bit" +
                        "  пункты меню начитанные из отчета", ShowMenuFlags.Value, Environment.NewLine));

            }

            // Init runs later on the UI thread, after OnStarting has returned, so the view can
            // appear before the report data is loaded.
            var viewLoadingStart = new ThreadStart(currentViewModel.Init);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, viewLoadingStart);
        }

        protected override IView OnGetView()
        {
            return new QUARATOR.CoreActivities.DataGrid.MultyReportView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new MultiReportModel(this);
        }

        protected override void OnTerminating()
        {
            // The model is disposed before USER_CANCEL is removed, so a user cancel during this
            // phase is not left in the script's error collection.
            var model = ViewModel as MultiReportModel;
            model.Dispose();
            ((RErrorCollection)ScriptState.ErrorCollection).Remove(RError.USER_CANCEL);
            base.OnTerminating();
        }


    }

}
