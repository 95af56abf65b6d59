/*
 * Deletes the overloader objects selected in the script state after the user confirms. The
 * activity collects each operation document's primary object ID and passes the list to
 * DeleteOverloaderModel. That model's constructor does all the work: it asks for confirmation and
 * deletes each object in its own transaction on one shared save provider. It then terminates the
 * activity, both when the user declines and when the loop finishes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Controls.RMessageBox;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.TypeManager.Overloader;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.SpecialControls.Overloader.Delete
{
    public class DeleteOverloaderActivity : RBasePhaseActivity
    {
        

        public DeleteOverloaderActivity(IScriptState ScriptState)
            : base(ScriptState)
        {
        }

        protected override IViewModel OnGetViewModel()
        {
            List<Decimal> selection = new List<Decimal>();
            foreach (IOperationDocument o_d in this.ScriptState.OperationDocuments)
            {
                selection.Add(((IDraftOperationDocument)o_d).PrimaryObjectID);
            }
            return new DeleteOverloaderModel(this,selection);
        }
    }

    public class DeleteOverloaderModel : RBaseViewModel
    {
        public DeleteOverloaderModel(IActivity activity, List<Decimal> selection)
            : base(activity)
        {
            // The confirmation lists at most 31 IDs followed by a "...." line, while the count in
            // the message is always the full selection size.
            StringBuilder list = new StringBuilder(100);
            int cnt = 0;
                foreach (decimal id in selection)
                {
                    list.AppendLine(string.Format("\"{0}\"", id));
                    cnt++;
                    if (cnt > 30)
                    { list.AppendLine("...."); break; }
                }
            
            if (MessageBox.Show(string.Format("Удалить выбранные Выгрузки  {0}шт. {1} ID: {2}", selection.Count, Environment.NewLine, list), "Внимание!",
                                MessageBoxButton.YesNo, MessageBoxImage.Stop) != MessageBoxResult.Yes)
               
            {
                base.Activity.Terminate();
                return;
            }

            // One save provider from the pool serves every deletion, but each ID gets its own
            // transaction. A failure rolls back only that object, shows the error, and the loop
            // goes on with the next ID.
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {

                foreach (decimal id in selection)
                {
                    ROverloader overloader = RBusinessObjectFactory.Current.GetObject(id, RObjectStandardTypes.Overoader) as ROverloader;

                    saveProvider.BeginTransaction(((RBasePhaseActivity)this.Activity).ScriptState);
                    overloader.New = false;
                    try
                    {
                        overloader.Delete(saveProvider);
                        saveProvider.Commit();

                    }
                    catch (Exception ex)
                    {
                        saveProvider.Rollback();

                        REnvironment.Current.ShowExceptionMessage(new Exception(string.Format("Ошибка удаления   ID={0}",id), ex));
                    }
                }
            }

            base.Activity.Terminate();
        }

    }
}
