/*
 * Contract for registering one additional discharge through a save provider and script state.
 */
namespace QUARATOR.Business.Payment
{
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Common;
    using QUARATOR.Core.OperationEngine;

    /// <summary>
    /// Операция создания единственного запроса на оплату
    /// </summary>
    public interface IRegisterDischargeAddOnlineRemittance
    {
        /// <summary>
        /// The point-of-service argument is an RPointOfService object, despite its p_n name.
        /// </summary>
        void RegisterDischargeAddInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, BankTopology.RPointOfService p_nPointOfServiceID);
    }
}
