/*
 * View model for a phase that shows a report of a client source document's status history. The
 * constructor takes the object ID from the SourceDocStatusHistoryActivity, loads the document and
 * builds the title. On an RGeneralException it shows the errors, copies them into the script state
 * and terminates the activity. ReportContext then lazily builds the report request from the loaded
 * document.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.ReportGeneration;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public class SourceDocStatusHistoryViewModel : RBaseEditablePhaseViewModel
    {

        public SourceDocStatusHistoryViewModel(IActivity activity)
            : base(activity)
        {
            SourceDocStatusHistoryActivity theActivity = activity as SourceDocStatusHistoryActivity;
            try
            {
                // The ID value is turned into a string and parsed back into a Decimal for the
                // factory lookup.
                SourceDoc = BusinessFactory.RBusinessObjectFactory.Current.GetObject(Decimal.Parse(theActivity.ObjectID.Value.Value.ToString()),
                typeof(Business.Payment.RClientSourceDoc)) as QUARATOR.Business.Payment.RClientSourceDoc;
                try
                {
                    SourceDoc.Load();
                }
                catch (Common.RDBNotFoundException)
                {
                    // Rethrown as RGeneralException so that the outer handler reports it and
                    // terminates the activity.
                    throw new Common.RGeneralException(@"Исходный документ не найден");
                }
                Title = SourceDoc.TypicalOperationDocument.Name + " № " + SourceDoc.Name;
            }
            catch (Common.RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Activity.Terminate();
            }

        }

        private Business.Payment.RClientSourceDoc SourceDoc;

        private RReportContext reportContext;
        public RReportContext ReportContext
        {
            get
            {
                // Built once on first access and then reused. It reads SourceDoc, so it depends on
                // the constructor having loaded the document.
                if (reportContext == null)
                {
                    reportContext = new RReportContext();
                    reportContext.ReportName = "SourceDocStatusHistory";
                    reportContext.ParameterList.Add(new NamedValue(SourceDoc.ID, "ObjectID"));
                    reportContext.ParameterList.Add(new NamedValue(SourceDoc.TypeID, "TypeID"));
                    reportContext.ScriptState = this.ScriptState;
                }
                return reportContext;
            }
        }
    }
}
