/*
 * Contract for finding a remittance to discharge by point of service, CNR string, user and
 * remittance ID.
 */
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Payment
{
    public interface IUniqueCNRDischargeOnlineRemittance
    {
        void FindDischargeRemittanceInProvider(IRSaveProvider p_objConnection, RPointOfService p_objPointOfService, string p_sCNR, IUser p_objUser, decimal p_nRemittanceID, IScriptState p_ScriptState);
    }
}
