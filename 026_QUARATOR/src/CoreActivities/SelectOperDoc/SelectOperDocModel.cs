/*
 * View model that shows a report of the operation's documents and, on OK, saves a result for the
 * chosen rows inside one save-provider transaction. Rows are chosen in one of two ways. If the
 * report's result table has a MARK column, the select-all and clear commands set MARK on each row.
 * Otherwise the grid's own selection is used; it reaches SelectedRows through the report context's
 * SelectedItems change notifications. The invert flag from Init flips which rows count as chosen.
 * Every chosen row goes through setN14, which either saves a "!MARKING!" parameter with value "1"
 * for the row's SEID or appends that SEID to a list saved once as the output parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using QUARATOR.ActionCommands;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ReportGeneration;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CoreActivities.SelectOperDoc
{
    public class SelectOperDocModel : RBaseEditablePhaseViewModel
    {

        /// <summary>
        /// When true, OK acts on the rows that are not chosen rather than the chosen ones.
        /// </summary>
        private bool _invert = false;
       
        /// <summary>
        /// Grid selection copied from the report context. It stays null until the first
        /// SelectedItems notification arrives or a caller sets it.
        /// </summary>
        private IList _selectedRows;

        /// <summary>
        /// Cached answer of ExistMark; null means it has not been decided yet.
        /// </summary>
        private bool? _existMark;

        private string _outPutParam;

        private string _reportName;

        private decimal _opid;
        private RReportContext _reportContext;

        private ICommand _selectAllCommand;
        private ICommand _ClearSelectionCommand;


        public IList SelectedRows
        {
            get { return this._selectedRows; }
            set { this._selectedRows = value; }
        }

        /// <summary>
        /// True when the report's result table has a MARK column. The answer is cached only once a
        /// result table exists. While the context, its collection or the table is missing, the
        /// getter returns false without caching, so a later call checks again.
        /// </summary>
        public bool ExistMark
        {
            get
            {
                if (this._existMark == null)
                {
                    if (this.ReportContext != null && this.ReportContext.SqlCollection != null)
                    {
                        if(this.ReportContext.SqlCollection.ResultTable != null)
                        {
                            if (this.ReportContext.SqlCollection.ResultTable.Columns.Contains("MARK"))
                            {
                                this._existMark = true;
                            }
                            else
                            {
                                this._existMark = false;
                            }
                        }else
                        {
                            return false;
                        }
                        

                    }
                }
                return this._existMark ?? false;
            }
        }

        public SelectOperDocModel(IPhaseActivity activity) : base(activity)
        {
         
        }

        /// <summary>
        /// Report parameter string carrying the operation id; for example, an opid of 42 gives
        /// "Операция=42".
        /// </summary>
        private string ReportParameters
        {
            get
            {
                return String.Format("Операция={0}", this._opid);
            }
        }

        /// <summary>
        /// Must be called before ReportContext is first read, because the context is built from the
        /// report name and opid stored here. A null or blank name falls back to "SelectOperDoc".
        /// </summary>
        public void Init(string repName, decimal opid,bool invert, string outPutParam)
        {
            if (String.IsNullOrWhiteSpace(repName))
            {
                this._reportName = "SelectOperDoc";
            }else
            {
                this._reportName = repName;
            }
            this._opid = opid;
            this._invert = invert;
            this._outPutParam = outPutParam;
        }

    

        /// <summary>
        /// Built on first read once a report name is set. ReportParameters always has its fixed
        /// prefix, so in practice only the name decides. The handler attached here keeps
        /// SelectedRows in step with the grid.
        /// </summary>
        public RReportContext ReportContext
        {
            get
            {
                if (this._reportContext == null && !String.IsNullOrWhiteSpace(this._reportName)&& !String.IsNullOrWhiteSpace(this.ReportParameters))
                {
                    this._reportContext = new RReportContext(this._reportName, this.ReportParameters);
                    this._reportContext.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_reportContext_PropertyChanged);
                }
                return this._reportContext;
            }
        }

        void _reportContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the SelectedItems property is copied into SelectedRows; every other change
            // notification is ignored.
            if(e.PropertyName == "SelectedItems")
            {
                this.SelectedRows = _reportContext.SelectedItems;
            }
        }



        public ICommand SelectAllCommand
        {
            get
            {
                if (this._selectAllCommand == null)
                {
                    this._selectAllCommand = new RDelegateCommand(() =>
                    {
                        this.SelectAll();
                    }, () =>
                    {
                        return this.CanSelectAll();
                    });
                }
                return this._selectAllCommand;
            }
        }

        /// <summary>
        /// Select-all is enabled only when the report has at least one row.
        /// </summary>
        protected bool CanSelectAll()
        {
            if(this.ReportContext != null)
            {
                if(this.ReportContext.SqlCollection != null && this.ReportContext.SqlCollection.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With a MARK column, every row gets MARK = 1 through SetSubItem. Without it, the whole
        /// row collection is assigned as the grid's selection.
        /// </summary>
        private void SelectAll()
        {
            if (this.ExistMark)
            {
                foreach (CYDALIXDataRowWrapper row in this.ReportContext.SqlCollection)
                {
                    row.SetSubItem("MARK", 1, BindingFlags.Public |
                                             BindingFlags.Instance);
                }
            }
            else
            {


                this.ReportContext.DataGrid.SelectedItems2 = this.ReportContext.SqlCollection;
            }
        }



 

        public ICommand ClearSelectionCommand
        {
            get
            {
                if (this._ClearSelectionCommand == null)
                {
                    this._ClearSelectionCommand = new RDelegateCommand(() =>
                    {
                        this.ClearSelection();
                    }, () =>
                    {
                        return this.CanClearSelection();
                    });
                }
                return this._ClearSelectionCommand;
            }
        }

        /// <summary>
        /// With a MARK column, clearing is always allowed; otherwise it needs a non-empty grid
        /// selection.
        /// </summary>
        protected bool CanClearSelection()
        {
            if (this.ExistMark)
            {
                return true;
            }
            else
            {
                return this.SelectedRows != null && this.SelectedRows.Count > 0;
            }
        }

        /// <summary>
        /// Mirror of SelectAll: with a MARK column every row gets MARK = 0; otherwise the grid
        /// selection is set to null.
        /// </summary>
        private void ClearSelection()
        {
            if (this.ExistMark)
            {
                foreach (CYDALIXDataRowWrapper row in this.ReportContext.SqlCollection)
                {
                    row.SetSubItem("MARK", 0, BindingFlags.Public |
                                             BindingFlags.Instance);
                }
            }
            else
            {
                this.ReportContext.DataGrid.SelectedItems2 = null;
            }
        }

        /// <summary>
        /// OK uses the same rule as clearing: always allowed with MARK, otherwise only when at
        /// least one row is selected.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            if (this.ExistMark)
            {
                return true;
            }
            else
            {
                return this.SelectedRows != null && this.SelectedRows.Count > 0; 
            }
            
        }

        /// <summary>
        /// Takes a save provider from the pool and returns it to the pool in finally on every path.
        /// On any exception, the error is shown to the user and the transaction is rolled back.
        /// </summary>
        protected override void OnOkCommand()
        {
            base.OnOkCommand();
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();

            if (!this.ExistMark)
            {
                #region ExistMark
                try
                {

                    provider.BeginTransaction(this.ScriptState);
                    // Without invert, every selected row is processed. With invert, each report
                    // row is compared by Equals against the selection and processed only if it
                    // matches none; for example, 5 rows with 2 selected process the other 3.
                    if (!this._invert)
                    {
                        foreach(var item in this.SelectedRows)
                        {
                            setN14(item, provider);
                        }
                    }else
                    {
                        foreach (object item in this.ReportContext.SqlCollection)
                        {
                            bool bIntoSelection = true;
                            foreach (object selectedRow in this.SelectedRows)
                            {
                                if (item.Equals(selectedRow))
                                {
                                    bIntoSelection = false;
                                    break;
                                }
                            }

                            if (bIntoSelection)
                            {
                                setN14(item, provider);
                            }
                        }
                    }


                    // The gathered SEID list is saved inside the same transaction, just before
                    // Commit.
                    if (!String.IsNullOrWhiteSpace(this._outPutParam))
                    {
                        SaveOutput(provider);
                    }

                    provider.Commit();
                }
                catch (Exception ex)
                {
                    REnvironment.Current.ShowExceptionMessage("Ошибка сохранения ", ex);
                    provider.Rollback();
                }
                finally
                {
                    REnvironment.Current.SaveProviderPool.ReleaseProvider(provider);
                }
                #endregion
            }else
            {
                // u is the MARK value that counts as chosen: 1 normally and 0 when inverted, so
                // inverting processes the unmarked rows.
                short u = 1;
                if (_invert)
                {
                    u = 0;
                }
                try
                {

                    provider.BeginTransaction(this.ScriptState);
                    foreach (object  item in this.ReportContext.SqlCollection)
                    {
                        object markValue = item.GetSubItem("MARK");
                        // MARK is read through GetSubItem and converted to Int16 before it is
                        // compared with u.
                        int mark = Convert.ToInt16(markValue);
                        if (mark == u)
                        {
                            setN14(item, provider);
                        }
                    }

                    if (!String.IsNullOrWhiteSpace(this._outPutParam))
                    {
                        SaveOutput(provider);
                    }

                    provider.Commit();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка сохранения \n" + ex.ToString());
                    provider.Rollback();
                }
                finally
                {
                    REnvironment.Current.SaveProviderPool.ReleaseProvider(provider);
                }
            }
        }

        /// <summary>
        /// Comma-separated SEIDs gathered by setN14 while an output parameter name is set.
        /// </summary>
        private StringBuilder _outputPatamValues = new StringBuilder();

        /// <summary>
        /// Saves nothing when no SEID has been gathered. Otherwise it saves one string parameter,
        /// named by the output parameter, that holds the list (for example "101,102"). The
        /// parameter is built with the script's OPID in the document id slot.
        /// </summary>
        private void SaveOutput(IRSaveProvider provider)
        {
            if (this._outputPatamValues.Length > 0)
            {
                RBankOperationParameter operationParameter = CreateRBankOperationParameter(
                this._outPutParam, TypeOfParameter.String, (long)this.ScriptState.OPID, _outputPatamValues.ToString());
                operationParameter.Save(provider);
            }
        }


        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();
           
        }

        /// <summary>
        /// Reads the row's SEID. If an output parameter is named, it only appends the SEID (with a
        /// comma first when the list is not empty) and returns, so no marking is saved. Otherwise
        /// it creates the "!MARKING!" parameter with value "1" through the matching document in the
        /// bank operation's document collection. When that lookup finds nothing, it builds the
        /// parameter directly for that SEID. The parameter is then saved with the given provider.
        /// </summary>
        private void setN14(object row, IRSaveProvider provider)
        {
            long seid = Convert.ToInt64(row.GetSubItem("SEID"));

            if (!String.IsNullOrWhiteSpace(this._outPutParam))
            {
                if (this._outputPatamValues.Length > 0)
                {
                    this._outputPatamValues.Append(',');
                }
                this._outputPatamValues.Append(seid);
                return;
            }

            var bankOp = (RBankOperation)base.ScriptState.BankOperation;
            IOperationDocument opDocumenrt = bankOp.OperationDocumentsColl.FindByID(seid);

            RBankOperationParameter paramMarking;
            if (opDocumenrt != null)
            {

                paramMarking = opDocumenrt.CreateOperationParameter(TypeOfParameter.String, "!MARKING!", "1") as RBankOperationParameter;

            }else
            {
                paramMarking = CreateRBankOperationParameter("!MARKING!", TypeOfParameter.String, seid, "1");
            }

            paramMarking.Save(provider);
        }

        /// <summary>
        /// Создать бизнес объект параметра операции
        /// </summary>
        private RBankOperationParameter CreateRBankOperationParameter(string name, TypeOfParameter typeOfParameter, long seid, string value)
        {

            // The new parameter is bound to the script's bank operation and phase number, and a
            // new ROperationDocument built from seid serves as its document.
            return new RBankOperationParameter()
                 {
                     BankOperation = (IBankOperation)this.ScriptState.BankOperation,
                     OperationDocument = new ROperationDocument((decimal)seid),
                     New = true,
                     PhaseNumberAssignedValue = ScriptState.PHID,
                     Name = name,
                     Type = typeOfParameter,
                     Value = value
                 };
        }
    }
}
