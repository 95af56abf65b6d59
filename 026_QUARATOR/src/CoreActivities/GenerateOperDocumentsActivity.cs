/*
 * Generates operational documents for the current operation by running
 * REPORT_MANAGER.GenerateDocumentsAsLongAction as a long procedure, optionally after the user
 * edits report parameters. On start, the view model queries LongProcedureInfo for that procedure.
 * A Stidd of 0 routes to an InputOperParamActivity child that collects the report filter; any
 * other result starts the procedure at once. When the input child ends without a cancel or errors,
 * the procedure starts with every argument packed into one '¤'-delimited string. The activity
 * terminates itself once no child activities remain.
 */
using System;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.CoreActivities.InputOperParam;
using QUARATOR.Core.Security;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.BankOperation;
using System.Linq;
using System.Windows.Controls;
using QUARATOR.BODataExport;
using QUARATOR.Core.OperationEngine;
using QUARATOR.DataExport;
using QUARATOR.Interfaces;
using QUARATOR.Modules.Security;
using QUARATOR.Activity.Core.LongProcedure.Internal.Service;
using QUARATOR.Business.External.QUARATORService.WCF;
using System.Text.RegularExpressions;
using QUARATOR.Business.TypeManager.ReportManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.TypeManager;
namespace QUARATOR.CoreActivities
{
    public class GenerateOperDocumentsActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Has no initializer, so a scenario that never sets AddProcedureUP leaves it null;
        /// StartLongProc then passes no additional procedure when not rolling back.
        /// </summary>
        StringWrapper _addProcedureUP;
        StringWrapper _addProcedureRollBack = new StringWrapper();
        NumberWrapper _typicalOperation = new NumberWrapper();
        /// <summary>
        /// Defaults to 1, so one operation is requested unless the scenario overrides it.
        /// </summary>
        NumberWrapper _operationCount =new NumberWrapper(1m);
        StringWrapper _reportName;
        /// <summary>
        /// Starts as an empty wrapper because StartInputParam and StartLongProc read its Value
        /// directly.
        /// </summary>
        StringWrapper _reportParameres =new StringWrapper();
        BoolWrapper _showFilter;
        /// <summary>
        /// Set only by the ShowFilrer getter when it supplies its default. It is passed to the
        /// input child as ShowFormIfNess, so the form appears only if some parameter is not hidden.
        /// </summary>
        internal bool _showIfNess;
        BoolWrapper _autoHideInputParam;
        BoolWrapper _saveParamInN14;
        [ActivityParameter(AlternativeName = "ДополнительнаяПроцедураНаката")]
        public StringWrapper AddProcedureUP
        {
            get { return _addProcedureUP; }
            set { _addProcedureUP = value; }
        }
        [ActivityParameter(AlternativeName = "ДополнительнаяПроцедураОтката")]
        public StringWrapper AddProcedureRollBack
        {
            get { return _addProcedureRollBack; }
            set { _addProcedureRollBack = value; }
        }
        [ActivityParameter(AlternativeName = "ТиповаяОперация")]
        public NumberWrapper TypicalOperation
        {
            get { return _typicalOperation; }
            set { _typicalOperation = value; }
        }
        [ActivityParameter(AlternativeName = "КоличествоОпераций")]
        public NumberWrapper OperationCount
        {
            get { return _operationCount; }
            set { _operationCount = value; }
        }
        [ActivityParameter(AlternativeName = "КоличествоОперационныхДокументов")]
        public NumberWrapper OperationDocumentsCount { get; set; }
        [ActivityParameter(AlternativeName = "ИмяОтчета")]
        public StringWrapper ReportName
        {
            get { return _reportName; }
            set { _reportName = value; }
        }
        [ActivityParameter(AlternativeName = "ПараметрыОтчета")]
        public virtual StringWrapper ReportParameres
        {
            get { return _reportParameres; }
            set { _reportParameres = value; }
        }
        [ActivityParameter(AlternativeName = "ПоказыватьФильтр")]
        public virtual BoolWrapper ShowFilrer
        {
            get
            {
                // Reading this while unset both installs true and turns on _showIfNess. An unset
                // flag therefore means "show only if needed", while an explicit true always shows
                // the form.
                if ((_showFilter == null) || _showFilter.IsNull)
                {
                    _showFilter = new BoolWrapper(true);
                    _showIfNess = true;
                }
                return _showFilter;
            }
            set { _showFilter = value; }
        }
        [ActivityParameter(AlternativeName = "ДелатьВходныеПараметрыСкрытыми")]
        public virtual BoolWrapper AutoHideInputParam
        {
            get
            {
                if ((_autoHideInputParam == null) || _autoHideInputParam.IsNull)
                {
                    // Defaults to true, so StartInputParam passes the filter string through
                    // SetParameterAtribyte unless the scenario sets false.
                    _autoHideInputParam = new BoolWrapper(true);
                }
                return _autoHideInputParam;
            }
            set { _autoHideInputParam = value; }
        }
        [ActivityParameter(AlternativeName = "СохранятьПараметры")]
        public BoolWrapper SaveParamInN14
        {
            get
            {
                if ((_saveParamInN14 == null) || _saveParamInN14.IsNull)
                {
                    // Defaults to true; passed to the input child, whose Save then writes each
                    // non-sign parameter through SetN14.
                    _saveParamInN14 = new BoolWrapper(true);
                }
                return _saveParamInN14;

            }
            set { _saveParamInN14 = value; }
        }
        public GenerateOperDocumentsActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        protected override IViewModel OnGetViewModel()
        {

            return new GenerateOperDocumentsModel(this);
        }
        protected override void OnStarted()
        {
            base.OnStarted();
            GenerateOperDocumentsModel vm = ViewModel as GenerateOperDocumentsModel;
            // Runs right after base startup and decides between the parameter form and going
            // straight to the long procedure.
            vm.init();
        }
        protected override void OnTerminatingChildActivity(IActivity activity)
        {
            base.OnTerminatingChildActivity(activity);
            // Ends this phase when the last child activity has finished.
            if (ChildActivities.Count ==0)
            {
                Terminate();
            }
        }
    }
    class GenerateOperDocumentsModel : RBasePhaseViewModel
    {
        GenerateOperDocumentsActivity _baseActivity;
        InputOperParamActivity _inputOperParamActivity;

        public GenerateOperDocumentsModel(IActivity activity)
            : base(activity)
        {
            _baseActivity = activity as GenerateOperDocumentsActivity;

        }
        protected override void OnClose()
        {
            base.OnClose();
            _baseActivity = null;
            _inputOperParamActivity = null;
        }
        internal void init()
        {
            // Passes the current operation id and two zeros. Execute runs synchronously, and its
            // result is handed to procedureInfoRes with the info object as sender, in
            // event-handler shape.
            LongProcedureInfo lp = new LongProcedureInfo("REPORT_MANAGER.GenerateDocumentsAsLongAction",
                                                                ScriptState.OPID, 0, 0);
            lp.Execute();
            procedureInfoRes(lp,EventArgs.Empty);

        }
        void procedureInfoRes(object sender, EventArgs e)
        {
            LongProcedureInfo lpres = sender as LongProcedureInfo;
            // Only a Stidd holding exactly 0 opens the input form. A null Stidd fails the first
            // comparison, because a lifted == against null is false, so null and every nonzero
            // status go straight to StartLongProc.
            if ((lpres.Stidd == 0)&& (lpres.Stidd.HasValue))
            {
                  StartInputParam();

            }
            else
            {
                StartLongProc();
            }
        }
        void StartInputParam()
        {

            // Kept in a field so StartLongProc can later read the edited SerializatedString from
            // it.
            _inputOperParamActivity = new InputOperParamActivity(base.ScriptState);

            // Subscribed before the child starts so this flow resumes when the child ends.
            _inputOperParamActivity.Terminated += new QUARATOR.Activity.Core.TerminateEventHandler(inputOperParamActivity_Terminated);
            ActivityParameters pars = new ActivityParameters();

            pars.Add(new RNamedNullableValue("ИмяОтчета", _baseActivity.ReportName));
            string filterString= _baseActivity.ReportParameres.Value;
            CydaLixReport report = CydaLixReport.GetReport(_baseActivity.ReportName.Value);
            if ((_baseActivity.AutoHideInputParam.Value == true))
            {
                filterString = ParameterExt.SetParameterAtribyte(filterString, true);

            }
            // When the report has a parameter named Операция that the filter does not mention, the
            // current operation id is appended, preceded by ';' if the string is non-empty.
            // Example: "A^H = 5" with OPID 42 becomes "A^H = 5;Операция^H = 42".
            if ((report.Parameters.FindByName("Операция") != null) && (!filterString.Contains("Операция")))
            {
                if (filterString!="")
                {
                    filterString = filterString + ";";
                }
                filterString = filterString + "Операция^H = " + ((long)ScriptState.OPID);
            }
            pars.Add(new RNamedNullableValue("СериализованныеПараметрыОтчета", new StringWrapper(filterString)));
            pars.Add(new RNamedNullableValue("ПоказыватьФормуИзмененияПараметров", _baseActivity.ShowFilrer));
            pars.Add(new RNamedNullableValue("СохранятьПараметры", _baseActivity.SaveParamInN14));
            _inputOperParamActivity.ShowFormIfNess = _baseActivity._showIfNess;
            base.StartChildActivity(_inputOperParamActivity, pars);
        }
        void inputOperParamActivity_Terminated(IActivity sender)
        {
            // A new delegate for the same method compares equal to the subscribed one, so this
            // removes the handler.
            _inputOperParamActivity.Terminated -= new QUARATOR.Activity.Core.TerminateEventHandler(inputOperParamActivity_Terminated);
            // The child's UserCancel starts as true and is cleared only by Next or its no-form
            // auto-save. Any cancel or recorded error therefore stops here without generating
            // documents.
            if ((_inputOperParamActivity.UserCancel) || (ScriptState.ErrorCollection.Count > 0))
            {
                return;
            }
            StartLongProc();
        }
        void StartLongProc()
        {
            string repName = _baseActivity.ReportName.Value;
            string serStr = _baseActivity.ReportParameres.Value;
            // If the form ran, its serialized result replaces the scenario string. The regex then
            // strips each '^', any following whitespace and one word character, e.g. "Операция^H =
            // 42" becomes "Операция = 42".
            if (_inputOperParamActivity != null)
            {
                serStr = _inputOperParamActivity.SerializatedString.Value;
                serStr = Regex.Replace(serStr, @"\^\s*\w", "");
            }

            decimal? opNmber = _baseActivity.OperationCount.Value;

            // A TypicalOperation parameter takes precedence over the script's own OPTP.
            decimal opTp = _baseActivity.TypicalOperation.Value ?? ScriptState.OPTP;

            string addProcNaim;

            // The additional procedure follows the run direction: a forward run uses
            // AddProcedureUP (null if never set), and a rollback uses AddProcedureRollBack.
            if (!ScriptState.Rollback)
                addProcNaim = _baseActivity.AddProcedureUP != null ? _baseActivity.AddProcedureUP.Value : null;
            else
                addProcNaim = _baseActivity.AddProcedureRollBack.Value;
            // An absent count parameter is sent as 0.
            decimal? numOpDoc= _baseActivity.OperationDocumentsCount != null ? _baseActivity.OperationDocumentsCount.Value : 0;
            LongProcedureActivitySimple lpa = new LongProcedureActivitySimple(ScriptState);
            lpa.ProgressType = false;
            lpa.ProcedureName = "REPORT_MANAGER.GenerateDocumentsAsLongAction";
            // Fourteen fields joined by '¤'. The "####" format prints numbers without grouping or
            // decimals and prints nothing for zero, and null arguments format as empty text. So
            // OPID 42 gives "42", while a count of 0 leaves an empty field. The date is ddMMyyyy
            // and logging is sent as 1 or 0.
            lpa.ParametrString = string.Format("{0}¤{1}¤{2:####}¤{3:####}¤{4:####}¤{5:####}¤{6:####}¤{7:####}¤{8:####}¤{9:####}¤{10:ddMMyyyy}¤{11}¤{12}¤{13:####}",
                repName,
                serStr,
                ScriptState.OPID,
                ScriptState.PHID,
                ScriptState.IDTP,
                opNmber,
                opTp,
                ScriptState.EMID,
                ScriptState.OFID,
                ScriptState.OWID,
                ScriptState.ODDT,
                addProcNaim,
                (ScriptState.Logging?1:0),
                numOpDoc
                );

            lpa.IterationDiscription = new StringWrapper("Ход выполнения создания операционных документов:");
            // No activity parameters are passed because everything was set on the simple
            // activity's properties.
            StartChildActivity(lpa, null);
            
        }

    }
}
