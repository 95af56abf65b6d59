using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
  /// <summary>
  /// Класс сервиса для проверки контрольного ключа счета
  /// </summary>
  [RServiceName("AC.fAccountCheckKey", AutoAddErrorParam = false)]
  class RCheckAccountKeyService : RExecServiceAdapter
  {
    /// <summary>
    /// Конструктор с параметрами
    /// </summary>
    /// <param name="accountNumber">Счет</param>
    /// <param name="bIK">БИК</param>
    /// <param name="isBankAccount">Является ли счет счетом банка</param>
    public RCheckAccountKeyService(string accountNumber, string bIK, bool isBankAccount)
    {
      this.AccountNumber = accountNumber;
      this.BIK = bIK;
      // The procedure expects the account kind coded as 2 for a bank account and 1 for any other
      // account.
      this.IsBankAccount = (isBankAccount ? 2 : 1);
    }

    /// <summary>
    /// Номер счета
    /// </summary>
    [RServiceProperty("strAccount")]
    private string AccountNumber { get; set; }

    /// <summary>
    /// БИК
    /// </summary>
    [RServiceProperty("strBIK")]
    private string BIK { get; set; }

    /// <summary>
    /// Тип счета
    /// </summary>
    [RServiceProperty("nTypeAccount")]
    private decimal IsBankAccount { get; set; }

    /// <summary>
    /// Результат проверки
    /// </summary>
    [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int64)]
    private decimal Result { get; set; }

    /// <summary>
    /// Свойство, возвращающее true, если счет успешно прошел проверку
    /// </summary>
    [RNonServiceProperty]
    public bool IsOk
    {
      // Only a return value of exactly 1 counts as success; any other value is a failed check.
      get { return this.Result == 1; }
    }
  }
}
