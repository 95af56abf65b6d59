/*
 * Phase activity that lets the user choose documents of the current operation from a report and
 * then mark them. Its script parameters carry the report name, whether the unselected rows are
 * processed instead, and an optional output parameter name. One lazily created SelectOperDocModel
 * serves as the view model returned to the base class. OnStarted also initialises that same model
 * with these values and the script's operation id.
 */
using System.Windows;
using System.Windows.Forms;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CoreActivities.SelectOperDoc
{
    public class SelectOperDoc : RBasePhaseActivity
    {
        /// <summary>
        /// Defaults to the "SelectOperDoc" report when the script gives no name. The model applies
        /// the same default when it is passed a blank name.
        /// </summary>
        private StringWrapper _reportName = new StringWrapper("SelectOperDoc");
        private StringWrapper _outPutParam = null;
        private NumberWrapper _ShowFilter = new NumberWrapper(0);
        private BoolWrapper _invert = new BoolWrapper(false);

        private SelectOperDocModel _model;

        [ActivityParameterAttribute(AlternativeName = "КраткоеИмяОтчета")]
        public StringWrapper ReportName
        {
            get { return this._reportName; }
            set { this._reportName = value; }
        }

        [ActivityParameterAttribute(AlternativeName = "ПоказыватьФильтр")]
        public NumberWrapper ShowFilter
        {
            get { return this._ShowFilter; }
            set { this._ShowFilter = value; }
        }

        /// <summary>
        /// Passed to the model as its invert flag. When it is true, OK processes the report rows
        /// that are not selected or not marked.
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "РаботатьСВыделеннымиЗначениями")]
        public BoolWrapper Invert
        {
            get { return this._invert; }
            set { this._invert = value; }
        }


        /// <summary>
        /// Null unless the script names an output parameter. When it is set, the model gathers the
        /// chosen ids into that parameter instead of marking each document.
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ИмяВыходногоПараметра")]
        public StringWrapper OutPutParam
        {
            get { return this._outPutParam; }
            set { this._outPutParam = value; }
        }


        public SelectOperDoc(IScriptState scriptState) : base(scriptState) { }

        protected override IView OnGetView()
        {
            return new SelectOperDocView();
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            return this.Model;
        }

        /// <summary>
        /// Created on first use, so OnGetViewModel and OnStarted share one instance whichever of
        /// them runs first.
        /// </summary>
        internal SelectOperDocModel Model
        {
            get 
            {
                if(this._model == null)
                {
                    this._model = new SelectOperDocModel(this);
                }
                return this._model;
            }
        }


        protected override void OnStarted()
        {
            //Выбор документов к обработке
            if (this.ReportName == null || ReportName.Value == null)
            {
                QUARATOR.Common.REnvironment.Current.ShowExceptionMessage("Не задан отчет", null);
                Terminate();
            }
            // A null Invert value counts as false, and a missing OutPutParam wrapper is passed on
            // as null.
            this.Model.Init(this.ReportName.Value, base.ScriptState.OPID, this.Invert.Value ?? false, this.OutPutParam != null ? this.OutPutParam.Value : null);
            base.OnStarted();
        }
    }
}
