using System;


namespace QUARATOR.Business.Financial
{
  /// <summary>
  /// Класс обеспечивающий операции работы со счетами
  /// </summary>
  public class RAccountManager : IAccountManager
  {
    /// <summary>
    /// Конструктор
    /// </summary>
    public RAccountManager()
    {
    }

    #region Члены IRAccountManager

    /// <summary>
    /// Выполняет получение счета по номеру ЛС
    /// </summary>
    /// <param name="sAccountNumber">Номер ЛС</param>
    /// <returns>Счет</returns>
    public IAccount GetAccountByNumber(string sAccountNumber)
    {
      // Both overloads delegate to RAccount, which does the actual lookup.
      return RAccount.GetAccount(sAccountNumber);
    }
    /// <summary>
    /// Выполняет получение счета по номеру ЛС
    /// </summary>
    /// <param name="sAccountNumber">Номер ЛС</param>
    /// <param name="dtActiveDate">Активна на дату</param>
    /// <returns>Счет</returns>
    public IAccount GetAccountByNumber(string sAccountNumber, DateTime dtActiveDate)
    {
      return RAccount.GetAccount(sAccountNumber, dtActiveDate);
    }

    /// <summary>
    /// Выполняет проверку контрольного ключа счета
    /// </summary>
    /// <param name="p_sAccountNumber">Номер счета</param>
    /// <param name="p_sBIK">БИК</param>
    /// <param name="p_bIsBankAccount">Является ли счет счетом банка</param>
    /// <returns>true - если счет корректен и false - в противном случае</returns>
    public bool CheckAccountKey(string p_sAccountNumber, string p_sBIK, bool p_bIsBankAccount)
    {
      return RAccount.CheckAccountKey(p_sAccountNumber, p_sBIK, p_bIsBankAccount);
    }

    #endregion

    /// <summary>
    /// Метод для получения лицевого счета по его ID
    /// </summary>
    /// <param name="accountID">ID счета</param>
    /// <returns>лицевой счет</returns>
    public static IBaseAccount GetAccountByID(decimal accountID)
    {
      // Returns null for id 0 or when the procedure reports no type, so callers must check for
      // null.
      IBaseAccount account = null;
      Type acctype = null;
      // The provider from the pool is disposed, and so returned, even when the service call
      // throws.
      using (QUARATOR.Common.IRSaveProvider save = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
      {
        // An id of 0 never reaches the database.
        if (accountID != 0.0m)
        {
          RGetAccountTypeByAccountID accTypeServ = new RGetAccountTypeByAccountID(accountID);
          accTypeServ.Execute(save);
          acctype = accTypeServ.AccountType;
        }
        // The service chooses between RConsolidatedAccount and RAccount, and the factory builds
        // that class.
        if (acctype != null)
          account = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(accountID, acctype) as IBaseAccount;
      }
      return account;
    }
  }
}
