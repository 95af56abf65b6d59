/*
 * Wraps the INTEREST.GETINSC service call. The account ID, the tspc value and the date become the
 * ACNC, TSPC and P_DEND inputs, the call's return value is kept in insc, and TariffShema turns
 * that number into an IShema through the business object factory.
 */
using System;
using QUARATOR.Business.Agree;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Core;

namespace QUARATOR.Business.Financial.Account.Internal.Service
{
  /// <summary>
  /// RGetAccounTariffSchemeAdapter - сущность для получения схемы начисления % по вкладу
  /// </summary>
  [RServiceName("INTEREST.GETINSC", AutoAddErrorParam = false)]
  public class RGetAccounTariffSchemeAdapter : RExecServiceAdapter
  {
    public RGetAccounTariffSchemeAdapter(RAccount acc, decimal tspc, System.DateTime date)
    { 
      // Only the account's ID is kept, not the RAccount object, so acc must not be null.
      this.acnc=acc.ID;
      this.tspc_=tspc;
      this.date_ = date;
    }
    [RServiceProperty("ACNC")]
    public decimal acnc { get; set; }
    [RServiceProperty("TSPC")]
    public decimal tspc_ { get; set; }
    [RServiceProperty("P_DEND")]
    public System.DateTime date_ { get; set; }
    [RServiceProperty(OutDbType = DbParameterType.Int64, Direction = System.Data.ParameterDirection.ReturnValue)]
    protected decimal insc { get; set; }
    [RNonServiceProperty]
    public QUARATOR.Business.Agree.IShema TariffShema
    {
        get 
        {
            // Asks the factory again on every read. Before the service has filled insc, the value
            // passed is 0.
            return QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject<QUARATOR.Business.Agree.IShema>(this.insc); 
        }
    }
  }
}
