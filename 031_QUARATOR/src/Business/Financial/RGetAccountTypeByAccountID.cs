using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
  /// <summary>
  /// Класс служебного адаптера для получения ID типа лицевого счета по ID счета
  /// </summary>
  [RServiceName("AC.GetMBSTByACNC", AutoAddErrorParam = false)]
  class RGetAccountTypeByAccountID : RExecServiceAdapter
  {
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="accountID">ID счета</param>
    public RGetAccountTypeByAccountID(decimal accountID)
    {
      // The procedure returns the owner type id of the given account.
      this.AccountID = accountID;
    }

    /// <summary>
    /// ID счета
    /// </summary>
    [RServiceProperty("nACNC")]
    private decimal AccountID { get; set; }

    /// <summary>
    /// ID типа счета
    /// </summary>
    [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int64)]
    private decimal? OwnerTypeID { get; set; }

    /// <summary>
    /// Найденный тип счета
    /// </summary>
    [RNonServiceProperty()]
    public Type AccountType
    {
      get 
      {
        // A null result means the account was not found; the consolidated type id maps to
        // RConsolidatedAccount and every other id maps to RAccount.
        if (this.OwnerTypeID.HasValue)
          return (this.OwnerTypeID == (decimal)QUARATOR.Core.RObjectStandardTypes.ConsolidatedAccount && this.OwnerTypeID.HasValue) ? typeof(RConsolidatedAccount) : typeof(RAccount);
        else
          return null;
      }
    }
  }
}
