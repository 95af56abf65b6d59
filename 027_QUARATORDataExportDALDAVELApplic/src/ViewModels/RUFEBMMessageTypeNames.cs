/*
 * Maps numeric message type codes to Russian captions, grouped by the inline comments into
 * settlement documents, document control and monitoring, liquidity management, service messages,
 * system information and a probe. EDPocket is the only member with no explicit value, and as the
 * first member it is 0. Every other member carries its code explicitly, so the order of
 * declaration never changes a value. The codes are sparse, so integers such as 106 or 300 have no
 * member.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum RUFEBMMessageTypeNames
    {
        /// <summary>
        /// Because it is declared first with no initializer, it is 0, and a field of this type left
        /// unset reads as EDPocket.
        /// </summary>
        [ViewModel.Core.DisplayString("Пакет ЭД")]
        EDPocket,
        //Учет расчетов по операциям в валюте Российской Федерации
        [ViewModel.Core.DisplayString("Платежное поручение")]
        PaymentCommission = 101,
        [ViewModel.Core.DisplayString("Аккредитив")]
        LetterOfCredit = 102,
        [ViewModel.Core.DisplayString("Платежное требование")]
        PaymentRequirement = 103,
        [ViewModel.Core.DisplayString("Инкассовое поручение")]
        CollectionOrder = 104,
        [ViewModel.Core.DisplayString("Платежный ордер")]
        PaymentOrder = 105,
        /// <summary>
        /// Codes jump from 105 to 110 and then to 113, so 106 through 109, 111 and 112 have no
        /// member.
        /// </summary>
        [ViewModel.Core.DisplayString("ЭПД сокращенного формата")]
        ReducedFormatEPD = 110,
        [ViewModel.Core.DisplayString("Выставляемое на оплату платежное требование")]
        ExposedPaymentRequirement = 113,
        [ViewModel.Core.DisplayString("Выставляемое на оплату инкассовое поручение")]
        ExposedCollectionOrder =114,

        //Контроль и мониторинг электронных документов
        [ViewModel.Core.DisplayString("Извещение о результаха контроля ЭД")]
        NoticeForEDControlResults = 201,
        /// <summary>
        /// UFEBMOutcomingMessageTypes.EPDCopyStatusControl shares code 202, so casting through int
        /// between the two enums lands on this member.
        /// </summary>
        [ViewModel.Core.DisplayString("Запрос по ЭПД")]
        QueryForEPD = 202,
        [ViewModel.Core.DisplayString("Запрос по группе ЭПД")]
        QueryForEPDsGroup = 203,
        /// <summary>
        /// Code 204 is also UFEBMOutcomingMessageTypes.EPDCancel.
        /// </summary>
        [ViewModel.Core.DisplayString("Запрос об отзыве")]
        QueryForEPDCancel = 204,
        [ViewModel.Core.DisplayString("Извещение о состоянии ")]
        NoticeForEPDState = 205,
        [ViewModel.Core.DisplayString("Подтверждение дебета/кредита")]
        DebetCreditNotification = 206,
        [ViewModel.Core.DisplayString("Извещение о группе ЭПД")]
        NoticeForEPDGroup = 207,
        [ViewModel.Core.DisplayString("Информация о состоянии ЭС")]
        EDStateInfo = 208,
        [ViewModel.Core.DisplayString("Извещение о режиме работы/обмена счета ")]
        NoticeForAccountWorkRegime = 209,

        /// <summary>
        /// It has the same name and code, 210, as in UFEBMOutcomingMessageTypes, so a cast by value
        /// keeps the name.
        /// </summary>
        [ViewModel.Core.DisplayString("Запрос выписки из лицевого счета")]
        QueryForAccountExtract = 210,
        [ViewModel.Core.DisplayString("Выписка из лицевого счета")]
        AccountExtract = 211,
        /// <summary>
        /// Codes 212, 213 and 216 have no member, so casting any of them gives an unnamed value.
        /// </summary>
        [ViewModel.Core.DisplayString("Извещение об акцепте")]
        NoticeForAcceptance = 214,
        [ViewModel.Core.DisplayString("ЭСИД с копией полей ЭПД")]
        ESIDWithEPDFieldsCopy = 215,
        [ViewModel.Core.DisplayString("Извещение о задолженности по внутридневному кредиту")]
        NoticeForIntradayDebtsCredit = 217,
        /// <summary>
        /// It shares 218 with UFEBMOutcomingMessageTypes.ExitFormQuery, so a value cast between the
        /// enums maps one name to the other.
        /// </summary>
        [ViewModel.Core.DisplayString("Запрос выходной формы")]
        QueryExitForm = 218,
        [ViewModel.Core.DisplayString("Выходная форма")]
        ExitForm = 219,
        /// <summary>
        /// Code 220 is BackDocExchangeQuery in UFEBMOutcomingMessageTypes.
        /// </summary>
        [ViewModel.Core.DisplayString("Запрос на получение ответного документооборота")]
        QueryBackDocs = 220,
        [ViewModel.Core.DisplayString("Отчет об операциях по счету для выверки документов дня участников")]
        ReportForOperationsOnAccounts = 221,
        [ViewModel.Core.DisplayString("Извещение о дебете/кредите для кассовых документов")]
        NoticeForDebetCreditForCashDocuments = 222,
        /// <summary>
        /// A new block starts at 230 after a jump from 222, and code 230 is NSIDataQuery in
        /// UFEBMOutcomingMessageTypes.
        /// </summary>
        [ViewModel.Core.DisplayString("Запрос данных НСИ")]
        QueryForNSIData = 230,
        [ViewModel.Core.DisplayString("Данные справочника БИК")]
        BICDictionaryData = 231,
        [ViewModel.Core.DisplayString("Данные плана счетов")]
        AccountingPlanData = 232,
        [ViewModel.Core.DisplayString("Данные по закрытым счетам")]
        ClosedAccountsData = 233,
        [ViewModel.Core.DisplayString("Данные по счетам особых клиентов и счетам доверительного управления КО")]
        SpecialClientsAccountsData = 234,
        /// <summary>
        /// Code 240 is ShowMessageInfo in UFEBMOutcomingMessageTypes, a different name for the same
        /// value.
        /// </summary>
        [ViewModel.Core.DisplayString("Запрос информации о переданных/полученных ЭС")]
        QueryForESIDInfo = 240,
        [ViewModel.Core.DisplayString("Информация о переданных/полученных ЭС")]
        ESIDInfo = 241,
        [ViewModel.Core.DisplayString("Запрос на повторное получение сообщения")]
        QueryForRepeateED = 242,
        /// <summary>
        /// It has the same name and code, 243, in UFEBMOutcomingMessageTypes, and EPDInfo at 244
        /// follows it.
        /// </summary>
        [ViewModel.Core.DisplayString("Запрос на получение информации по ЭПД участника")]
        QueryForEPDInfo = 243,
        [ViewModel.Core.DisplayString("Ответ на запрос информации по ЭПД")]
        EPDInfo = 244,
        /// <summary>
        /// Code 273 is CreditEPDsForOut in UFEBMOutcomingMessageTypes.
        /// </summary>
        [ViewModel.Core.DisplayString("Сообщение для передачи выставляемых на оплату документов")]
        ExposedDocumentsTransfer = 273,
        [ViewModel.Core.DisplayString("Уведомление о статусе выставляемых на оплату документов")]
        NoticeForCancellationExposedDocuments = 274,

        //Управление ликвидностью
        [ViewModel.Core.DisplayString("Распоряжение для управления ликвидностью")]
        QueryOrderForManagementOfLiquidity = 301,
        /// <summary>
        /// Codes 302 to 305 between the two liquidity members are unused, and 301 shares its name
        /// and code with UFEBMOutcomingMessageTypes.
        /// </summary>
        [ViewModel.Core.DisplayString("Подтверждение исполнения распоряжения для  управления позицией ликвидности")]
        OrderForManagementOfLiquidityNotification = 306,

        //сервисные сообщения
        [ViewModel.Core.DisplayString("Информация о корректировке временного регламента функционирования ЦОиР")]
        TimeRegulationsUpdatingInfo = 330,

        [ViewModel.Core.DisplayString("Извещение о выполнении регламента системы БЭСП")]
        BASPRegulationsExecutingInfo = 333,

        //Информация о БЭСП
        [ViewModel.Core.DisplayString("Запрос информации об участниках расчетов в системе БЭСП")]
        QueryBASPParticipantsInfo = 373,
        /// <summary>
        /// The query at 373 just above matches BASPParticipantsInfoQuery in
        /// UFEBMOutcomingMessageTypes.
        /// </summary>
        [ViewModel.Core.DisplayString("Информация об участниках системы БЭСП")]
        BASPParticipantsInfo = 374,
        /// <summary>
        /// Code 501 is DocExportQuery in UFEBMOutcomingMessageTypes.
        /// </summary>
        [ViewModel.Core.DisplayString("Конверт для ЭС в собственных форматах")]
        OwnFormatMessage = 501,

        //пробный пакет
        [ViewModel.Core.DisplayString("Запрос-зонд")]
        ProbeQuery = 999
    }
}
