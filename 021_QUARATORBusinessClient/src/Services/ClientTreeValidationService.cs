using System.Data;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Сервис проверки возможности списывания/зачисления денег на/с договора
    /// </summary>
    [RServiceName("TREE.ValidPerson", AutoAddErrorParam = false)]
    public class ClientTreeValidationService : RExecServiceAdapter
    {
        /// <summary>
        /// A single empty collection is kept and returned on every call with no error, so callers
        /// must not add to it.
        /// </summary>
        private IErrorCollection m_EmptyErrorCollection = new RErrorCollection();

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="client">Клиент, для которого проверяем действия</param>
        public ClientTreeValidationService(INatural client)
        {
            Client = client;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="client">Клиент, для которого проверяем действия</param>
        /// <param name="bankOperation">Банковская операция, в рамках которой необходимо проверить возможность проведения</param>
        public ClientTreeValidationService(INatural client, IBankOperation bankOperation) : this(client)
        {
            BankOperation = bankOperation;
        }

        /// <summary>
        /// Клиент, для которого проверяется возможность проведения операции
        /// </summary>
        [RNonServiceProperty]
        private INatural Client { get; set; }

        /// <summary>
        /// Системный номер клиента
        /// </summary>
        [RServiceProperty("CLID")]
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
        [RServiceProperty("ERR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        private string Error { get; set; }

        /// <summary>
        /// Параметры ошибки, возникшей в процессе исполнения. Параметры отделяются символом §
        /// </summary>
        [RServiceProperty("ERR_PARAM", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        private string ErrorParam { get; set; }

        /// <summary>
        /// Системный номер операции, в рамках которой необходимо проверить возможность проведения. Возможно null
        /// </summary>
        [RServiceProperty("OPID")]
        private decimal? OperationID
        {
            get
            {
                // With no bank operation, null is sent, and the check runs without an operation
                // context.
                return BankOperation != null ? BankOperation.ID : (decimal?)null;
            }
        }

        /// <summary>
        /// Банковская операция, в рамках которой необходимо проверить возможность проведения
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
                // An error code that is empty or only white space counts as success.
                if (!string.IsNullOrWhiteSpace(Error))
                {
                    // A new collection is built on every read from the code and its §-separated
                    // parameters.
                    return new RErrorCollection(Error, ErrorParam);
                }

                return m_EmptyErrorCollection;
            }
        }
    }
}
