/*
 * Supplies the save step for the ActualNotPers card group operation. The base view model loads,
 * selects and validates the documents, and on OK this class writes all of them in one transaction
 * through a pooled save provider. Its start-up and selection hooks are empty, so only the base
 * behaviour applies.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    public class ActualNotPersCardsViewModel : BaseCardGroupOperationViewModel
    {
		public ActualNotPersCardsViewModel(IActivity activity) : base(activity) 
        { 
            // The as cast leaves the field null when the activity is not an
            // ActualNotPersCardsActivity.
            this.activity = activity as ActualNotPersCardsActivity;
        }

        private ActualNotPersCardsActivity activity;

        #region ----Method----
        protected override void OnStarting()
        {
        }

        protected override bool SaveDocuments()
        {
            bool result = false;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    provider.BeginTransaction(ScriptState);
                    // Every loaded document is processed under the same provider transaction and
                    // script state.
                    Documents.ExecuteOperation(provider, ScriptState, RCardSourceDocOperationTypes.ActualNotPers, RNeedValidCardForTreeModes.First);
                    provider.Commit();
                    // result stays false on any exception, so the base OnOkCommand does not close
                    // the phase after a failed save.
                    result = true;
                }
                catch (RGeneralException ex)
                {
                    // Rollback runs only while a transaction is open, since BeginTransaction
                    // itself may be the call that threw.
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }
                    ShowErrors(ex.ErrorCollection);

                }
                catch (Exception ex)
                {
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }
                    ShowErrors(ex);
                }
            }
            return result;
        }

        protected override void OnSelectedDocument()
        {
        }

        protected override void OnSelectedDocuments()
        {
        }
   	    #endregion
    }
}
