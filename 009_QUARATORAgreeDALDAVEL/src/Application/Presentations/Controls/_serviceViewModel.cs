/*
 * Gives phase views a way to start a bank operation through OperationEngineHelper once a parameter
 * list is supplied. A null list is reported through ShowErrors instead.
 */
using QUARATOR.Activity;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Data.Registers;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BankProduct.Product;
using QUARATOR.TypeManager;
using QUARATOR.Business.TypeManager;

using QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls;


namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
    internal class _serviceViewModel : RBasePhaseViewModel
    {
        public _serviceViewModel(IActivity activity) : base(activity) { }

        public void StartBankOperation(ITypicalOperation operation, RNamedNullableValueListBase operationParms)
        {
            // Without parameters the operation is not started at all. The error message says the
            // parameter list is not set.
            if (operationParms != null)
            {
                OperationEngineHelper.StartBankOperation(operation, operationParms);
            }
            else
            {
                ShowErrors(new System.Exception("не задан список парамтеров"));
            }

        }
    }
}
