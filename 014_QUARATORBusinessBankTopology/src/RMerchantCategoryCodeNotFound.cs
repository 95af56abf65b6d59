/*
 * Exception with code TRN-P1. Its argument is the number and the flag joined by '^', number first;
 * a null number leaves the first part empty.
 */
namespace QUARATOR.Business.BankTopology
{
  using System;
  using Common;


  public class RMerchantCategoryCodeNotFound : RGeneralException
  {
    public RMerchantCategoryCodeNotFound(string p_sPSFL, int? p_nP026)
      : base("TRN-P1", String.Format("{0}^{1}", p_nP026, p_sPSFL))
    {
    }
  }
}
