/*
 * Declares, through its attribute alone, the collection read from Settlement_GetAgentBanksList,
 * whose rows are keyed by the T70BNCD column.
 */
using QUARATOR.Common;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.ProviderServices;
using QUARATOR.Business.BankTopology.Script;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    [RReadCollection("PROVIDER_SERVICES.Settlement_GetAgentBanksList", ColID = "T70BNCD")]
    internal class RAgentsBanksServiceAdapter : RCollectionServiceAdapter
    {
    }
}
