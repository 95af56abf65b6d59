using System.Data;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Сервис проверки документов клиента
    /// </summary>
    [RServiceName("IDENTDOC.ValidateClientDocuments", AutoAddErrorParam = false)]
    public class ClientIdentdocValidationService : RExecServiceAdapter
    {
        /// <summary>
        /// This empty collection is shared across reads and returned whenever no error comes back.
        /// </summary>
        private IErrorCollection m_EmptyErrorCollection = new RErrorCollection();

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="client">Клиент, документы которого проверяются</param>
        public ClientIdentdocValidationService(INatural client)
        {
            Client = client;
        }

        /// <summary>
        /// Клиент, документы которого проверяются
        /// </summary>
        [RNonServiceProperty]
        private INatural Client { get; set; }

        /// <summary>
        /// Системный номер клиента
        /// </summary>
        [RServiceProperty("p_ClientID")]
        private decimal ClientID
        {
            get
            {
                // Only the client ID is sent; BankOperation is not passed to the procedure.
                return Client.ID;
            }
        }

        /// <summary>
        /// Код ошибки, возникшей в процессе исполнения
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        private string Error { get; set; }

        /// <summary>
        /// Параметры ошибки, возникшей в процессе исполнения. Параметры отделяются символом §
        /// </summary>
        [RServiceProperty("p_sErrorParameters", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        private string ErrorParam { get; set; }

        /// <summary>
        /// Операция, в которой учавствует клиент
        /// </summary>
        [RNonServiceProperty]        
        public IBankOperation BankOperation { get; set; }

        /// <summary>
        /// Список ошибок, возникших при проведении проверки. Если ошибок нет, то пустая коллекция ошибок
        /// </summary>
        [RNonServiceProperty]
        public IErrorCollection ValidationErrors
        {
            get
            {
                // A blank code means the documents passed the check.
                if (!string.IsNullOrWhiteSpace(Error))
                {
                    return new RErrorCollection(Error, ErrorParam);
                }

                return m_EmptyErrorCollection;
            }
        }
    }
}
