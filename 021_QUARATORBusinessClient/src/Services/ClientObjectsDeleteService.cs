using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Сервис удаления объектов клиента
    /// </summary>
    [RServiceName("PERSON.Delete_Person_Objects", AutoAddErrorParam = false)]
    public class ClientObjectsDeleteService : RExecServiceAdapter
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="client">Клиент, для которого проверяем возможность удаления</param>
        /// <param name="scriptState">Состояние скрипта.</param>
        public ClientObjectsDeleteService(INatural client, IScriptState scriptState)
        {
            Client = client;
            ScriptState = scriptState;
        }

        /// <summary>
        /// Клиент, для которого проверяется возможность проведения операции
        /// </summary>
        [RNonServiceProperty]
        private INatural Client { get; set; }

        /// <summary>
        /// Состояние скрипта.
        /// </summary>
        [RNonServiceProperty]
        private IScriptState ScriptState { get; set; }

        /// <summary>
        /// Системный номер клиента
        /// </summary>
        [RServiceProperty("p_nCLID")]
        private decimal ClientID
        {
            get
            {
                return Client.ID;
            }
        }

        /// <summary>
        /// ID операции, в рамках которой осуществляется действие
        /// </summary>
        [RServiceProperty("p_nOPID")]
        private decimal OPID
        {
            get
            {
                // ScriptState must be set; the operation IDs are read from it only when the
                // parameters are bound.
                return ScriptState.OPID;
            }
        }

        /// <summary>
        /// ID историческую операцию, в рамках которой осуществляется действие
        /// </summary>
        [RServiceProperty("p_nPHID")]
        private int PHID
        {
            get
            {
                // Unlike the other IDs this one is bound as an int.
                return ScriptState.PHID;
            }
        }

        /// <summary>
        /// ID документа, на базе которого выполняется операция
        /// </summary>
        [RServiceProperty("p_nSEID")]
        private decimal? SEID
        {
            get
            {
                // The document ID may be null and is passed on as it is.
                return ScriptState.SEID;
            }
        }
    }
}
