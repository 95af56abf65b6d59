using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Money;
using QUARATOR.Business.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Инкапсуляция SQL-операции поиска выплаты перевода у провайдера по CNR
    /// </summary>
    [RServiceName("LEADER_ONLINE.Pay_CNRFind", AutoAddErrorParam = true)]
    class RLeaderFindDischargeByCNRService : RExecServiceAdapter
    {
        /// <summary>
        /// Пункт обслуживания получателя перевода
        /// </summary>
        private RPointOfService objPointOfService;

        /// <summary>
        /// CNR перевода
        /// </summary>
        private string sCNR;

        /// <summary>
        /// ID перевода
        /// </summary>
        private decimal nRemittanceID;

        /// <summary>
        /// Объект, содержащий оперативную информацию об операции
        /// </summary>
        private IScriptState objScriptState;

        /// <summary>
        /// This search service adds its error parameter automatically, unlike the other provider
        /// calls here.
        /// </summary>
        public RLeaderFindDischargeByCNRService(RPointOfService p_objPointOfService, string p_sCNR, decimal p_nRemittanceID, IScriptState p_ScriptState)
        {
            this.PointOfService = p_objPointOfService;
            this.CNR = p_sCNR;
            this.RemittanceID = p_nRemittanceID;
            this.ScriptState = p_ScriptState;
        }

        /// <summary>
        /// Пункт обслуживания получателя перевода
        /// </summary>
        [RNonServiceProperty]
        public RPointOfService PointOfService
        {
            get { return objPointOfService; }
            private set { objPointOfService = value; }
        }

        /// <summary>
        /// ID пункта обслуживания получателя перевода
        /// </summary>
        [RServiceProperty("p_nPointOfServiceId", Direction = ParameterDirection.Input)]
        private decimal? IdPointOfService
        {
            get
            {
                // Without a point of service the ID is sent as null, not as zero.
                return PointOfService == null ? default(decimal?) : PointOfService.ID;
            }
        }

        /// <summary>
        /// CNR перевода
        /// </summary>
        [RServiceProperty("p_sCNR", Direction = ParameterDirection.Input)]
        public string CNR
        {
            get { return sCNR; }
            set { sCNR = value; }
        }
        /// <summary>
        /// Идентификатор оператора, выполняющего выплаты
        /// </summary>
        [RServiceProperty("p_nEMID", Direction = ParameterDirection.Input)]
        private decimal? IdPerson
        {
            // A missing user is sent as a null operator ID; ScriptState itself must be set before
            // the parameters are built.
            get { return ScriptState.User == null ? default(decimal?) : ScriptState.User.ID; }
        }

        /// <summary>
        /// ID перевода
        /// </summary>        
        [RServiceProperty("p_nSEID", Direction = ParameterDirection.Input)]
        public decimal RemittanceID
        {
            get { return nRemittanceID; }
            private set { nRemittanceID = value; }
        }
        /// <summary>
        ///Код типа перевода
        /// </summary>        
        [RServiceProperty("p_nIDTP", Direction = ParameterDirection.Input)]
        public decimal IDTP
        {
            // The cast means a null IDTP in the script state throws when the parameters are built.
            get { return (decimal)ScriptState.IDTP; }
        }

        /// <summary>
        /// Объект, содержащий оперативную информацию об операции
        /// </summary>
        [RNonServiceProperty]
        public IScriptState ScriptState { get { return objScriptState; } set { objScriptState = value; } }

        /// <summary>
        /// Идентификатор выполняемой операции
        /// </summary>
        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input)]
        public decimal OperationID
        {
            // Read from ScriptState, so it follows any later change to that object.
            get { return ScriptState.OPID; }
        }
    }
}
