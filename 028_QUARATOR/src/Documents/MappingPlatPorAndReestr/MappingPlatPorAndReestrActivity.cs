/*
 * Carries report names, report parameter strings and function names supplied as activity
 * parameters, and on start copies the non-blank ones into a view model before calling the base
 * start. The model is built once, on first access to ViewModel1, and shared with OnGetViewModel,
 * while OnGetView creates a new view per call. No defaults are applied, so a blank parameter
 * leaves the model's own value in place.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.DataType;
using QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.UIContext;
using QUARATOR.Utility;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Documents.MappingPlatPorAndReestr
{
    public class MappingPlatPorAndReestrActivity
        : RBasePhaseActivity
    {
        #region Fields

        /// <summary>
        /// Protected, so a subclass can set it before first access; ViewModel1 only builds a model
        /// while this field is null.
        /// </summary>
        protected RMappingPlatPorAndReestrModel _viewModel;

        /// <summary>
        /// Parameter backing fields start as empty wrappers, so the properties are non-null unless
        /// a setter assigns null.
        /// </summary>
        StringWrapper _reportParam = new StringWrapper();

        StringWrapper _notMappedReestrReport = new StringWrapper();

        StringWrapper _platPorReport = new StringWrapper();

        StringWrapper _platPorReportParam = new StringWrapper();

        StringWrapper _testClipName = new StringWrapper();

        StringWrapper _differentSummPlFunction = new StringWrapper();

        StringWrapper _clipVisualReport = new StringWrapper();

        StringWrapper _findClipReport = new StringWrapper();

        StringWrapper _isMyClipReportName = new StringWrapper();

        StringWrapper _isMyClipParam = new StringWrapper();


        #endregion

        /// <summary>
        /// Forwards the script state to the base; the view model is not created here.
        /// </summary>
        public MappingPlatPorAndReestrActivity(QUARATOR.Core.OperationEngine.IScriptState ss)
            : base(ss)
        {
        }

        #region MTADataLoaderActivity Overrides

        /// <summary>
        /// Returns the cached model, creating it on the first call.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return ViewModel1;
        }

        /// <summary>
        /// Builds a fresh view each time it is called.
        /// </summary>
        protected override IView OnGetView()
        {
            return new RMappingPlatPorAndReestrView();
        }

        /// <summary>
        /// Each guarded parameter overwrites the matching model property; base.OnStarted runs last
        /// so the base sees the filled model.
        /// </summary>
        protected override void OnStarted()
        {
            // Формируем ViewModel

            if (!String.IsNullOrWhiteSpace(NotMappedReestrReport.Value))
            {
                this.ViewModel1.ReestrReportName = NotMappedReestrReport.Value;
            }

            if (!String.IsNullOrWhiteSpace(ReestrPeportParam.Value))
            {
                this.ViewModel1.ReestrFilterReportParametrsString = ReestrPeportParam.Value;
            }

            if (!String.IsNullOrWhiteSpace(PlatPorReport.Value))
            {
                this.ViewModel1.PlatPorReportName = PlatPorReport.Value;
            }

            if (!String.IsNullOrWhiteSpace(PlatPorReportParam.Value))
            {
                this.ViewModel1.PlatPorFilterReportParametrsString = PlatPorReportParam.Value;
            }

            // These two guards also accept a null wrapper, treating it like a blank value.
            if (TestClipName != null && !String.IsNullOrWhiteSpace(TestClipName.Value))
            {
                this.ViewModel1.TestClipName = TestClipName.Value;
            }

            if (FindClipReport != null && !String.IsNullOrWhiteSpace(FindClipReport.Value))
            {
                this.ViewModel1.FindClipReportName = FindClipReport.Value;
            }

            // IsNull is used here instead of a whitespace test, so how blank strings are handled
            // depends on the wrapper's IsNull.
            if (IsMyClipReportName != null && !IsMyClipReportName.IsNull)
            {
                this.ViewModel1.IsMyClipReportName = IsMyClipReportName.Value;
            }

            if (IsMyClipReportParameters != null && !IsMyClipReportParameters.IsNull)
            {
                this.ViewModel1.IsMyClipReportParameters = IsMyClipReportParameters.Value;
            }
            base.OnStarted();
        }

        #endregion
        #region Parameters

        /// <summary>
        /// Each parameter property carries ActivityParameter with an alternative name, and its
        /// setter replaces the wrapper, so a null assignment is possible. This one feeds
        /// ReestrFilterReportParametrsString.
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыOтчетаНачиткиРеестров")]
        public StringWrapper ReestrPeportParam { get { return _reportParam; } set { _reportParam = value; } }

        /// <summary>
        /// Feeds ReestrReportName; when blank, the model keeps its own report name.
        /// </summary>
        [ActivityParameter(AlternativeName = "ОтчетНачиткиРеестров")]
        public StringWrapper NotMappedReestrReport { get { return _notMappedReestrReport; } set { _notMappedReestrReport = value; } }

        [ActivityParameter(AlternativeName = "ОтчетНачиткиПлатежныхПоручений")]
        public StringWrapper PlatPorReport { get { return _platPorReport; } set { _platPorReport = value; } }

        [ActivityParameter(AlternativeName = "ПараметрыОтчетаНачиткиПлатежныхПоручений")]
        public StringWrapper PlatPorReportParam { get { return _platPorReportParam; } set { _platPorReportParam = value; } }

        [ActivityParameter(AlternativeName = "ОтчетПроверкиПапки")]
        public StringWrapper TestClipName { get { return _testClipName; } set { _testClipName = value; } }

        [ActivityParameter(AlternativeName = "ФункцияПолченияОстаткаДенегУПлатежногоПоручения")]
        public StringWrapper DifferentSummPlFunctiont { get { return _differentSummPlFunction; } set { _differentSummPlFunction = value; } }

        [ActivityParameter(AlternativeName = "ОтчетВизуализацииПапокСопоставленныхДокументов")]
        public StringWrapper ClipVisualReport { get { return _clipVisualReport; } set { _clipVisualReport = value; } }

        [ActivityParameter(AlternativeName = "ОтчетНачиткиПапок")]
        public StringWrapper FindClipReport { get { return _findClipReport; } set { _findClipReport = value; } }

        [ActivityParameter(AlternativeName = "ОтчетОпределенияПринадлежностиПапки")]
        public StringWrapper IsMyClipReportName { get { return _isMyClipReportName; } set { _isMyClipReportName = value; } }

        /// <summary>
        /// Backed by _isMyClipParam; feeds IsMyClipReportParameters.
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыОтчетаОпределенияПринадлежностиПапки")]
        public StringWrapper IsMyClipReportParameters { get { return _isMyClipParam; } set { _isMyClipParam = value; } }

        #endregion
        #region View Model
        /// <summary>
        /// Builds the model on first read with this activity passed in, caches it in _viewModel and
        /// returns that same instance afterwards.
        /// </summary>
        public RMappingPlatPorAndReestrModel ViewModel1
        {
            get
            {
                if (_viewModel == null)
                {
                    _viewModel = new RMappingPlatPorAndReestrModel(this);
                }
                return _viewModel;
            }
        }
        #endregion
    }
}
