using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Сервис проверки возможности удаления клиента
    /// </summary>
    [RServiceName("PERSON.Check_Delete_Person", AutoAddErrorParam = false)]
    public class ClientDeleteValidationService : RExecServiceAdapter
    {
        /// <summary>
        /// This shared empty result is handed out for every successful check, so callers must not
        /// add to it.
        /// </summary>
        private IErrorCollection m_EmptyErrorCollection = new RErrorCollection();

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="client">Клиент, для которого проверяем возможность удаления</param>
        public ClientDeleteValidationService(INatural client)
        {
            Client = client;
        }

        /// <summary>
        /// Клиент, для которого проверяется возможность проведения операции
        /// </summary>
        [RNonServiceProperty]
        private INatural Client { get; set; }

        /// <summary>
        /// Системный номер клиента
        /// </summary>
        [RServiceProperty("P_CLID")]
        private decimal ClientID
        {
            get
            {
                return Client.ID;
            }
        }

        /// <summary>
        /// Код ошибки, возникшей в процессе исполнения
        /// </summary>
        [RServiceProperty("ERROR_CODE", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        private string Error { get; set; }

        /// <summary>
        /// Параметры ошибки, возникшей в процессе исполнения. Параметры отделяются символом §
        /// </summary>
        [RServiceProperty("ERROR_PARAM", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        private string ErrorParam { get; set; }

        /// <summary>
        /// Список ошибок, возникших при проведении проверки. Если ошибок нет, то пустая коллекция ошибок
        /// </summary>
        [RNonServiceProperty]
        public IErrorCollection ValidationErrors
        {
            get
            {
                // Only a non-blank code signals a failure; an empty or white-space value means the
                // client can be deleted.
                if (!string.IsNullOrWhiteSpace(Error))
                {
                    return new RErrorCollection(Error, ErrorParam);
                }

                return m_EmptyErrorCollection;
            }
        }
    }
}
