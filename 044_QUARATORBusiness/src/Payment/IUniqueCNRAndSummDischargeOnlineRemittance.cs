/*
 * Contract for finding a remittance to discharge in a provider by point of service, CNR string,
 * remittance ID and sum.
 */
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Payment
{
    public interface IUniqueCNRAndSummDischargeOnlineRemittance
    {
        void FindDischargeRemittanceInProvider(IRSaveProvider p_objConnection, RPointOfService p_objPointOfService, string p_sCNR, decimal p_nRemittanceID, ISum p_objRemittanceSum, IScriptState p_ScriptState);
    }
}
