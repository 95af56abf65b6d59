using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager

{
    /// <summary>
    /// Системные наименования переходов.
    /// </summary>
    public enum TransitionSystemName : int
    {
        /// <summary>
        /// <Нет>
        /// </summary>
        [DisplayString("<Нет>")]
        NoName = 0,
        /// <summary>
        /// Успешная персонализация карты
        /// </summary>
        [DisplayString("Успешная персонализация карты")]
        CARD_PERSON_OK = 1,
        /// <summary>
        /// Привязка неперсонифицированной карты к договору
        /// </summary>
        [DisplayString("Привязка неперсонифицированной карты к договору")]
        CARD_NOPERS_LINK_TO_AGREE = 2,
        /// <summary>
        /// Просмотр
        /// </summary>
        [DisplayString("Просмотр")]
        VIEW = 4,
        /// <summary>
        /// Редактирование
        /// </summary>
        [DisplayString("Редактирование")]
        EDIT = 3,
        /// <summary>
        /// Удаление
        /// </summary>
        [DisplayString("Удаление")]
        DELETE = 5,
        /// <summary>
        /// Печать
        /// </summary>
        [DisplayString("Печать")]
        PRINT = 6,
        /// <summary>
        /// Отмена
        /// </summary>
        [DisplayString("Отмена")]
        CANCEL = 7,
        /// <summary>
        /// Возврат
        /// </summary>
        [DisplayString("Возврат")]
        RETURN = 8,
        /// <summary>
        /// Выполнить
        /// </summary>
        [DisplayString("Выполнить")]
        EXECUTE = 9,
        /// <summary>
        /// Откатить
        /// </summary>
        [DisplayString("Откатить")]
        ROLLBACK = 10,
        /// <summary>
        /// Повторить
        /// </summary>
        [DisplayString("Повторить")]
        RETRY = 11,
        /// <summary>
        /// Откатить операцию на начало
        /// </summary>
        [DisplayString("Откатить операцию на начало")]
        ROLLBACK_TO_START = 12,
        /// <summary>
        /// Откатить операцию до этапа ...
        /// </summary>
        [DisplayString("Откатить операцию до этапа ...")]
        ROLLBACK_TO_PHASE = 13,
        /// <summary>
        /// Удалить операцию
        /// </summary>
        [DisplayString("Удалить операцию")]
        DELETE_OPERATION = 14,
        /// <summary>
        /// Пауза
        /// </summary>
        [DisplayString("Пауза")]
        PAUSE = 15,
        /// <summary>
        /// Создать копированием
        /// </summary>
        [DisplayString("Создать копированием")]
        CREATE_AS = 16,
        /// <summary>
        /// Создать
        /// </summary>
        [DisplayString("Создать")]
        NEW = 17,
        /// <summary>
        /// Загрузить из файла
        /// </summary>
        [DisplayString("Загрузить из файла")]
        LOAD_FROM_FILE = 18,
        /// <summary>
        /// Аннулирование карты
        /// </summary>
        [DisplayString("Аннулирование карты")]
        CARD_CANCELLATION = 19,
        /// <summary>
        /// Продление карты
        /// </summary>
        [DisplayString("Продление карты")]
        CARD_REISSUE = 20,
        /// <summary>
        /// Переиздание карты
        /// </summary>
        [DisplayString("Переиздание карты")]
        CARD_REEMBOSSING = 21,
        /// <summary>
        /// Открыть
        /// </summary>
        [DisplayString("Открыть")]
        OPEN = 22,
        /// <summary>
        /// Повторить выполнение
        /// </summary>
        [DisplayString("Повторить выполнение")]
        RETRY_READONLY = 23,
        /// <summary>
        /// Актуализация
        /// </summary>
        [DisplayString("Актуализация")]
        ACTIVATE = 24,
        /// <summary>
        /// Просмотр выполненного запроса. Its database code is not given in the code, so the value
        /// matches no transition and the right is granted by no row.
        /// </summary>
        [DisplayString("Просмотр выполненного запроса")]
        RAW_REQ = -7,

        // Other names of the same transitions, as the screens use them.
        Empty = NoName,
        Undefined = NoName,
        View = VIEW,
        READ = VIEW,
        Edit = EDIT,
        Delete = DELETE,

        // Transitions of a bank operation that the operation engine handles by system name; their
        // database keys are not given in the code
        RollbackClose = -1,
        RollbackCloseWithoutOperAccess = -2,
        CreateProtocol = -3,
        DeleteDocument = -4,
        CheckDocBeforeSign = -5,
        AddCorrected = -6,
        // The approval for processing and the accounting copy of a document, which the currency operations'
        // report keeps out of its menu; their database keys are not given in the code
        ApproveToProcess = -23470,
        DocBuhCopy = -23471,
        // The transition that sends a frozen account document's information on; its database key is not given in the code
        ACTIVITY_INFO = -26617,
        // The execution and rollback of an operation's documents from the documents monitor; their database keys are not given in the code
        TN_EXECUTE_FOR_OBJECT = -26801,
        TN_ROLLBACK_FOR_OBJECT = -26802,
        // The receipt of a signed communal payment for payment, which the financial operation's confirmation runs; its database key is not given in the code
        ReceiptSignedDocForPayment = -22903,
    }
}
