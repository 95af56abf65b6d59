/*
 * A remittance handled by provider-specific services. RegisterInProvider has two paths: with
 * p_nActAtOnce equal to zero it first registers the payer and the recipient as provider clients,
 * then registers the remittance and takes fees, numbers and dual-currency amounts; otherwise it
 * inserts the remittance and takes only EXID. Payout, return, modify, find and uniqueness each
 * wrap one service call, and failures are copied into error properties and thrown.
 * createPersonInProvider and isFirstRegistrationClientInProvider persist across calls, so later
 * registrations resend only clients whose data changed.
 */
namespace QUARATOR.Business.Payment
{
  using System;
  using QUARATOR.Collection;
  using QUARATOR.Common;
  using QUARATOR.Business.Client;
  using QUARATOR.Business.Money;
  using QUARATOR.Business.Payment.Service;
  using QUARATOR.Business.BankTopology;
  using QUARATOR.BusinessFactory;
  using QUARATOR.Business.ExternalSystem.ContactExternalSystem;
  using QUARATOR.Core.OperationEngine;
  using QUARATOR.Core;

  public class RUnistreamRemittance
    : RBaseOnlineRemittance, 
      IConditionalForwardingOnlineRemittance,
      IUniqueCNRAndSummDischargeOnlineRemittance,
      IDualCurrencyRemittanceUse,
      IDualCurrencyRemittance
  {

    #region Fields

    /// <summary>
    /// Created on first use with that call's user and reused afterwards; a later call with a
    /// different user keeps the first service.
    /// </summary>
    private RRemittanceCreatePersonInProviderService createPersonInProvider;
    /// <summary>
    /// Becomes true after the first call in which every client registration succeeded. From then
    /// on, only clients marked Changed are sent.
    /// </summary>
    private bool isFirstRegistrationClientInProvider = false;

    #endregion

    #region Constructors
    public RUnistreamRemittance()
    {
      this.Initialize();
    }

    private void Initialize()
    {
    }
    #endregion

    #region Provider methods

    public override void ModifyInProvider(IRSaveProvider p_objConnection, IUser p_objUser, string p_sProtocolVersion)
    {
      RUnistreamModifyRemittanceInProviderService service = new RUnistreamModifyRemittanceInProviderService(this, p_objUser, p_sProtocolVersion);
      service.Execute(p_objConnection);
      if (!string.IsNullOrEmpty(service.Error))
      {
        throw new RGeneralException(service.Error, service.ErrorParams);
      }
    }

    //  Сервис для регистрации клиента в провайдере (совместного с регистрацией перевода)
    // в случае отказа выбрасывает RGeneralException с информацией об ошибках
    // Причины выброса:
    //                    а) отказ сервиса регистрации клиента в провайдере
    //                    б) ситуация о том.что сервис был выполнен не был выполнен по причине внутренней ошибки RGeneralException.ErrorCollection
    //                       будет содержать ошибки вызванные исключениями

    private void CreatePersonInProviderService(IRSaveProvider pConnection, IUser user)
    {
      // needToAddClient means the previous step did not fail. A failed payer registration
      // therefore skips the recipient.
      bool needToAddClient = true;
      RErrorCollection errColl = new RErrorCollection();

      if (createPersonInProvider == null)
      {
        createPersonInProvider = new RRemittanceCreatePersonInProviderService(user);
      }

      if (needToAddClient)
      {
        // On the first pass both clients are sent regardless of Changed. Example: on a later call
        // with the payer unchanged, the payer step is skipped, the flag stays true and the
        // recipient is checked.
        if (!isFirstRegistrationClientInProvider || Payer.Client.Changed)
         {
           needToAddClient = false;
           createPersonInProvider.CutOfHistoryID = Payer.Client.ID;
           // The payer is sent with the selected identity document; the recipient is sent with
           // none.
           createPersonInProvider.ClientDocument = ClientSourceDoc.SelectedClientIdentDoc;

           try
           {
             createPersonInProvider.Execute(pConnection);
             Payer.Client.ESID = createPersonInProvider.ExternalClientID;
             needToAddClient = true;
           }
           catch (RGeneralException ex)
           {
             // Errors are collected rather than thrown, so the method can raise a single combined
             // exception below.
             errColl.AddRange(ex.ErrorCollection);
           }
           catch (Exception ex)
           {
              // Exceptions of any other type are wrapped by their ToString text.
              errColl.Add(new RGeneralException(ex.ToString()));
           }
         }
      }

      if (needToAddClient)
      {
        if (!isFirstRegistrationClientInProvider || Recipient.Client.Changed)
         {
            needToAddClient = false;
            createPersonInProvider.CutOfHistoryID = Recipient.Client.ID;
            createPersonInProvider.ClientDocument = null;
            try
            {
               createPersonInProvider.Execute(pConnection);
               Recipient.Client.ESID = createPersonInProvider.ExternalClientID;
               needToAddClient = true;
            }
            catch(RGeneralException ex)
            {
              errColl.AddRange(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
               errColl.Add(new RGeneralException(ex.ToString()));
            }
         }
      }

      // Any failed client registration stops here, before the first-registration flag can be set.
      if (!errColl.IsEmpty)
      {
        throw new RGeneralException(errColl);
      }

      if (needToAddClient && !isFirstRegistrationClientInProvider)
      {
         isFirstRegistrationClientInProvider = true;
      }
    }


    public void RegisterInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal? p_nActAtOnce, string[] p_sUnknownRemittanceStateErrorList)
    {
      // отложенная регистрация
      if (p_nActAtOnce == 0 && p_nActAtOnce != null)
      {
        RUnistreamRegisterRemittanceInProviderService service = new RUnistreamRegisterRemittanceInProviderService(this, p_objScriptState);
  
        // Clients are registered before the remittance, so their ESID values are set on Payer and
        // Recipient when the service executes. A client failure throws, and the remittance is not
        // registered.
        CreatePersonInProviderService(p_objConnection, p_objScriptState.User);
        service.Execute(p_objConnection);
        if (!string.IsNullOrEmpty(service.Error))
        {
          RegisterError = service.Error;
          RegisterErrorParameters = service.ErrorParams;
          throw new RGeneralException(service.Error, service.ErrorParams);
        }
        // Missing fees count as a failure even when the service returned no error text.
        if (service.FeePayer == null || service.FeeAgent == null)
        {
          throw new RGeneralException("TEXT", "При регистрации перевода в провайдере не были расчитаны кимиссии");
        }

        PayerFeeSum = service.FeePayer;
        RecipientFeeSum = service.FeeAgent;
        ExternalNumber = service.CNR;
        ExternalId = service.EXID;
        
        // Whichever side was entered as zero is filled from the provider's minimal-unit amount.
        // Sum is checked first, so if both are zero only Sum is filled. Example: Sum 0 and
        // ClientSum 100 set Sum.AmountInMinimalUnit from DualCurrencyRemittanceMinAmount.
        if (IsDualCurrencyRemittance)
        {
          decimal? paidInOrigAmount = this.Sum.Amount;
          decimal? paidOutOrigAmount = this.ClientSum.Amount;

          if (paidInOrigAmount == 0 && paidInOrigAmount != null)
          {
            Sum.AmountInMinimalUnit = service.DualCurrencyRemittanceMinAmount;
            return;
          }

          if (paidOutOrigAmount == 0 && paidOutOrigAmount != null)
          {
            ClientSum.AmountInMinimalUnit = service.DualCurrencyRemittancePaidInMinAmount;
            return;
          }
        }
      }
      else // актуальная регистрация
      {
        // The immediate path registers no clients and takes no fees or ExternalNumber, only EXID.
        RUnistreamInsertRemittanceInProviderService service = new RUnistreamInsertRemittanceInProviderService(this, p_objScriptState, p_sUnknownRemittanceStateErrorList);
        service.Execute(p_objConnection);
        // Recorded before the error check so an unknown status survives a failed insert.
        IsRegisterNotSuccess = service.IsUnknownStatusInProvider;
        if (!string.IsNullOrEmpty(service.Error))
        {
          RegisterError = service.Error;
          RegisterErrorParameters = service.ErrorParams;
          throw new RGeneralException(service.Error, service.ErrorParams); 
        }
        ExternalId = service.EXID;
      }


    }

    public void RegisterDischargeInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal p_nPointOfServiceID, string[] p_sUnknownRemittanceStateErrorList)
    {
      RUnistreamPayoutRemittanceInProviderService service = new RUnistreamPayoutRemittanceInProviderService(this, p_objScriptState, p_nPointOfServiceID, p_sUnknownRemittanceStateErrorList);
      service.Execute(p_objConnection);
      IsRegisterNotSuccess = service.IsUnknownStatusInProvider;
      if (!string.IsNullOrEmpty(service.Error))
      {
        DischargeError = service.Error;
        DischargeErrorParameters = service.ErrorParams;
        throw new RGeneralException(service.Error, service.ErrorParams);
      }

      // The recipient fee is refreshed only after a payout that reported no error.
      RecipientFeeSum = service.FeeAgent;
    }

    public void RegisterDischargeReturnedRemittanceInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal p_nPointOfServiceID, string[] p_sUnknownRemittanceStateErrorList, decimal? p_nActAtOnce)
    {
      RUnistreamReturnRemittanceInProviderService service = new RUnistreamReturnRemittanceInProviderService(this, p_objScriptState, p_sUnknownRemittanceStateErrorList);
      service.Execute(p_objConnection);
      IsRegisterNotSuccess = service.IsUnknownStatusInProvider;
      if (!string.IsNullOrEmpty(service.Error))
      {
        DischargeError = service.Error;
        DischargeErrorParameters = service.ErrorParams;
        throw new RGeneralException(service.Error, service.ErrorParams);
      }
    }

    public void FindDischargeRemittanceInProvider(IRSaveProvider p_objConnection, RPointOfService p_objPointOfService, string p_sCNR, decimal p_nRemittanceID, ISum p_objRemittanceSum, IScriptState p_ScriptState)
    {
      // The service is built only from the arguments, not from this remittance, and nothing is
      // read back after Execute.
      RUnistreamRemittanceFindDischargeService service = new RUnistreamRemittanceFindDischargeService(p_objPointOfService, p_sCNR, p_nRemittanceID, p_objRemittanceSum, p_ScriptState);
      service.Execute(p_objConnection);
    }

    public bool IsRegisterNotSuccess
    {
      get
      {
        // True only for EXIS equal to 1; null and every other value give false.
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
      service.Execute(p_objConnection);
    }


    /// <summary>
    /// Fixed values; nothing in this class changes them.
    /// </summary>
    public bool IsUse
    {
      get
      {
        return true;
      }
    }

    public bool IsFixSumm
    {
      get
      {
        return false;
      }
    }
    #endregion
  }
}
