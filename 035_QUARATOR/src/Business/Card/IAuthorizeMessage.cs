using System;
using QUARATOR.Core.Serealizing;
using QUARATOR.Core.Serealizing.PersistentStorage;
using QUARATOR.Core.ComplexTypes;
using QUARATOR.Core.Persistence;
using QUARATOR.Business.Money;
using QUARATOR.Business.Core;
namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Authorization message contract; most numeric fields are nullable so an absent value stays
  /// apart from 0.
  /// </summary>
  public interface IAuthorizeMessage : IBDObjectReference, ICloneable, IName, IObject
  {
    /// <summary>
    /// Идентификатор файла. В роли которого выступает некий идентификатор .
    /// </summary>
    decimal? MTID { get; set; }
    /// <summary>
    /// Порядковый номер для идентификации  транзакции.
    /// Если используется COMMON, это значение не может составлять цифру “0”.
    /// </summary>
    decimal? STAN { get; set; }
    /// <summary>
    /// Дата и время, когда транзакция были локализованы
    /// ГГГГммддччммс
    /// </summary>
    DateTime? TrDateTime { get; set; }
    /// <summary>
    /// Код Центра системы эквайринга должен включать в  себя средства, подтверждающие авторизованную транзакцию.
    /// Механизм контроля необходимо конкретизировать в правилах участия или в пересмотренных Правилах.
    /// </summary>
    decimal? AID { get; set; }
    /// <summary>
    /// Код организации, производящий услуги, службы.
    /// Не может составлять цифру “0”.
    /// </summary>
    decimal AutorizingAgent { get; set; }
    /// <summary>
    /// Всем значениям с FuncCode могут составлять цифру “0” при условии соблюдения одного из параметров.
    /// 
    /// </summary>
    decimal? FuncCode { get; set; }
    /// <summary>
    /// Код обработки
    /// </summary>
    decimal? ProcCode { get; set; }
    /// <summary>
    /// Первичный номер лицевого счета, не может быть нулевым в случаи если  FuncCode = 101
    /// </summary>
    string PAN { get; set; }
    /// <summary>
    /// Сума проведення в валюті транзакції
    /// </summary>
    ISum OperationSumm { get; set; }
    /// <summary>
    /// Идентификатор популярности карты, веденный МПС.
    /// Не может составлять цифру “0”.
    /// </summary>
    decimal? CardholderNumber { get; set; }
    /// <summary>
    /// Последовательный номер ограничений в файле управления ограничением карты
    /// Примечание. РВ с ALimTxnSeqNbr = 65535 запрещается опрашивать файл управления
    /// ограничениями
    /// </summary>
    decimal? CardLimitSeqNum { get; set; }
    /// <summary>
    /// Код валюты ограничения карты
    /// </summary>
    decimal? OutstandCurrCode { get; set; }
    /// <summary>
    /// Текущая сумма ограничения карты
    /// </summary>
    decimal? CurrOutstandAmount { get; set; }
    /// <summary>
    /// Курс конвертации, определенный системой эквайринга. Задается десятичным числом с
    /// 6 десятичными знаками без запятой. (Например, 1234567 = 1,23456).
    /// </summary>
    decimal? ConvRate { get; set; }
    /// <summary>
    /// Символ, указывающий, может ли карта получать услуги в конкретном терминале.
    /// Допустимо не рассматривать (например, внутрибанковский эквайринг).
    /// Выходными символами могут быть:
    /// “0 ” = данная транзакция разрешена
    /// “1 ” = данная транзакция запрещена
    /// Заметьте, что рекомендуем вводить эти символы, когда входной ProcessingClass не соответствует выбранному типу карты.
    /// И что всегда проверяйте с пробелом до и после символа, чтобы гарантировать уникальность символа.
    /// </summary>
    string ProcessingClass { get; set; }
    /// <summary>
    /// Дата конвертации указывается в формате ГГГГ-ММ-ДД
    /// </summary>
    DateTime? ConvDate { get; set; }
    /// <summary>
    /// Одобренного ответного код авторизации.
    /// Односимвольный индикатор вида карты 
    /// Не обязательный параметр
    /// </summary>
    string ApprovalCode { get; set; }
    /// <summary>
    /// Kept as a string, not an enum, so the value passes through as received.
    /// </summary>
    string DebitOrCreditFlag { get; set; }
    decimal? StateCode { get; set; }
    /// <summary>
    /// Expiration kept as a number, not a DateTime.
    /// </summary>
    decimal? DateExpiration { get; set; }
    string POSDataCode { get; set; }
    int? CardAccBusinessCode { get; set; }
    string RetrievalRefNum { get; set; }
    /// <summary>
    /// Nullable numeric action code; null means no code was given.
    /// </summary>
    decimal? ActionCode { get; set; }
    decimal? ServiceCodeStnd { get; set; }
    string CardAccTermId { get; set; }
    /// <summary>
    /// В случае использования COMMON двух значений могут составлять цифру “0”. 
    /// </summary>
    string CardAccIdCode { get; set; }
    decimal? InterchangeCenterId { get; set; }
    decimal? IssuerIDCode { get; set; }
    /// <summary>
    /// File type as a string code.
    /// </summary>
    string FileType { get; set; }
    string CardAccNameLocation { get; set; }
    decimal? CardCurrencyCode { get; set; }
    decimal? CardSeqNumber { get; set; }
    decimal? MBIDIssuer { get; set; }
    decimal? MBIDAcquier { get; set; }
    DateTime? InputDate { get; set; }
    decimal? CurrLimitAmount { get; set; }
    decimal? OutstandAuthor { get; set; }
    DateTime? LocalDateTime { get; set; }
    decimal? FinServiceCenterId { get; set; }
    /// <summary>
    /// Numeric identifiers are nullable decimals; null means not yet assigned.
    /// </summary>
    decimal? FID { get; set; }
    decimal? OperationID { get; set; }
    decimal? FileSendID { get; set; }
    decimal? FileReceiveID { get; set; }
    decimal? IssCardholderFeeAmount { get; set; }
    string TransactionLifeCycleID { get; set; }
    string AdditDataPrivate { get; set; }
    /// <summary>
    /// Идентификатор канала запроса.
    /// </summary>
    decimal? GateOfAuthorizationId { get; set; }
    /// <summary>
    /// Идентификатор канала который нужно использовать для подготовки ответа на запрос.
    /// </summary>
    decimal? SendingMethodId { get; set; }
    /// <summary>
    /// Идентификатор канала который получил ответ на запрос.
    /// </summary>
    decimal? ReceivingMethodId { get; set; }

  }

}
