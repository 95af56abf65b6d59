/*
 * Non-interface rollback step that deletes the remittance record whose ID is the script state's
 * SEID, inside one save-provider transaction. Only the ID is set on the object before Delete is
 * called.
 */
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Payment;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Действие интерфейсного этапа выбора сервиса контакт отката
    /// </summary>
    public class ContactServiceSelectRollbackActivity : RNonInterfacePhaseActivity
    {
        public ContactServiceSelectRollbackActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region Выполнение действия

        protected override void Process(IActivityParameters parameters)
        {
            IRSaveProvider oSaveProvider;
            RContactRemittance oContactRemittance = new RContactRemittance();
            oContactRemittance.ID = ScriptState.SEID.Value;

            using (oSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // The transaction is opened with the script state. On RGeneralException it is
                    // rolled back, and the errors are copied to the script state unless all of
                    // them are warnings. Other exception types are not caught here.
                    oSaveProvider.BeginTransaction(ScriptState);
                    
                    oContactRemittance.Delete(oSaveProvider);

                    oSaveProvider.Commit();
                }
                catch (RGeneralException oException)
                {
                    oSaveProvider.Rollback();
                    if (!oException.ErrorCollection.ContainsOnlyWarnings)
                        ScriptState.ErrorCollection.AddRange(oException.ErrorCollection);
                }
            }
            // Runs whether or not the delete succeeded.
            base.Process(parameters);
        }
        #endregion
    }
}
