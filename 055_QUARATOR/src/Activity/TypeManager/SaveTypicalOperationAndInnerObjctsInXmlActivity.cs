/*
 * Starts the export of selected typical operations to XML. The primary object IDs of the script
 * state's operation documents are passed to an OperationToXmlModel_new, which becomes the
 * activity's view model.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;
using QUARATOR.ViewModel.Core;
using System.Windows.Threading;
using System.Windows;
using Microsoft.Win32;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.TypeManager.OperationInXML;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Factory.TypeManager;
using System.Windows.Forms;
using QUARATOR.Controls.OpenFileExplorer;
using QUARATOR.TypeManager.OperationInXML.Common;
using QUARATOR.Business.BankPromoAction;

namespace QUARATOR.Activity.TypeManager
{
    internal class SaveTypicalOperationAndInnerObjctsInXmlActivity : RProgressBarActivity
    {
        public SaveTypicalOperationAndInnerObjctsInXmlActivity(IScriptState scriptState) : base(scriptState)
        {
        }
        protected override IViewModel OnGetViewModel()
        {
            List<decimal> selection = new List<decimal>();
            // Every document is cast to IDraftOperationDocument, so any other type throws here.
            foreach (IOperationDocument operation in ScriptState.OperationDocuments)
            {
                selection.Add
                (((IDraftOperationDocument)operation).PrimaryObjectID);
            }

            // With nothing selected, an ERROR_PARAMS error is recorded on the script state, the
            // activity terminates and no view model is returned.
            if (selection.Count == 0)
            {
                ScriptState.AddError("ERROR_PARAMS", "Не выбрано ни одной операции");
                Terminate();
                return null;
            }

            IViewModel wm = null;
            // Created through Dispatcher.Invoke so that the view model is built on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                wm = new OperationToXmlModel_new(this, selection, false);
            }));

            return wm;
        }
    }
}
