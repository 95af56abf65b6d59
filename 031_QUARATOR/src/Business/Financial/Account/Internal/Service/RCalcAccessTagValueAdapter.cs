/*
 * Wraps the AC.Account_CalcAccessTagValue service call for one account. The constructor takes the
 * account, AccountID supplies its ID as the p_nACNC input, and the p_nTAGO output is stored in
 * AccessTag through its private setter.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Account.Internal.Service {
  /// <summary>
  /// Сервис вычисления значения признака доступности счета/вклада в Web-системах
  /// </summary>
  [RServiceName("AC.Account_CalcAccessTagValue", AutoAddErrorParam = false)]
  internal class RCalcAccessTagValueAdapter : RExecServiceAdapter {
    private IAccount objAccount;
    private int? nTAGO;

    public RCalcAccessTagValueAdapter( IAccount p_objAccount ) {
      this.Account = p_objAccount;
    }//RCalcAccessTagValueAdapter

    [RNonServicePropertyAttribute()]
    public IAccount Account {
      get { return objAccount; }
      private set {
        // A null account, or one whose ID is zero or negative, makes the constructor throw
        // ArgumentException. This guarantees that AccountID can always read Account.ID.
        if ( value == null || value.ID <= 0 )
          throw new System.ArgumentException( "Передан не корректный параметр 'Счет'" );

        objAccount = value;
      }
    }

    [RServicePropertyAttribute("p_nACNC")]
    private decimal AccountID {
      get { return this.Account.ID; }
    }
    /// <summary>
    /// AccessTag starts as null and is filled only from this output parameter, which is sent as
    /// Int64 but held here as int?.
    /// </summary>
    [RServicePropertyAttribute("p_nTAGO", OutDbType=DbParameterType.Int64, Direction=System.Data.ParameterDirection.Output)]
    public int? AccessTag {
      get { return this.nTAGO; }
      private set { this.nTAGO = value; }
    }
  }
}
