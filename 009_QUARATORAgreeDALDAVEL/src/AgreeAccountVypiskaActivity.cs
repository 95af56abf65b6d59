/*
 * Activity that shows an account statement for the agreement behind the current script state. Two
 * parameters come from the procedure: the report name (default "Vypiska") and a numeric mode. When
 * the view model is requested, the agreement ID is found by matching ScriptState.SEID against the
 * operation documents, and the mode number is turned into a PrintAgreeAccountVypiskaModel.Mode. A
 * new PrintAgreeAccountVypiskaModel is initialised with these values and shown in a
 * PrintAgreeAccountVypiska view. The activity terminates itself once its last child activity has
 * ended.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.MessageQueueing;
using QUARATOR.Core.OperationEngine;
using System.Windows;
using QUARATOR.Business.Payment;
using QUARATOR.Business.BankOperation;
using System.Windows.Threading;
using QUARATOR.Core.Log;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.Agree.DALDAVEL.Agree.AgreeEditView;
using QUARATOR.ReportGeneration.ReportExec;

namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// Действие "Выписка по счету договора"
    /// </summary>
    public class AgreeAccountVypiskaActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Имя текущего отчета для вызова из Витрины. Задается параметром процедуры
        /// </summary>
        [ActivityParameter(AlternativeName = "Имя Отчета")]
        public StringWrapper ReportName
        {
            get { return _reportName; }
            set { _reportName = value; }
        }
        private StringWrapper _reportName = new StringWrapper("Vypiska");

        [ActivityParameter(AlternativeName = "Режим")]
        public NumberWrapper Mode
        {
            get { return _mode;  }
            set { _mode = value;  }
        }
        private NumberWrapper _mode = new NumberWrapper(0);
        
        public AgreeAccountVypiskaActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new PrintAgreeAccountVypiska();            
        }

        protected override IViewModel OnGetViewModel()
        {
            decimal fAgreeId = 0;

            // The agreement ID is the PrimaryObjectID of the document whose ID equals SEID. Every
            // document is cast to IDraftOperationDocument, so a document of another type makes the
            // cast throw.
            if (ScriptState.SEID != null)
            {
            foreach (IOperationDocument obj in ScriptState.OperationDocuments)
                 {
                    if ((((IDraftOperationDocument)obj).ID == ScriptState.SEID) && (ScriptState.SEID != null))
                    {
                        fAgreeId = ((IDraftOperationDocument)obj).PrimaryObjectID;
                        break;
                    }
                }
            }
            // Zero covers three cases: a null SEID, no matching document, and a match whose
            // primary object ID is 0. All three stop here with an exception.
            if (fAgreeId == 0)
            {
               throw new Exception("Не определен SEID ");                
            }

            PrintAgreeAccountVypiskaModel.Mode vMode = PrintAgreeAccountVypiskaModel.Mode.Select;

            // If the parameter has no value, Select stays. If the conversion throws, a message is
            // shown and Select stays as well.
            try
            {
                if (Mode.Value.HasValue)
                {
                    vMode = (PrintAgreeAccountVypiskaModel.Mode)(int)Mode.Value.Value;
                }
            }
            catch
            {
                QUARATOR.Common.REnvironment.Current.ShowExceptionMessage("Не разобран  параметр Режим =" + Mode.Value,null);
            }
            PrintAgreeAccountVypiskaModel vModel = new PrintAgreeAccountVypiskaModel(this);          
            vModel.Init(fAgreeId, vMode,ReportName.Value);
            return vModel;
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            base.OnStarting(parameters);
            
            decimal fAgreeId = 0;

            // Same lookup as in OnGetViewModel, so starting the activity already throws when no
            // agreement document matches SEID.
            if (ScriptState.SEID != null)
            {
                foreach (IOperationDocument obj in ScriptState.OperationDocuments)
                {
                    if ((((IDraftOperationDocument)obj).ID == ScriptState.SEID) && (ScriptState.SEID != null))
                    {
                        fAgreeId = ((IDraftOperationDocument)obj).PrimaryObjectID;
                        break;
                    }
                }
            }
            if (fAgreeId == 0)
            {
                throw new Exception("Не определен SEID ");
            }
            PrintAgreeAccountVypiskaModel.Mode vMode = PrintAgreeAccountVypiskaModel.Mode.Select;

            try
            {
                if (Mode.Value.HasValue)
                {
                    vMode = (PrintAgreeAccountVypiskaModel.Mode)(int)Mode.Value.Value;
                }
            }
            catch
            {
                QUARATOR.Common.REnvironment.Current.ShowExceptionMessage("Не разобран  параметр Режим =" + Mode.Value, null);

            }
            
        }

        protected override void OnTerminatingChildActivity(IActivity activity)
        {
            base.OnTerminatingChildActivity(activity);

            // Ending the last child ends this activity too; while any child remains, it keeps
            // running.
            if (this.ChildActivities.Count == 0)
            {
                Terminate();
            }
        }
    }
}
