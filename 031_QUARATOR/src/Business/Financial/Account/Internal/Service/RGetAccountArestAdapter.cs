/*
 * Wraps the RESTRACC.GETSUMARREST service call for one account, date and currency. The date and
 * the two IDs go out as PDATE, PCODE and PACNC, the decimal return value lands in arestSum, and
 * ArestSumm pairs it with the given currency as an RSum.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Business.Money;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Financial.Account.Internal.Service
{
  [RServiceName("RESTRACC.GETSUMARREST", AutoAddErrorParam = false)]
  public class RGetAccountArestAdapter : RExecServiceAdapter
  {
    public RGetAccountArestAdapter(RAccount acc, System.DateTime date, ICurrency cur)
    {
      this.date_=date;
      // The currency object is kept, not only its ID, because ArestSumm needs it to build the sum.
      // Both cur and acc must be non-null, since their IDs are read here.
      this.Currency=cur;
      this.acnc=acc.ID;
      this.curc=cur.ID;
    }
    [RServiceProperty("PDATE")]
    public System.DateTime date_ { get; set; }
    [RServiceProperty("PCODE")]
    public decimal curc { get; set; }
    [RServiceProperty("PACNC")]
    public decimal acnc { get; set; }

    [RServiceProperty(OutDbType = DbParameterType.Decimal, Direction = System.Data.ParameterDirection.ReturnValue)]
    protected decimal arestSum { get; set; }
    [RNonServiceProperty]
    private ICurrency Currency { get; set; }

    [RNonServiceProperty]
    public RSum ArestSumm
    {
      get {
        // Builds a new RSum on every read; until the call has run, arestSum is 0.
        return new RSum(Currency, this.arestSum);
      }
    }
  }
}
