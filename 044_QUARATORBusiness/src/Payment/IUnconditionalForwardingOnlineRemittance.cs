/*
 * Registration contract for an online remittance, as a payment or as a discharge, both through a
 * save provider and script state.
 */
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Payment
{
    public interface IUnconditionalForwardingOnlineRemittance
    {
        void RegisterInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal? p_nActAtOnce);
        void RegisterDischargeInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal p_nPointOfServiceID);
    }
}
