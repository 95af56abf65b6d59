/*
 * Wraps the AC.Account_SetAccessTagValue service call. It takes a validated account and passes its
 * ID and its ObjectTag as the p_nACNC and p_nTAGO parameters.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Account.Internal.Service {
  /// <summary>
  /// Сервис установки значения признака доступности счета/вклада в Web-системах
  /// </summary>
  [RServiceName("AC.Account_SetAccessTagValue", AutoAddErrorParam = false)]
  internal class RSetAccessTagValueAdapter : RExecServiceAdapter {
    private IAccount objAccount;

    public RSetAccessTagValueAdapter( IAccount p_objAccount ) {
      this.Account = p_objAccount;
    }//RSetAccessTagValueAdapter

    [RNonServicePropertyAttribute()]
    public IAccount Account {
      get { return objAccount; }
      private set {
        // A null account, or one with an ID of zero or less, is refused with ArgumentException, so
        // both parameter getters can dereference Account.
        if ( value == null || value.ID <= 0 )
          throw new System.ArgumentException( "Передан не корректный параметр 'Счет'" );

        objAccount = value;
      }
    }

    [RServicePropertyAttribute("p_nACNC")]
    private decimal AccountID {
      get { return this.Account.ID; }
    }
    [RServicePropertyAttribute("p_nTAGO")]
    public int? AccessTag {
      // Has no setter of its own; the value sent is whatever the account's ObjectTag holds when
      // the parameter is read, including null.
      get { return this.Account.ObjectTag; }
    }
  }
}
