using System.Data;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Инкапсуляция SQL-операции подтверждения выплаты перевода у провайдера
    /// </summary>
    [RServiceName("LEADER_ONLINE.Pay_Confirm", AutoAddErrorParam = false)]
    class RLeaderConfirmDischargeInProviderService : RExecServiceAdapter
    {
        /// <summary>
        /// Объект перевода
        /// </summary>
        private RBaseRemittance objRemittance;

        /// <summary>
        /// Состояние выполняемой операции
        /// </summary>
        private IScriptState objSS;

        /// <summary>
        /// ID пункта обслуживания получателя перевода
        /// </summary>
        private decimal nPointOfServiceID;

        /// <summary>
        /// Тип подтверждения выплаты
        /// </summary>
        private decimal nConfirmType;

        /// <summary>
        /// Код ошибки, возвращаемой провайдером
        /// </summary>
        private string sError;

        /// <summary>
        /// Синтаксис ошибки, возвращаемой провайдером
        /// </summary>
        private string sErrorParams;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p_objRemittance">Перевод, передаваемый провайдеру</param>
        /// <param name="p_objSS">Состояние выполняемой операции</param>
        public RLeaderConfirmDischargeInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS, decimal p_nPointOfServiceID,
            decimal p_nConfirmType)
        {
            // Remittance and script state are read when the parameters are built and must not be
            // null then.
            objRemittance = p_objRemittance;
            objSS = p_objSS;

            // The point of service is passed as a bare ID here, so zero, not null, is sent when
            // none is known.
            nPointOfServiceID = p_nPointOfServiceID;
            // Sent as p_nConfirmType; its meaning is set by the procedure.
            ConfirmType = p_nConfirmType;
        }

        /// <summary>
        /// Перевод, передаваемый провайдеру
        /// </summary>
        [RNonServiceProperty]
        private RBaseRemittance Remittance { get { return objRemittance; } }

        /// <summary>
        /// Состояние выполняемой операции
        /// </summary>
        [RNonServiceProperty]
        private IScriptState ScriptState { get { return objSS; } }

        /// <summary>
        /// ID перевода
        /// </summary>
        [RServiceProperty("p_nSEID")]
        private decimal RemittanceID { get { return Remittance.ID; } }

        /// <summary>
        /// ID сотрудника
        /// </summary>        
        [RServiceProperty("p_nEMID")]
        private decimal EmployerID { get { return ScriptState.EMID; } }

        /// <summary>
        /// ID операции
        /// </summary>
        [RServiceProperty("p_nOPID")]
        private decimal OperationID { get { return ScriptState.OPID; } }

        /// <summary>
        /// ID пункта обслуживания получателя перевода
        /// </summary>
        [RServiceProperty("p_nOBID")]
        private decimal PointOfServiceID
        {
            get { return nPointOfServiceID; }
        }

        /// <summary>
        /// Тип подтверждения выплаты
        /// </summary>
        [RServiceProperty("p_nConfirmType")]
        public decimal ConfirmType
        {
            get { return nConfirmType; }
            set { nConfirmType = value; }
        }

        /// <summary>
        /// Код ошибки, возвращаемой провайдером
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 100)]
        public string Error
        {
            // Empty or null after the call means the provider returned no error code.
            get { return sError; }
            private set { sError = value; }
        }

        /// <summary>
        /// Синтаксис ошибки, возвращаемой провайдером
        /// </summary>
        [RServiceProperty("p_sErrorParam", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 4000)]
        public string ErrorParams
        {
            get { return sErrorParams; }
            private set { sErrorParams = value; }
        }
    }
}
