/*
 * Lets the user edit a SetOfValues and saves it on OK through a pooled save provider, inside one
 * transaction tied to the script state. The OK command is enabled only while the set reports
 * NeedToSave.
 */
using System;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.XamlControls.Controls;
using QUARATOR.XamlControls;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.DataExport.Interfaces;
using QUARATOR.DataExport;
using System.Windows.Forms;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Report;



namespace QUARATOR.ReportGeneration
{
	public class EditSetOfValuesModel : RBaseEditablePhaseViewModel
    {
        #region Свойства


        private SetOfValues set;
        public SetOfValues Set
        {
            get
            {
                return set;
            }
            set
            {
               set=value;
            }
        }

        public EditSetOfValuesModel(IActivity Activity)
            : base(Activity)
        {
        }

        /// <summary>
        /// Save, list reset and commit run in that order inside the try. A failure in any of them
        /// rolls the whole transaction back and skips Terminate, so the activity stays open for
        /// another attempt.
        /// </summary>
        protected override void OnOkCommand()
        {
            using (IRSaveProvider save = REnvironment.Current.SaveProviderPool.GetProvider())
            {
              save.BeginTransaction(ScriptState);
              try
              {
                Set.Save(save);
                ReportColumnPossibleValuesList.Reset();
                save.Commit();
                Activity.Terminate();
              }
              catch(Exception e )
              {
                  save.Rollback();
                  REnvironment.Current.ShowExceptionMessage(new Exception ("Ошибка сохранения  ", e));
              }
            }
        }
       
        /// <summary>
        /// Проверить можно ли выполнить команду "Ок"
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            // Set is not null-checked here, so it must be assigned before the command state is
            // queried.
            return  Set.NeedToSave;
        }



        #endregion
    }
}
