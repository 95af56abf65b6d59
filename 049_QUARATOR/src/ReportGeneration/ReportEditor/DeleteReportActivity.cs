/*
 * Deletes the reports picked in the current operation. The activity collects the primary object
 * IDs of the script's operation documents and hands them to DeleteReportModel. That model's
 * constructor asks for confirmation, deletes each report in its own transaction and then
 * terminates the activity. A failed deletion is rolled back and reported, and the loop moves on to
 * the next ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.AccountOperation;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.ViewModel.Core;
using System.Windows;
using QUARATOR.ReportGeneration;
using QUARATOR.Controls;

using Microsoft.Office.Interop.Word;
using QUARATOR.ReportGeneration.ReportEditor.Editor;
using QUARATOR.ReportGeneration.ReportEditor.Editor.View;
using QUARATOR.View.Core;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.BankOperation;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.ReportGeneration.ReportEditor
{
    public class DeleteReportActivity : RBasePhaseActivity
    {
        public DeleteReportActivity(IScriptState ScriptState)
            : base(ScriptState)
        {

        }
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            List<decimal> itemList = new List<decimal>();

            foreach (IOperationDocument doc in ScriptState.OperationDocuments)
            {
                // Each operation document is cast to IDraftOperationDocument, so a document of any
                // other type throws InvalidCastException here.
                itemList.Add(((IDraftOperationDocument)doc).PrimaryObjectID);
            }
            return new DeleteReportModel(this,itemList);
        }
    }

    public class DeleteReportModel : RBaseViewModel
    {
        public DeleteReportModel(IActivity Activity, List<decimal> Selection)
            : base(Activity)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(100);
            int lineCount = 0;
            foreach (decimal id in Selection)
            {
                sb.AppendLine(string.Format("\"{0}\"", RReportsList.GetFullName(id)));
                lineCount++;
                // The prompt lists at most 31 names: after the 31st is appended, lineCount is 31 >
                // 30, so "...." is added and the loop stops, while the count shown in the message
                // still comes from Selection.Count.
                if (lineCount > 30)
                {
                    sb.AppendLine("....");
                    break;
                }
            }
            if (MessageBox.Show(string.Format("Удалить выбранные отчеты  {0}шт. {1}{2}",Selection.Count,Environment.NewLine, sb), "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Hand) == MessageBoxResult.Yes)
            {
                using (IRSaveProvider save = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    foreach (decimal id in Selection)
                    {
                        CydaLixReport report = CydaLixReport.GetReport(id);
                        // A transaction is begun per report, so one report's failure only undoes
                        // that report's deletion.
                        save.BeginTransaction(((Activity as QUARATOR.Activity.Core.RBasePhaseActivity).ScriptState));

                        try
                        {
                            report.Delete(save);
                            save.Commit();
                        }
                        catch (Exception ex)
                        {
                            save.Rollback();                           
                            REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления отчета ID=" + id, ex));
                        }
                    }
                }
            }
            // Reached whether the user answered Yes or No, so the activity ends after the dialog
            // in either case.
            Activity.Terminate();
        }

    }
}
