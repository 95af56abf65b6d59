/*
 * An online remittance without a legal-payment record that calls the same provider registration,
 * discharge, return and uniqueness services as the legal-payment variant. Each provider method
 * runs one service, copies any error text and parameters into RegisterError or DischargeError and
 * throws RGeneralException. IsRegisterNotSuccess stores its state in EXIS as 1 or 0. Two details
 * differ from the legal-payment class: a registration with a nonzero p_nActAtOnce also clears
 * ErrorMessage, and VirtSave aligns ClientSourceDoc.New before the base save.
 */
namespace QUARATOR.Business.Payment
{
  using QUARATOR.Business.Address;
  using QUARATOR.Business.BankTopology;
  using QUARATOR.Business.Money;
  using QUARATOR.Business.Payment.Service;
  using QUARATOR.Collection;
  using QUARATOR.Common;
  using QUARATOR.Business.Client;
  using QUARATOR.Business.ExternalSystem.ContactExternalSystem;

  public class RContactRemittance
    : RBaseOnlineRemittance,
      IConditionalForwardingOnlineRemittance
    
  {
    public RContactRemittance()
    {
      this.Initialize();
    }

    public RContactRemittance(decimal p_nID, long p_nType)
      :base(p_nID, p_nType)
    {
      this.Initialize();
    }

    private void Initialize()
    {
    }

    /// <summary>
    /// Every argument is passed to the base Create unchanged.
    /// </summary>
    public override void Create(QUARATOR.Business.BankOperation.IBankOperation p_objBankOperation,
                                RPointOfService p_objPayerPointOfService,
                                RSum p_objRemitSumm,
                                RSum p_objPayerFeeSumm,
                                RUser p_objUser,
                                IDepartment p_objPhaseExecutingDepartment,
                                RCountry p_objRecipientPointOfServiceCountry,
                                string p_sRecipientPointOfServicePopulationAggregate)
    {
      base.Create(p_objBankOperation, 
                  p_objPayerPointOfService,
                  p_objRemitSumm, 
                  p_objPayerFeeSumm, 
                  p_objUser, 
                  p_objPhaseExecutingDepartment, 
                  p_objRecipientPointOfServiceCountry,
                  p_sRecipientPointOfServicePopulationAggregate);
    }

    public void RegisterInProvider(IRSaveProvider p_objConnection, QUARATOR.Core.OperationEngine.IScriptState p_objScriptState, decimal? p_nActAtOnce, string[] p_sUnknownRemittanceStateErrorList)
    {
      RRegisterRemittanceInProviderService service = new RRegisterRemittanceInProviderService(this, p_objScriptState, p_nActAtOnce, true);
      service.Execute(p_objConnection);
      // On error, no provider number, fee or ExternalId is taken from the service.
      if (!string.IsNullOrEmpty(service.Error))
      {
        RegisterError = service.Error;
        RegisterErrorParameters = service.ErrorParams;
        throw new RGeneralException(service.Error, service.ErrorParams);
      }
      // A null or zero p_nActAtOnce takes ExternalNumber and both fees; any other value stores
      // only EXID.
      if (p_nActAtOnce == null || p_nActAtOnce.Value == 0)
      {
        this.ExternalNumber = service.CNR;

        PayerFeeSum = service.FeePayer;

        RecipientFeeSum = service.FeeAgent;
      }
      else
      {
        ExternalId = service.EXID;
        // The error message is cleared only on this branch, after a registration that reported no
        // error.
        ErrorMessage = string.Empty;
      }
    }

    public void RegisterDischargeInProvider(IRSaveProvider p_objConnection, QUARATOR.Core.OperationEngine.IScriptState p_objScriptState, decimal p_nPointOfServiceID, string[] p_sUnknownRemittanceStateErrorList)
    {
      RDischargeContactRemittanceInProviderService service = new RDischargeContactRemittanceInProviderService(this, p_objScriptState, p_nPointOfServiceID, p_sUnknownRemittanceStateErrorList, ContactRemittanceDischargeWorkMode.DischargeMode);
      service.Execute(p_objConnection);
      // Written before the error check so an unknown provider status is kept even when the
      // discharge throws.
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
        // Reads true only for EXIS equal to 1; null and every other value read false.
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
      RProviderRemittanceVerifyUniqueService service = new RProviderRemittanceVerifyUniqueService(this);
      // Nothing is read back from the service after Execute.
      service.Execute(p_objConnection);
    }

    public void RegisterDischargeReturnedRemittanceInProvider(IRSaveProvider p_objConnection, QUARATOR.Core.OperationEngine.IScriptState p_objScriptState, decimal p_nPointOfServiceID, string[] p_sUnknownRemittanceStateErrorList, decimal? p_nActAtOnce)
    {
      // Same steps as the discharge method, but the service runs in ReturnMode.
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

    // При сохранении КП должен сохраняться и клиентский исходный документ
    protected override void VirtSave(IRSaveProvider prov)
    {
      // Copying the flag first means the client document has the same New state as this remittance
      // when the base save runs.
      ClientSourceDoc.New = this.New;
      base.VirtSave(prov); // виртуальный метод базового класса
    }

  }
}
