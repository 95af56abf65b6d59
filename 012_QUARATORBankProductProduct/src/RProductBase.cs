/*
 * Loads, edits and saves one product definition whose fields the class attributes bind to the
 * PRODUCT.GET_T31_CRS load and PRODUCT.SAVE_T31_CRS save procedures; stored getters call CheckLoad
 * before returning their backing fields. Lookup objects such as OwnerType, Currency or Group are
 * resolved lazily from their ID fields and dropped when the ID changes, and one Flags string packs
 * many options, each in its own character slot. Child collections and category-specific parts are
 * created on first read, and VirtSave, NeedToSave and VirtFullLoad walk the same backing fields.
 * After VirtLoadFromXML captures an XML image, VirtSave restores the product from it instead of
 * saving fields and children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.BankProduct.Product.Services;
using System.Collections.ObjectModel;
using QUARATOR.Protocol.Core;
using System.Xml;
using QUARATOR.BankProduct.WorkSpace.Services;
using System.IO;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using System.Collections;
using System.ComponentModel;
using System.Data;
using QUARATOR.Business.Core.Metadata;
using QUARATOR.Core.Metadata.Reflection;





namespace QUARATOR.BankProduct.Product
{
  /// <summary>Вспомогательный клас для типовых договоров</summary>  
  [RLoadProcedure("PRODUCT.GET_T31_CRS", AutoAddErrorParam = false)]
  [RSavedProcedure("PRODUCT.SAVE_T31_CRS", ThisOnly = true, AutoAddErrorParam = true)]
  [RBusinessFactoryCacheable()]
  [RContextParameter(RContextParameter.PHID, "p_nPHID")]
  [RContextParameter(RContextParameter.OPID, "p_nOPID")]
  [RContextParameter(RContextParameter.EMID, "p_nEMID")]
  [RContextParameter(RContextParameter.SEID, "p_nSEID")]
  [RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Integer)]
  [RSavedClassProperty("t31scde", "p_nSCDE", "ApplicationStateID")]
  [RSavedClassProperty("p_nAGRC", "p_nAGRC", "ID", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Integer, SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Integer)]
  [RSavedClassProperty("t31bprn", "p_sBPRN", "Name")]
  [RSavedClassProperty("obtp", "", "TypeID")]
  [RSavedClassProperty("P_OPTIONS", "", "XMLOPtionString", LoadDirection = ParameterDirection.Input, LoadOraType =  DbParameterType.VarChar)]
  public class RProductBase : RBusinessObject, IProductBase
  {
    #region Коллекции продуктов и параметров

    #region ProductNominalAccountDocumentTypeCollection

    /// <summary>
    /// Backing field for the nominal-account document types. VirtSave, NeedToSave and the
    /// IsNominalAccount setter test this field rather than the property, so a collection that was
    /// never read is not loaded, saved or counted as changed.
    /// </summary>
    RProductNominalAccountDocumentTypeCollection objProductNominalAccountDocumentTypeCollection;
    /// <summary>Типы документов бенефициара, которые могут быть открыты по данному продукту счетов</summary>  
    public RProductNominalAccountDocumentTypeCollection ProductNominalAccountDocumentTypeCollection
    {
      get
      {
        if (objProductNominalAccountDocumentTypeCollection == null)
        {
          objProductNominalAccountDocumentTypeCollection = new RProductNominalAccountDocumentTypeCollection(this);
          // A new product gets an empty collection, and an existing one is loaded from storage on
          // first read. Unlike SubordinatedProductLinks and AccountCollection, this check does not
          // also require ID > 0.
          if (!this.New) objProductNominalAccountDocumentTypeCollection.Load();
        }
        return objProductNominalAccountDocumentTypeCollection;
      }//get
      set
      {
        objProductNominalAccountDocumentTypeCollection = value;
        this.NotifyPropertyChanged(() => this.ProductNominalAccountDocumentTypeCollection);
      }
    }//ProductNominalAccountDocumentTypeCollection
    #endregion


    #region EnsuringProductPart

    /// <summary>
    /// Backing field for the ensuring part. VirtSave and NeedToSave read it directly, so a part
    /// that was never created is neither saved nor reported as changed.
    /// </summary>
    REnsuringProductPart objEnsuringProductPart;
    public REnsuringProductPart EnsuringProductPart
    {
      get
      {
        // The part is created only while IsEnsuring holds for the current category. Otherwise null
        // is returned and not cached, so the check runs again on each read. Once created, the part
        // is kept even if the category later changes.
        if (objEnsuringProductPart == null && IsEnsuring)
        {
          objEnsuringProductPart = new REnsuringProductPart(this);
          // A part made for a new product is flagged new as well; for an existing product the part
          // keeps the state its constructor gave it.
          if (New) objEnsuringProductPart.New = true;
        }
        return objEnsuringProductPart;
      }
      set
      {
        objEnsuringProductPart = value;
        this.NotifyPropertyChanged(() => this.EnsuringProductPart);
      }
    }//EnsuringProductPart
    #endregion

    #region BankGuaranteesProductPart

    RBankGuaranteesProductPart objBankGuaranteesProductPart;
    public RBankGuaranteesProductPart BankGuaranteesProductPart
    {
      get
      {
        // Same pattern as EnsuringProductPart, gated by IsBankGuarantees: the part is created only
        // for a matching category, flagged new with a new product, and kept once made.
        if (objBankGuaranteesProductPart == null && IsBankGuarantees)
        {
          objBankGuaranteesProductPart = new RBankGuaranteesProductPart(this);
          if (New) objBankGuaranteesProductPart.New = true;
        }
        return objBankGuaranteesProductPart;
      }
      set
      {
        objBankGuaranteesProductPart = value;
        this.NotifyPropertyChanged(() => this.BankGuaranteesProductPart);
      }
    }//BankGuaranteesProductPart
    #endregion


    #region DepositProductPart

    RDepositProductPart objDepositProductPart;
    public RDepositProductPart DepositProductPart
    {
      get
      {
        // Created only while IsDeposit holds; null otherwise, which VirtFullLoad, VirtSave and
        // NeedToSave all treat as having no deposit part.
        if (objDepositProductPart == null && IsDeposit)
        {
          objDepositProductPart = new RDepositProductPart(this);
          if (New) objDepositProductPart.New = true;
        }
        return objDepositProductPart;
      }
      set
      {
        objDepositProductPart = value; 
        this.NotifyPropertyChanged(() => this.DepositProductPart);
      }
    }//DepositProductPart
    #endregion

    #region CreditProductPart

    RCreditProductPart objCreditProductPart;
    public RCreditProductPart CreditProductPart
    {
      get
      {
        // Created only while IsCredit holds. GetReferencesOnUsedObjects also reads this getter, so
        // it can create the credit part as a side effect.
        if (objCreditProductPart == null && IsCredit)
        {
          objCreditProductPart = new RCreditProductPart(this);
          if (New) objCreditProductPart.New = true;
        }
        return objCreditProductPart;
      }
      set
      {
        objCreditProductPart = value; ;
        this.NotifyPropertyChanged(() => this.CreditProductPart);
      }
    }//CreditProductPart
    #endregion
    #endregion

    #region XMLOptionString
    /// <summary>
    /// Options string passed to the load procedure as the P_OPTIONS input, per the class attribute.
    /// It is set by the RProductBase(decimal, string) constructor or by the protected setter.
    /// </summary>
    string _XmlOptionString;
    public string XMLOPtionString
    {
      get
      {
        // Null is normalised to an empty string and stored, so callers never see null.
        if (string.IsNullOrEmpty(_XmlOptionString))
        {
          _XmlOptionString = string.Empty;
        }
        return _XmlOptionString;
      }
      protected set
      {
        _XmlOptionString = value;
        RaisePropertyChanged(() => this.XMLOPtionString);
      }
    }

    #endregion

    #region OwnerType
    /// <summary>Кому открывается продукт</summary>    
    [RSavedProperty("t31mbst", "p_nMBST")]
    public long OwnerTypeID
    {
      get 
      {
        // CheckLoad runs before the backing field is read, so an existing product is loaded from
        // storage on first access. The stored-property getters below follow the same pattern.
        CheckLoad();
        return nOwnerTypeID;
      }
      set 
      { 
        nOwnerTypeID = value;
        // Dropping the cached item makes the OwnerType getter look it up again for the new ID.
        objOwnerType = null;
        // A product with no type takes one from its owner: owner 101 gives type 170, and any other
        // positive owner gives type 180. For example, TypeID 0 and owner 5 yields type 180. Once
        // TypeID is nonzero, later owner changes leave it alone.
        if (TypeID == 0 && nOwnerTypeID > 0)
        {
          if (nOwnerTypeID == 101)
          {
            SetTypeID(170);
          }
          else
          {
            SetTypeID(180);
          }
        }
        NotifyPropertyChanged("OwnerType"); 
      }
    }//OwnerTypeID    
    private long nOwnerTypeID;

    public RStandardCollectionItem OwnerType
    {
      get
      {
        if (objOwnerType == null)
        {
          // The lookup converts the ID to int. When the list has no such item the result is null,
          // which is not cached, so the next read searches again.
          objOwnerType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BankProductOwnerList).FindByID(Convert.ToInt32(OwnerTypeID));
        }
        return objOwnerType;
      }
      set
      {
        // Unlike the OwnerTypeID setter, this setter caches the assigned item as is and never
        // derives a TypeID. Null is rejected with ArgumentNullException.
        if (value != null)
        {
          objOwnerType = value;
          nOwnerTypeID = objOwnerType.ID;
        }
        else
        {
          throw new ArgumentNullException("Не допустимое значение для свойства OwnerType объекта класса 'Типовой договор'");
        }
        NotifyPropertyChanged("OwnerType");
      }
    }//OwnerType
    private RStandardCollectionItem objOwnerType;
    #endregion 

    #region SpecialConditions

    /// <summary>
    /// Nullable, so a product without special conditions stores no value rather than zero; the
    /// SpecialConditions getter returns null in that case.
    /// </summary>
    [RSavedProperty("t31tocc", "p_nTOCC")]
    public decimal? SpecialConditionsID
    {
      get
      {
        CheckLoad();
        return nSpecialConditionsID;
      }
      private set
      {
        nSpecialConditionsID = value;
        objSpecialConditions = null;
        NotifyPropertyChanged(() => this.SpecialConditions);
      }
    }
    private decimal? nSpecialConditionsID;


    /// <summary> Особые условия по договору</summary>
    [RValidateProperty]
    public INamedValue SpecialConditions
    {
      get
      {
        if (objSpecialConditions == null)
        {
          // The ID is resolved against the possible values of the "TOCC" attribute, and the first
          // entry whose value converts to the same integer is cached. For example, ID 3 matches an
          // entry whose value is 3. A missing attribute or no match gives null, which is retried
          // on the next read.
          if (this.SpecialConditionsID != null)
          {
            IAttributeValue _attrValue = this["TOCC"];
            if (_attrValue != null)
            {
              ICollection<INamedValue> obj = _attrValue.PossibleValues;
              List<INamedValue> objenum = obj.Where(entry => Convert.ToInt32(entry.Value) == Convert.ToInt32(this.SpecialConditionsID)).ToList();
              if (objenum.Count() > 0)
              {
                objSpecialConditions = objenum[0];
              }
            }
          }
        }
        return objSpecialConditions;
      }
      set
      {
        if (value != null)
        {
          // The cast "as decimal?" yields null unless the entry's value is boxed as a decimal. An
          // entry holding an int or a string therefore clears the ID instead of setting it.
          nSpecialConditionsID = value.Value as decimal?;
        }
        else
        {
          nSpecialConditionsID = null;
        }
        // The cache is cleared rather than set to value, so the getter re-resolves the entry from
        // the stored ID through the "TOCC" attribute.
        objSpecialConditions = null;
        NotifyPropertyChanged(() => this.SpecialConditions);
      }
    }
    private INamedValue objSpecialConditions;
    #endregion

    #region Currency
    /// <summary>Код валюты договора</summary>
    [RSavedProperty("t31acur", "p_nACUR")]  
    public decimal CurrencyID
    {
      get 
      {
        CheckLoad();
        return nCurrencyID;
      }

      set 
      {
        // Both the ID and the object are announced, because bindings may watch either. The cached
        // currency is dropped without being recorded as the old currency, unlike in the Currency
        // setter.
        nCurrencyID = value;
        objCurrency = null;
        NotifyPropertyChanged(() => this.CurrencyID);
        NotifyPropertyChanged(() => this.Currency); 
      }
    }//CurrencyID
    private decimal nCurrencyID;

    /// <summary>Ссылка на объект класса <see cref="RCurrency"/></summary>
    [RValidateProperty]
    public ICurrency Currency
    {
      get 
      {
        // The currency is fetched from the business-object factory only for a positive ID. Zero
        // means no currency and yields null, which VirtCheckValue reports as an error.
        if (objCurrency == null && CurrencyID > 0)
        {
          objCurrency = RBusinessObjectFactory.Current.GetObject(CurrencyID, typeof(ICurrency)) as ICurrency;
        }
        return objCurrency; 
      }
      set 
      {
        // The setter takes only the ID from value and clears the cache. The next read therefore
        // fetches the currency again through the factory rather than keeping the assigned
        // instance.
        if (value != null)
        {
          nCurrencyID = value.ID;
          // The currency cached before the change becomes the old currency that
          // EncodeAmountIntoNewCurrency uses. It is null if Currency had not been read since the
          // last change.
          objOldCurrency = objCurrency;
          objCurrency = null;
        }
        else
        {
          throw new ArgumentNullException("Не допустимое значение для свойства Currency объекта класса 'Типовой договор'");
        }
        NotifyPropertyChanged(() => this.CurrencyID);
        NotifyPropertyChanged(() => this.Currency); 
      }
    }//Currency
    private ICurrency objCurrency;
    /// <summary>
    /// Read only by EncodeAmountIntoNewCurrency; the Currency setter writes it through the backing
    /// field.
    /// </summary>
    private ICurrency OldCurrency
    {
      get
      {
        return objOldCurrency;
      }
      set
      {
        objOldCurrency = value;
      }
    }
    private ICurrency objOldCurrency;

    /// <summary>
    /// Overridable hook with no base behaviour.
    /// </summary>
    protected virtual void OnCurrencyChanged()
    {
    }
    #endregion

    #region MetaDataID
    /// <summary>Код выбранного типового договора</summary>   
    [RSavedProperty("t31tpid", "p_nTPID", SavedOraType = DbParameterType.Integer, SavedDirection = ParameterDirection.InputOutput)]
    public Int64 MetaDataID
    {
      // The save procedure's p_nTPID parameter is declared input-output, so a save can write the
      // value back. Callers cannot set it, because the setter is private.
      get
      {
        CheckLoad();
        return nMetaDataID;
      }
      private set
      {     
        nMetaDataID = value;
        NotifyPropertyChanged(() => MetaDataID);
      }
    }//MetaDataID
    private Int64 nMetaDataID;
    #endregion    

    #region Срочность договора

    #region ContractTerm

    /// <summary> Срочность договора</summary>
    public RContractTerms ContractTerm
    {
      get
      {
        // The term is derived once and cached in objContractTerm. It is recomputed only after the
        // field is set back to None, which the IsCloseWithParent setter does.
        CheckLoad();
        if (objContractTerm == (int)RContractTerms.None)
        {
          // Type 170 checks in this order: a non-empty text in attribute "24" gives Date, then a
          // non-empty string list in attribute "12" gives LimitedListValues, and only then do the
          // period counts decide. Example: no date, an empty list, minimum 0 and maximum 12 gives
          // Limited.
          if (TypeID == 170)
          {
            IAttributeValue attr = this["24"];
            if (attr != null)
            {
              string date = attr.Value as string;
              if (!string.IsNullOrEmpty(date))
              {
                objContractTerm = RContractTerms.Date;
              }
            }
            if (objContractTerm == (int)RContractTerms.None)
            {
              attr = this["12"];
              if (attr != null)
              {
                List<string> dates = attr.Value as List<string>;
                if (dates != null && dates.Count() > 0)
                {
                  objContractTerm = RContractTerms.LimitedListValues;
                }
              }
              if (objContractTerm == (int)RContractTerms.None)
              {
                // Both counts at zero means no period limit. The close-with-parent flag then
                // separates ByMain from NotLimited.
                if (this.MinimalPeriodOfAgree.PeriodUnitCount == 0 && this.MaximalPeriodOfAgree.PeriodUnitCount == 0)
                {
                  if (IsCloseWithParent)
                  {
                    objContractTerm = RContractTerms.ByMain;
                  }
                  else
                  {
                    objContractTerm = RContractTerms.NotLimited;
                  }
                }
                else
                {
                  objContractTerm = RContractTerms.Limited;
                }
              }
            }
          }
          else
          {
            // Other types look only at the period counts: minimum 0 and maximum 0 gives
            // NotLimited, and any nonzero count gives Limited.
            if (this.MinimalPeriodOfAgree.PeriodUnitCount == 0 && this.MaximalPeriodOfAgree.PeriodUnitCount == 0)
            {
              objContractTerm = RContractTerms.NotLimited;
            }
            else
            {
              objContractTerm = RContractTerms.Limited;
            }
          }
        }
        return objContractTerm;
      }//get
      set
      {
        // Nothing happens, not even a notification, when the value equals the cached term.
        if (objContractTerm != value)
        {
          // For type 180, the list and date terms are refused with ArgumentException, and so is
          // any change while the current term is ByMain.
          if (TypeID == 180)
          {
            if (value == RContractTerms.LimitedListValues || value == RContractTerms.Date || objContractTerm == RContractTerms.ByMain)
            {
              throw new ArgumentException("Значение " + RContractTerms.LimitedListValues + " не допустимо для свойства ContractTerm");
            }
          }
          objContractTerm = value;
          // NotLimited, ByMain, LimitedListValues and Date each wipe the minimum, maximum and
          // change-interval periods and clear both expiration-date flags. This stops a later
          // re-derivation of the term from reading stale counts as Limited.
          if (objContractTerm == RContractTerms.NotLimited || objContractTerm == RContractTerms.ByMain || objContractTerm == RContractTerms.LimitedListValues || objContractTerm == RContractTerms.Date)
          {
            this.MaximalPeriodOfAgree.PeriodUnitCount = 0;
            this.MinimalPeriodOfAgree.PeriodUnitCount = 0;
            this.MinimalPeriodOfAgree.PeriodUnitType = null;
            this.MaximalPeriodOfAgree.PeriodUnitType = null;
            this.MultiplicityOfChangesAgreePeriod.PeriodUnitCount = 0;
            this.MultiplicityOfChangesAgreePeriod.PeriodUnitType = null;
            // These setters write flag slots 4 and 3 through Flags, which in turn raises change
            // notifications for every flag-based property.
            IsLevellingExpirationDate = false;
            IsNotAutoFillExpirationDate = false;
          }
          // The close-with-parent flag follows the term. It is written directly, because the
          // IsCloseWithParent setter resets ContractTerm to None whenever the flag actually
          // changes.
          if (objContractTerm == RContractTerms.ByMain)
          {
            if (!IsCloseWithParent) Flags = Flags.ByteSet(6, "1");
          }
          else
          {
            if (IsCloseWithParent) Flags = Flags.ByteSet(6, "0");
          }

          // For type 170, the attributes that drive the derivation are cleared unless they match
          // the new term. A later re-derivation then yields this term rather than the one a stale
          // attribute would imply.
          if (TypeID == 170)
          {
            if (objContractTerm != RContractTerms.LimitedListValues)
            {
              IAttributeValue attr = this["12"];
              if (attr != null)
              {
                List<string> dates = attr.Value as List<string>;
                if (dates != null && dates.Count() > 0)
                {
                  // The getter casts to List<string>, so this empty list reads as no list.
                  attr.Value = new List<object>();
                }
              }
            }

            if (objContractTerm != RContractTerms.Date)
            {
              IAttributeValue attr = this["24"];
              if (attr != null)
              {
                string date = attr.Value as string;
                if (!string.IsNullOrEmpty(date))
                {
                  // After this, the getter sees attribute "24" as empty and does not choose Date.
                  attr.Value = null;
                }
              }
            }
          }
          NotifyPropertyChanged(() => this.ContractTerm);
        }
      }
    }//ContractTerm
    private RContractTerms objContractTerm;
    #endregion

    #region AgreeDurationUnitMin
    /// <summary>Минимальная срочность действия договора, количество единиц</summary>
    [RSavedProperty("t31agrd", "p_nAGRD")]
    private decimal AgreeDurationUnitMin
    {
      get
      {
        CheckLoad();
        return nAgreeDurationUnitMin;
      }//get
      set
      {
        // Dropping the cached period makes MinimalPeriodOfAgree rebuild from the new count on its
        // next read.
        nAgreeDurationUnitMin = value;
        objMinimalPeriodOfAgree = null;
        NotifyPropertyChanged(() => this.MinimalPeriodOfAgree);
      }
    }//AgreeDurationUnitMin
    private decimal nAgreeDurationUnitMin;
    #endregion

    #region AgreeDurationUnitMax
    /// <summary>Максимальная срочность действия договора, количество единиц</summary>
    [RSavedProperty("t31agru", "p_nAGRU")]
    private decimal AgreeDurationUnitMax
    {
      get
      {
        CheckLoad();
        return nAgreeDurationUnitMax;
      }//get
      set
      {
        nAgreeDurationUnitMax = value;
        objMaximalPeriodOfAgree = null;
        NotifyPropertyChanged(() => this.MaximalPeriodOfAgree);
      }
    }//AgreeDurationUnitMax
    private decimal nAgreeDurationUnitMax;
    #endregion

    #region AgreeDurationUnitType
    /// <summary>Срочность договора, единица измерения</summary>
    [RSavedProperty("t31dutm", "p_sDUTM")]
    private string AgreeDurationUnitType
    {
      get
      {
        CheckLoad();
        // An empty unit defaults to ForPeriodType.D and is stored. The minimum and maximum periods
        // share this unit, so setting it drops both cached period objects.
        if (string.IsNullOrEmpty(sAgreeDurationUnitType))
        {
          sAgreeDurationUnitType = ForPeriodType.D.ToString();
        }
        return sAgreeDurationUnitType;
      }
      set
      {
        sAgreeDurationUnitType = value;
        objMaximalPeriodOfAgree = null;
        objMinimalPeriodOfAgree = null;
        NotifyPropertyChanged(() => this.MinimalPeriodOfAgree);
        NotifyPropertyChanged(() => this.MaximalPeriodOfAgree);
      }
    }
    //AgreeDurationUnitType
    private string sAgreeDurationUnitType;
    #endregion AgreeDurationUnitType

    #region MinimalPeriodOfAgree
    /// <summary> Минимальный срок типового договора</summary>
    public RTypicalAgreePeriod MinimalPeriodOfAgree
    {
      get
      {
        // The period is built from the shared unit and the stored minimum count, then watched.
        // Edits made on the returned object therefore flow back into the saved fields through
        // MinimalPeriodOfAgree_PropertyChanged.
        if (objMinimalPeriodOfAgree == null)
        {
          objMinimalPeriodOfAgree = new RTypicalAgreePeriod(AgreeDurationUnitType, AgreeDurationUnitMin);
          objMinimalPeriodOfAgree.PropertyChanged += new PropertyChangedEventHandler(MinimalPeriodOfAgree_PropertyChanged);
        }
        return objMinimalPeriodOfAgree;
      }
      set
      {
        // Assigning null sets the count to zero but keeps the shared unit. The cache then becomes
        // null, and the next read builds a fresh period from count 0.
        if (objMinimalPeriodOfAgree != value)
        {
          if (value == null)
          {
            nAgreeDurationUnitMin = 0;
          }
          else
          {
            nAgreeDurationUnitMin = value.PeriodUnitCount;
            // The new period's unit becomes the shared unit, so a maximum period built after this
            // uses it too.
            sAgreeDurationUnitType = value.PeriodUnitTypeID;
            if (objMinimalPeriodOfAgree != null)
            {
              // The handler moves from the old object to the new one. Removing it with a new
              // delegate works, because delegates with the same target and method compare equal.
              objMinimalPeriodOfAgree.PropertyChanged -= new PropertyChangedEventHandler(MinimalPeriodOfAgree_PropertyChanged);
            }
            value.PropertyChanged += new PropertyChangedEventHandler(MinimalPeriodOfAgree_PropertyChanged);
          }
          objMinimalPeriodOfAgree = value;
          NotifyPropertyChanged(() => this.MinimalPeriodOfAgree);
        }
      }
    }
    private RTypicalAgreePeriod objMinimalPeriodOfAgree;
    #endregion

    #region MaximalPeriodOfAgree
    /// <summary> Максимальный срок типового договора</summary>
    public RTypicalAgreePeriod MaximalPeriodOfAgree
    {
      get
      {
        if (objMaximalPeriodOfAgree == null)
        {
          // Same construction as the minimum period, but from the maximum count; both periods
          // share AgreeDurationUnitType.
          objMaximalPeriodOfAgree = new RTypicalAgreePeriod(AgreeDurationUnitType, AgreeDurationUnitMax);
          objMaximalPeriodOfAgree.PropertyChanged += new PropertyChangedEventHandler(MaximalPeriodOfAgree_PropertyChanged);
        }
        return objMaximalPeriodOfAgree;
      }
      set
      {
        // Mirrors the MinimalPeriodOfAgree setter: null zeroes only the count, while a new object
        // supplies the count and the shared unit and takes over the change handler.
        if (objMaximalPeriodOfAgree != value)
        {
          if (value == null)
          {
            nAgreeDurationUnitMax = 0;
          }
          else
          {            
            nAgreeDurationUnitMax = value.PeriodUnitCount;
            sAgreeDurationUnitType = value.PeriodUnitTypeID;
            if (objMaximalPeriodOfAgree != null)
            {
              objMaximalPeriodOfAgree.PropertyChanged -= new PropertyChangedEventHandler(MaximalPeriodOfAgree_PropertyChanged);
            }
            value.PropertyChanged += new PropertyChangedEventHandler(MaximalPeriodOfAgree_PropertyChanged);
          }
          objMaximalPeriodOfAgree = value;
          NotifyPropertyChanged(() => this.MaximalPeriodOfAgree);
        }
      }
    }
    private RTypicalAgreePeriod objMaximalPeriodOfAgree;
    #endregion

    #region AdditionDaysForPeriod
    /// <summary>Дополнительные дни для расчета срока договора</summary>
    [RValidateProperty]
    [RSavedProperty("t31adad", "p_nADAD")]
    public decimal AdditionDaysForPeriod
    {
      get
      {
        CheckLoad();
        return nAdditionDaysForPeriod;
      }//get
      set
      {
        // The setter stores any decimal; VirtCheckValue is where negative values are rejected.
        nAdditionDaysForPeriod = value;
        NotifyPropertyChanged(() => this.AdditionDaysForPeriod);
      }
    }//AdditionDaysForPeriod
    private decimal nAdditionDaysForPeriod;
    #endregion

    #endregion

    #region LegalActivityCategory

    [RSavedProperty("t31byfl", "p_nBYFL")]
    private decimal? LegalActivityCategoryID
    { 
      get
      {
        CheckLoad();
        // For type 180 with no stored value, the category is derived from the agreement category.
        // The result is stored in the field, so it is later saved and not derived again.
        if (nLegalActivityCategoryID == null && base.TypeID == 180)
        {
          if (TypicalAgreeCategoryID != null)
          {
            // The category is looked up in the CreditTA_Category list, and its StringID is parsed
            // as an ID in the branch list. Example: a category item with StringID "7" leads to
            // branch item 7 and sets the ID to 7. int.Parse throws FormatException when StringID
            // is not an integer.
            IStandardCollectionItem _attrValue = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CreditTA_Category).FindByID((int)this.TypicalAgreeCategoryID.Value);
            if (_attrValue != null && !string.IsNullOrEmpty(_attrValue.StringID))
            {
              var branchValue = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BranchList).FindByID(int.Parse(_attrValue.StringID));
              if (branchValue != null)
              {
                nLegalActivityCategoryID = branchValue.ID;
              }
            }
          }
        }
        return nLegalActivityCategoryID;
      }
      set
      {
        nLegalActivityCategoryID = value;
        objLegalActivityCategory = null;
        NotifyPropertyChanged(() => this.LegalActivityCategory);
      }
    }

    private decimal? nLegalActivityCategoryID;

    //  сфера деятельности 
    public RStandardCollectionItem LegalActivityCategory
    {
      get
      {
        if (objLegalActivityCategory == null)
        {
          if (LegalActivityCategoryID != null)
          {
            // Zero and negative IDs yield null without a lookup.
            if (LegalActivityCategoryID.Value > 0)
            {
              objLegalActivityCategory = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BranchList).FindByID(Convert.ToInt32(LegalActivityCategoryID));
            }
          }
        }
        return objLegalActivityCategory;
      }
      set
      {
        // The assigned item is cached as is, and its ID, or null, replaces the stored one. The
        // TypicalAgreeCategory setter assigns null here to force a fresh derivation.
        objLegalActivityCategory = value;
        if (objLegalActivityCategory != null)
        {
          nLegalActivityCategoryID = objLegalActivityCategory.ID;
        }
        else
        {
          nLegalActivityCategoryID = null;
        }
        NotifyPropertyChanged(() => this.LegalActivityCategory);
      }
    }
    private RStandardCollectionItem objLegalActivityCategory;
    #endregion LegalActivityCategory

    #region AgreeUnconditionalCloseDate
    /// <summary>Дата безусловного закрытия договора</summary>    
    [RSavedProperty("t31paed", "p_dtPAED")]
    public DateTime? AgreeUnconditionalCloseDate
    {
      get
      {
        CheckLoad();
        return dtAgreeUnconditionalCloseDate;
      }//get
      set
      {
        dtAgreeUnconditionalCloseDate = value;
        NotifyPropertyChanged(() => this.AgreeUnconditionalCloseDate);
      }
    }//AgreeUnconditionalCloseDate
    private DateTime? dtAgreeUnconditionalCloseDate;
    #endregion AgreeUnconditionalCloseDate

    #region Comment
    /// <summary>
    /// Примечание
    /// </summary>
    [RSavedProperty("t31pcom", "p_sPCOM")]
    public string Comment
    {
      get
      {
        CheckLoad();
        return sComment;
      }//get
      set
      {
        sComment = value;
        NotifyPropertyChanged(() => this.Comment);
      }
    }//Comment
    private string sComment;
    #endregion Comment

    #region AgreeNumberTemplate
    /// <summary>Шаблон номера договора</summary>
    [DataMember(Order = 17)]
    [RSavedProperty("t31anmt", "p_sANMT")]
    public string AgreeNumberTemplate
    {
      get
      {
        CheckLoad();
        return sAgreeNumberTemplate;
      }//get
      set
      {
        sAgreeNumberTemplate = value;
        NotifyPropertyChanged(() => this.AgreeNumberTemplate);
      }
    }//AgreeNumberTemplate
    private string sAgreeNumberTemplate;
    #endregion AgreeNumberTemplate

    #region AgreeNumberMask
    /// <summary>Шаблон маски для номера счета</summary>
    [DataMember(Order = 18)]
    [RSavedProperty("t31mask", "p_sMASK")]
    public string AgreeNumberMask
    {
      get
      {
        CheckLoad();
        return sAgreeNumberMask;
      }//get
      set
      {
        sAgreeNumberMask = value;
        NotifyPropertyChanged(() => this.AgreeNumberMask);
      }
    }//AgreeNumberMask
    private string sAgreeNumberMask;

    #endregion AgreeNumberMask

    #region TaxBonanzaCategory
    /// <summary>
    /// Категория льготы по налогу
    /// </summary>
    [DataMember(Order = 19)]
    [RSavedProperty("t31taxr", "p_nTAXR")]
    private decimal? TaxBonanzaCategoryID
    {
      get
      {
        CheckLoad();
        return nTaxBonanzaCategoryID;
      }//get
      set
      {
        nTaxBonanzaCategoryID = value;
        objTaxBonanzaCategory = null;
        NotifyPropertyChanged(() => this.TaxBonanzaCategory);
      }//set
    }//TaxBonanzaCategoryID
    private decimal? nTaxBonanzaCategoryID;

    /// <summary>
    /// Свойство для биндинга
    /// </summary>
    [RValidateProperty]
    public RStandardCollectionItem TaxBonanzaCategory
    {
      get
      {
        if (objTaxBonanzaCategory == null)
        {
          if (TaxBonanzaCategoryID != null)
          {
            // Looked up in the tax list by the integer form of the ID. A missing item gives null,
            // which the getter tries again next time and which VirtCheckValue reports for type
            // 170.
            objTaxBonanzaCategory = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TaxBonanzaList).FindByID(Convert.ToInt32(TaxBonanzaCategoryID));
          }
        }
        return objTaxBonanzaCategory;
      }//get
      set
      {
        if (value != null)
        {
          // Only the ID is kept and the cache is cleared, so the getter re-reads the item from the
          // list.
          nTaxBonanzaCategoryID = value.ID;
        }
        else
        {
          nTaxBonanzaCategoryID = null;
        }
        objTaxBonanzaCategory = null;
        NotifyPropertyChanged(() => this.TaxBonanzaCategory);
      }//set
    }

    private RStandardCollectionItem objTaxBonanzaCategory;
    #endregion TaxBonanzaCategory

    #region MultiplicityOfChangesAgreePeriod

    #region AgreeMultiplicityOfChangesPeriodUnits
    /// <summary>Интервал внесения изменений в договор, количество единиц</summary>
    [RSavedProperty("t31drfn", "p_nDRFN")]
    private decimal AgreeMultiplicityOfChangesPeriodUnits
    {
      get
      {
        CheckLoad();
        return nAgreeMultiplicityOfChangesPeriodUnits;
      }//get
      set
      {
        nAgreeMultiplicityOfChangesPeriodUnits = value;
        objMultiplicityOfChangesAgreePeriod = null;
        NotifyPropertyChanged(() => this.MultiplicityOfChangesAgreePeriod);
      }
    }//AgreeMultiplicityOfChangesPeriodUnits
    private decimal nAgreeMultiplicityOfChangesPeriodUnits;
    #endregion AgreeMultiplicityOfChangesPeriodUnits

    #region AgreeMultiplicityOfChangesPeriodType
    /// <summary>Интервал внесения изменений в договор, единица измерения</summary>
    [RSavedProperty("t31drfp", "p_sDRFP")]
    private string AgreeMultiplicityOfChangesPeriodType
    {
      get
      {
        CheckLoad();
        // Same default as the duration unit: an empty unit becomes ForPeriodType.D and is stored.
        if (string.IsNullOrEmpty(sAgreeMultiplicityOfChangesPeriodType))
        {
          sAgreeMultiplicityOfChangesPeriodType = ForPeriodType.D.ToString();
        }//if
        return sAgreeMultiplicityOfChangesPeriodType;
      }//get
      set
      {
        sAgreeMultiplicityOfChangesPeriodType = value;
        objMultiplicityOfChangesAgreePeriod = null;
        NotifyPropertyChanged(() => this.MultiplicityOfChangesAgreePeriod);
      }
    }//AgreeMultiplicityOfChangesPeriodType
    private string sAgreeMultiplicityOfChangesPeriodType;
    #endregion AgreeMultiplicityOfChangesPeriodType

    #region MultiplicityOfChangesAgreePeriod
    /// <summary> Интервал внесения изменений в договор </summary>
    public RTypicalAgreePeriod MultiplicityOfChangesAgreePeriod
    {
      get
      {
        if (objMultiplicityOfChangesAgreePeriod == null)
        {
          // Built from its own unit and count, separate from the duration unit. Changes on the
          // returned object flow back through MultiplicityOfChangesAgreePeriod_PropertyChanged.
          objMultiplicityOfChangesAgreePeriod = new RTypicalAgreePeriod(AgreeMultiplicityOfChangesPeriodType, AgreeMultiplicityOfChangesPeriodUnits);
          objMultiplicityOfChangesAgreePeriod.PropertyChanged += new PropertyChangedEventHandler(MultiplicityOfChangesAgreePeriod_PropertyChanged);
        }
        return objMultiplicityOfChangesAgreePeriod;
      }
      set
      {
        if (objMultiplicityOfChangesAgreePeriod != value)
        {
          // Unlike the duration periods, null here clears both the count and the unit. The getter
          // then turns the empty unit back into ForPeriodType.D.
          if (value == null)
          {
            nAgreeMultiplicityOfChangesPeriodUnits = 0;
            sAgreeMultiplicityOfChangesPeriodType = string.Empty;
          }
          else
          {
            nAgreeMultiplicityOfChangesPeriodUnits = value.PeriodUnitCount;
            sAgreeMultiplicityOfChangesPeriodType = value.PeriodUnitTypeID;
            if (objMultiplicityOfChangesAgreePeriod != null)
            {
              objMultiplicityOfChangesAgreePeriod.PropertyChanged -= new PropertyChangedEventHandler(MultiplicityOfChangesAgreePeriod_PropertyChanged);
            }
            value.PropertyChanged += new PropertyChangedEventHandler(MultiplicityOfChangesAgreePeriod_PropertyChanged);
          }
          objMultiplicityOfChangesAgreePeriod = value;
          NotifyPropertyChanged(() => this.MultiplicityOfChangesAgreePeriod);
        }
      }
    }
    private RTypicalAgreePeriod objMultiplicityOfChangesAgreePeriod;
    #endregion
    #endregion

    #region EffectiveDate
    /// <summary>Дата начала действия продукта</summary>  
    [RSavedProperty("t31dtef", "p_dtDTEF")]
    public DateTime? EffectiveDate
    {
      get
      {
        CheckLoad();
        return dtEffective;
      }//get
      set
      {
        dtEffective = value;
        NotifyPropertyChanged(() => this.EffectiveDate);
      }
    }//EffectiveDate
    private DateTime? dtEffective;
    #endregion EffectiveDate

    #region ExpirationDate
    /// <summary>Дата окончания действия продукта</summary>    
    [RSavedProperty("t31dtex", "p_dtDTEX")]
    public DateTime? ExpirationDate
    {
      get
      {
        CheckLoad();
        return dtExpiration;
      }//get
      set
      {
        dtExpiration = value;
        NotifyPropertyChanged(() => this.ExpirationDate);
      }
    }//ExpirationDate
    private DateTime? dtExpiration;
    #endregion ExpirationDate

    #region ParentTypicalAgree

    /// <summary>
    /// ID базового продукта
    /// </summary>
    [RSavedProperty("t31pagt", "p_nPAGT")]
    protected decimal? ParentTypicalAgreeID
    {
      get
      {
        CheckLoad();
        return nParentTypicalAgreeID;
      }
      set
      {
        nParentTypicalAgreeID = value;
        objParentTypicalAgree = null;
        NotifyPropertyChanged(() => this.ParentTypicalAgree);
      }
    }

    /// <summary>
    /// Ссылка на базовый продукт
    /// </summary>
    public RProductBase ParentTypicalAgree
    {
      get
      {
        if (objParentTypicalAgree == null)
        {
          if (ParentTypicalAgreeID != null)
          {
            // Only positive IDs are fetched, so -1, which IsBase tests for, never yields a parent
            // object.
            if (this.ParentTypicalAgreeID > 0)
            {
              objParentTypicalAgree = RBusinessObjectFactory.Current.GetObject((decimal)this.ParentTypicalAgreeID, typeof(RProductBase)) as RProductBase;
            }
          }
        }
        return objParentTypicalAgree;
      }
      set
      {
        objParentTypicalAgree = value;

        // The parent's own ID is taken, so assigning an unsaved parent stores whatever ID it holds
        // at that moment.
        if (objParentTypicalAgree != null)
          nParentTypicalAgreeID = objParentTypicalAgree.ID;
        else
          nParentTypicalAgreeID = null;

        NotifyPropertyChanged(() => this.ParentTypicalAgree);
      }
    }

    private decimal? nParentTypicalAgreeID;

    private RProductBase objParentTypicalAgree;

    #endregion ParentTypicalAgree

    #region TypicalAgreeCategory
    /// <summary>Категория договора</summary>
    [RSavedProperty("t31bacp", "p_nBACP")]
    public decimal? TypicalAgreeCategoryID
    {
      get
      {
        CheckLoad();
        return nTypicalAgreeCategoryID;
      }
      set
      {
        // Only a real change raises notifications. The four Is* flags are announced because each
        // is computed from this ID. This setter leaves LegalActivityCategory and SpecialConditions
        // untouched, unlike the TypicalAgreeCategory setter.
        if (nTypicalAgreeCategoryID != value)
        {
          nTypicalAgreeCategoryID = value;
          objTypicalAgreeCategory = null;
          NotifyPropertyChanged(() => this.TypicalAgreeCategoryID);
          NotifyPropertyChanged(() => this.TypicalAgreeCategory);
          NotifyPropertyChanged(() => this.IsCredit);
          NotifyPropertyChanged(() => this.IsDeposit);
          NotifyPropertyChanged(() => this.IsEnsuring);
          NotifyPropertyChanged(() => this.IsBankGuarantees);
        }
      }
    }//TypicalAgreeCategoryID
    private decimal? nTypicalAgreeCategoryID;

    /// <summary>Категория типового договора </summary>
    [RValidateProperty]
    public INamedValue TypicalAgreeCategory
    {
      get
      {
        if (objTypicalAgreeCategory == null)
        {
          if (this.TypicalAgreeCategoryID != null)
          {
            // The category is resolved the same way as SpecialConditions, but against the possible
            // values of the "Category" attribute.
            IAttributeValue _attrValue = this["Category"];
            if (_attrValue != null)
            {
              ICollection<INamedValue> obj = _attrValue.PossibleValues;
              List<INamedValue> objenum = obj.Where(entry => Convert.ToInt32(entry.Value) == Convert.ToInt32(this.TypicalAgreeCategoryID)).ToList();
              if (objenum.Count() > 0)
              {
                objTypicalAgreeCategory = objenum[0];
              }
            }
          }
        }
        return objTypicalAgreeCategory;
      }
      set
      {
        if (objTypicalAgreeCategory != value)
        {
          // Null, or an entry without a value, is rejected with ArgumentNullException before
          // anything changes.
          if (value != null && value.Value != null)
          {
            // The same "as decimal?" rule applies: a value boxed as another type stores null.
            nTypicalAgreeCategoryID = value.Value as decimal?;

            // Legal activity and special conditions depend on the category, so both are cleared.
            // For type 180, LegalActivityCategoryID may then be derived anew from the new
            // category.
            this.LegalActivityCategory = null;
            this.SpecialConditions = null;
          }
          else
          {
            throw new ArgumentNullException("Не допустимое значение для свойства TypicalAgreeCategory объекта класса 'Типовой договор'");
          }
          objTypicalAgreeCategory = null;
          NotifyPropertyChanged(() => this.TypicalAgreeCategoryID);
          NotifyPropertyChanged(() => this.TypicalAgreeCategory);
          NotifyPropertyChanged(() => this.IsCredit);
          NotifyPropertyChanged(() => this.IsDeposit);
          NotifyPropertyChanged(() => this.IsEnsuring);
          NotifyPropertyChanged(() => this.IsBankGuarantees);
        }
      }
    }//TypicalAgreeCategory
    private INamedValue objTypicalAgreeCategory;

    /// <summary>
    /// Взаиморасчеты с поставщиком (дилером)
    /// </summary>
    public bool IsSubject
    {
      get
      {
        INamedValue category = TypicalAgreeCategory;
        return false;
      }
    }

    public bool IsDeposit
    {
      get
      {
        // True when the category ID equals any possible value of the "DepositBACPs" attribute. It
        // is evaluated on every read and not cached, and the deposit part getter uses it to decide
        // whether a part exists.
        IAttributeValue _attrValue = this["DepositBACPs"];
        if (_attrValue != null)
        {
          ICollection<INamedValue> obj = _attrValue.PossibleValues;
          // Convert.ToInt32 turns a null category into 0, so a null category matches an entry
          // whose value is 0.
          List<INamedValue> objenum = obj.Where(entry => Convert.ToInt32(entry.Value) == Convert.ToInt32(this.TypicalAgreeCategoryID)).ToList();
          if (objenum != null && objenum.Count() > 0)
          {
            return true;
          }
          return false;
        }
        return false;
      }
    }

    public bool IsEnsuring
    {
      get
      {
        // Same test as IsDeposit, against the "EnsuringBACPs" attribute.
        IAttributeValue _attrValue = this["EnsuringBACPs"];
        if (_attrValue != null)
        {
          ICollection<INamedValue> obj = _attrValue.PossibleValues;
          List<INamedValue> objenum = obj.Where(entry => Convert.ToInt32(entry.Value) == Convert.ToInt32(this.TypicalAgreeCategoryID)).ToList();
          if (objenum != null && objenum.Count() > 0)
          {
            return true;
          }
          return false;
        }
        return false;
      }
    }

    public bool IsBankGuarantees
    {
      get
      {
        // Same test as IsDeposit, against the "BankGuaranteesBACPs" attribute.
        IAttributeValue _attrValue = this["BankGuaranteesBACPs"];
        if (_attrValue != null)
        {
          ICollection<INamedValue> obj = _attrValue.PossibleValues;
          List<INamedValue> objenum = obj.Where(entry => Convert.ToInt32(entry.Value) == Convert.ToInt32(this.TypicalAgreeCategoryID)).ToList();
          if (objenum != null && objenum.Count() > 0)
          {
            return true;
          }
          return false;
        }
        return false;
      }
    }

    public bool IsDepositOnly
    {
      // Compares the category ID with 16 directly, with no attribute lookup.
      get { return (TypicalAgreeCategoryID != null && TypicalAgreeCategoryID == 16); }
    }

    public bool IsCredit
    {
      get
      {
        // Same test as IsDeposit, against the "CreditBACPs" attribute; the credit part getter
        // depends on it.
        IAttributeValue _attrValue = this["CreditBACPs"];
        if (_attrValue != null)
        {
          ICollection<INamedValue> obj = _attrValue.PossibleValues;
          List<INamedValue> objenum = obj.Where(entry => Convert.ToInt32(entry.Value) == Convert.ToInt32(this.TypicalAgreeCategoryID)).ToList();
          if (objenum != null && objenum.Count() > 0)
          {
            return true;
          }
          return false;
        }
        return false;
      }
    }

    public bool IsSafeCell
    {
      // Compares the category ID with 20 directly.
      get { return (TypicalAgreeCategoryID != null && TypicalAgreeCategoryID == 20); }
    }

    public bool IsBase
    {
      // True only when the stored parent ID is exactly -1.
      get { return (ParentTypicalAgreeID != null && ParentTypicalAgreeID == -1); }
    }
    #endregion TypicalAgreeCategory

    #region Group

    /// <summary> Код группы продуктов </summary>
    [DataMember(Name = "BPGI", Order = 25)]
    [RSavedProperty("t31bpgi", "p_nBPGI")]
    public decimal GroupID
    {
      get
      {
        CheckLoad();
        return nGroupID;
      }
      set
      {
        nGroupID = value;
        objGroup = null;
        NotifyPropertyChanged(() => this.GroupID);
        NotifyPropertyChanged(() => this.Group);
      }
    }

    private decimal nGroupID;

    public RProductGroup Group
    {
      get
      {
        // Scans the shared BankProductGroupList for the first group with this ID. No match gives
        // null, which is retried on later reads.
        if (objGroup == null && GroupID > 0)
        {
          var query = RBankProductCollectionPull.BankProductGroupList;

          List<RProductGroup> l = query.Where(entry => entry.ID == GroupID).ToList();
          if (l.Count() > 0)
          {
            objGroup = l[0];
          }
        }
        return objGroup;
      }
      set
      {
        if (value != null)
        {
          nGroupID = value.ID;
        }
        else
        {
          // Null clears the group to ID 0, which the getter treats as no group.
          nGroupID = 0;
        }
        objGroup = null;
        NotifyPropertyChanged(() => this.GroupID);
        NotifyPropertyChanged(() => this.Group);
      }
    }

    RProductGroup objGroup;

    #endregion Group

    #region Flags
    /// <summary>
    /// Флаг
    /// </summary>
    [DataMember(Order = 26)]
    [RSavedProperty("t31flag", "p_sFLAG")]
    private string Flags
    {
      // Each option below lives in one character slot of this string, read with ByteGet and
      // written with ByteSet. The slots are: 1 card linking, 2 collateral type, 3 no auto-fill, 4
      // levelling, 5 sold classifier, 6 close with parent, 7 prolongation, 8 and 9 renewal
      // settings, and 10 nominal account.
      get
      {
        CheckLoad();
        if (sFlags == null)
        {
          // Null becomes an empty string and is stored, so ByteGet and ByteSet are never called on
          // null.
          sFlags = string.Empty;
        }
        return sFlags;
      }
      set
      {
        // Any write may change any slot, so every flag-based property is announced after each
        // write.
        sFlags = value; ;
        NotifyPropertyChanged(() => this.PosibleLinkingCard);
        NotifyPropertyChanged(() => this.TypesOfCollateral);

        NotifyPropertyChanged(() => this.IsNotAutoFillExpirationDate);//Заполнять дату автоматически.
        NotifyPropertyChanged(() => this.IsLevellingExpirationDate);//Привязать к дате окончания действия договоров.

        NotifyPropertyChanged(() => this.SoldTypicalAgreeClassifier);

        NotifyPropertyChanged(() => this.IsCloseWithParent);
        NotifyPropertyChanged(() => this.ProlongationAgreeEffectiveDate);
        NotifyPropertyChanged(() => this.RenewalAgreeSaveOldNumber);
        NotifyPropertyChanged(() => this.RenewalAgreeSaveOldAccount);
        NotifyPropertyChanged(() => this.DateAlignment);
        NotifyPropertyChanged(() => this.IsNominalAccount);
      }
    }

    string sFlags;


    #region PosibleLinkingCard
    /// <summary>
    /// Способ привязки карт к договору
    /// </summary>
    [RValidateProperty]
    public RPosibleLinkingCard PosibleLinkingCard
    {
      get
      {
        // Y, N and M map to the three choices. Any other character, including a blank or an unset
        // slot, reads as None, which VirtCheckValue rejects for type 170.
        switch (Flags.ByteGet(1))
        {
          case "Y":
            return RPosibleLinkingCard.Only;
          case "N":
            return RPosibleLinkingCard.Prohibited;
          case "M":
            return RPosibleLinkingCard.ProductMeta;
          default:
            return RPosibleLinkingCard.None;
        }
      }
      set
      {
        switch (value)
        {
          case RPosibleLinkingCard.Only:
            this.Flags = this.Flags.ByteSet(1, "Y");
            break;
          case RPosibleLinkingCard.ProductMeta:
            this.Flags = this.Flags.ByteSet(1, "M");
            break;
          case RPosibleLinkingCard.Prohibited:
            this.Flags = this.Flags.ByteSet(1, "N");
            // Prohibiting linking marks every group-card link deleted. For an existing product the
            // getter loads that collection, so this write can trigger a load.
            if (GroupCardParamLinkCollection != null)
            {
              foreach (var item in GroupCardParamLinkCollection)
              {
                item.Deleted = true;
              }
            }
            break;
          default:
            // Any value other than the three choices writes a blank, which reads back as None. It
            // also marks every group-card link deleted.
            this.Flags = this.Flags.ByteSet(1, " ");
            if (GroupCardParamLinkCollection != null)
            {
              foreach (var item in GroupCardParamLinkCollection)
              {
                item.Deleted = true;
              }
            }
            break;
        }
        NotifyPropertyChanged(() => this.PosibleLinkingCard);
      }
    }

    #endregion 

    #region TypesOfCollateral
    /// <summary>
    /// Тип обеспечения
    /// </summary>
    [RValidateProperty]
    public IStandardCollectionItem TypesOfCollateral
    {
      get
      {
        decimal _typesOfCollateral;
        string s =Flags.ByteGet(2);
        // The item is resolved only when slot 2 parses as a number and nothing is cached yet. It
        // is then kept, so later flag changes made without this setter do not change the result.
        if (objTypesOfCollateral == null && decimal.TryParse(s, out _typesOfCollateral))
        {
          var coll = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TypesOfCollateral_Ensuring);
          // Only items whose ID is 2 and whose StringID equals the slot character count, and
          // exactly one must match. Zero or several matches give null.
          var res = coll.Where(entry => entry.ID == 2 && entry.StringID == s).ToList();
          if (res.Count() == 1)
          {
            objTypesOfCollateral = res[0];
          }
        }
        return objTypesOfCollateral;
      }
      set
      {
        if (value != null)
        {
          objTypesOfCollateral = value;
          // The item's StringID is written into slot 2 and the item is cached. Null is rejected
          // with ArgumentNullException.
          this.Flags = this.Flags.ByteSet(2, objTypesOfCollateral.StringID);
        }
        else
        {
          throw new ArgumentNullException("Не допустимое значение для свойства OwnerType объекта класса 'Типовой договор'");
        }
        NotifyPropertyChanged(() => this.TypesOfCollateral);
      }
    }
    private IStandardCollectionItem objTypesOfCollateral;

    #endregion

    #region Не заполнять дату автоматически
    public bool IsNotAutoFillExpirationDate
    {
      get
      {
        // "0", an empty slot or whitespace read as false; any other character reads as true.
        string s = Flags.ByteGet(3);
        if (s == "0" || string.IsNullOrEmpty(s) || string.IsNullOrWhiteSpace(s))
        {
          return false;
        }
        else
        {
          return true;
        }
      }
      set
      {
        if (value == false)
        {
          Flags = Flags.ByteSet(3, "0");
        }
        else
        {
          Flags = Flags.ByteSet(3, "1");
        }
        NotifyPropertyChanged(() => IsNotAutoFillExpirationDate);
      }
    }
    #endregion

    #region Привязать к дате окончания действия договоров.
    public bool IsLevellingExpirationDate
    {
      get
      {
        // Same reading rule as slot 3, applied to slot 4.
        string s = Flags.ByteGet(4);
        if (s == "0" || string.IsNullOrEmpty(s) || string.IsNullOrWhiteSpace(s))
        {
          return false;
        }
        else
        {
          return true;
        }
      }
      set
      {
        if (value == false)
        {
          Flags = Flags.ByteSet(4, "0");
        }
        else
        {
          Flags = Flags.ByteSet(4, "1");
        }
        NotifyPropertyChanged(() => IsLevellingExpirationDate);
      }
    }
    #endregion

    #region SoldTypicalAgreeClassifier
    /// <summary>
    /// Вид договоров по продукту(обычный, проданный, выкупной)
    /// </summary>
    [RValidateProperty]
    public RSoldTypicalAgreeClassifier SoldTypicalAgreeClassifier
    {
      get
      {
        // "0", "1" and "2" select the three kinds. Anything else reads as None, which
        // VirtCheckValue rejects.
        string s = Flags.ByteGet(5);
        if (s == "0")
        {
          return RSoldTypicalAgreeClassifier.UsualAgree;
        }
        else if (s == "1")
        {
          return RSoldTypicalAgreeClassifier.SoldAgree;
        }
        else if (s == "2")
        {
          return RSoldTypicalAgreeClassifier.RedeemAgree;
        }
        else
        {
          return RSoldTypicalAgreeClassifier.None;
        }
      }
      set
      {
        if (value == RSoldTypicalAgreeClassifier.UsualAgree)
        {
          Flags = Flags.ByteSet(5, "0");
        }
        else if (value == RSoldTypicalAgreeClassifier.SoldAgree)
        {
          Flags = Flags.ByteSet(5, "1");
        }
        else if (value == RSoldTypicalAgreeClassifier.RedeemAgree)
        {
          Flags = Flags.ByteSet(5, "2");
        }
        else
        {
          // None and any unknown value are stored as a blank.
          Flags = Flags.ByteSet(5, " ");
        }
        NotifyPropertyChanged(() => SoldTypicalAgreeClassifier);
      }
    }

    #endregion

    #region Закрывать вместе с основным договором
    private bool IsCloseWithParent
    {
      get
      {
        // Uses the same rule as slots 3 and 4. This value separates ByMain from NotLimited when
        // ContractTerm is derived for type 170.
        string s = Flags.ByteGet(6);
        if (s == "0" || string.IsNullOrEmpty(s) || string.IsNullOrWhiteSpace(s))
        {
          return false;
        }
        else
        {
          return true;
        }
      }
      set
      {
        string s = Flags.ByteGet(6);
        bool _value;
        if (s == "0" || string.IsNullOrEmpty(s) || string.IsNullOrWhiteSpace(s))
        {
          _value = false;
        }
        else
        {
          _value = true;
        }

        // Writes happen only on a real change. The current value is decoded first, so an unchanged
        // assignment does not reset the term.
        if (_value != value)
        {
          if (value == false)
          {
            Flags = Flags.ByteSet(6, "0");
          }
          else
          {
            Flags = Flags.ByteSet(6, "1");
          }
          ContractTerm = RContractTerms.None;
          NotifyPropertyChanged(() => IsCloseWithParent);
        }
      }
    }
    #endregion

    #region ProlongationAgreeEffectiveDate
    /// <summary>
    /// Заменять при пролонгации дату начала действия договора
    /// </summary>
    [RValidateProperty]
    public RProlongationAgreeEffectiveDate ProlongationAgreeEffectiveDate
    {
      get
      {
        string s = Flags.ByteGet(7);
        // Only "1" reads as Change; a blank, an unset slot and "0" all read as DoNotChange.
        if (s == "1")
        {
          return RProlongationAgreeEffectiveDate.Change;
        }
        else
        {
          return RProlongationAgreeEffectiveDate.DoNotChange;
        }
      }
      set
      {
        if (value == RProlongationAgreeEffectiveDate.Change)
        {
          Flags = Flags.ByteSet(7, "1");
        }
        else
        {
          Flags = Flags.ByteSet(7, "0");
        }
        NotifyPropertyChanged(() => ProlongationAgreeEffectiveDate);
      }
    }

    #endregion

    #region RenewalAgreeSaveOldNumber
    /// <summary>
    /// Сохранять при пролонгации прежний номер договора
    /// </summary>
    [RValidateProperty]
    public RRenewalAgreeSaveOldNumber RenewalAgreeSaveOldNumber
    {
      get
      {
        // "0" and "1" map to No and Yes. Anything else reads as None and is written back as a
        // blank.
        string s = Flags.ByteGet(8);
        if (s == "0")
        {
          return RRenewalAgreeSaveOldNumber.No;
        }
        else if (s == "1")
        {
          return RRenewalAgreeSaveOldNumber.Yes;
        }
        else
        {
          return RRenewalAgreeSaveOldNumber.None;
        }
      }
      set
      {
        if (value == RRenewalAgreeSaveOldNumber.No)
        {
          Flags = Flags.ByteSet(8, "0");
        }
        else if (value == RRenewalAgreeSaveOldNumber.Yes)
        {
          Flags = Flags.ByteSet(8, "1");
        }
        else
        {
          Flags = Flags.ByteSet(8, " ");
        }
        NotifyPropertyChanged("RenewalAgreeSaveOldNumber");
      }
    }
    #endregion

    #region RenewalAgreeSaveOldAccount
    /// <summary>
    /// Сохранять при пролонгации прежний счет учета
    /// </summary>
    [RValidateProperty]
    public RRenewalAgreeSaveOldAccount RenewalAgreeSaveOldAccount
    {
      get
      {
        // Same three-way mapping as RenewalAgreeSaveOldNumber, kept in slot 9.
        string s = Flags.ByteGet(9);
        if (s == "0")
        {
          return RRenewalAgreeSaveOldAccount.No;
        }
        else if (s == "1")
        {
          return RRenewalAgreeSaveOldAccount.Yes;
        }
        else
        {
          return RRenewalAgreeSaveOldAccount.None;
        }
      }
      set
      {
        if (value == RRenewalAgreeSaveOldAccount.No)
        {
          Flags = Flags.ByteSet(9, "0");
        }
        else if (value == RRenewalAgreeSaveOldAccount.Yes)
        {
          Flags = Flags.ByteSet(9, "1");
        }
        else
        {
          Flags = Flags.ByteSet(9, " ");
        }
        NotifyPropertyChanged("RenewalAgreeSaveOldAccount");
      }
    }
    #endregion

    #region DateAlignment

    public bool DateAlignment
    {
      get
      {
        // Only "1" reads as true; a blank or unset slot reads as false.
        string s = Flags.ByteGet(4);
        return (s == "1");
      }
      set
      {
        if (value)
        {
          Flags = Flags.ByteSet(4, "1");
        }
        else
        {
          Flags = Flags.ByteSet(4, "0");
        }
        NotifyPropertyChanged("DateAlignment");
      }
    }
    #endregion

    #region IsNominalAccount

    public bool IsNominalAccount
    {
      get
      {
        // Only "1" reads as true, so an empty slot means no nominal account.
        string s = Flags.ByteGet(10);
        return (s == "1");
      }
      set
      {
        if (value)
        {
          Flags = Flags.ByteSet(10, "1");
        }
        else
        {
          Flags = Flags.ByteSet(10, "0");
        }

        // Turning the option off marks every already-created document type deleted. The field is
        // used rather than the getter, so an unread collection is not loaded just to be cleared.
        if (objProductNominalAccountDocumentTypeCollection != null && value == false)
        {
          foreach (RProductNominalAccountDocumentType obj in objProductNominalAccountDocumentTypeCollection)
          {
            obj.Deleted = true;
          }
        }

        NotifyPropertyChanged(() => IsNominalAccount);
      }
    }
    #endregion

    #endregion Flags

    #region SubordinatedProductLinks

    #region SubordinatedProductLinks

    /// <summary> </summary>
    public RProductLinkCollection SubordinatedProductLinks
    {
      get
      {
        if (objSubordinatedProductLinks == null)
        {
          objSubordinatedProductLinks = new RProductLinkCollection(this);
          // The collection is loaded only for an existing product with a positive ID; otherwise it
          // starts empty.
          if (!this.New && this.ID > 0)
          {
            objSubordinatedProductLinks.Load();
          }
        }
        return objSubordinatedProductLinks;
      }
      set
      {
        objSubordinatedProductLinks = value;
        NotifyPropertyChanged(() => this.SubordinatedProductLinks);
      }
    }

    RProductLinkCollection objSubordinatedProductLinks;
    #endregion SubordinatedProductLinks

    #endregion SubordinatedProductLinks

    #region ExistsOpenAgrees


    public bool ExistsOpenAgrees
    {
      get
      {
        // The count is queried once and cached for the life of the object. A new product, or one
        // without an ID, gets false without a query, and later saves do not reset the cached
        // answer.
        if (bExistsOpenAgrees == null)
        {
          if (this.ID > 0 && !this.New)
          {
            CountOpenContractsAdapter objAdapter = new CountOpenContractsAdapter(this.ID);
            objAdapter.Execute();
            if (objAdapter.Count > 0)
            {
              bExistsOpenAgrees = true;
            }
            else
            {
              bExistsOpenAgrees = false;
            }
          }
          else
          {
            bExistsOpenAgrees = false;
          }
        }
        return bExistsOpenAgrees.Value;
      }
    }

    bool? bExistsOpenAgrees;
    #endregion ExistsOpenAgrees

    #region AccountCollection

    #region AccountCollection

    /// <summary> </summary>
    public RProductAccountCollection AccountCollection
    {
      get
      {
        if (objAccountCollection == null)
        {
          objAccountCollection = new RProductAccountCollection(this);
          if (!this.New && this.ID > 0)
          {
            objAccountCollection.Load(); 
          }
        }
        return objAccountCollection;
      }
      set
      {
        objAccountCollection = value;
        NotifyPropertyChanged(() => this.AccountCollection);
      }
    }

    RProductAccountCollection objAccountCollection;
    #endregion AccountCollection

    #endregion AccountCollection

    #region ProductReportsCollection

    #region ProductReportsCollection

    /// <summary> </summary>
    public RProductReportsCollection ProductReportsCollection
    {
      get
      {
        if (objProductReportsCollection == null)
        {
          objProductReportsCollection = new RProductReportsCollection(this);
          if (!this.New && this.ID > 0)
          {
            objProductReportsCollection.Load();
          }
        }
        return objProductReportsCollection;
      }
      private set
      {
        objProductReportsCollection = value;
        NotifyPropertyChanged(() => this.ProductReportsCollection);
      }
    }

    RProductReportsCollection objProductReportsCollection;
    #endregion ProductReportsCollection

    #endregion ProductReportsCollection

    #region AllowedOperationsCollection

    #region AllowedOperationsCollection

    /// <summary> </summary>
    public RAllowedOperationsCollection AllowedOperationsCollection
    {
      get
      {
        if (objAllowedOperationsCollection == null)
        {
          objAllowedOperationsCollection = new RAllowedOperationsCollection(this);
          // Unlike the other collection getters, this one calls Load even for a new product. The
          // new-product constructor can fill this field itself, and then its prepared list is
          // returned without a load.
          objAllowedOperationsCollection.Load();
        }
        return objAllowedOperationsCollection;
      }
      set
      {
        objAllowedOperationsCollection = value;
        NotifyPropertyChanged(() => this.AllowedOperationsCollection);
      }      
    }

    RAllowedOperationsCollection objAllowedOperationsCollection;
    #endregion AllowedOperationsCollection

    #endregion AllowedOperationsCollection

    #region GroupCardParamLinkCollection

    #region GroupCardParamLinkCollection

    /// <summary> </summary>
    public RGroupCardParamLinkCollection GroupCardParamLinkCollection
    {
      get
      {
        if (objGroupCardParamLinkCollection == null)
        {
          objGroupCardParamLinkCollection = new RGroupCardParamLinkCollection(this);
          if (!this.New && this.ID > 0)
          {
            objGroupCardParamLinkCollection.Load();
          }
        }
        return objGroupCardParamLinkCollection;
      }
      set
      {
        objGroupCardParamLinkCollection = value;
        NotifyPropertyChanged(() => this.GroupCardParamLinkCollection);
      }
    }

    RGroupCardParamLinkCollection objGroupCardParamLinkCollection;
    #endregion GroupCardParamLinkCollection

    #endregion GroupCardParamLinkCollection

    #region IdProductForBaseProductCollection

    RIdProductForBaseProductCollection _IdProductForBaseProductCollection;

    public RIdProductForBaseProductCollection IdProductForBaseProductCollection
    {
      get
      {
        if (_IdProductForBaseProductCollection == null)
        {
          // For a product loaded from XML, each derivative GUID is turned into a stored ID through
          // GUIDToIDAdapter. Only GUIDs that resolve to a positive ID are kept, together with the
          // adapter's MBST value.
          if (IsXMLLoad)
          {
            _IdProductForBaseProductCollection = new RIdProductForBaseProductCollection();
            foreach (var DerivativeGUIDCollectionEl in DerivativeGUIDCollection)
            {
              GUIDToIDAdapter objGpIdAdapter = new GUIDToIDAdapter(DerivativeGUIDCollectionEl.GUID);
              objGpIdAdapter.Execute();
              if(objGpIdAdapter.AGRC > 0)
              {
                  IDForBaseProduct tmpIdForBaseProductClass = new IDForBaseProduct();
                  tmpIdForBaseProductClass.ID = objGpIdAdapter.AGRC;
                  tmpIdForBaseProductClass.MBST = objGpIdAdapter.MBST;
                  _IdProductForBaseProductCollection.Add(tmpIdForBaseProductClass);
              }
            }
          }
          else 
          {
            if (this.ID > 0)
            {
              // The cast of TypicalAgreeCategoryID throws InvalidOperationException when the
              // category is null.
              _IdProductForBaseProductCollection = new RIdProductForBaseProductCollection(this.ID, (decimal)this.TypicalAgreeCategoryID);
            }
            else
            {
              _IdProductForBaseProductCollection = new RIdProductForBaseProductCollection();
            }
          }
          // Load runs on every newly built collection, whichever of the three paths built it.
          _IdProductForBaseProductCollection.Load();
        }
        return _IdProductForBaseProductCollection; 
      }
      set
      {
        _IdProductForBaseProductCollection = value;
        NotifyPropertyChanged(() => this.IdProductForBaseProductCollection);
      }
    }

    #endregion

    #region DerivativeGUIDCollection
    RDerivativeGUIDCollection _DerivativeGUIDCollection;


    [DataMember(Order = 30)]
    [IsCollectionProperty()]
    public RDerivativeGUIDCollection DerivativeGUIDCollection
    {
      get
      {
        if (_DerivativeGUIDCollection == null)
        {
          // Storage is read only for a saved product that did not come from XML; otherwise an
          // empty collection is built and loaded. The category cast throws
          // InvalidOperationException when the category is null.
          if (this.ID > 0 && !IsXMLLoad)
          {
            _DerivativeGUIDCollection = new RDerivativeGUIDCollection(this.ID, (decimal)this.TypicalAgreeCategoryID);
          }
          else
          {
            _DerivativeGUIDCollection = new RDerivativeGUIDCollection();
          }
          _DerivativeGUIDCollection.Load();
        }
        return _DerivativeGUIDCollection; 
      }
      //get
      set
      {
        _DerivativeGUIDCollection = value;
      }
    }

    #endregion

    #region DerivativeCollection
    private ObservableCollection<Object> _DerivativeCollection;
    public ObservableCollection<Object> DerivativeCollection
    {
      get
      {
        // Created empty on first read; this class never loads it.
        if (_DerivativeCollection == null)
        {
          _DerivativeCollection = new ObservableCollection<object>();
        }
        return _DerivativeCollection;
      }
      //get
      set
      {
        _DerivativeCollection = value;
      }
    }
    #endregion
    

    #region Варианты потока внесения платежей

    public Object DCollectionRef;

    #endregion

    bool IsChangeIsAgreeRestriction;

    #region IsPeriodOrderRepaymentPrecent
    protected bool? _IsPeriodOrderRepaymentPrecent;
    public virtual bool? IsPeriodOrderRepaymentPrecent
    {
      get { return false; }
      set { _IsPeriodOrderRepaymentPrecent = value; }
    }
    #endregion

    #region CreateProductFromXML

    public bool IsCreateCopyProduct=false;

    #endregion

    #region IsXMLLoad
    /// <summary>
    /// флаг True - если продукт загружается из XML, False - продукт из базы
    /// </summary>
    public bool IsXMLLoad = false;
    #endregion

    #region RedemptionValuesStepsCollection

     
    #region PagtIdOldBeforeSaveLoaderForXML
    /// <summary> </summary>
    decimal _PagtIdOldBeforeSaveLoaderForXML;
    public decimal PagtIdOldBeforeSaveLoaderForXML
    {
      get { return _PagtIdOldBeforeSaveLoaderForXML; }
      set
      {
        _PagtIdOldBeforeSaveLoaderForXML = value;
        this.NotifyPropertyChanged(() => PagtIdOldBeforeSaveLoaderForXML);
      }
    }
    #endregion

    #region TPIDIdOldBeforeSaveLoaderForXML
    /// <summary> </summary>
    decimal _TPIDIdOldBeforeSaveLoaderForXML;
    public decimal TPIDIdOldBeforeSaveLoaderForXML
    {
      get { return _TPIDIdOldBeforeSaveLoaderForXML; }
      set
      {
        _TPIDIdOldBeforeSaveLoaderForXML = value;
        this.NotifyPropertyChanged(() => TPIDIdOldBeforeSaveLoaderForXML);
      }
    }
    #endregion


    #endregion RedemptionValuesStepsCollection

    #region SubProductTrancheCollection

    /// <summary> </summary>
    protected RSubProductCollection m_SubProductTrancheCollection;
    [DataMember(Order = 34)]
    [IsCollectionProperty()]
    public RSubProductCollection SubProductTrancheCollection
    {
      get
      {
        if (m_SubProductTrancheCollection == null)
        {
          // Built from the constant 15 and this product's owner type, currency and ID, then loaded
          // at once. Reading OwnerTypeID and CurrencyID here also triggers CheckLoad.
          m_SubProductTrancheCollection = new RSubProductCollection(15, OwnerTypeID, CurrencyID, ID);
          m_SubProductTrancheCollection.Load();
        }
        return m_SubProductTrancheCollection;
      }
      set
      {
        m_SubProductTrancheCollection = value;
        RaisePropertyChanged(() => this.SubProductTrancheCollection);
      }
    }



    #endregion SubProductTrancheCollection


    #region ID

    /// <summary>
    /// Serialization wrapper that exposes the inherited ID under the data member name "ID". Name
    /// and application state below follow the same pattern.
    /// </summary>
    [DataMember(Name = "ID", Order = 0)]
    public decimal IDSer { get { return ID; } set { ID = value; } }
    #endregion


    #region Name

    [DataMember(Name = "Name", Order = 1)]
    public string NameSer { get { return this.Name; } set { Name = value; } }
    #endregion

    #region Состояние продукта

    /// <summary>
    /// Exposes ApplicationStateID as "BankProductState" for serialization.
    /// </summary>
    [DataMember(Name = "BankProductState", Order = 2)]
    public int ApplicationStateIDSer { get { return this.ApplicationStateID; } set { this.ApplicationStateID = value; } }
    #endregion

    #region GUID

    #region GUID
    /// <summary>
    /// Declared as a 36-character input-output parameter, so the save procedure can return the
    /// GUID. Callers cannot set it.
    /// </summary>
    [RSavedProperty("t31guid", "p_sGUID", SavedOraType = DbParameterType.VarChar, SavedSize = 36, SavedDirection = ParameterDirection.InputOutput)]
    public string GUID
    {
      get
      {
        CheckLoad();
        return sGUID;
      }
      private set
      {
        sGUID = value;
        NotifyPropertyChanged(() => GUID);
      }
    }
    string sGUID;
    #endregion GUID


    #region ArchiveID

    #region ArchiveID

    /// <summary>
    /// Код архива, с которым связан продукт
    /// </summary>
    [RSavedProperty("t31_arh", "p_nARH")]
    private decimal ArchiveID
    {
      get
      {
        CheckLoad();
        return nARH;
      }
      set
      {
        // The setter raises no change notification.
        nARH = value;
      }
    }
    //ArchiveID
    decimal nARH;
    #endregion ArchiveID

    #endregion ArchiveID

    #region CreateProductDate

    #region CreateProductDate
    /// <summary>
    /// Дата создания продукта
    /// </summary>
    [RSavedProperty("t31dtcr", "p_dtDTCR")]
    public DateTime? CreateProductDate
    {
      get
      {
        CheckLoad();
        return dtCreateProductDate;
      }
      private set
      {
        dtCreateProductDate = value;
        NotifyPropertyChanged(() => CreateProductDate);
      }
    }
    DateTime? dtCreateProductDate;
    #endregion

    #endregion

    #region EditProductDate

    #region EditProductDate
    /// <summary>
    /// Дата редактирования продукта
    /// </summary>
    [RSavedProperty("t31dted", "p_dtDTED")]
    public DateTime? EditProductDate
    {
      get
      {
        CheckLoad();
        return dtEditProductDate;
      }
      private set
      {
        dtEditProductDate = value;
        NotifyPropertyChanged(() => EditProductDate);
      }
    }
    DateTime? dtEditProductDate;
    #endregion

    #endregion

    #region AuthorIDProduct

    #region AuthorIDProduct
    /// <summary>
    /// ID автора изменения продукта
    /// </summary>
    [RSavedProperty("t31auth", "p_nAUTH")]
    public decimal? AuthorProduct
    {
      get
      {
        CheckLoad();
        return nAuthorIDProduct;
      }
      private set
      {
        nAuthorIDProduct = value;
        NotifyPropertyChanged(() => AuthorProduct);
      }
    }
    decimal? nAuthorIDProduct;
    #endregion

    #endregion

    #endregion GUID

    /// <summary>XML продукта, из которого он восстанавливается</summary>
    private StringWriter objProductXML;

    #region .ctor

    public RProductBase()
    {
      
    }


    /// <summary>
    /// TypeID is set before any other step, so when a nonzero type is passed, assigning the default
    /// owner below never changes it.
    /// </summary>
    public RProductBase(bool p_bNew, long p_nTypeID)
      : base(p_bNew)
    {
      TypeID = p_nTypeID;
      if (p_bNew)
      {
        // For a new product, the owner defaults to the "AgreeOwnerTypeID" attribute, used only
        // when its value is boxed as a decimal.
        IAttributeValue _prop = this["AgreeOwnerTypeID"];
        if (_prop != null)
        {
          decimal? ownerTypeID = _prop.Value as decimal?;
          if (ownerTypeID != null)
          {
            this.OwnerTypeID = (long)ownerTypeID;
          }
        }

        // Default operations come from the possible values of "OperationsDefaultForNewProduct".
        // Each becomes a new allowed operation permitted for new, active, closed and renewing
        // agreements.
        _prop = this["OperationsDefaultForNewProduct"];
        if (_prop != null)
        {
          INamedValueCollection operations = _prop.PossibleValues;
          if (operations != null)
          {
            // The field is filled directly, so the AllowedOperationsCollection getter later
            // returns this list instead of loading one.
            objAllowedOperationsCollection = new RAllowedOperationsCollection(this);
            foreach (var item in operations)
            {
              // A failing item is written to the protocol as an error and skipped, so the
              // remaining defaults are still added.
              try
              {
                RAllowedOperation item_opr = new RAllowedOperation(true);
                // Unboxing with (decimal) throws InvalidCastException when the value is not a
                // boxed decimal; the catch below handles that too.
                item_opr.TypicalOperation = RBusinessObjectFactory.Current.GetObject<ITypicalOperation>((decimal)item.Value);
                item_opr.Product = this;
                item_opr.IsAllowForActiveAgree = true;
                item_opr.IsAllowForClosedAgree = true;
                item_opr.IsAllowForNewAgree = true;
                item_opr.IsAllowForReNewingAgree = true;

                objAllowedOperationsCollection.Add(item_opr);
              }
              catch (Exception ex)
              {
                QUARATOR.Common.REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, ex.ToString());
              }
            }
          }
        }
      } //New
    }

    /// <summary>Конструктор класса. Параметр <i>p_nID</i> задает идентификатор существующего договора</summary>
    /// <param name="p_nID">Идентификатор договора</param>    
    public RProductBase(decimal p_nID, long p_nTypeID)
      : base(p_nID, p_nTypeID, string.Empty)
    {
    }//RProductBase

    /// <summary>Конструктор класса. Параметр <i>pID</i> задает идентификатор существующего продукта</summary>
    public RProductBase(decimal pID) : base(pID)
    { 
    }

    public RProductBase(decimal ID, string xmlOptionsString)
      : base(ID)
    {
      // Stored in the field directly, so no change notification is raised.
      _XmlOptionString = xmlOptionsString;
    }

    /// <summary>
    /// Uses the base parameterless constructor and then sets the type and new state. Unlike the
    /// (bool, long) constructor, it reads no default attributes.
    /// </summary>
    public RProductBase(long typeId, bool _new)
    {
      TypeID = typeId;
      New = _new;
    }
    #endregion .ctor

    #region Методы


    /// <summary> Полная загрузка продукта и связанных с ним коллекций и частей. </summary>
    protected override void VirtFullLoad()
    {
      // The base part is loaded first. Then the collections, and any parts whose category allows
      // them, are loaded fully; reading the part properties can create those parts.
      base.VirtFullLoad();

      //нужно загрузить коллекции счетов
      ProductReportsCollection.FullLoad();
      AccountCollection.FullLoad();
      SubordinatedProductLinks.FullLoad();

      if (CreditProductPart != null)
      {
        CreditProductPart.FullLoad();
      }

      if (DepositProductPart != null)
      {
        DepositProductPart.FullLoad();
      }

      if (EnsuringProductPart != null)
      {
        EnsuringProductPart.FullLoad();
      }

      if (BankGuaranteesProductPart != null)
      {
        BankGuaranteesProductPart.FullLoad();
      }

      ProductNominalAccountDocumentTypeCollection.Load();
      AllowedOperationsCollection.FullLoad();

      GroupCardParamLinkCollection.FullLoad();
    }//VirtFullLoad


    /// <summary>Создает экземпляр класса <see cref="RProductBase"/></summary>
    public static RProductBase MakeNewProduct(long p_nTypeID)
    {
      // Builds a new product and sets the resident currency. The Currency setter records the
      // previously cached currency, which is null here, as the old one.
      RProductBase objTypicalAgree = new RProductBase(true, p_nTypeID);
      objTypicalAgree.Currency = RCurrency.ResidentCurrency;
      return objTypicalAgree;
    }//MakeNewProduct

    /// <summary>Этот метод вызывается при физическом удалении объекта из базы данных</summary>
    /// <remarks>Этот метод следует переопределить в классах, производных от <see cref="QUARATOR.Business.Core.RInternalComplexBusinessObject" /> </remarks>    
    /// <param name="pConnection">Провайдер для сохранения, в рамках которого выполняется операция сохранения</param>
    protected override void VirtDelete(IRSaveProvider pConnection)
    {
    }//VirtDelete

    /// <summary>Этот метод вызывается при сохранении объекта.
    /// Он вызывается перед сохранением основных полей объекта базы данных</summary>
    /// <remarks>Этот метод следует переопределить в классах, производных от <see cref="QUARATOR.Business.Core.RInternalComplexBusinessObject" /></remarks>       
    /// <param name="pConnection">Провайдер для сохранения, в рамках которого выполняется операция</param>
    protected override void VirtSave(IRSaveProvider pConnection)
    {
      // Only VirtLoadFromXML sets objProductXML. Once it exists, every save restores the product
      // from that XML instead of saving fields and children.
      if (objProductXML == null)
      {
        // The product's own fields are saved first, then the children, all on the same save
        // provider.
        base.VirtSave(pConnection);

        // Collections are saved only when changed, but each created part is saved every time, and
        // its own save decides what to write.
        if (objSubordinatedProductLinks != null && objSubordinatedProductLinks.Changed)
        {
          objSubordinatedProductLinks.Save(pConnection);
        }

        if (objProductReportsCollection != null && objProductReportsCollection.Changed)
        {
          objProductReportsCollection.Save(pConnection);
        }

        if (objAccountCollection != null && objAccountCollection.Changed)
        {
          objAccountCollection.Save(pConnection);
        }

        if (objCreditProductPart != null)
        {
          objCreditProductPart.Save(pConnection);
        }

        if (objDepositProductPart != null)
        {
          objDepositProductPart.Save(pConnection);
        }

        if (objEnsuringProductPart != null)
        {
          objEnsuringProductPart.Save(pConnection);
        }

        if (objBankGuaranteesProductPart != null)
        {
          objBankGuaranteesProductPart.Save(pConnection);
        }

        if (objProductNominalAccountDocumentTypeCollection != null)
        {
          // When the nominal-account option is on, at least one document type not marked deleted
          // is required; otherwise RGeneralException stops the save before the collection is
          // written. The check applies only when the collection has been created.
          if (IsNominalAccount)
          {
            List<RProductNominalAccountDocumentType> objIdentificationFeaturesCollection = objProductNominalAccountDocumentTypeCollection.Where(entry => entry.Deleted == false).ToList<RProductNominalAccountDocumentType>();
            if (objIdentificationFeaturesCollection.Count == 0)
            {
              throw new RGeneralException("TEXT", "Для продукта номинального счета не выбран ни один документ бенефициара");
            }
          }
          objProductNominalAccountDocumentTypeCollection.Save(pConnection);
        }

        if (objAllowedOperationsCollection != null)
        {
          objAllowedOperationsCollection.Save(pConnection);
        }

        if (objGroupCardParamLinkCollection != null)
        {
          objGroupCardParamLinkCollection.Save(pConnection);
        }
      }
      else
      {
        #region Сохранение продукта из XML

        SaveProductFromXML(pConnection);
        #endregion Сохранение продукта из XML

      }
    }


    /// <summary> Переводит сумму из валюты старого договора в валюту нового договора </summary>
    public double? EncodeAmountIntoNewCurrency(double? p_nAmount)
    {
      // With no recorded old currency or a null amount, the amount is returned as given.
      if (OldCurrency != null && p_nAmount != null)
      {
        // The difference between the old and new currencies' CRRM values sets how many times the
        // amount is divided by 10 (positive difference) or multiplied by 10 (negative difference).
        // Example: old 2, new 0 and amount 12345 give 123.45, which is rounded to 123.
        decimal delta = (decimal)((decimal)OldCurrency.CRRM - (decimal)Currency.CRRM);
        double res = (double)p_nAmount.Value;
        if (delta > 0)
        {
          for (int i = 0; i < delta; i++)
          {
            res = res / 10;
          }
        }
        else
        {
          for (int i = 0; i < Math.Abs(delta); i++)
          {
            res = res * 10;
          }
        }
        // Math.Round without arguments rounds halves to the nearest even number, so 122.5 becomes
        // 122.
        return Math.Round((double)res);
      }
      return p_nAmount;
    }

    protected virtual void Validation(RErrorCollection ErrColl)
    {
      ;
    }
    #endregion Методы

    #region NeedToSave
    /// <summary>Истина, если данные объекта изменились и его необходимо сохранить </summary>
    public override bool NeedToSave
    {
      get
      {
        // Checks the product's own fields first, then each created child: collections report
        // Changed and parts report NeedToSave. Fields are used rather than getters, so the check
        // loads nothing.
        if (base.NeedToSave)
        {
          return true;
        }
        if (objSubordinatedProductLinks != null && objSubordinatedProductLinks.Changed)
        {
          return true;
        }

        if (objProductReportsCollection != null && objProductReportsCollection.Changed)
        {
          return true;
        }

        if (objAccountCollection != null && objAccountCollection.Changed)
        {
          return true;
        }

        if (objCreditProductPart != null && objCreditProductPart.NeedToSave)
        {
          return true;
        }

        if (objDepositProductPart != null && objDepositProductPart.NeedToSave)
        {
          return true;
        }

        if (objEnsuringProductPart != null && objEnsuringProductPart.NeedToSave)
        {
          return true;
        }

        if (objBankGuaranteesProductPart != null && objBankGuaranteesProductPart.NeedToSave)
        {
          return true;
        }

        if (objProductNominalAccountDocumentTypeCollection != null && objProductNominalAccountDocumentTypeCollection.Changed)
        {
          return true;
        }

        if (objAllowedOperationsCollection != null && objAllowedOperationsCollection.Changed)
        {
          return true;
        }

        if (objGroupCardParamLinkCollection != null && objGroupCardParamLinkCollection.Changed)
        {
          return true;
        }
        return false;
      }//get
    }//NeedToSave
    #endregion NeedToSave


    #region UNITTEST
    /// <summary>Формирует список конфликтов для объекта</summary>
    /// <returns>Список конфликтов, если объект не конфликтует, то в списке 0 элементов</returns>
    public override List<ConflictStruct> GetConflicts()
    {
      // Always returns an empty list, so the product reports no conflicts.
      return new List<ConflictStruct>();
    }//GetConflicts
    #endregion UNITTEST

    #region LoadFromXML
    protected override void VirtLoadFromXML(XmlNode node)
    {
      // The node is copied into objProductXML as indented text. The field stays set afterwards,
      // which switches VirtSave to the XML path.
      objProductXML = new StringWriter();

      using (XmlTextWriter xtw = new XmlTextWriter(objProductXML))
      {
        xtw.Formatting = System.Xml.Formatting.Indented;
        xtw.Indentation = 2;
        node.WriteTo(xtw);
      }
      //отменяем изменения сделанные в базе данных
      IRSaveProvider objProvider = REnvironment.Current.SaveProviderPool.GetProvider();
      try
      {
        // The pooled provider is locked for the whole restore and load, so other code that locks
        // the same provider waits until the writes are rolled back.
        lock (objProvider)
        {
          bool bReleaseTran; // признак того, что мы должны отменить транзакцию
          bReleaseTran = false;
          // если запустили сами транзакцию, то делаем безусловный откат, иначе откатываемся к точке сохранения
          if (objProvider.IsTransactionActive == true)
          {
            // Inside an existing transaction, only a savepoint is taken, so rolling back undoes
            // this restore without ending the caller's transaction. Otherwise a transaction is
            // started here and later rolled back in full.
            objProvider.Savepoint("svpBankProductLoadFromXML");
          }
          else
          {
            objProvider.BeginTransaction();

            bReleaseTran = true;
          }
          try
          {
            // The product is first written to storage from the XML, and base.FullLoad then runs
            // before those writes are undone.
            SaveProductFromXML(objProvider);
            base.FullLoad();
          }
          finally
          {
            // The finally block rolls back whether or not the restore succeeded, so the writes
            // made here are undone.
            if (bReleaseTran)
            {
              objProvider.Rollback();
            }
            else
            {
              objProvider.RollbackToSavepoint("svpBankProductLoadFromXML");
            }
          }
        }
      }
      finally
      {
        // The provider is disposed even when the restore throws.
        objProvider.Dispose();
      }

    }
    #endregion LoadFromXML

    #region SaveProductFromXML

    private void SaveProductFromXML(IRSaveProvider p_objProvider)
    {
      // The restore service receives the captured XML text and runs on the given provider. Its
      // protocol text is then written as an information message.
      RRestoreProductFromXMLService objRestoreService = new RRestoreProductFromXMLService(objProductXML.ToString());
      objRestoreService.Execute(p_objProvider);

      REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information, objRestoreService.Protocol);

      // The product takes the ID the restore produced. After VirtLoadFromXML rolls back, this ID
      // is kept even though the rows are undone.
      this.ID = objRestoreService.ProductID.Value;
    }

    #endregion SaveProductFromXML

    #region VirtGetXml
    /// <summary>
    /// Получает xml продукта
    /// </summary>
    /// <returns></returns>
    protected override XmlDocument VirtGetXml()
    {
      // The service is given only the stored ID, so the XML is built from that ID rather than from
      // this object's in-memory fields.
      RSerializeProductToXMLService objService = new RSerializeProductToXMLService(this.ID);
      objService.Execute();
      return objService.ProductXML;
    }
    #endregion VirtGetXml

    #region Обработчики событий свойств, содержащих другие объекты.

    private void MultiplicityOfChangesAgreePeriod_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Copies the edited count or unit of the watched period back into the saved fields; other
      // property names only cause the notification.
      if (e.PropertyName == "PeriodUnitCount")
      {//Изменили количество месяцев
        nAgreeMultiplicityOfChangesPeriodUnits = MultiplicityOfChangesAgreePeriod.PeriodUnitCount;
      }
      else if (e.PropertyName == "PeriodUnitTypeID")
      {//Изменили тип месяца
        sAgreeMultiplicityOfChangesPeriodType = MultiplicityOfChangesAgreePeriod.PeriodUnitTypeID;
      }
      NotifyPropertyChanged(() => this.MultiplicityOfChangesAgreePeriod);
    }

    /// <summary>Обработчик изменения свойств типового срока договора</summary> 
    private void MaximalPeriodOfAgree_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // An edit to the maximum period updates its count or the unit it shares with the minimum
      // period.
      if (e.PropertyName == "PeriodUnitCount")
      {//Изменили количество дней
        nAgreeDurationUnitMax = MaximalPeriodOfAgree.PeriodUnitCount;
      }
      else if (e.PropertyName == "PeriodUnitTypeID")
      {//Изменили тип дней
        sAgreeDurationUnitType = MaximalPeriodOfAgree.PeriodUnitTypeID;
      }
      NotifyPropertyChanged(() => this.MaximalPeriodOfAgree);
    }//MaximalPeriodOfAgree_PropertyChanged

    /// <summary>Обработчик изменения свойств типового срока договора</summary> 
    private void MinimalPeriodOfAgree_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Same as the maximum handler, but for the minimum count and the shared unit.
      if (e.PropertyName == "PeriodUnitCount")
      {//Изменили количество дней
        nAgreeDurationUnitMin = MinimalPeriodOfAgree.PeriodUnitCount;
      }
      else if (e.PropertyName == "PeriodUnitTypeID")
      {//Изменили тип дней
        sAgreeDurationUnitType = MinimalPeriodOfAgree.PeriodUnitTypeID;
      }
      NotifyPropertyChanged(() => this.MinimalPeriodOfAgree);
    }//MinimalPeriodOfAgree_PropertyChanged

    #endregion

    #region Copy
    /// <summary>
    /// Copies the product settings onto another RProductBase through its property setters; the
    /// product's ID, GUID, MetaDataID, collections and parts are not copied. Each period is given
    /// to the target as the result of Clone, not as the same object. The owner is set first, so a
    /// target without a type receives one from it. Flags is copied last, replacing every option
    /// slot at once. A target that is not an RProductBase causes a NullReferenceException.
    /// </summary>
    public virtual void Copy(object obj)
    {
      (obj as RProductBase).OwnerTypeID = this.OwnerTypeID;
      (obj as RProductBase).ApplicationStateID = this.ApplicationStateID;
      (obj as RProductBase).CurrencyID = this.CurrencyID;
      (obj as RProductBase).MinimalPeriodOfAgree = (this.MinimalPeriodOfAgree.Clone()) as RTypicalAgreePeriod;
      (obj as RProductBase).MaximalPeriodOfAgree = (this.MaximalPeriodOfAgree.Clone()) as RTypicalAgreePeriod;
      (obj as RProductBase).AdditionDaysForPeriod = this.AdditionDaysForPeriod;
      (obj as RProductBase).LegalActivityCategoryID = this.LegalActivityCategoryID;
      (obj as RProductBase).AgreeUnconditionalCloseDate = this.AgreeUnconditionalCloseDate;
      (obj as RProductBase).Comment = this.Comment;
      (obj as RProductBase).AgreeNumberTemplate = this.AgreeNumberTemplate;
      (obj as RProductBase).AgreeNumberMask = this.AgreeNumberMask;
      (obj as RProductBase).TaxBonanzaCategoryID = this.TaxBonanzaCategoryID;
      (obj as RProductBase).MultiplicityOfChangesAgreePeriod = (this.MultiplicityOfChangesAgreePeriod.Clone()) as RTypicalAgreePeriod;
      (obj as RProductBase).EffectiveDate = this.EffectiveDate;
      (obj as RProductBase).ExpirationDate = this.ExpirationDate;
      (obj as RProductBase).ParentTypicalAgreeID = this.ParentTypicalAgreeID;
      (obj as RProductBase).ExpirationDate = this.ExpirationDate;
      (obj as RProductBase).TypicalAgreeCategoryID = this.TypicalAgreeCategoryID;
      (obj as RProductBase).GroupID = this.GroupID;
      (obj as RProductBase).Flags = this.Flags;  
    }//Copy
    #endregion Copy

    #region GetReferencesOnUsedObjects
    /// <summary>Возвращает список ссылок на объекты, которые используются данным объектом </summary>
    /// <remarks><para> Данная функция вызывается для задания отношений между типом данного объекта и типами объектов ссылками, 
    /// на которые содержатся в объекте. Если объекты связываются, то они не могут быть удалены без нарушения ссылочной целостности</para></remarks>
    /// <returns>Список, который предварительно создает данная функция.</returns>
    public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
    {
      // Gathers references from the accounts, the credit part, the reports and the allowed
      // operations. The getters used here create and load those children on demand.
      List<IBDObjectReference> objResult = new List<IBDObjectReference>();      
      if (AccountCollection != null)
      {
        foreach (RProductAccount acc in AccountCollection)
        {
          objResult.AddRange(acc.GetReferencesOnUsedObjects());
        }
      }      
      if (CreditProductPart != null)
      {
        objResult.AddRange(CreditProductPart.GetReferencesOnUsedObjects());
      }
      if (ProductReportsCollection !=null)
      {
        foreach (RProductReports rep in ProductReportsCollection)
        {
          objResult.AddRange(rep.GetReferencesOnUsedObjects());
        }
      }
      if (AllowedOperationsCollection != null)
      {
        foreach (RAllowedOperation op in AllowedOperationsCollection)
        {
          objResult.AddRange(op.GetReferencesOnUsedObjects());
        }
      }

      return objResult;
    }//GetReferencesOnUsedObjects
    #endregion GetReferencesOnUsedObjects

    #region VirtCheckValue
    protected override IErrorCollection VirtCheckValue(string propName, object propValue)
    {
      // The base checks run first and the property-specific errors are appended to them. Property
      // names are compared ignoring case.
      IErrorCollection err = base.VirtCheckValue(propName, propValue);
      if (string.Compare(propName, "PosibleLinkingCard", true) == 0)
      {
        if (TypeID == 170)
        {
          // The cast assumes propValue holds this enum, and any other type throws
          // InvalidCastException. Only type 170 requires a linking choice.
          var posibleLinkingCardValue = (RPosibleLinkingCard)propValue;
          if (posibleLinkingCardValue == RPosibleLinkingCard.None)
          {
            err.Add(new RError("TEXT", "Не выбран способ привязки карт к договору"));
          }        
        }
      }
      else if (string.Compare(propName, "TaxBonanzaCategory", true) == 0)
      {
        if (TypeID == 170)
        {
          // Only type 170 requires a tax category.
          var taxArrears = propValue as RStandardCollectionItem;
          if (taxArrears == null)
          {
            err.Add(new RError("TEXT", "Не выбраны налоговые льготы по продукту"));
          }
        }
      }
      else if (string.Compare(propName, "SoldTypicalAgreeClassifier", true) == 0)
      {
        var typeAgreeModif = (RSoldTypicalAgreeClassifier)propValue;
        if (typeAgreeModif == RSoldTypicalAgreeClassifier.None)
        {
          err.Add(new RError("TEXT", "Не выбран вид договоров по продукту"));
        }
      }
      else if (string.Compare(propName, "AdditionDaysForPeriod", true) == 0)
      {
        // Zero is allowed; only negative day counts are reported.
        var AdditionDaysValue = (decimal)propValue;
        if (AdditionDaysValue < 0)
        {
          err.Add(new RError("TEXT", "Значение должно быть больше либо равно 0"));
        }
      }
      else if (string.Compare(propName, "SpecialConditions", true) == 0)
      {
        // Special conditions are required only when the "TOCC" attribute offers at least one
        // possible value. The check reads the current property, not propValue.
        IAttributeValue _attrValue = this["TOCC"];
        if (_attrValue != null)
        {
          INamedValueCollection obj = _attrValue.PossibleValues;
          if (obj != null && obj.Count() > 0)
          {
            if (SpecialConditions == null)
            {
              err.Add(new RError("TEXT", "Не выбраны особые условия по договору"));
            }
          }
        }
      }
      else if (string.Compare(propName, "Currency", true) == 0)
      {
        // A missing currency is reported whatever the product type.
        var currency = (ICurrency)propValue;
        if (currency == null)
        {
          err.Add(new RError("TEXT", "Не выбрана валюта банковского продукта"));
        }
      }
      else if (string.Compare(propName, "TypesOfCollateral", true) == 0) //Тип обеспечения
      {
        // A missing collateral type is an error only for ensuring categories.
        var ensuring = propValue as RStandardCollectionItem;
        if (ensuring == null && IsEnsuring == true)
        {
          err.Add(new RError("TEXT", "Не выбран вид обеспечения"));
        }
      }
      else if (string.Compare(propName, "TypicalAgreeCategory", true) == 0 )
      {
        var typicalAgreeCategoryValue = propValue as INamedValue;
        if (typicalAgreeCategoryValue == null )
        {
          err.Add(new RError("TEXT", "Не выбрана категория банковского продукта"));
        }
      }
      return err;
    }
    #endregion VirtCheckValue

    /// <summary>
    /// An additional attribute of the product by its short name, as T (null when it has none).
    /// </summary>
    public T GetSpecificAttribute<T>(string shortName) where T : class
    {
      // The "as T" cast returns null both when the attribute is absent and when it is of another
      // type.
      return this[shortName] as T;
    }
  }//RProductBase
}//namespace
