/*
 * Serves as a data-grid view model for the T81 list activity, switching behaviour on the
 * activity's bSelectObject flag. With the flag set, OK is always enabled. The first selected row's
 * colCNMK and colCSTK values are then joined into a reference code and saved, inside a
 * transaction, as an object parameter of the current bank operation before the base OK handling
 * runs. With the flag clear, the base OK behaviour is used unchanged. A lazily created command
 * runs the default transition for an object built from p_nCTYP, enabled only while that value is
 * below 200.
 */
using System;
using QUARATOR.Core;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common.Errors;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.CoreActivities.Parameters;
using QUARATOR.Protocol.Core;
using QUARATOR.Core.Operation;
using QUARATOR.XamlControls.ReportParameterEditor.ObjectParameter;
using QUARATOR.Bookkeeping.Managing;
using QUARATOR.Journal;
using QUARATOR.Financial.Money;
using QUARATOR.XamlControls.ActivityEditorForms;
using QUARATOR.Business;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Activities
{
    public class T81_ListViewModel : DataGridViewModel
    {
        public T81_ListViewModel(IActivity activity, CYDALIXCollection sqlCollection,CydaLixReport report)
            : base(activity, sqlCollection,report)
        {

        }

        /// <summary>
        /// In selection mode OK stays enabled whatever the base rules say, so the empty-selection
        /// check moves into OnOkCommand.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            T81_ListActivity a = (T81_ListActivity)base.Activity;
            if (!a.bSelectObject.Value.Value)
            {
                return base.OnCanOkCommand();
            }
            else
            {
                return true;
            }
        }

        protected override void OnOkCommand()
        {
            T81_ListActivity a = (T81_ListActivity)base.Activity;
            if (a.bSelectObject.Value.Value)
            {
                // With nothing selected, OK does nothing at all and the base OK handling is not
                // reached.
                if (base.SelectedItems == null || base.SelectedItems.Count == 0)
                {
                    return;
                }
                // Only the first selected row is used, even when several are selected.
                CYDALIXDataRowWrapper sQLDataRowWrapper = (CYDALIXDataRowWrapper)base.SelectedItems[0];
                // This value is kept when colCNMK is DBNull and colCSTK is empty.
                string parameterObjectRefCode = "-1";
                object cnmKvalue = sQLDataRowWrapper.Row["colCNMK"]; //"CNMK"
                string stringValuecstk = (string)sQLDataRowWrapper.Row["colCSTK"]; //"CSTK"
                // Worked cases: colCNMK 15 with colCSTK "A7" gives "15|A7"; DBNull with "A7" gives
                // "A7"; 15 with "" gives "15".
                if ((cnmKvalue as DBNull) != null)
                {
                    if (stringValuecstk != "")
                    {
                        parameterObjectRefCode = stringValuecstk;
                    }
                }
                else
                {
                    string stringValuecnmk = Convert.ToString(cnmKvalue);
                    if (stringValuecstk != "")
                    {
                        parameterObjectRefCode = stringValuecnmk + "|" + stringValuecstk;
                    }
                    else
                    {
                        parameterObjectRefCode = stringValuecnmk;
                    }
                }
                // The provider is disposed when the block ends, and the transaction is tied to the
                // activity's script state.
                using (IRSaveProvider rSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    rSaveProvider.BeginTransaction(base.ScriptState);
                    try
                    {
                        IBankOperation operation = base.ScriptState.BankOperation as IBankOperation;
                        IBankOperationParameter bop = operation.CreateOperationParameter("ВыбранныйПараметр", QUARATOR.Core.TypeOfParameter.Object, parameterObjectRefCode);
                        bop.Save(rSaveProvider);

                        rSaveProvider.Commit();
                    }
                    catch (Exception ex)
                    {
                        // A failed save is rolled back and reported, and the early return keeps
                        // the base OK handling from running.
                        rSaveProvider.Rollback();
                        base.ShowErrors(new Exception("Ошибка записи параметра ВыбранныйПараметр", ex));
                        return;
                    }
                }
            }
            // Reached when selection mode is off, or after the parameter has been saved and
            // committed.
            base.OnOkCommand();
        }

        private QUARATOR.Core.RDelegateCommand m_ShowObjectCommand;
        /// <summary>
        /// Комманда вызова браузера справочника
        /// </summary>
        public ICommand ShowObjectCommand
        {
            get
            {
                // Created once on first access; later reads return the same command instance.
                if (m_ShowObjectCommand == null)
                {
                    m_ShowObjectCommand = new RDelegateCommand(() => { ShowObject(); }, () => CanShowObject());
                }
                return m_ShowObjectCommand;
            }
        }

        private void ShowObject()
        {
            T81_ListActivity list = (T81_ListActivity)base.Activity;
            // This repeats the CanShowObject rule, so a call made while the command is disabled
            // does nothing.
            if (list.p_nCTYP.Value.Value < 200)
            {
                try
                {
                    long typeid;
                    Int64 tid = Convert.ToInt64(list.p_nCTYP.Value.Value);
                    // The type id is fixed; only the object id comes from p_nCTYP.
                    typeid = (long)990;
                    try
                    {
                        base.OperationEngineHelper.ExecuteDefaultTransition(new RLightWeightObjectRefernce(tid, typeid));
                    }
                    catch (Exception ex)
                    {
                        // The inner catch shows the error but does not rethrow, so the debug
                        // message below is logged even after a failed transition.
                        REnvironment.Current.ShowExceptionMessage(new Exception("ошибка ОperationEngineHelper.ExecuteDefaultTransition(ID=" + tid + " TypeID=" + typeid + ") по двойному клику мышкой  \n вызова построителя контекстного меню \n", ex));
                    }
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Debug, "Вызвали операцию по двойному клику мышкой построителя контекстного меню\nID = " + tid + ", TypeID=" + typeid);
                }
                catch (Exception ex)
                {
                    // Reached for failures outside the transition call, such as the conversion or
                    // logging; these are logged, not shown.
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, "OnMouseDoubleClick создала исключение \n" + ex.Message);
                }
            }
        }
        private bool CanShowObject()
        {
            T81_ListActivity list = (T81_ListActivity)base.Activity;
            return list.p_nCTYP.Value.Value < 200;
        }

    }
}
