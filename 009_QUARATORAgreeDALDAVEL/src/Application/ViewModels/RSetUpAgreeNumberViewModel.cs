/*
 * Extends the agreement selection list so that the agreements in the selected rows become the
 * objects of the script's operation documents, with nMode choosing how. Mode 0 does nothing. Modes
 * 2 and 3 write the selected row's N30AGID and N30OWID into the primary or secondary object fields
 * of existing documents, in memory only. Mode 1 creates and saves one operation document per
 * selected row in a single transaction. Mode 4 joins the selected IDs into a comma-separated AGIDs
 * operation parameter and saves the parameters. Any exception is caught, the provider is rolled
 * back if one was obtained, and the error is shown instead of rethrown.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.DALDAVEL.Activity;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ObjectBuilder.RWS;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    public class RSetUpAgreeNumberViewModel : RSelectAgreeViewModel
    {
        /// <summary>
        /// Passes everything to the base list view model; this class adds only
        /// SaveOrUpdateOperationDocuments.
        /// </summary>
        public RSetUpAgreeNumberViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report
            , RContextMenuMode contextMenuMode, int Mode, bool formContextMenu)
            : base(activity, sqlCollection, report, contextMenuMode, Mode, formContextMenu)
        {
        }

        public void SaveOrUpdateOperationDocuments()
        {
            IRSaveProvider provider = null;

            try
            {
                if (nMode == 0)
                {
                    return;
                }

                if (nMode == 2 || nMode == 3)
                {
                    IScriptState scriptState = ScriptState;
                    // A single document is updated on its own and several documents all receive
                    // the same values. With zero documents nothing changes. Mode 2 fills the
                    // Primary fields and mode 3 the Secondary fields, with base type 101 set
                    // beside the ID. The division is set only when N30OWID can be read, and a row
                    // without N30AGID leaves the document untouched.
                    if (scriptState.OperationDocuments.Count == 1)
                    {
                        IOperationDocument operDoc = scriptState.OperationDocuments[0];
                        if (nMode == 2)
                        {
                            decimal AGID;
                            if (pr_getselectedRowColumnValue<decimal>("N30AGID", out AGID))
                            {
                                ((IDraftOperationDocument)operDoc).PrimaryObjectID = AGID;
                                ((RDraftOperationDocument)operDoc).PrimaryObjectBaseTypeID = 101;

                                decimal OWID;
                                if (pr_getselectedRowColumnValue<decimal>("N30OWID", out OWID))
                                {
                                    ((IDraftOperationDocument)operDoc).PrimaryObjectDivisionID = OWID;
                                }
                            }
                        }
                        else
                        {
                            decimal AGID;
                            if (pr_getselectedRowColumnValue<decimal>("N30AGID", out AGID))
                            {
                                ((IDraftOperationDocument)operDoc).SecondaryObjectID = AGID;
                                ((RDraftOperationDocument)operDoc).SecondaryObjectBaseTypeID = 101;

                                decimal OWID;
                                if (pr_getselectedRowColumnValue<decimal>("N30OWID", out OWID))
                                {
                                    ((IDraftOperationDocument)operDoc).SecondaryObjectDivisionID = OWID;
                                }
                            }
                        }
                    }
                    else if (scriptState.OperationDocuments.Count > 1)
                    {
                        foreach (var item in scriptState.OperationDocuments)
                        {
                            if (nMode == 2)
                            {
                                decimal AGID;
                                if (pr_getselectedRowColumnValue<decimal>("N30AGID", out AGID))
                                {
                                    ((IDraftOperationDocument)item).PrimaryObjectID = AGID;
                                    ((RDraftOperationDocument)item).PrimaryObjectBaseTypeID = 101;

                                    decimal OWID;
                                    if (pr_getselectedRowColumnValue<decimal>("N30OWID", out OWID))
                                    {
                                        ((IDraftOperationDocument)item).PrimaryObjectDivisionID = OWID;
                                    }
                                }
                            }
                            else
                            {
                                decimal AGID;
                                if (pr_getselectedRowColumnValue<decimal>("N30AGID", out AGID))
                                {
                                    ((IDraftOperationDocument)item).SecondaryObjectID = AGID;
                                    ((RDraftOperationDocument)item).SecondaryObjectBaseTypeID = 101;

                                    decimal OWID;
                                    if (pr_getselectedRowColumnValue<decimal>("N30OWID", out OWID))
                                    {
                                        ((IDraftOperationDocument)item).SecondaryObjectDivisionID = OWID;
                                    }
                                }
                            }
                        }
                    }
                    // Modes 2 and 3 stop here without opening a provider; their changes stay on
                    // the in-memory documents.
                    return;
                }

                if (nMode == 1)
                {
                    // A null selection means no documents are created and no transaction is
                    // opened.
                    if (SelectedRowsWrappers == null)
                    {
                        return;
                    }

                    using (provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        provider.BeginTransaction(ScriptState);
                        foreach (var item in SelectedRowsWrappers)
                        {
                            RDraftOperationDocument opDoc = new RDraftOperationDocument();
                            decimal AGID;
                            // A document is created and saved only when both N30AGID and N30OWID
                            // can be read from the row. Example: three selected rows, one lacking
                            // N30OWID, give two saved documents. All saves share one transaction
                            // committed after the loop. A failure before Commit goes to the outer
                            // catch, which rolls back.
                            if (pr_getselectedRowColumnValueEx("N30AGID", item, out AGID))
                            {
                                opDoc.PrimaryObjectID = AGID;
                                opDoc.PrimaryObjectBaseTypeID = 101;

                                decimal OWID;
                                if (pr_getselectedRowColumnValueEx("N30OWID", item, out OWID))
                                {
                                    opDoc.PrimaryObjectDivisionID = OWID;
                                    ROperationDocument operDoc = (ROperationDocument)ScriptState.CreateOperationDocument(opDoc);
                                    operDoc.Save(provider);
                                }
                            }
                        }

                        provider.Commit();
                    }
                }

                if (nMode == 4)
                {
                    if (SelectedRowsWrappers == null)
                    {
                        return;
                    }

                    // Example: rows with AGIDs 12, 15 and 20 give "12,15,20", and the first flag
                    // keeps the leading comma off. Rows without N30AGID are skipped without
                    // leaving an empty slot. An empty but non-null selection yields an empty
                    // string, and the parameter is still added.
                    StringBuilder agids = new StringBuilder();
                    bool first = true;
                    foreach (var item in SelectedRowsWrappers)
                    {
                        decimal AGID;
                        if (pr_getselectedRowColumnValueEx("N30AGID", item, out AGID))
                        {
                            if(!first)
                            {
                                agids.Append(",");
                            }
                            agids.Append(AGID);
                            first = false;
                        }
                    }

                    // The parameter joins the operation's collection before the save, so it stays
                    // there in memory even if the save fails.
                    var agidParam = ScriptState.BankOperation.CreateOperationParameter("AGIDs", TypeOfParameter.String, agids.ToString());
                    ScriptState.BankOperation.Parameters.Add(agidParam);

                    using (provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        // The inner catch rolls back and rethrows. The outer catch then calls
                        // Rollback on the same provider again and shows the error.
                        lock (provider)
                        {
                            provider.BeginTransaction(ScriptState);
                            try
                            {
                                ScriptState.BankOperation.Parameters.Save(provider);
                                provider.Commit();
                            }
                            catch
                            {
                                provider.Rollback();
                                throw;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // The provider is non-null only after the mode 1 or mode 4 path has taken one from
                // the pool.
                if (provider != null)
                {
                    provider.Rollback();
                }
                ShowErrors(err);
            }
        }
    }
}
