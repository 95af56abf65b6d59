using System.Data;

using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Common;
using QUARATOR.ExecService;
using QUARATOR.Business.Core;
namespace QUARATOR.Agree.Services
    {
    /// <summary>
    /// Сервис для проверки принадлежит ли договор клиенту или другому объекту
    /// </summary>
    [RServiceName("AGREE.DoesAgreeBelongToClient", AutoAddErrorParam = false)]
    public class DoesAgreeBelongToClientService : RExecServiceAdapter
        {
        /// <summary>
        /// Сервис для проверки принадлежит ли договор клиенту или другому объекту
        /// </summary>
        /// <param name="nAgreeID">
        /// Идентификатор договора
        /// </param>
        /// <param name="nClientID">
        /// Идентификатор клиента
        /// </param>
        /// <param name="nClientTypeID">
        /// Идентификатор типа клиента
        /// </param>
        public DoesAgreeBelongToClientService(decimal nAgreeID, decimal nClientID, decimal nClientTypeID)
            {
            // These become the database function parameters p_nAGID, p_nCLID and p_nMBST.
            AgreeID = nAgreeID;
            ClientID = nClientID;
            ClientTypeID = nClientTypeID;
            }
        /// <summary>
        /// Сервис для проверки принадлежит ли договор клиенту или другому объекту
        /// </summary>
        /// <param name="agree">договор</param>
        /// <param name="owner">владелец</param>
        public DoesAgreeBelongToClientService(IBaseAgree agree, IObject owner) : this(agree.ID, owner.ID, (decimal)owner.TypeID) { }

        /// <summary>
        /// Результат
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.ntNumeric)]
        public decimal Result { get; set; }

        /// <summary>
        /// Идентификатор договора
        /// </summary>
        [RServiceProperty("p_nAGID")]
        private decimal AgreeID { get; set; }

        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        [RServiceProperty("p_nCLID")]
        private decimal ClientID { get; set; }

        /// <summary>
        /// Идентификатор типа клиента
        /// </summary>
        [RServiceProperty("p_nMBST")]
        private decimal ClientTypeID { get; set; }
        }
    }
