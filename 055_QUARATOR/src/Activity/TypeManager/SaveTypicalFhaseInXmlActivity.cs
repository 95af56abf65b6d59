/*
 * Starts the export of selected typical phases to XML: the primary object ID of each operation
 * document in the script state is collected, and a PhaseToXmlModel_old built from that list
 * becomes the activity's view model.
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
    internal class SaveTypicalFhaseInXmlActivity : RProgressBarActivity
    {
        public SaveTypicalFhaseInXmlActivity(IScriptState scriptState) : base(scriptState)
        {
        }
        protected override IViewModel OnGetViewModel()
        {
            List<decimal> selection = new List<decimal>();
            // Every document is cast to IDraftOperationDocument, so any other type throws here; an
            // empty selection is passed on as is.
            foreach (IOperationDocument operation in ScriptState.OperationDocuments)
            {
                selection.Add
                (((IDraftOperationDocument)operation).PrimaryObjectID);
            }


            IViewModel model = null;

            // Built through Dispatcher.Invoke so that the view model is created on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                model = new PhaseToXmlModel_old(this, selection);
            }));
            return model;
        }
    }
}
