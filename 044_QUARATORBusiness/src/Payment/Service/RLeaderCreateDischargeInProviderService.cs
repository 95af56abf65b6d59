using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Money;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Инкапсуляция SQL-операции выплаты перевода у провайдера
    /// </summary>
    [RServiceName("LEADER_ONLINE.Pay_Create", AutoAddErrorParam = false)]
    class RLeaderCreateDischargeInProviderService : RExecServiceAdapter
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
        /// Пункт обслуживания получателя перевода
        /// </summary>
        private RPointOfService objPointOfService;

        /// <summary>
        /// Сумма выплаченного вознаграждения
        /// </summary>
        private decimal nFeeAgentAmount;

        /// <summary>
        /// Код валюты выплаченного вознаграждения
        /// </summary>
        private decimal nFeeCURC;

        /// <summary>
        /// Выплаченное вознаграждение
        /// </summary>
        private RSum objFeeAgent;
        
        /// <summary>
        /// Сумма вознаграждения с получателя
        /// </summary>
        private decimal nFeeRecipientAmount;

        /// <summary>
        /// Вознаграждение с получателя
        /// </summary>
        private RSum objFeeRecipient;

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
        public RLeaderCreateDischargeInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS,
                                                        RPointOfService p_objPointOfServiceID)
        {
            // The point of service may be null; then p_nOBID is sent as null.
            objRemittance = p_objRemittance;
            objSS = p_objSS;
            PointOfService = p_objPointOfServiceID;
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
        private decimal? PointOfServiceID
        {
            // Null here keeps the procedure from getting a zero point-of-service ID.
            get { return PointOfService == null ? default(decimal?) : PointOfService.ID; }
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
        /// Выплаченное вознаграждение
        /// </summary>
        [RServiceProperty("p_nFeeAgent", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
        private decimal FeeAgentAmount
        {
            get { return nFeeAgentAmount; }
            // Drops the cached RSum so FeeAgent reflects the new amount.
            set { nFeeAgentAmount = value; objFeeAgent = null; }
        }

        /// <summary>
        /// Валюта выплаченного вознаграждения
        /// </summary>
        [RServiceProperty("p_nFeeCURC", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
        private decimal FeeCURC
        {
            get { return nFeeCURC; }
            // Only the agent fee cache is dropped here; FeeRecipient stays cached until its own
            // amount is set.
            set { nFeeCURC = value; objFeeAgent = null; }
        }

        /// <summary>
        /// Выплаченное вознаграждение
        /// </summary>
        [RNonServiceProperty]
        public RSum FeeAgent
        {
            get
            {
                // With no positive currency code no fee is reported and null is returned.
                if (objFeeAgent == null && FeeCURC > 0)
                {
                    objFeeAgent = new RSum();
                    // Output value taken as an amount in minimal currency units.
                    objFeeAgent.AmountInMinimalUnit = nFeeAgentAmount;
                    objFeeAgent.Currency = RCurrency.GetCurrency(nFeeCURC);
                }

                return objFeeAgent;
            }
        }

        /// <summary>
        /// Сумма вознаграждения с получателя + сумма вознаграждения с плательщика
        /// </summary>
        [RServiceProperty("p_nFeeRecipient", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
        private decimal nFeeRecipient
        {
            get { return nFeeRecipientAmount; }
            // The procedure returns the recipient fee and the payer fee added together, so
            // FeeRecipient is that sum, not the recipient part alone.
            set { nFeeRecipientAmount = value; objFeeRecipient = null; }
        }

        /// <summary>
        /// Вознаграждение с получателя
        /// </summary>
        [RNonServiceProperty]
        public RSum FeeRecipient
        {
            get
            {
                // Uses the currency of the agent fee; null when that code is not positive.
                if (objFeeRecipient == null && FeeCURC > 0)
                {
                    objFeeRecipient = new RSum();
                    objFeeRecipient.AmountInMinimalUnit = nFeeRecipientAmount;
                    objFeeRecipient.Currency = RCurrency.GetCurrency(nFeeCURC);
                }

                return objFeeRecipient;
            }
        }

        /// <summary>
        /// Sent as 1 when the remittance has a linked remittance and 0 otherwise, so the procedure
        /// can tell a return payout from an ordinary one.
        /// </summary>
        [RServiceProperty("p_nIsPayReturn")]
        private decimal IsPayReturn
        {
            get
            {
                return Remittance.LinkedRemittance == null ? 0 : 1;
            }
        }

        /// <summary>
        /// Код ошибки, возвращаемой провайдером
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 100)]
        public string Error
        {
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
