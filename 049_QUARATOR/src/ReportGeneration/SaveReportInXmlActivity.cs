/*
 * Progress-bar activity for saving reports to XML. Its view model is a GerateReportXML built from
 * this activity and the primary object IDs of all operation documents in the script state.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Business;
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;
using QUARATOR.Controls;
using QUARATOR.TypeManager.Report;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ReportGeneration
{
    class SaveReportInXmlActivity : RProgressBarActivity
    {
        public SaveReportInXmlActivity(IScriptState ScriptState) : base(ScriptState) { }

        protected override IViewModel OnGetViewModel()
        {
            List<Object> reportList = new List<Object>();
            // Each operation document adds its PrimaryObjectID, in the order the collection is
            // enumerated.
            foreach (IOperationDocument operDoc in ScriptState.OperationDocuments)
                reportList.Add(operDoc.PrimaryObjectID);
            
            return new GerateReportXML(this, reportList);
        }
    }
}
