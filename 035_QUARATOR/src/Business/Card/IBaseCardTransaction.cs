using System;
using QUARATOR.Business.Money;
using QUARATOR.Core.Serealizing;
using QUARATOR.Core.Serealizing.PersistentStorage;
using QUARATOR.Data.Access.PersistentStorage;
using QUARATOR.Business.Address;
using QUARATOR.Business.Core;
using QUARATOR.Core.DataEngine.Core;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Common card transaction fields, named by short field codes; the comments on members give their
  /// meaning.
  /// </summary>
  public interface IBaseCardTransaction : IBDObjectReference, ICloneable, IName
  {
    /// <summary>
    /// Номер первичного документа покупки.
    /// Уникальный номер 
    /// </summary>
    decimal? BTCH { get; set; }
    /// <summary>
    /// Идентификатор транзакции
    /// не большше 15 символоав
    /// </summary>
    string P041 { get; set; }
    /// <summary>
    /// Сума преобразованная системой эквайринга в сумму транзакции.
    /// Округляется в меньшую сторону. 
    /// Положительное значение подразумевает зачисление и увеличение счета эмитента.
    /// </summary>
    ISum TransactionSum { get; set; }
    /// <summary>
    /// Сума, полученная эмитентом из сообщения Presentment, в котором указана сумма транзакции. 
    /// Эта сумма похожа на сумму транзакции, но включает в себя ошибки округления. 
    /// Если сумма транзакции используется для выставления счета, то сумма транзакции из Presentment сообщения сравнивается с суммой транзакции. 
    /// Округление производится в нижнюю сторону.
    /// Положительное значение подразумевает зачисление и увеличение счета эмитента.
    /// </summary>
    ISum SubmissionTransactionSum { get; set; }
    /// <summary>
    /// Срок действия карты, 
    /// предоставленный в авторизирующем сообщении
    /// </summary>
    decimal? P014 { get; set; }
    /// <summary>
    /// Сумма операции в валюте транзакции
    /// </summary>
    ISum TCCA { get; set; }
    /// <summary>
    /// Дополнительная информация для расчетного сообщения.
    /// Транзакции FTP сообщения
    /// </summary>
    string INFO { get; set; }
    /// <summary>
    /// Первичный номер лицевого счета, первые 6-9 цифр поля 2, идентифицирует страну эмитента карты и
    /// ее назначение. Показывает, к какому ISO МПС присоединяется лицевой счет, указанный в поле 2.
    /// </summary>
    string P002 { get; set; }
    /// <summary>
    /// Локальное время выполнения операции на месте совершения транзакции.
    /// </summary>
    DateTime? P012 { get; set; }
    /// <summary>
    /// Код авторизации, предоставленный эмитентом
    /// </summary>
    string P038 { get; set; }
    /// <summary>
    /// Код финансовой категории.
    /// Разные МПС используют разные значения параметра 
    /// </summary>
    string ESH9 { get; set; }

    /// <summary>
    /// Код транзакции процессора. 
    /// Первые две цифры показывают вид транзакции, последние две указывают на счета, к которым относится транзакция
    /// </summary>
    decimal? P003 { get; set; }
    /// <summary>
    /// Non-nullable: always carries a value, 0 when none is set.
    /// </summary>
    decimal MBID { get; set; }
    decimal BMSN { get; set; }
    int P011 { get; set; }
    /// <summary>
    /// Идентификационный код учреждения эквайринга
    /// </summary>
    decimal P032 { get; set; }
    /// <summary>
    /// Here MTID is an int; in the authorization message it is a nullable decimal.
    /// </summary>
    int MTID { get; set; }
    decimal? P013 { get; set; }
    /// <summary>
    /// Идентификируетмодовый вид, который используется для транзакции
    /// </summary>
    int P024 { get; set; }
    /// <summary>
    /// Идентификатор файла транзакции. Создаваемый системой эквайринга.
    /// Нельзя ввести в качестве идентификации уровний.
    /// </summary>
    decimal? FTPN { get; set; }
    decimal P009 { get; set; }
    /// <summary>
    /// Дата и время поступления транзакции в БД.
    /// ГГГГММДДЧЧ
    /// </summary>
    DateTime? P016 { get; set; }
    string P031 { get; set; }
    /// <summary>
    /// Дата, когда транзакция включается в файл дневных операций системы эквайринга (BatchTxnDate).
    /// </summary>
    DateTime? P017 { get; set; }
    int? P026 { get; set; }
    string P037 { get; set; }
    string P043 { get; set; }
    string P022 { get; set; }
    decimal? IIDC { get; set; }
    /// <summary>
    /// Currency is held as an object reference, not a numeric code.
    /// </summary>
    ICurrency CCRC { get; set; }
    string TRNT { get; set; }
    decimal SCDE { get; set; }
    string P042 { get; set; }
    decimal P023 { get; set; }
    /// <summary>1
    /// /// CRComFeeAmt сумма вознаграждения за транзакцию
    /// </summary>
    ISum CRFE { get; set; }
    ISum TMFA { get; set; }
    int? TPRF { get; set; }
    decimal? OPRI { get; set; }
    decimal? BMTP { get; set; }
    string ERRS { get; set; }
    decimal? ABIN { get; set; }
    /// <summary>
    /// Read-only: the operation id is not set through this interface.
    /// </summary>
    decimal? OPID { get;  }
    DateTime? PRCD { get; set; }
    ISum COTA { get; set; }
    decimal AMTI { get; set; }
    string P123 { get; set; }
    DateTime? FPDT { get; set; }
    ISum P006 { get; set; }
    decimal? TRDI { get; set; }
    decimal? AGID { get; set; }
    /// <summary>
    /// Issuer and acquirer countries are held as objects.
    /// </summary>
    ICountry ICON { get; set; }
    ICountry ACON { get; set; }
    string SH06 { get; set; }
    string ADCI { get; set; }
    decimal? OP32 { get; set; }
    ISum P054 { get; set; }
    decimal? ILVC { get; set; }
    string ECSL { get; set; }
    string P063 { get; set; }
    decimal PRFL { get; set; }
    string TRMT { get; set; }
    DateTime? LCDT { get; set; }
    string TXFL { get; set; }
    decimal? GAID { get; set; }

    //поля таблицы заполняемые сжатием двух полей  P024 и ESH9.
    int? P040
    {
      get;
    }

    /// <summary>
    /// Слабо подключенное свойство 
    /// для получения дополнительной информации по карточной транзакции
    /// </summary>
    ICardTransactionSmartExtention SmartExtension { get; set; }

    /// <summary>
    /// Read-only derived values; they have no setters.
    /// </summary>
    string SRVI
    {
      get;
    }
    int? PMGR { get; }
    string PMGRName { get;  }
  }

}
