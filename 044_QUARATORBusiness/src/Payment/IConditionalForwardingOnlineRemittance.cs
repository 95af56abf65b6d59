/*
 * Contract for an online remittance that is registered through a save provider and script state:
 * as a payment, as a discharge or as a returned-remittance discharge. It also offers a uniqueness
 * check and a settable failure flag.
 */
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Payment
{
    public interface IConditionalForwardingOnlineRemittance
    {
        void RegisterInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal? p_nActAtOnce, string[] p_sUnknownRemittanceStateErrorList);
        void RegisterDischargeInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal p_nPointOfServiceID, string[] p_sUnknownRemittanceStateErrorList);
        void VerifyUnique(IRSaveProvider p_objConnection);
        bool IsRegisterNotSuccess { get; set; }
           /// <summary>
           /// The returned-remittance variant takes both a point-of-service ID and the nullable
           /// act-at-once value.
           /// </summary>
           void RegisterDischargeReturnedRemittanceInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal p_nPointOfServiceID, string[] p_sUnknownRemittanceStateErrorList, decimal? p_nActAtOnce);
    }
}
