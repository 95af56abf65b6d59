/*
 * View model for reissuing cards. The constructor requires a ReIssueCardsActivity and reads two
 * nullable flags from it, treating null as false. SaveDocuments saves the documents and, when the
 * activity lists categories to copy, stores them as a "ReissueIncdList" parameter of the bank
 * operation. It then executes the operation, all in one transaction.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Card;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interop.Common;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// вью модель для перевыпуска карт
    /// </summary>
    public class ReIssueCardsViewModel : CardReissueOrNewLinkViewModel
    {
        private ReIssueCardsActivity activity;

        public ReIssueCardsViewModel(IActivity activity)
            :base(activity)
        {
            // The cast uses as, but the next lines dereference the result, so any other activity
            // type fails here.
            this.activity = activity as ReIssueCardsActivity;
            // Each activity value holds a nullable bool, and a missing value becomes false.
            this.noRecalculateClientEmbossName = this.activity.NoRecalculateClientEmbossName.Value.HasValue ? this.activity.NoRecalculateClientEmbossName.Value.Value : false;
            this.FormedByCardGroup = this.activity.FormedByCardGroup.Value.HasValue ? this.activity.FormedByCardGroup.Value.Value : false;
        }

        protected override bool SaveDocuments()
        {
            bool ret = false;
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    saveProvider.BeginTransaction(ScriptState);
                    Documents.Save(saveProvider);
                    // The parameter is written only for a non-empty categories string. It is saved
                    // after the documents and before ExecuteOperation, inside the same
                    // transaction.
                    if (!string.IsNullOrEmpty(((ReIssueCardsActivity)Activity).AdditionalInfoCopyCategories.Value))
                    {
                        var param = new RBankOperationParameter()
                        {
                            BankOperation = ScriptState.BankOperation,
                            OperationDocument = null,
                            Name = "ReissueIncdList",
                            Type = TypeOfParameter.DataParameter,
                            New = true,
                            Value = ((ReIssueCardsActivity)Activity).AdditionalInfoCopyCategories.Value,
                        };

                        param.Save(saveProvider);
                    }
                    Documents.ExecuteOperation(saveProvider, ScriptState, RNeedValidCardForTreeModes.Validate);
                    saveProvider.Commit();
                    ret = true;
                }
                catch (RGeneralException genex)
                {
                    // A failure at any step, including the parameter save, rolls back the
                    // documents too and leaves the result false.
                    if (saveProvider.IsTransactionActive)
                    {
                        saveProvider.Rollback();
                    }
                    ShowErrors(genex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    if (saveProvider.IsTransactionActive)
                    {
                        saveProvider.Rollback();
                    }
                    ShowErrors(ex);
                }
            }
            return ret;
        }
    }
}
