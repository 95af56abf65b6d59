using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.BankTopology;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Инкапсуляция SQL-операции регистрации перевода у провайдера
    /// </summary>
    [RServiceName("LEADER_ONLINE.Send_Create", AutoAddErrorParam = false)]
    class RLeaderRegisterRemittanceInProviderService : RExecServiceAdapter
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
        /// Сумма денежных средств для выплаты
        /// </summary>
        private decimal? nActAtOnce;

        /// <summary>
        /// Признак того, что отправляется новый запрос, а не подтверждение старого
        /// </summary>
        private bool bSendNewRequest;

        /// <summary>
        /// CNR перевода. Присваивается в процессе вызова сервиса
        /// </summary>
        private string sCNR;

        /// <summary>
        /// Уникальный идентификатор транзакции платежной системы для перевода этого типа.
        /// Буфер для возвращаемого результата сервиса
        /// Присваивается в процессе выполнения сервиса
        /// </summary>
        private string sEXID;

        /// <summary>
        /// Сумма выплаченного вознаграждения
        /// </summary>
        private decimal nFeeAgentAmount;

        /// <summary>
        /// Код валюты выплаченного вознаграждения
        /// </summary>
        private decimal nFeeCURC;

        /// <summary>
        /// Сумма вознаграждения с плательщика
        /// </summary>
        private decimal nFeePayerAmount;

        /// <summary>
        /// Выплаченное вознаграждение
        /// </summary>
        private RSum objFeeAgent;

        /// <summary>
        /// Вознаграждение с плательщика
        /// </summary>
        private RSum objFeePayer;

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
        public RLeaderRegisterRemittanceInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS, decimal? p_nActAtOnce, bool p_bSendNewRequest)
        {
            // Only the ID of the remittance is ever read, so the online type from the parameter is
            // kept here as the base type.
            objRemittance = p_objRemittance;
            objSS = p_objSS;
            // Goes through the property setter so the value sent as p_nActAtOnce is the one held
            // by the property; null is passed on as is.
            ActAtOnce = p_nActAtOnce;
            SendNewRequest = p_bSendNewRequest;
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
        /// ID операции
        /// </summary>
        [RServiceProperty("p_nOPID")]
        private decimal OperationID { get { return ScriptState.OPID; } }

        /// <summary>
        /// Сумма денежных средств для выплаты
        /// </summary>
        [RServiceProperty("p_nActAtOnce")]
        public decimal? ActAtOnce
        {
            // Nullable, so the procedure may receive no amount at all when the caller has none to
            // pay out.
            get { return nActAtOnce; }
            private set { nActAtOnce = value; }
        }

        /// <summary>
        /// Признак того, что отправляется что-то новое. например новый запрос после неудачного или модификацию статуса догрузки
        /// </summary>
        [RServiceProperty("p_nSendNewRequest")]
        public bool SendNewRequest
        {
            // Sent as p_nSendNewRequest; when false the call confirms an earlier request instead
            // of sending a new one.
            get { return bSendNewRequest; }
            set { bSendNewRequest = value; }
        }

        /// <summary>
        /// CNR перевода. Присваивается в процессе вызова сервиса
        /// </summary>
        [RServiceProperty("p_sCNR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 128)]
        public string CNR
        {
            // Filled from the output parameter after the procedure returns; null before the call.
            get { return sCNR; }
            private set { sCNR = value; }
        }

        /// <summary>
        /// Уникальный идентификатор транзакции платежной системы для перевода этого типа
        /// </summary>
        [RServiceProperty("p_sEXID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 128)]
        public string EXID
        {
            get { return sEXID; }
            private set { sEXID = value; }
        }

        /// <summary>
        /// Выплаченное вознаграждение
        /// </summary>
        [RServiceProperty("p_nFeeAgent", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
        private decimal FeeAgentAmount
        {
            get { return nFeeAgentAmount; }
            // Setting the amount drops the cached RSum so FeeAgent is rebuilt from the new value
            // on next read.
            set { nFeeAgentAmount = value; objFeeAgent = null; }
        }

        /// <summary>
        /// Валюта выплаченного вознаграждения
        /// </summary>
        [RServiceProperty("p_nFeeCURC", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
        private decimal FeeCURC
        {
            get { return nFeeCURC; }
            // The currency is shared by both fees, so changing it drops both cached RSum objects.
            set { nFeeCURC = value; objFeeAgent = null; objFeePayer = null; }
        }

        /// <summary>
        /// Сумма вознаграждения с плательщика
        /// </summary>
        [RServiceProperty("p_nFeePayer", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
        private decimal FeePayerAmount
        {
            get { return nFeePayerAmount; }
            // Setting the amount drops the cached RSum so FeePayer is rebuilt from the new value
            // on next read.
            set { nFeePayerAmount = value; objFeePayer = null; }
        }

        /// <summary>
        /// Выплаченное вознаграждение
        /// </summary>
        [RNonServiceProperty]
        public RSum FeeAgent
        {
            get
            {
                // A currency code of zero or less means no fee came back, and then null is
                // returned instead of an RSum.
                if (objFeeAgent == null && FeeCURC > 0)
                {
                    objFeeAgent = new RSum();
                    // The output parameter is taken as an amount in minimal currency units, not in
                    // whole units.
                    objFeeAgent.AmountInMinimalUnit = nFeeAgentAmount;
                    objFeeAgent.Currency = RCurrency.GetCurrency(nFeeCURC);
                }

                return objFeeAgent;
            }
        }

        /// <summary>
        /// Вознаграждение с плательщика
        /// </summary>
        [RNonServiceProperty]
        public RSum FeePayer
        {
            get
            {
                // Same rule as FeeAgent: no positive currency code, no RSum, null is returned.
                if (objFeePayer == null && FeeCURC > 0)
                {
                    objFeePayer = new RSum();
                    // Shares the currency of the agent fee, since the procedure returns only one
                    // currency code.
                    objFeePayer.AmountInMinimalUnit = nFeePayerAmount;
                    objFeePayer.Currency = RCurrency.GetCurrency(nFeeCURC);
                }

                return objFeePayer;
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
