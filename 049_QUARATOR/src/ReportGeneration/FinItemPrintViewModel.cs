/*
 * Builds and launches print jobs for the accounting documents of one or more operations, then
 * hides its own view. Init chooses a filter (explicit document IDs, the script's SEID, or the
 * operation's OPID). It reads rows of form name, operation and document ID, and groups them so
 * that each operation-and-form pair becomes one job. Each job starts a SimpleRecordsPrintActivity
 * child with a parameter string built from the parameters that report declares, and the form name
 * is added to the list behind Running_Reports. CloseThis is set when there is nothing to print.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Controls;
using QUARATOR.Interfaces;
using QUARATOR.Core;
using System.Windows.Threading;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.BankOperation;
using QUARATOR.BankOperation;
using System.Data;
using System.Collections.ObjectModel;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.ReportGeneration
{
    /// <summary>
    ///Вьюмодель для режима "Печать документов"
    /// </summary>
    public class FinItemPrintViewModel : RBaseViewModel
    {
        /// <summary>
        /// Names of the reports started by Init, in start order; Running_Reports builds its view
        /// over this same collection.
        /// </summary>
        ObservableCollection<string> _runningReports = new ObservableCollection<string>();

        RListCollectionView _runningReportsView;
        FinItemPrintActivity _baseActivity;

        public FinItemPrintViewModel(IActivity activity)
			: base(activity) 
		{
            // Init reads all its settings through this field, so the activity passed in is
            // expected to be a FinItemPrintActivity.
            _baseActivity = activity as FinItemPrintActivity;
		}

        /// <summary>
        /// Коллекция строк из Отчетов
        /// </summary>
        public RListCollectionView Running_Reports
        {
            get
            {
                // The view is created on first read and reused on every later read.
                if (_runningReportsView == null)
                {
                    _runningReportsView = new RListCollectionView(_runningReports);
                    REnvironment.Current.Protocol.PutDebugMessage("---------------------------------------------------Running_Reports---------------------------------");
                }
                return _runningReportsView;
            }
        }

		protected override bool OnCanCloseCommand()
		{
			return false;
		}

        /// <summary>
        /// Set to true by Init when there is nothing to print: lite mode outside a repeat, or a
        /// query that finds no documents.
        /// </summary>
        public bool CloseThis { get; set; }

        public void Init()
        {
            // Stays true only when the query ends up filtering by OPID; any FDID or SEID filter
            // clears it, and only a cleared flag lets DocumentID be passed to reports.
            bool byOperation = true;
            // In lite mode the print step is skipped unless the script is repeating.
            if (_baseActivity.LiteExex.Value == true && !_baseActivity.ScriptState.IsRepeating)
            {
                CloseThis = true;
                return;
            }
            
            // Output mode defaults to 1 when none was given.
            _baseActivity.OutputMode.Value = _baseActivity.OutputMode.Value ?? 1;

            IBankOperationParameter FdIdParameter = _baseActivity.ScriptState.BankOperation.Parameters.Find("FDID");
            // The operation's FDID parameter is used only when the activity's own FDID is blank,
            // so an explicit value wins.
            if (FdIdParameter != null && String.IsNullOrWhiteSpace(_baseActivity.FDID.Value))
            {
                _baseActivity.FDID.Value = FdIdParameter.Value;
                byOperation = false;
            }

            string comText = @"Select N02OPID,N29DCFC,N29FDID from N29,N02 Where N29Seid=N02Seid  and N29DCFC is not null";

            QUARATOR.Common.RBaseCommand cmd = new QUARATOR.Common.RBaseCommand(comText);

            // Each comma-separated ID gets its own bind variable; for FDID "12,15" the parameters
            // FDID0=12 and FDID1=15 are added and the clause becomes " and N29fdid
            // in(:FDID0,:FDID1)".
            if (!String.IsNullOrWhiteSpace(_baseActivity.FDID.Value))
            {
                StringBuilder sb = new StringBuilder();
                string[] prFDID = _baseActivity.FDID.Value.Split(',');
                for (int i = 0; i < prFDID.Length; i++)
                {
                    string item = prFDID[i];
                    if (i > 0) sb.Append(',');

                    cmd.Parameters.Add("FDID" + i, item as object);

                    sb.Append(":FDID" + i);
                }
                comText += " and N29fdid in(" + sb + ")";
                byOperation = false;
            }
            else
            {
                if (_baseActivity.ScriptState.SEID != null)
                {
                    comText += " and N29Seid =:SEID ";
                    cmd.Parameters.Add("SEID", _baseActivity.ScriptState.SEID);
                    byOperation = false;
                }
                else
                {
                    // Without document IDs or an SEID, the documents of every N02 row with this
                    // OPID are taken.
                    comText += @" and N29Seid in (Select N02Seid from N02 Where N02OPID=:OPID) ";

                    cmd.Parameters.Add("OPID", _baseActivity.ScriptState.OPID);
                }
            }


            List<CutObject> paymentDocumentList = new List<CutObject>();

            using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IDataReader reader = provider.ExecuteReader(comText, cmd.Parameters))
                {

                    while (reader.Read())
                    {
                        CutObject result = new CutObject();

                        var r = reader["N29DCFC"];

                        // Rows with a null form name are skipped, so every collected item has a
                        // report name.
                        if (r != DBNull.Value)
                        {
                            result.Name = reader["N29DCFC"].ToString();
                            result.ID = Convert.ToDecimal(reader["N02OPID"]);
                            result.TagObject = Convert.ToDecimal(reader["N29FDID"]);
                            paymentDocumentList.Add(result);
                        }
                    }
                }
            }


            // With nothing to print, the mode closes before any title is set or any child is
            // started.
            if (paymentDocumentList.Count == 0)
            {
                CloseThis = true;
                return;
            }

            // Groups first by operation, then by form name within each operation; each inner group
            // becomes one print job.
            var elementsLink = from p in paymentDocumentList
                               group p by p.ID into g
                               select new { Key = g.Key, Select = from x in g orderby g.Key group x by x.Name into Y select new { Y.Key, Values = Y } };
       
            List<CutObject> accountElementResult = new List<CutObject>();
            string allkey = string.Empty;
            int operationCount = 0;

            foreach (var operationGroup in elementsLink)
            {
                decimal operationID = 0;

                foreach (var formGroup in operationGroup.Select)
                {
                    operationID = 0;
                    string formName = string.Empty;
                    string documentTags = string.Empty;

                    // All documents in a form group share its name and operation, so the last
                    // values assigned are the group's own; document IDs are gathered, e.g. 5, 7
                    // and 9 give Tag "5,7,9" once the trailing comma is trimmed.
                    foreach (var document in formGroup.Values)
                    {
                        formName = document.Name;
                        operationID = document.ID;
                        documentTags += document.TagObject + ",";
                    }

                    CutObject printJob = new CutObject();
                    printJob.Name = formName;
                    printJob.Tag = documentTags.Trim(',');
                    printJob.ID = operationID;
                    accountElementResult.Add(printJob);
                }

                // All form groups here share one operation ID, so operationID is that operation's
                // number, collected for the title.
                allkey += operationID + ",";
                operationCount++;
            }

            // Russian ending for the title: singular for exactly one operation, plural otherwise,
            // e.g. operations 101 and 102 give a title ending in "операциям 101,102".
            string opi = "и";
            if (operationCount != 1)
            {
                opi = "ям";
            }

            Title = "Печать учетных документов по операци" + opi + " " + allkey.Trim(',');

            foreach (CutObject item in accountElementResult)
            {
                SimpleRecordsPrintActivity child = new SimpleRecordsPrintActivity(_baseActivity.ScriptState);

                // ИмяОтчета, OutputDeviceName and ПараметрыОтчета match the AlternativeName values
                // declared on SimpleRecordsPrintActivity's properties.
                ActivityParameters runParams = new ActivityParameters();
                runParams.Add(new RNamedNullableValue("OutputMode", _baseActivity.OutputMode));
                runParams.Add(new RNamedNullableValue("OutputDeviceName", _baseActivity.OutputDevice));
                runParams.Add(new RNamedNullableValue("ИмяОтчета", new StringWrapper(item.Name)));

                //Формирование ПараметрыОтчета
                string par = string.Empty; 
                
                // A key is added only if the report declares a parameter of that name; for form F
                // on operation 101 with documents 5,7, when all three are declared, par is
                // "Отчет=F;Операция=101;DocumentID=5,7;".
                CydaLixReport modReport = CydaLixReport.GetReport(item.Name);
                if (modReport.Parameters.FindByName("Отчет") != null)
                {
                    par += String.Format("Отчет={0};", item.Name);
                }
                bool optFFlag = false;
                if (modReport.Parameters.FindByName("Операция") != null)
                {
                    par += String.Format("Операция={0};", item.ID);
                    optFFlag = true;
                }
                // DocumentID needs Операция to have been added and the selection to be by document
                // or SEID, not by whole operation.
                if (optFFlag && (!byOperation) && (modReport.Parameters.FindByName("DocumentID") != null))
                {
                    par += String.Format("DocumentID={0};", item.Tag);
                }

                runParams.Add(new RNamedNullableValue("ПараметрыОтчета", new StringWrapper(par)));

                 _runningReports.Add(item.Name);

                StartChildActivity(child, runParams);
            }
            
            // Once all children are started, this view model's own view is collapsed.
            this.Visibility = Visibility.Collapsed;
        
        }

    }
}
