/*
 * Declares an RAccountingPlanAccount collection read through ACCOUNT_PLAN_CORE.GetAccountsIIList,
 * plus a helper that forwards the IAccountingPlanAccountHelper members to static members of
 * RAccountingPlanAccount.
 */
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.ABS.Interfaces;

namespace QUARATOR.AccountPlan.Models
{
    [RReadCollection("ACCOUNT_PLAN_CORE.GetAccountsIIList", ThisOnly = true)]
    public class RAccountsIICollection : RBaseObjectCollection<RAccountingPlanAccount>
    {
    }
    public class RAccountingPlanAccountHelper : IAccountingPlanAccountHelper
    {
        public IAccountingPlanAccount Empty
        {
            get { return RAccountingPlanAccount.Empty; }
        }

        /// <summary>
        /// The number is passed through unchanged, so lookup and no-match behaviour come from
        /// RAccountingPlanAccount.
        /// </summary>
        public IAccountingPlanAccount GetIIAccountFromNumber(string AccountNumber)
        {
            return RAccountingPlanAccount.GetIIAccountFromNumber(AccountNumber);
        }
    }
}
