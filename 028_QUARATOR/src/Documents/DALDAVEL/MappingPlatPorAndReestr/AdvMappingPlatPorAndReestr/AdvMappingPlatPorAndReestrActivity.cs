/*
 * An activity takes ten string parameters, each under its own alternative name: report names,
 * report parameter strings, a folder name and a function name. It creates one view model on first
 * use, bound to itself, and returns a new view on each request. When started, it copies each
 * supplied parameter into that view model and then runs the base start logic. Parameters left
 * blank, or flagged null for the last two, leave the view model's own values in place.
 */
using System.Windows.Controls;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.XamlControls;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr.AdvMappingPlatPorAndReestr
{
    public class AdvMappingPlatPorAndReestrActivity : RBasePhaseActivity
    {
        #region Параметры

        /// <summary>
        /// Each backing field below starts as a new StringWrapper. Reading Value in OnStarted
        /// therefore works even if the host never assigns that parameter. Each setter stores
        /// whatever wrapper the host passes in.
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыOтчетаНачиткиРеестров")]
        public StringWrapper ReestrPeportParam
        {
            get { return _reportParam; }
            set { _reportParam = value; }
        }
        private StringWrapper _reportParam = new StringWrapper();

        [ActivityParameter(AlternativeName = "ОтчетНачиткиРеестров")]
        public StringWrapper NotMappedReestrReport
        {
            get { return _notMappedReestrReport; }
            set { _notMappedReestrReport = value; }
        }
        private StringWrapper _notMappedReestrReport = new StringWrapper();


        [ActivityParameter(AlternativeName = "ОтчетНачиткиПлатежныхПоручений")]
        public StringWrapper PlatPorReport
        {
            get { return _platPorReport; }
            set { _platPorReport = value; }
        }
        private StringWrapper _platPorReport = new StringWrapper();

        [ActivityParameter(AlternativeName = "ПараметрыОтчетаНачиткиПлатежныхПоручений")]
        public StringWrapper PlatPorReportParam
        {
            get { return _platPorReportParam; }
            set { _platPorReportParam = value; }
        }
        private StringWrapper _platPorReportParam = new StringWrapper();

        [ActivityParameter(AlternativeName = "ОтчетПроверкиПапки")]
        public StringWrapper TestClipName
        {
            get { return _testClipName; }
            set { _testClipName = value; }
        }
        private StringWrapper _testClipName = new StringWrapper();

        [ActivityParameter(AlternativeName = "ФункцияПолченияОстаткаДенегУПлатежногоПоручения")]
        public StringWrapper DifferentSummPlFunctiont
        {
            get { return _differentSummPlFunction; }
            set { _differentSummPlFunction = value; }
        }
        private StringWrapper _differentSummPlFunction = new StringWrapper();

        [ActivityParameter(AlternativeName = "ОтчетВизуализацииПапокСопоставленныхДокументов")]
        public StringWrapper ClipVisualReport
        {
            get { return _clipVisualReport; }
            set { _clipVisualReport = value; }
        }
        private StringWrapper _clipVisualReport = new StringWrapper();

        [ActivityParameter(AlternativeName = "ОтчетНачиткиПапок")]
        public StringWrapper FindClipReport
        {
            get { return _findClipReport; }
            set { _findClipReport = value; }
        }
        private StringWrapper _findClipReport = new StringWrapper();


        [ActivityParameter(AlternativeName = "ОтчетОпределенияПринадлежностиПапки")]
        public StringWrapper IsMyClipReportName
        {
            get { return _isMyClipReportName; }
            set { _isMyClipReportName = value; }
        }
        private StringWrapper _isMyClipReportName = new StringWrapper();

        [ActivityParameter(AlternativeName = "ПараметрыОтчетаОпределенияПринадлежностиПапки")]
        public StringWrapper IsMyClipReportParameters
        {
            get { return _isMyClipParam; }
            set { _isMyClipParam = value; }
        }
        private StringWrapper _isMyClipParam = new StringWrapper();
        #endregion

        /// <summary>
        /// The constructor only passes the script state to the base activity. All setup of the view
        /// model waits until OnStarted.
        /// </summary>
        public AdvMappingPlatPorAndReestrActivity(IScriptState ss)
            : base(ss)
        {
        }

        private AdvMappingPlatPorAndReestrModel _viewModel;
        /// <summary>
        /// The view model is created on first access and cached. OnGetViewModel and OnStarted
        /// therefore work on the same instance, whichever of them runs first.
        /// </summary>
        public AdvMappingPlatPorAndReestrModel ViewModel1
        {
            get
            {
                if (_viewModel == null)
                {
                    // The model receives this activity as its constructor argument.
                    _viewModel = new AdvMappingPlatPorAndReestrModel(this);
                }
                return _viewModel;
            }
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            return ViewModel1;
        }

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            // Unlike the view model, the view is not cached, so each call returns a fresh
            // AdvMappingPlatPorAndReestrView.
            return new AdvMappingPlatPorAndReestrView();
        }

        /// <summary>
        /// Each parameter is copied only when it carries a usable value; otherwise the view model
        /// keeps its own default. For example, a value of "   " fails the IsNullOrWhiteSpace test,
        /// so ReestrReportName stays unchanged.
        /// </summary>
        protected override void OnStarted()
        {
            if (!string.IsNullOrWhiteSpace(NotMappedReestrReport.Value))
            {
                ViewModel1.ReestrReportName = NotMappedReestrReport.Value;
            }

            if (!string.IsNullOrWhiteSpace(ReestrPeportParam.Value))
            {
                ViewModel1.ReestrFilterReportParametrsString = ReestrPeportParam.Value;
            }

            if (!string.IsNullOrWhiteSpace(PlatPorReport.Value))
            {
                ViewModel1.PlatPorReportName = PlatPorReport.Value;
            }

            if (!string.IsNullOrWhiteSpace(PlatPorReportParam.Value))
            {
                ViewModel1.PlatPorFilterReportParametrsString = PlatPorReportParam.Value;
            }

            // From here on, the checks also test the wrapper itself for null before reading Value.
            // The four checks above read Value directly.
            if (TestClipName != null && !string.IsNullOrWhiteSpace(TestClipName.Value))
            {
                ViewModel1.TestClipName = TestClipName.Value;
            }

            if (FindClipReport != null && !string.IsNullOrWhiteSpace(FindClipReport.Value))
            {
                ViewModel1.FindClipReportName = FindClipReport.Value;
            }

            if (ClipVisualReport != null && !string.IsNullOrWhiteSpace(ClipVisualReport.Value))
            {
                ViewModel1.ClipVisualReportName = ClipVisualReport.Value;
            }

            if (DifferentSummPlFunctiont != null && !string.IsNullOrWhiteSpace(DifferentSummPlFunctiont.Value))
            {
                ViewModel1.DifferentSummPlFunction = DifferentSummPlFunctiont.Value;
            }

            // These last two checks test only the wrapper's IsNull flag, not blankness. A blank
            // string that is not flagged null is still copied and replaces the view model's value.
            if (IsMyClipReportName != null && !IsMyClipReportName.IsNull)
            {
                ViewModel1.IsMyClipReportName = IsMyClipReportName.Value;
            }

            if (IsMyClipReportParameters != null && !IsMyClipReportParameters.IsNull)
            {
                ViewModel1.IsMyClipReportParameters = IsMyClipReportParameters.Value;
            }

            // The base start runs only after every assignment above has been made.
            base.OnStarted();
        }
    }
}
