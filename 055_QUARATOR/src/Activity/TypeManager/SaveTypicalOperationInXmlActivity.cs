/*
 * Starts the export of selected typical operations to XML. An OperationToXmlModel is built from
 * the primary object IDs of the script state's operation documents and becomes the activity's view
 * model.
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
    internal class SaveTypicalOperationInXmlActivity : RProgressBarActivity
    {
        public SaveTypicalOperationInXmlActivity(IScriptState scriptState) : base(scriptState)
        {
        }
        protected override IViewModel OnGetViewModel()
        {
            IViewModel model = null;
            
            // Both reading the selection and creating the model happen inside Dispatcher.Invoke on
            // the UI thread; the cast to IDraftOperationDocument throws for any other document
            // type, and an empty selection is passed on unchecked.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                List<decimal> selection = new List<decimal>();
                foreach (IOperationDocument operation in ScriptState.OperationDocuments)
                {
                    selection.Add
                    (((IDraftOperationDocument)operation).PrimaryObjectID);
                }
                model = new OperationToXmlModel(this, selection);
            }));
            return model;
            
        }
    }
}
