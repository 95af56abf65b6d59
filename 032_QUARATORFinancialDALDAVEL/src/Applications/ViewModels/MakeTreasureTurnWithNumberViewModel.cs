/*
 * View model of a phase built on a report whose rows the user marks to choose write-off variants.
 * On OK it checks that every row has an IS_MARK column and that at least one row is marked. If the
 * report also has a CREATED_N02 column, it deletes, in one transaction, the operation document
 * whose ID that column holds for each unmarked row. Only when every step succeeds does the phase
 * finish; otherwise the errors are shown and the phase stays open. The report context is built
 * lazily from the report name and parameters taken from the activity, and its rows are refreshed
 * when an operation is processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.BankOperation;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ReportGeneration;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public class MakeTreasureTurnWithNumberViewModel : RBaseEditablePhaseViewModel
    {
        private const string IS_MARK_COLUMN_NAME    = "IS_MARK";
        /// <summary>
        /// Column whose value is used as the ID of an operation document to delete for unmarked
        /// rows.
        /// </summary>
        private const string SEID_COLUMN_NAME       = "CREATED_N02";

        private string reportName = null;
        private string reportParameters = null;

        private RReportContext reportContext = null;

        public RReportContext ReportContext
        {
            get
            {
                // Created on first read, after the constructor has copied the report name and
                // parameters. Later reads return the same context, so the row collection is shared
                // by all the checks below.
                if (reportContext == null)
                {
                    reportContext = new RReportContext();
                    reportContext.ParametersString = reportParameters;
                    reportContext.ReportName = reportName;
                    reportContext.ScriptState = ScriptState;
                }

                return reportContext;
            }
        }

        public MakeTreasureTurnWithNumberViewModel(IActivity activity)
            : base(activity)
        {
            // The direct cast requires the owning activity to be a
            // MakeTreasureTurnWithNumberActivity.
            Activities.MakeTreasureTurnWithNumberActivity actObj = (QUARATOR.Financial.DALDAVEL.Applications.Activities.MakeTreasureTurnWithNumberActivity)this.Activity;
            this.reportName = actObj.ReportName.Value;
            this.reportParameters = actObj.ReportParameters.Value;
            // A null parameter string is replaced by an empty one before it reaches the report
            // context.
            if (string.IsNullOrEmpty(this.reportParameters))
            {
                this.reportParameters = string.Empty;
            }
        }

        /// <summary>
        /// Признак наличия стоблца с именем IS_MARK
        /// </summary>
        private bool HasMarkedColumn
        {
            get
            {
                // Starts true, so with no collection or no rows the column counts as present. A
                // single row whose table lacks IS_MARK makes it false.
                bool hasColumn = true;

                if (ReportContext.SqlCollection != null)
                {
                    foreach (CYDALIXDataRowWrapper row in ReportContext.SqlCollection)
                    {
                        if (!row.Row.Table.Columns.Contains(IS_MARK_COLUMN_NAME))
                        {
                            hasColumn = false;
                            break;
                        }
                    }
                }

                return hasColumn;
            }
        }

        /// <summary>
        /// Признак наличия столбца CREATED_N02
        /// </summary>
        private bool HasSEIDColumn
        {
            get
            {
                // Unlike HasMarkedColumn, this starts false: the column counts as present only if
                // some row's table has it.
                bool hasColumn = false;
                if (ReportContext.SqlCollection != null)
                {
                    foreach (CYDALIXDataRowWrapper row in ReportContext.SqlCollection)
                    {
                        if (row.Row.Table.Columns.Contains(SEID_COLUMN_NAME))
                        {
                            hasColumn = true;
                            break;
                        }
                    }
                }

                return hasColumn;
            }
        }

        /// <summary>
        /// Была ли отмечена хотя бы одна строка
        /// </summary>
        private bool HasMarkedRows
        {
            get
            {
                bool hasMarked = false;

                if (ReportContext.SqlCollection != null)
                {
                    foreach (CYDALIXDataRowWrapper row in ReportContext.SqlCollection)
                    {
                        // Each row's IS_MARK must parse as a decimal, and only a value equal to 1
                        // counts as marked. An empty or non-numeric value makes decimal.Parse
                        // throw.
                        if (decimal.Parse(row[IS_MARK_COLUMN_NAME].ToString()) == 1)
                        {
                            hasMarked = true;
                            break;
                        }
                    }
                }

                return hasMarked;
            }
        }

        protected override void OnEvent(QUARATOR.Core.Event.IEvent e)
        {
            //Если есть боевая коллекция, обновим ее при вызове операции
            if (ReportContext.SqlCollection != null)
            {
                if (e.EventType == QUARATOR.Core.Event.REventType.OperationProcessed)
                {
                    // Only OperationProcessed events refresh the rows, and only for the object
                    // references the event carries.
                    ReportContext.SqlCollection.Refresh(e.GetObjectReferences());
                }
            }
        }

        protected override void OnOkCommand()
        {
            RErrorCollection errors = new RErrorCollection();

            // The checks run in order: first the IS_MARK column, then at least one marked row.
            // Documents are deleted only when both pass.
            if (!HasMarkedColumn)
            {
                //Отсутствует обязательный столбец
                errors.AddRange(new RErrorCollection("TEXT", "В отчете отсутствует обязательная колонка с именем IS_MARK"));
            }
            else if (!HasMarkedRows)
            {
                //Не определено ни одной строки
                errors.AddRange(new RErrorCollection("TEXT", "Не определено ни одного варианта списания"));
            }
            else
            {
                if (HasSEIDColumn)
                {
                    try
                    {
                        //Выполняем удаление старых страниц валютных регистров
                        using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            // The provider comes from a shared pool. Locking it keeps other code
                            // that locks the same provider out for the whole transaction.
                            lock (provider)
                            {
                                provider.BeginTransaction(null);

                                try
                                {
                                    foreach (CYDALIXDataRowWrapper row in ReportContext.SqlCollection)
                                    {
                                        object seidObj = row[SEID_COLUMN_NAME];

                                        // Rows with an empty CREATED_N02 are skipped. An unmarked
                                        // row with a positive ID has its document deleted, while
                                        // marked rows keep theirs. Example: IS_MARK 0 with
                                        // CREATED_N02 15 deletes document 15; IS_MARK 1 with 15
                                        // keeps it.
                                        if (seidObj != null && !String.IsNullOrEmpty(seidObj.ToString()))
                                        {
                                            decimal seid = decimal.Parse(seidObj.ToString());

                                            if (decimal.Parse(row[IS_MARK_COLUMN_NAME].ToString()) != 1 && seid > 0)
                                            {
                                                ROperationDocument operDoc = new ROperationDocument(seid);
                                                operDoc.Delete(provider);
                                            }
                                        }
                                    }

                                    // Commit runs once after all rows, so a single failed deletion
                                    // rolls back every deletion.
                                    provider.Commit();
                                }
                                catch (RGeneralException ex)
                                {
                                    if (provider.IsTransactionActive) provider.Rollback();
                                    throw new RGeneralException(ex.ErrorCollection);
                                }
                                catch (Exception ex)
                                {
                                    // Any other exception is also rolled back and rethrown as
                                    // RGeneralException with its full text, so the outer catch can
                                    // collect it into errors.
                                    if (provider.IsTransactionActive) provider.Rollback();
                                    throw new RGeneralException(ex.ToString());
                                }
                            }
                        }                        
                    }
                    catch (RGeneralException ex)
                    {
                        errors.AddRange(ex.ErrorCollection);
                    }
                }
            }

            // Errors keep the phase open and are shown; base.OnOkCommand runs only when there are
            // none.
            if (errors.Count == 0)
            {
                base.OnOkCommand();
            }
            else
            {
                ShowErrors(errors);
            }
        }

        protected override void OnCloseCommand()
        {
            bool doAction = true;

            // Confirmation is asked only when marked rows exist. Any answer but Yes keeps the
            // phase open.
            if (HasMarkedColumn && HasMarkedRows)
            {
                if (System.Windows.MessageBox.Show("Прервать процесс списания с регистров ценностей?",
                                                    "Внимание",
                                                    System.Windows.MessageBoxButton.YesNo,
                                                    System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.Yes)
                {
                    doAction = false;
                }
            }

            if (doAction)
            {
                base.OnCloseCommand();
            }
        }
    }
}
