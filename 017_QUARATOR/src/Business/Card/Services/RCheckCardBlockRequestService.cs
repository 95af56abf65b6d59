using System.Data;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Card.Core;

namespace QUARATOR.Business.Card.Services
{
    /// <summary>
    /// Сервис проверки возможности использования блокировок действуий по карте.
    /// </summary>
    [RServiceName("RCARD_NET.BlockReq_CanUseRequests", AutoAddErrorParam = false)]
    internal class RCheckCardBlockRequestService : RExecServiceAdapter 
    {
        #region Конструкторы (1)

        /// <summary>
        /// Parameterless because the procedure takes no input parameters; the only value exchanged
        /// is its numeric return value, and AutoAddErrorParam is off, so no error parameter is
        /// bound.
        /// </summary>
        public RCheckCardBlockRequestService() { }

        #endregion

        /// <summary>
        /// Результат выполнения функции.
        /// </summary>
        [RServiceProperty(OutDbType = DbParameterType.Number, Direction = ParameterDirection.ReturnValue)]
        private decimal Result { get; set; }

        /// <summary>
        /// Возможность использования блокировок.
        /// </summary>
        [RNonServiceProperty]
        public bool CanUseBlockRequests { get { return Result == 1; } }
    }
}
