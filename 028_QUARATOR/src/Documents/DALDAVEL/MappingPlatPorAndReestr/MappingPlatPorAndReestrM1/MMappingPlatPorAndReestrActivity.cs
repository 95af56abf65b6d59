/*
 * Holds report names, report parameter strings, function names and operation identifiers supplied
 * as activity parameters, and on start copies them into a view model before the base start logic
 * runs. OnGetViewModel and the ViewModel1 property share one model instance created on first
 * access, while OnGetView builds a new view on every call. Three report names fall back to fixed
 * defaults when their parameter is blank. The other values overwrite the model only when present,
 * so otherwise the model keeps its own values.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.DataType;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.UIContext;
using QUARATOR.Utility;
using QUARATOR.Core.OperationEngine;


namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr.MappingPlatPorAndReestrM1
{
    public class MMappingPlatPorAndReestrActivity : RBasePhaseActivity
    {
        #region Fields

        /// <summary>
        /// Null until ViewModel1 is first read; after that it holds the single model instance that
        /// every later read returns.
        /// </summary>
        MMappingPlatPorAndReestrModel _viewModel;

        /// <summary>
        /// Every parameter backing field starts as a fresh empty wrapper, so the properties return
        /// a non-null wrapper unless a caller assigns null through a setter.
        /// </summary>
        StringWrapper _reportParam = new StringWrapper();

        StringWrapper _notMappedReestrReport = new StringWrapper();

        StringWrapper _platPorReport = new StringWrapper();

        StringWrapper _platPorReportParam = new StringWrapper();

        StringWrapper _testClipName = new StringWrapper();

        StringWrapper _testClipReportParameters = new StringWrapper();

        StringWrapper _clipVisualReport = new StringWrapper();

        StringWrapper _findClipReport = new StringWrapper();

        StringWrapper _findClipReportParameters = new StringWrapper();

        StringWrapper _differentSummPlFunction = new StringWrapper();

        StringWrapper _differentSummComFunction = new StringWrapper();

        NumberWrapper _runOperationId = new NumberWrapper();

        StringWrapper _isMyClipReportName = new StringWrapper();

        StringWrapper _isMyClipParam = new StringWrapper();

        NumberWrapper _rejectReestr = new NumberWrapper();

        NumberWrapper _appointRegistryForCalculationWithoutPp = new NumberWrapper();

        NumberWrapper _ClipAddInfoNum = new NumberWrapper();

        #endregion

        /// <summary>
        /// Only forwards the script state to the base class; the view model is not built here but
        /// on first access to ViewModel1.
        /// </summary>
        public MMappingPlatPorAndReestrActivity(QUARATOR.Core.OperationEngine.IScriptState ss)
            : base(ss)
        {
        }

        #region MTADataLoaderActivity Overrides

        /// <summary>
        /// Going through ViewModel1 means the first call creates the model and later calls get that
        /// same instance, so the values set in OnStarted are the ones this method hands out.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return ViewModel1;
        }

        /// <summary>
        /// A new view object is created on each call; it is not cached the way the view model is.
        /// </summary>
        protected override IView OnGetView()
        {
            return new MMappingPlatPorAndReestrView();
        }

        /// <summary>
        /// Runs each parameter through a guard and writes it to the view model, then calls the base
        /// start last so the base runs against an already populated model.
        /// </summary>
        protected override void OnStarted()
        {
            // Формируем ViewModel

            if (!String.IsNullOrWhiteSpace(NotMappedReestrReport.Value))
            {
                this.ViewModel1.ReestrReportName = NotMappedReestrReport.Value;
            }
            else
            {
                // Fallback report name when the parameter is blank; for example, a Value of three
                // spaces selects RegistryList.
                ViewModel1.ReestrReportName = "RegistryList";
            }

            // No fallback here: a blank parameter leaves the model's own filter parameter string
            // untouched.
            if (!String.IsNullOrWhiteSpace(ReestrPeportParam.Value))
            {
                this.ViewModel1.ReestrFilterReportParametrsString = ReestrPeportParam.Value;
            }

            if (!String.IsNullOrWhiteSpace(PlatPorReport.Value))
            {
                this.ViewModel1.PlatPorReportName = PlatPorReport.Value;
            }
            else
            {
                // Same pattern as the registry report: a null, empty or whitespace value selects
                // RemittanceList.
                ViewModel1.PlatPorReportName = "RemittanceList";
            }

            if (!String.IsNullOrWhiteSpace(PlatPorReportParam.Value))
            {
                this.ViewModel1.PlatPorFilterReportParametrsString = PlatPorReportParam.Value;
            }

            // From here on each guard tests the wrapper itself for null first, so a null wrapper
            // is handled like a blank value.
            if (TestClipName != null && !String.IsNullOrWhiteSpace(TestClipName.Value))
            {
                this.ViewModel1.TestClipName = TestClipName.Value;
            }
            else
            {
                // Reached both for a null wrapper and for a blank value, so after this if/else the
                // model always has some test report name.
                ViewModel1.TestClipName = "CheckClip";
            }


            // The remaining string parameters have no default; when blank, the matching model
            // property keeps whatever value the model already had.
            if (TestClipReportParameters != null && !String.IsNullOrWhiteSpace(TestClipReportParameters.Value))
            {
                this.ViewModel1.TestClipParameters = TestClipReportParameters.Value;
            }

            if (FindClipReport != null && !String.IsNullOrWhiteSpace(FindClipReport.Value))
            {
                this.ViewModel1.FindClipReportName = FindClipReport.Value;
            }

            if (FindClipReportParameters != null && !String.IsNullOrWhiteSpace(FindClipReportParameters.Value))
            {
                this.ViewModel1.FindClipParametrsString = FindClipReportParameters.Value;
            }

            if (ClipVisualReport != null && !String.IsNullOrWhiteSpace(ClipVisualReport.Value))
            {
                this.ViewModel1.ClipVisualReportName = ClipVisualReport.Value;
            }

            if (DifferentSummPlFunctiont != null && !String.IsNullOrWhiteSpace(DifferentSummPlFunctiont.Value))
            {
                this.ViewModel1.DifferentSummPlFunction = DifferentSummPlFunctiont.Value;
            }

            // Number parameters are guarded with IsNull instead of a whitespace test and converted
            // to decimal before assignment; this one uses Convert.ToDecimal, while the later ones
            // use an explicit cast.
            if (RunOperationId != null && !RunOperationId.IsNull)
            {
                this.ViewModel1.RunOperationId = Convert.ToDecimal(RunOperationId.Value);
            }

            // These string wrappers are tested with IsNull rather than IsNullOrWhiteSpace, so
            // whether an empty or whitespace-only value is copied depends on how the wrapper
            // defines IsNull.
            if (DifferentSummComFunction != null && !DifferentSummComFunction.IsNull)
            {
                this.ViewModel1.DifferentSummComFunction = DifferentSummComFunction.Value;
            }

            if (IsMyClipReportName != null && !IsMyClipReportName.IsNull)
            {
                this.ViewModel1.IsMyClipReportName = IsMyClipReportName.Value;
            }

            if (IsMyClipReportParameters != null && !IsMyClipReportParameters.IsNull)
            {
                this.ViewModel1.IsMyClipReportParameters = IsMyClipReportParameters.Value;
            }

            if (RejectReestrOperationId != null && !RejectReestrOperationId.IsNull)
            {
                this.ViewModel1.RejectReestrOperationId = (decimal)RejectReestrOperationId.Value;
            }

            if (AppointRegistryForCalculationWithoutPp != null && !AppointRegistryForCalculationWithoutPp.IsNull)
            {
                this.ViewModel1.AppointRegistryForCalculationWithoutPp = (decimal)AppointRegistryForCalculationWithoutPp.Value;
            }

            // This is the last copy before the base call; a new parameter must be copied above
            // base.OnStarted for its value to be in the model when the base starts.
            if (ClipAddInfoNum != null && !ClipAddInfoNum.IsNull)
            {
                this.ViewModel1.ClipAddInfoNum = (decimal)ClipAddInfoNum.Value;
            }

            base.OnStarted();
        }

        #endregion
        #region Parameters

        /// <summary>
        /// Each parameter is a property marked with ActivityParameter and an alternative name, and
        /// its setter replaces the whole wrapper, which is why the later guards check for a null
        /// wrapper. This one feeds ReestrFilterReportParametrsString.
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыOтчетаНачиткиРеестров")]
        public StringWrapper ReestrPeportParam { get { return _reportParam; } set { _reportParam = value; } }

        /// <summary>
        /// Feeds ReestrReportName; a blank value means the RegistryList default.
        /// </summary>
        [ActivityParameter(AlternativeName = "ОтчетНачиткиРеестров")]
        public StringWrapper NotMappedReestrReport { get { return _notMappedReestrReport; } set { _notMappedReestrReport = value; } }

        /// <summary>
        /// Feeds PlatPorReportName, defaulting to RemittanceList.
        /// </summary>
        [ActivityParameter(AlternativeName = "ОтчетНачиткиПлатежныхПоручений")]
        public StringWrapper PlatPorReport { get { return _platPorReport; } set { _platPorReport = value; } }

        [ActivityParameter(AlternativeName = "ПараметрыОтчетаНачиткиПлатежныхПоручений")]
        public StringWrapper PlatPorReportParam { get { return _platPorReportParam; } set { _platPorReportParam = value; } }

        /// <summary>
        /// Feeds the model's TestClipName, defaulting to CheckClip.
        /// </summary>
        [ActivityParameter(AlternativeName = "ОтчетПроверкиПапки")]
        public StringWrapper TestClipName { get { return _testClipName; } set { _testClipName = value; } }

        [ActivityParameter(AlternativeName = "ПараметрыОтчетаПроверкиПапки")]
        public StringWrapper TestClipReportParameters { get { return _testClipReportParameters; } set { _testClipReportParameters = value; } }

        [ActivityParameter(AlternativeName = "ОтчетВизуализацииПапокСопоставленныхДокументов")]
        public StringWrapper ClipVisualReport { get { return _clipVisualReport; } set { _clipVisualReport = value; } }

        [ActivityParameter(AlternativeName = "ОтчетНачиткиПапок")]
        public StringWrapper FindClipReport { get { return _findClipReport; } set { _findClipReport = value; } }

        [ActivityParameter(AlternativeName = "ПараметрыОтчетаНачиткиПапок")]
        public StringWrapper FindClipReportParameters { get { return _findClipReportParameters; } set { _findClipReportParameters = value; } }

        /// <summary>
        /// Feeds the model's DifferentSummPlFunction and is guarded by a whitespace test.
        /// </summary>
        [ActivityParameter(AlternativeName = "ФункцияПолченияОстаткаДенегУПлатежногоПоручения")]
        public StringWrapper DifferentSummPlFunctiont { get { return _differentSummPlFunction; } set { _differentSummPlFunction = value; } }

        /// <summary>
        /// Feeds DifferentSummComFunction and, unlike the other function name, is guarded by
        /// IsNull.
        /// </summary>
        [ActivityParameter(AlternativeName = "ФункцияПолченияРазницыРассчитаннойИУплаченнойКомиссии")]
        public StringWrapper DifferentSummComFunction { get { return _differentSummComFunction; } set { _differentSummComFunction = value; } }

        /// <summary>
        /// Copied as a decimal into the model's RunOperationId when not null.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторОперацииЗапускаСопоставленнойПапкиНаИсполнение")]
        public NumberWrapper RunOperationId { get { return _runOperationId; } set { _runOperationId = value; } }

        [ActivityParameter(AlternativeName = "ОтчетОпределенияПринадлежностиПапки")]
        public StringWrapper IsMyClipReportName { get { return _isMyClipReportName; } set { _isMyClipReportName = value; } }

        /// <summary>
        /// Backed by _isMyClipParam; feeds IsMyClipReportParameters.
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыОтчетаОпределенияПринадлежностиПапки")]
        public StringWrapper IsMyClipReportParameters { get { return _isMyClipParam; } set { _isMyClipParam = value; } }

        /// <summary>
        /// Backed by _rejectReestr; cast to decimal and stored as RejectReestrOperationId.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторОперацииОтклоненияРеестра")]
        public NumberWrapper RejectReestrOperationId { get { return _rejectReestr; } set { _rejectReestr = value; } }

        /// <summary>
        /// This parameter and ClipAddInfoNum are both cast to decimal and copied under the same
        /// property names on the model.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторОперацииЗапускаРеестраНаИсполнениеБезПлатежногоПоручения")]
        public NumberWrapper AppointRegistryForCalculationWithoutPp { get { return _appointRegistryForCalculationWithoutPp; } set { _appointRegistryForCalculationWithoutPp = value; } }

        [ActivityParameter(AlternativeName = "ИдентификаторДопИнформОбработаноОперациейРучногоСопоставления")]
        public NumberWrapper ClipAddInfoNum { get { return _ClipAddInfoNum; } set { _ClipAddInfoNum = value; } }
        #endregion
        #region View Model
        /// <summary>
        /// Creates the model on first read, passing this activity to its constructor, and caches it
        /// in _viewModel; OnStarted and OnGetViewModel both go through here, so they share one
        /// instance.
        /// </summary>
        public MMappingPlatPorAndReestrModel ViewModel1
        {
            get
            {
                if (_viewModel == null)
                {
                    _viewModel = new MMappingPlatPorAndReestrModel(this);
                }
                return _viewModel;
            }
        }
        #endregion
    }
}
