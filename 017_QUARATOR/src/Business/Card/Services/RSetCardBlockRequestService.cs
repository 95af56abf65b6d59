using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Kernel;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Card.Core;

namespace QUARATOR.Business.Card.Services
{
    /// <summary>
    /// Сервис добавления запроса на блокировку действий по карте.
    /// </summary>
    [RServiceName("RCARD_NET.BlockReq_Set", AutoAddErrorParam = true)]
    internal class RSetCardBlockRequestService : RExecServiceAdapter 
    {
        #region Конструкторы (1)

        /// <summary>
        /// Request and scriptState are stored without checks. Every bound parameter getter
        /// dereferences them, so a null for either fails only when the parameters are read, not
        /// here.
        /// </summary>
        public RSetCardBlockRequestService(RCardBlockRequestSourceDoc request, IScriptState scriptState)
        {
            // CardStatusCode, InsertionReason and StatusCardSourceDoc on this request are also
            // dereferenced by the getters, and BlockType is cast to RObjectReference, so each must
            // be set and of that type before the service runs.
            Request = request;
            // User must implement IBDObjectReference, because the initiator getter casts it
            // directly. OPID, PHID and IDTP are read at binding time, so they reflect the script
            // state at that moment.
            ScriptState = scriptState;
        }

        #endregion

        /// <summary>
        /// Запрос, для которого регистрируется блокировка.
        /// </summary>
        [RNonServiceProperty]
        public RCardBlockRequestSourceDoc Request { get; set; }

        /// <summary>
        /// Скриптовое состояние.
        /// </summary>
        [RNonServiceProperty]
        public IScriptState ScriptState { get; set; }

        /// <summary>
        /// Номер карты.
        /// </summary>
        [RServiceProperty("p_sP002")]
        private string P002 { get { return Request.CardNumber; } }

        /// <summary>
        /// Статус карты.
        /// </summary>
        [RServiceProperty("p_sEXIN")]
        private string EXIN { get { return Request.CardStatusCode.ExceptionIndicator; } }

        /// <summary>
        /// Тип запроса.
        /// </summary>
        [RServiceProperty("p_nISRS")]
        private decimal ISRS { get { return (decimal)Request.InsertionReason.ID; } }

        /// <summary>
        /// Дата отзыва блокировки.
        /// </summary>
        [RServiceProperty("p_dtPURD")]
        private DateTime? PURD { get { return Request.PurgeDate; } }

        /// <summary>
        /// Объект блокирования.
        /// </summary>
        [RServiceProperty("p_nTYPE")]
        private decimal TYPE { get { return ((RObjectReference)Request.StatusCardSourceDoc.BlockType).ID; } }

        /// <summary>
        /// Инициатор запроса.
        /// </summary>
        [RServiceProperty("P_nOPRI")]
        private decimal OPRI { get { return ((IBDObjectReference)ScriptState.User).ID; } }

        /// <summary>
        /// Операция заведения запроса.
        /// </summary>
        [RServiceProperty("p_nOPID")]
        private decimal OPID { get { return ScriptState.OPID; } }

        /// <summary>
        /// Платежный инструмент карты.
        /// </summary>
        [RServiceProperty("p_nPHID")]
        private decimal PHID { get { return ScriptState.PHID; } }

        /// <summary>
        /// Идентификатор транзакции.
        /// </summary>
        [RServiceProperty("p_nIDTP")]
        private Decimal? IDTP { get { return ScriptState.IDTP; } }

        #region Все необходимые выходные данные (1)

        /// <summary>
        /// ID добавленной записи.
        /// </summary>
        [RServiceProperty("p_nOBID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal? Result { get; private set; }

        #endregion

    }
}
