/*
 * Pairs a base online remittance with a provider legal-payment record kept in objLegalPayment. The
 * LegalPayment property loads that record lazily from base.LegalPaymentID, or creates a new one
 * when no ID is stored, and OnNewChanged keeps its New flag in step with this remittance.
 * Validate, VirtSave and VirtDelete each run the legal-payment step first and the base step
 * second. An RGeneralException holding only warnings is collected, while one with real errors is
 * rethrown at once. Any collected warnings are raised together as one RGeneralException at the
 * end.
 */
namespace QUARATOR.Business.Payment
{
  using System;
  using System.Collections.Generic;
  using QUARATOR.Business.BankTopology;

  using QUARATOR.BusinessFactory;
  using QUARATOR.Collection;
  using QUARATOR.Common;
  using QUARATOR.Business.Client;
  using QUARATOR.Business.Money;
  using QUARATOR.Business.Address;

  using QUARATOR.Business.Payment.Service;
  using QUARATOR.Business.ExternalSystem.ContactExternalSystem;

  public class RBaseOnlineLegalPaymentRemittance
    : RBaseOnlineRemittance
  {
    /// <summary>
    /// Cached legal-payment record. Null means it has not been read yet, or it was dropped by the
    /// LegalPaymentID setter so the next read reloads it.
    /// </summary>
    private RBaseProviderLegalPayment objLegalPayment;

    public RBaseOnlineLegalPaymentRemittance()
    {
      this.Initialize();
    }

    public RBaseOnlineLegalPaymentRemittance(decimal p_nID, long p_nType)
      :base(p_nID, p_nType)
    {
      this.Initialize();
    }

    // Конструктор для создания нового перевода
    public RBaseOnlineLegalPaymentRemittance(QUARATOR.Business.BankOperation.IBankOperation p_objBankOperation,
                                             RPointOfService p_objPayerPointOfService,
                                             RSum p_objRemitSumm,
                                             RSum p_objPayerFeeSumm,
                                             RUser p_objUser,
                                             IDepartment p_objPhaseExecutingDepartment,
                                             RPointOfService p_objRecipientPointOfService,
                                             IStandardCollectionItem p_objTypicalKindOfPayment,
                                             DateTime? p_dtDate)
    {
      RKindOfLegalPayment kind = null;
      // Region, Area, City and PopulationAggregate of the recipient's ProviderAddress are
      // converted with ToString. A null in any of them throws NullReferenceException before Create
      // runs.
      this.Create(p_objBankOperation,
                  p_objPayerPointOfService,
                  p_objRemitSumm,
                  p_objPayerFeeSumm,
                  p_objUser,
                  p_objPhaseExecutingDepartment,
                  p_objRecipientPointOfService.ProviderAddress.Country,
                  p_objRecipientPointOfService.ProviderAddress.Region.ToString(),
                  p_objRecipientPointOfService.ProviderAddress.Area.ToString(),
                  p_objRecipientPointOfService.ProviderAddress.City.ToString(),
                  p_objRecipientPointOfService.ProviderAddress.PopulationAggregate.ToString(),
                  p_objRecipientPointOfService);

      // Reading LegalPayment here goes through the lazy getter, which loads or creates the record
      // before the kind is assigned.
      LegalPayment.KindOfPayment = p_objTypicalKindOfPayment;
    
      kind = p_objRecipientPointOfService.KindOfPaymentList.FindByTypicalKindOfPaymentID(p_objTypicalKindOfPayment);
      // The template is set only when the recipient's kind list has an entry for this typical
      // kind; otherwise Template is left as it was. A null p_dtDate is passed straight to
      // GetTemplateForDate.
      if (kind != null)
      {
        LegalPayment.Template = p_objRecipientPointOfService.KindOfPaymentList.FindByTypicalKindOfPaymentID(p_objTypicalKindOfPayment).Templates.GetTemplateForDate(p_dtDate);
      }
    }

    private void Initialize()
    {
    }

    /// <summary>
    /// Only an already cached record receives the new flag; an unloaded record is left alone and
    /// gets its own flag when the getter creates or loads it.
    /// </summary>
    protected override void OnNewChanged()
    {
      base.OnNewChanged();

      if (objLegalPayment != null)
      {
        objLegalPayment.New = this.New;
      }
    }

    /// <summary>
    /// Pending changes in either part make the whole remittance need saving. A record that was
    /// never read is not consulted, so this check never triggers the lazy load.
    /// </summary>
    public override bool NeedToSave
    {
      get
      {
        if (base.NeedToSave)
        {
          return true;
        }

        if (objLegalPayment != null && objLegalPayment.NeedToSave)
        {
          return true;
        }

        return false;
      }
    }

    /// <summary>
    /// The getter reports the ID of the LegalPayment object, which may force a load or create a new
    /// record whose ID is still null. The setter stores the ID and drops the cache. Example:
    /// setting 42 clears objLegalPayment, and the next read of LegalPayment fetches object 42 from
    /// the factory.
    /// </summary>
    protected override decimal? LegalPaymentID
    {
      get
      {
        if (LegalPayment == null) return null;

        return LegalPayment.ID;
      }
      set
      {
        base.LegalPaymentID = value;
        LegalPayment = null;
      }
    }

    public RBaseProviderLegalPayment LegalPayment
    {
      get
      {
        // The base load check runs on every read, before the cached field is examined.
        this.CheckLoad();

        if (objLegalPayment == null)
        {
          if (base.LegalPaymentID != null)
          {
            // If the factory returns an object of another type, the as-cast yields null. The
            // getter then returns null and tries again on the next read.
            objLegalPayment = RBusinessObjectFactory.Current.GetObject(base.LegalPaymentID.Value , typeof(RBaseProviderLegalPayment)) as RBaseProviderLegalPayment;
          }
          else
          {
            // With no stored ID, a fresh record flagged New is created and cached, so repeated
            // reads return the same object.
            objLegalPayment = new RBaseProviderLegalPayment();
            objLegalPayment.New = true;
          }
        }
        return objLegalPayment;
      }
      set
      {
        // Replacing the record does not touch base.LegalPaymentID; the ID is copied only in
        // VirtSave.
        objLegalPayment = value;
        this.NotifyPropertyChanged("LegalPayment");
      }
    }

    /// <summary>
    /// Parameter validation runs before base validation. If parameter validation raises real
    /// errors, the base validation is skipped. If both steps raise only warnings, both sets come
    /// back in one exception.
    /// </summary>
    public override void Validate(IRSaveProvider pConnection)
    {
      RErrorCollection errColl = new RErrorCollection();

      RLegalPaymentParamsValidationService syncPaymentParamsValidationService = new RLegalPaymentParamsValidationService(this);
      try
      {
        syncPaymentParamsValidationService.Execute(pConnection);
      }
      catch (RGeneralException ex)
      {
        if (ex.ErrorCollection.ContainsOnlyWarnings)
        {
          errColl.AddRange(ex.ErrorCollection);
        }
        else
        {
          throw ex;
        }
      }

      try
      {
        base.Validate(pConnection);
      }
      catch (RGeneralException exNotAllow)
      {
        if (exNotAllow.ErrorCollection.ContainsOnlyWarnings)
        {
          errColl.AddRange(exNotAllow.ErrorCollection);
        }
        else
        {
          throw exNotAllow;
        }
      }

      if (errColl.Count > 0)
      {
        throw new RGeneralException(errColl);
      }
    }

    /// <summary>
    /// NeedToSave is read again after the legal-payment save, so the base save runs only if
    /// something still reports pending changes at that moment.
    /// </summary>
    protected override void VirtSave(IRSaveProvider pConnection)
    {
      RErrorCollection errColl = new RErrorCollection();

      if (NeedToSave)
      {
        try
        {
          // The record is saved first so that its ID exists before it is copied into
          // base.LegalPaymentID. If Save throws warnings only, the copy on the next line is
          // skipped.
          LegalPayment.Save(pConnection);
          base.LegalPaymentID = LegalPayment.ID;
        }
        catch (RGeneralException exNotAllow)
        {
          if (exNotAllow.ErrorCollection.ContainsOnlyWarnings)
          {
            errColl.AddRange(exNotAllow.ErrorCollection);
          }
          else
          {
            throw exNotAllow;
          }
        }
      }

      if (NeedToSave)
      {
        try
        {
          base.VirtSave(pConnection);
        }
        catch (RGeneralException exNotAllow)
        {
          if (exNotAllow.ErrorCollection.ContainsOnlyWarnings)
          {
            errColl.AddRange(exNotAllow.ErrorCollection);
          }
          else
          {
            throw exNotAllow;
          }
        }
      }

      if (errColl.Count > 0)
      {
        throw new RGeneralException(errColl);
      }
    }

    /// <summary>
    /// Reading LegalPayment here may load the record, or create a new one when no ID is stored, and
    /// Delete is then called on that object. The base delete runs only if the legal-payment delete
    /// raised nothing worse than warnings.
    /// </summary>
    protected override void VirtDelete(IRSaveProvider pConnection)
    {
      RErrorCollection errColl = new RErrorCollection();

      try
      {
        LegalPayment.Delete(pConnection);
      }
      catch (RGeneralException exNotAllow)
      {
        if (exNotAllow.ErrorCollection.ContainsOnlyWarnings)
        {
          errColl.AddRange(exNotAllow.ErrorCollection);
        }
        else
        {
          throw exNotAllow;
        }
      }

      try
      {
        base.VirtDelete(pConnection);
      }
      catch (RGeneralException exNotAllow)
      {
        if (exNotAllow.ErrorCollection.ContainsOnlyWarnings)
        {
          errColl.AddRange(exNotAllow.ErrorCollection);
        }
        else
        {
          throw exNotAllow;
        }
      }

      if (errColl.Count > 0)
      {
        throw new RGeneralException(errColl);
      }
    }
  }
}
