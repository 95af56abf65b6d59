using System;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Card.Core;

namespace QUARATOR.Business.Card.Services
{
    /// <summary>
    /// Сервис удаления запроса на блокировку действий по карте.
    /// </summary>
    [RServiceName("RCARD_NET.BlockReq_Cancel", AutoAddErrorParam = true)]
    internal class RCancelCardBlockRequestService : RExecServiceAdapter 
    {
        #region Конструкторы (1)

        /// <summary>
        /// operationDocument may be null. In that case the reversal-operation parameter is sent as
        /// null rather than as an ID.
        /// </summary>
        public RCancelCardBlockRequestService(RCardBlockRequestSourceDoc request, IScriptState scriptState, IOperationDocument operationDocument)
        {
            // The request itself must be an RObjectReference, because its ID becomes p_nOBID. Its
            // CancellationReason must also be set, or reading the reason parameter throws.
            Request = request;
            // User must implement IBDObjectReference for the initiator cast, as in the
            // registration service.
            ScriptState = scriptState;
            // A non-null document must also implement IDraftOperationDocument. Otherwise the cast
            // in the reversal-operation getter throws instead of yielding null.
            OperationDocument = operationDocument;
        }

        #endregion

        /// <summary>
        /// Запрос, для которого отменяется блокировка.
        /// </summary>
        [RNonServiceProperty]
        public RCardBlockRequestSourceDoc Request { get; set; }

        /// <summary>
        /// Скриптовое состояние.
        /// </summary>
        [RNonServiceProperty]
        public IScriptState ScriptState { get; set; }

        /// <summary>
        /// Документ бухгалтерской операции, при отзыве которой отменяется данный запрос.
        /// </summary>
        [RNonServiceProperty]
        public IOperationDocument OperationDocument { get; set; }

        #region Все необходимые входные параметры (7)

        /// <summary>
        /// Ид запроса, по которому вносятся изменения.
        /// </summary>
        [RServiceProperty("p_nOBID")]
        private decimal OBID { get { return ((RObjectReference)Request).ID; } }

        /// <summary>
        /// Инициатор запроса.
        /// </summary>
        [RServiceProperty("p_nOPRI")]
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
        /// Операция отзыва бух проводки.
        /// </summary>
        [RServiceProperty("p_nSEID")]
        private decimal? SEID { get { return (OperationDocument != null) ? ((IDraftOperationDocument)OperationDocument).ID : default(decimal?); } }

        /// <summary>
        /// Идентификатор транзакции.
        /// </summary>
        [RServiceProperty("p_nIDTP")]
        private Decimal? IDTP { get { return ScriptState.IDTP; } }

        /// <summary>
        /// Причина прекращения запроса.
        /// </summary>
        [RServiceProperty("p_nISRS")]
        private decimal? ISRS { get { return Request.CancellationReason.ID; } }

        #endregion

    }
}
