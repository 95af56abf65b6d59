/*
 * Lets a user pick or create the client of a legal-entity credit agreement through a bank
 * operation, and stores the chosen subject as the agreement owner. FindClient raises the
 * long-action flag and starts the general subject-list typical operation with an empty parameter
 * list. It registers opActiviti_Terminated to run when that operation finishes; the handler
 * detaches itself, sets OwnerID only for a non-zero result and clears the flag. If starting the
 * operation throws, the flag is cleared at once and the error is shown.
 */
using System;


using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Controls;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Agree;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree
{
    public class RLegalCreditAgreeViewModel : RCreditAgreeViewModel
    {
        public RLegalCreditAgreeViewModel(IActivity activity, RLegalCreditAgree agree)
            : base(activity, agree)
        {
        }

        /// <summary>
        /// Always false here; a subclass may override it to show the client organisation.
        /// </summary>
        public virtual bool IsShowClientOrganisation
        {
            get { return false ; }
        }

        protected override void FindClient(object param)
        {
            try
            {
                IsLongAction = true;
                LongActionText = "Выбор/Создание/Просмотр клиента по договору";

                INamedNullableValueList paramList = new RNamedNullableValueList();

                OperationEngineHelper.StartBankOperation(REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.Общий_список_субъектов), paramList, new TerminateEventHandler(opActiviti_Terminated));
            }
            catch (Exception ex)
            {
                IsLongAction = false;
                ShowErrors(ex);
            }
        }

        protected override void opActiviti_Terminated(IActivity sender)
        {
            // Detach first so the finished activity no longer calls back into this view model.
            sender.Terminated -= new QUARATOR.Activity.Core.TerminateEventHandler(opActiviti_Terminated);
            IBankOperationResult operationResult = sender.Result.ResultObject as IBankOperationResult;
            // A null Value converts to 0, so a null, zero or non-IBankOperationResult result
            // leaves OwnerID as it was.
            if (operationResult != null)
                if (Convert.ToDecimal(operationResult.Value) != 0)
                {
                    AgreeVM.OwnerID = Convert.ToDecimal(operationResult.Value);  
                }
            IsLongAction = false;
        }
    }

}
