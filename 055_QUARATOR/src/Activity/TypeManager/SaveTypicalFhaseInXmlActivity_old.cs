/*
 * Marked obsolete; it collects the primary object ID of each operation document in the script
 * state and hands that list to a PhaseToXmlModel_old, which becomes the activity's view model for
 * exporting phases to XML.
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
    [Obsolete()]
    internal class SaveTypicalFhaseInXmlActivity_old : RProgressBarActivity
    {
        public SaveTypicalFhaseInXmlActivity_old(IScriptState scriptState) : base(scriptState)
        {
        }
        protected override IViewModel OnGetViewModel()
        {
            List<decimal> selection = new List<decimal>();
            // The cast to IDraftOperationDocument throws for any other document type; no check is
            // made for an empty selection.
            foreach (IOperationDocument operation in ScriptState.OperationDocuments)
            {
                selection.Add
                (((IDraftOperationDocument)operation).PrimaryObjectID);
            }


            IViewModel model = null;

            // The model is created inside Dispatcher.Invoke so that it lives on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                model = new PhaseToXmlModel_old(this, selection);
            }));
            return model;
        }
    }
}
