/*
 * Adds a readable and writable RMetric property to the base accounting plan account contract.
 */
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.ABS.Interfaces;

namespace QUARATOR.AccountPlan.Models
{
    public interface IRBaseAccountingPlanAccountWithMetric : IRBaseAccountingPlanAccount
    {
        RMetric AccountMetric { get; set; }
    }
}
