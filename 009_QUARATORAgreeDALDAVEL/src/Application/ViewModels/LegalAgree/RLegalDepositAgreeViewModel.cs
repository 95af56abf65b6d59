/*
 * Lets a user select the client of a legal-entity deposit agreement through bank operation 1498,
 * and stores the result as the agreement owner. FindClient passes two named parameters and
 * registers opActiviti_Terminated, which detaches itself, copies a non-zero result Value into
 * OwnerID and clears the long-action flag. Unlike the credit version, FindClient never sets the
 * flag itself, and a failure to start the operation only shows the error.
 */
using System;


using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Controls;
using QUARATOR.Business.Agree;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree
{
    public class RLegalDepositAgreeViewModel : RDepositAgreeViewModel
    {
        public RLegalDepositAgreeViewModel(IActivity activity, RDepositAgreeBase agree)
            : base(activity, agree)
        {
        }

        public virtual bool IsShowClientOrganisation
        {
            get { return false ; }
        }

        /// <summary>
        /// These display flags all return false here; subclasses may override them to turn on the
        /// matching parts of the view.
        /// </summary>
        public virtual bool IsPercentStage
        {
            get { return false ; }
        }

        public virtual bool IsAccountRemain
        {
            get { return false ; }
        }

        public virtual bool IsAccountEndDate
        {
            get { return false ; }
        }

        protected override void FindClient(object param)
        {
            try
            {
                INamedNullableValueList paramList = new RNamedNullableValueList();
                // Sends autosearch as "N" and ВыбиратьОбъект as true to the started operation.
                paramList.Add(new RNamedNullableValue("autosearch", new StringWrapper("N")));
                paramList.Add(new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true))); 

                OperationEngineHelper.StartBankOperation(1498, paramList, new TerminateEventHandler(opActiviti_Terminated));
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex);
            }
            catch (Exception ex)
            {
                ShowErrors(ex);
            }
        }

        protected override void opActiviti_Terminated(IActivity sender)
        {
            sender.Terminated -= new QUARATOR.Activity.Core.TerminateEventHandler(opActiviti_Terminated);
            IBankOperationResult operationResult = sender.Result.ResultObject as IBankOperationResult;
            if (operationResult != null)
                if (Convert.ToDecimal(operationResult.Value) != 0)
                {
                    AgreeVM.OwnerID = Convert.ToDecimal(operationResult.Value); 
                }
            IsLongAction = false;
        }
    }
}
