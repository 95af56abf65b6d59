/*
 * Adds no behaviour of its own: each constructor forwards its arguments unchanged to
 * RContactLegalPaymentRemittance, so registration, discharge, saving and deletion all come from
 * that class and its bases.
 */
namespace QUARATOR.Business.Payment
{
  using System;
  using QUARATOR.Business.BankTopology;
  using QUARATOR.Business.Money;
  using QUARATOR.Collection;
  using QUARATOR.Common;

  public class RContactFreePayment
    : RContactLegalPaymentRemittance
  {
    public RContactFreePayment()
      : base()
    {
    }

    public RContactFreePayment(decimal p_nID, long p_nType)
      : base(p_nID, p_nType)
    {
    }

    /// <summary>
    /// The typical kind arrives as the concrete RStandardCollectionItem and the date as a
    /// non-nullable DateTime. Both convert implicitly to the base constructor's
    /// IStandardCollectionItem and DateTime? parameters.
    /// </summary>
    public RContactFreePayment(QUARATOR.Business.BankOperation.IBankOperation p_objBankOperation,
                                          RPointOfService p_objPayerPointOfService,
                                          RSum p_objRemitSumm,
                                          RSum p_objPayerFeeSumm,
                                          RUser p_objUser,
                                          IDepartment p_objPhaseExecutingDepartment,
                                          RPointOfService p_objRecipientPointOfService,
                                          RStandardCollectionItem p_objTypicalKindOfPayment,
                                          long p_nTypeID,
                                          DateTime p_dtDate)
      : base(p_objBankOperation,
             p_objPayerPointOfService,
             p_objRemitSumm,
             p_objPayerFeeSumm,
             p_objUser,
             p_objPhaseExecutingDepartment,
             p_objRecipientPointOfService,
             p_objTypicalKindOfPayment,
             p_nTypeID,
             p_dtDate)
    {
    }
  }
}
