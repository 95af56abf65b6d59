using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Создать исторический документ из текущего
    /// </summary>
    [RServiceName("H_PERSON.ClonePerson", AutoAddErrorParam = false)]
    internal class RClonePersonService : RExecServiceAdapter
    {
        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        private decimal nCLID;

        /// <summary>
        /// Идентификатор созданного исторического документа
        /// </summary>
        private decimal nHTID;

        /// <summary>
        /// Конструктор использования сервиса
        /// </summary>
        /// <param name="p_nCLID">Идентификатор клиента</param>
        public RClonePersonService(decimal p_nCLID)
        {
            nCLID = p_nCLID;
        }

        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        [RServiceProperty("p_nCLID")]
        private decimal CLID
        {
            get { return nCLID; }
        }

        /// <summary>
        /// Имя плана, по которому функция будет строить новый ключ документа.
        /// По сути - это тип создаваемого документа.
        /// </summary>
        [RServiceProperty("p_NewMBST")]
        private decimal NewMBST
        {
            get
            {
                // This plan number must stay equal to the one in HistoricalClient, or the clone
                // would be opened with a different type than it was created with.
                return 613;
            }
        }

        /// <summary>
        /// Идентификатор созданного исторического документа
        /// </summary>
        [RServiceProperty("p_nHTID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        private decimal HTID
        {
            get { return nHTID; }
            // Input-output: starts at 0, and the procedure writes back the new historical ID.
            set { nHTID = value; }
        }

        /// <summary>
        /// Созданный исторический документ
        /// </summary>
        [RNonServiceProperty]
        public RHistoricalClient HistoricalClient
        {
            get
            {
                // 0 means the clone was not run or did not create a record, so no historical
                // client is returned.
                if (nHTID == 0)
                {
                    return null;
                }

                return new RHistoricalClient(nHTID, 613);
            }
        }
    }
}
