/*
 * A legal-payment remittance that works with an external provider through service objects for
 * registration, discharge, return discharge and uniqueness checks. Each provider method builds a
 * service around this remittance and runs it on the given connection. When the service reports
 * error text, the text and its parameters are copied into the register or discharge error
 * properties and an RGeneralException is thrown. IsRegisterNotSuccess is a boolean view over EXIS.
 * The discharge services refresh it before their error check.
 */
namespace QUARATOR.Business.Payment
{
  using System;
  using QUARATOR.Business.Address;
  using QUARATOR.Business.BankTopology;
  using QUARATOR.Business.Money;
  using QUARATOR.Collection;
  using QUARATOR.Business.Client;
  using QUARATOR.Business.Payment.Service;
  using QUARATOR.Common;
  using QUARATOR.Business.ExternalSystem.ContactExternalSystem;

  public class RContactLegalPaymentRemittance
    : RBaseOnlineLegalPaymentRemittance,
      IConditionalForwardingOnlineRemittance
  {
    public RContactLegalPaymentRemittance()
      : base()
    {
      this.Initialize();
    }

    public RContactLegalPaymentRemittance(decimal p_nID, long p_nType)
      : base(p_nID, p_nType)
    {
      this.Initialize();
    }

    public RContactLegalPaymentRemittance(QUARATOR.Business.BankOperation.IBankOperation p_objBankOperation,
                                          RPointOfService p_objPayerPointOfService,
                                          RSum p_objRemitSumm,
                                          RSum p_objPayerFeeSumm,
                                          RUser p_objUser,
                                          IDepartment p_objPhaseExecutingDepartment,
                                          RPointOfService p_objRecipientPointOfService,
                                          IStandardCollectionItem p_objTypicalKindOfPayment,
                                          long p_nTypeID,
                                          DateTime? p_dtDate)
      : base(p_objBankOperation, 
             p_objPayerPointOfService, 
             p_objRemitSumm, 
             p_objPayerFeeSumm,
             p_objUser,
             p_objPhaseExecutingDepartment,
             p_objRecipientPointOfService,
             p_objTypicalKindOfPayment,
             p_dtDate)
    {
      // The type is assigned after the base constructor has run Create and set the kind and
      // template.
      this.TypeID = p_nTypeID;
    }

    private void Initialize()
    {
    }

    public void RegisterInProvider(IRSaveProvider p_objConnection, QUARATOR.Core.OperationEngine.IScriptState p_objScriptState, decimal? p_nActAtOnce, string[] p_sUnknownRemittanceStateErrorList)
    {

      RRegisterRemittanceInProviderService service = new RRegisterRemittanceInProviderService(this, p_objScriptState, p_nActAtOnce, true);
      service.Execute(p_objConnection);
      // On error, ExternalNumber, the fees and ExternalId are left unchanged.
      if (!string.IsNullOrEmpty(service.Error))
      {
        RegisterError = service.Error;
        RegisterErrorParameters = service.ErrorParams;
        throw new RGeneralException(service.Error, service.ErrorParams);
      }
      // A null or zero p_nActAtOnce takes the provider number and both fees from the service; any
      // other value, for example 1, stores only EXID in ExternalId.
      if (p_nActAtOnce == null || p_nActAtOnce.Value == 0)
      {
        this.ExternalNumber = service.CNR;

        PayerFeeSum = service.FeePayer;

        RecipientFeeSum = service.FeeAgent;
      }
      else
      {
        ExternalId = service.EXID;
      }
    }

    public void RegisterDischargeInProvider(IRSaveProvider p_objConnection, QUARATOR.Core.OperationEngine.IScriptState p_objScriptState, decimal p_nPointOfServiceID, string[] p_sUnknownRemittanceStateErrorList)
    {
      RDischargeContactRemittanceInProviderService service = new RDischargeContactRemittanceInProviderService(this, p_objScriptState, p_nPointOfServiceID, p_sUnknownRemittanceStateErrorList, ContactRemittanceDischargeWorkMode.DischargeMode);
      service.Execute(p_objConnection);
      // The unknown-status flag is written before the error check, so it is recorded even when the
      // discharge fails.
      IsRegisterNotSuccess = service.IsUnknownStatusInProvider;
      if (!string.IsNullOrEmpty(service.Error))
      {
        DischargeError = service.Error;
        DischargeErrorParameters = service.ErrorParams;
        throw new RGeneralException(service.Error, service.ErrorParams);
      }
    }

    public bool IsRegisterNotSuccess
    {
      get
      {
        // True only when EXIS equals 1; a null, 0 or any other value reads as false. The setter
        // writes only 1 or 0.
        if (this.EXIS == 1 && this.EXIS  != null)
        {
          return true;
        }
        return false;
      }
      set
      {
        if (value)
        {
          this.EXIS = 1;
        }
        else
        {
          this.EXIS = 0;
        }

        base.NotifyPropertyChanged("IsRegisterNotSuccess");
      }
    }

    public void VerifyUnique(IRSaveProvider p_objConnection)
    {
      // Nothing is read back from the service; the outcome rests entirely on what Execute does.
      RProviderRemittanceVerifyUniqueService service = new RProviderRemittanceVerifyUniqueService(this);
      service.Execute(p_objConnection);
    }

    public void RegisterDischargeReturnedRemittanceInProvider(IRSaveProvider p_objConnection, QUARATOR.Core.OperationEngine.IScriptState p_objScriptState, decimal p_nPointOfServiceID, string[] p_sUnknownRemittanceStateErrorList, decimal? p_nActAtOnce)
    {
      // Same flow as RegisterDischargeInProvider, except that the service runs in ReturnMode.
      RDischargeContactRemittanceInProviderService service = new RDischargeContactRemittanceInProviderService(this, p_objScriptState, p_nPointOfServiceID, p_sUnknownRemittanceStateErrorList, ContactRemittanceDischargeWorkMode.ReturnMode);
      service.Execute(p_objConnection);
      IsRegisterNotSuccess = service.IsUnknownStatusInProvider;
      if (!string.IsNullOrEmpty(service.Error))
      {
        DischargeError = service.Error;
        DischargeErrorParameters = service.ErrorParams;
        throw new RGeneralException(service.Error, service.ErrorParams);
      }
    }
  }
}
