/*
 * Models one bank card as a lazily loaded business object. Its attributed properties are filled by
 * the card load procedure and written by the card save procedure named on the class. Most getters
 * call CheckLoad before returning their backing field, and most setters raise property notices
 * plus a generic "Changed" notice. Related objects (currency, agreement, client, card group,
 * number range, department) are resolved from their code fields on first read and cached, and
 * setting a code usually drops or rebuilds that cache. Create assembles a new card from an
 * agreement and a card group, and VirtSave and NeedToSave persist the card together with its limit
 * activities and contact info.
 */
#pragma warning disable 1591

namespace QUARATOR.Card.Model.Implementation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;
	using QUARATOR.Business.Util;	
    using QUARATOR.Business.Agree;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.Address;
    using QUARATOR.Business.BankOperation;
	
    using QUARATOR.Collection;
	
	using QUARATOR.Common;
	using QUARATOR.Common.Security;
	using QUARATOR.Common.Operation;
	using QUARATOR.Core;
	using QUARATOR.BusinessFactory;
	using QUARATOR.BankTopology.PLSQL.StroredProcedures;
	
	using QUARATOR.Card.Model.Implementation.Oracle;
	using QUARATOR.Card.PLSQL.StroredProcedures;
    using QUARATOR.ExternalSystem;

    /// <summary>
    /// ID is bound with InputOutput direction on save, so the save procedure can return a key into
    /// it. IsNew and IsDeleted, each 0 or 1, travel with every save, and deletion goes through the
    /// same save procedure rather than a separate one.
    /// </summary>
    [RSavedClassProperty("CardID", "CardOBID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "Deleted", "IsDeleted", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
    [RDeleteProcedure("rcard_net.Save_Card", ThisOnly = true)]
    [RSavedClassProperty("", "IsNew", "IsNew", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedProcedure("rcard_net.Save_Card", ThisOnly = true)]
    [RSavedClassProperty("b31scde", "StateCode", "ApplicationStateID")]
    [RLoadProcedure("rcard_net.Load_Card", ThisOnly = true)]
    public class RCardBase : RBusinessObject
        , QUARATOR.Business.Card.ICard
        , QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor
        , IXmlSerialaze
        , IName
		
    {       
        #region Properties
        /// <summary>
        /// Backing field for PAN. VirtSave, validateBeforeSafe and the limit save read this field
        /// directly, bypassing the getter's CheckLoad and null handling.
        /// </summary>
        private string pAN;
        [RSavedProperty("B31P002", "PAN")]
        public string PAN
        {
            get
            {
                // CheckLoad runs before the field is read, as in the other persisted getters, so
                // the value reflects whatever loading the base class performs for a card created
                // from an ID.
                CheckLoad();
                // A null PAN is replaced by an empty string and stored back, so callers of the
                // getter never see null. For example, a new card with no number returns "" rather
                // than null.
                if (pAN == null)
                    pAN = string.Empty;
                return pAN;
            }
            set
            {
                pAN = value;
                NotifyPropertyChanged(() => PAN);
                // VisibleCardNumber is computed from PAN on every read, so it is notified here to
                // keep bound views in step with the new number.
                NotifyPropertyChanged(() => VisibleCardNumber);
                NotifyPropertyChanged("Changed");
            }
        }

        private string sMaskP002;

        public string MaskP002
        {
            get
            {
                CheckLoad();
                // The mask is computed once and cached. Because the test is IsNullOrEmpty, an
                // empty result from the manager is recomputed on every later read instead of being
                // kept.
                if (string.IsNullOrEmpty(sMaskP002))
                {
                    // The mask comes from the shared static card manager rather than from the
                    // database adapter used in toMaskP002_.
                    sMaskP002 = CardManager.MaskCardNumber(PAN);
                }
                if (sMaskP002 == null)
                    sMaskP002 = string.Empty;
                return sMaskP002;
            }
        }

        public string VisibleCardNumber
        {
            get
            {
                CheckLoad() ;
                // VisibleCardNumber is not cached: each read passes the current PAN through the
                // static MakeMask, so it follows any later PAN change.
                return MakeMask(PAN);
            }
        }

        /// <summary>
        /// The flag starts at 0, so a freshly constructed card reads as not supplementary until a
        /// load or a setter changes it.
        /// </summary>
        private decimal? supplmntCardFlag = 0;
        [RSavedProperty("B31SPCF", "SupplmntCardFlag")]
        public decimal? SupplmntCardFlag
        {
            get
            {
                CheckLoad() ;
                return supplmntCardFlag;
            }
            set
            {
                supplmntCardFlag = value;
                NotifyPropertyChanged(() => SupplmntCardFlag);
                NotifyPropertyChanged(() => IsSupplement);
                NotifyPropertyChanged("Changed");
            }
        }
        public bool IsSupplement
        {
            get
            {
                CheckLoad();
                // Only the exact value 1 counts as supplementary. Null, 0 or any other number
                // yields false.
                return SupplmntCardFlag == 1;
            }
            set
            {
                // The setter goes through SupplmntCardFlag, so setting true stores 1, setting
                // false stores 0, and both notifications plus "Changed" fire.
                SupplmntCardFlag = value ? 1 : 0;
            }
        }

        private DateTime? expiryDate;
        [RSavedProperty("B31EXDT", "ExpiryDate")]
        public DateTime? ExpiryDate
        {
            get
            {
                CheckLoad() ;
                return expiryDate;
            }
            set
            {
                expiryDate = value;
                NotifyPropertyChanged(() => ExpiryDate);
                NotifyPropertyChanged("Changed");
            }
        }

        private string exceptionIndicator;
        [RSavedProperty("B31EXIN", "ExceptionIndicator")]
        public string ExceptionIndicator
        {
            get
            {
                CheckLoad() ;
                if (exceptionIndicator == null)
                    exceptionIndicator = string.Empty;
                return exceptionIndicator;
            }
            set
            {
                exceptionIndicator = value;
                NotifyPropertyChanged(() => ExceptionIndicator);
                NotifyPropertyChanged("Changed");
                // Clearing the cached status makes the next CardStatus read look the status up
                // again from the new indicator code.
                objCardStatus = null;
                NotifyPropertyChanged(() => CardStatus);
            }
        }

        private RCardStatusCode objCardStatus;
        public RCardStatusCode CardStatus
        {
            get
            {
                CheckLoad();
                // No lookup happens while the indicator is empty, and the result stays null. If
                // the lookup finds no RCardStatusCode, the cache stays null and the search repeats
                // on the next read.
                if (objCardStatus == null && !string.IsNullOrEmpty(ExceptionIndicator))
                {
                    objCardStatus = RCardStatusCodeCollectionPull.AllStatusCodes.GetByStatusCode(ExceptionIndicator) as RCardStatusCode;
                }
                return objCardStatus;
            }
            set
            {
                objCardStatus = value;
                RaisePropertyChanged(() => CardStatus);
                // The indicator field is written directly, not through its setter, so the status
                // just assigned is not cleared again. A null status leaves an empty indicator.
                // This setter does not raise the generic "Changed" notice.
                exceptionIndicator = objCardStatus != null ? objCardStatus.ExceptionIndicator : string.Empty;
                NotifyPropertyChanged(() => ExceptionIndicator);
            }
        }

        private decimal? supplExistanceFlag;
        [RSavedProperty("B31SPEF", "SupplExistanceFlag")]
        public decimal? SupplExistanceFlag
        {
            get
            {
                CheckLoad() ;
                return supplExistanceFlag;
            }
            set
            {
                supplExistanceFlag = value;
                NotifyPropertyChanged(() => SupplExistanceFlag);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? serviceFlag;
        [RSavedProperty("B31SRVF", "ServiceFlag")]
        internal decimal? ServiceFlag
        {
            get
            {
                CheckLoad();
                return serviceFlag;
            }
            set
            {
                // A null value is ignored, so this property cannot be cleared through the setter.
                // NeedToSave, however, overwrites the field directly from the online parameters.
                if (value != null)
                {
                    serviceFlag = value;
                    NotifyPropertyChanged(() => ServiceFlag);
                    NotifyPropertyChanged("Changed");
                }
            }
        }
        
        private decimal cardCurrencyCode;
        [RSavedProperty("B31CCRC", "CardCurrencyCode")]
        public decimal CardCurrencyCode
        {
            get
            {
                CheckLoad();
                return cardCurrencyCode;
            }
            set
            {
                cardCurrencyCode = value;
                // The currency object is fetched from the factory right away for any code,
                // including 0, replacing whatever Currency held before.
                objCurrency = RBusinessObjectFactory.Current.GetObject<ICurrency>(cardCurrencyCode);
                NotifyPropertyChanged(() => CardCurrencyCode);
                RaisePropertyChanged(() => Currency);
                NotifyPropertyChanged("Changed");
            }
        }

        private ICurrency objCurrency;

        /// <summary> Валюта карты
        public ICurrency Currency
        {
            get 
            {
                // A code of 0 means no currency: the getter then returns null without asking the
                // factory. There is no direct CheckLoad here, but reading CardCurrencyCode
                // performs it.
                if (objCurrency == null && CardCurrencyCode != 0)
                {
                    objCurrency = RBusinessObjectFactory.Current.GetObject<ICurrency>(CardCurrencyCode);
                }
                return objCurrency; 
            }
            set 
            {
                objCurrency = value;
                // The value must not be null, because its ID is read at once. The code field is
                // written directly, so the CardCurrencyCode setter and its "Changed" notice are
                // bypassed.
                cardCurrencyCode = objCurrency.ID;
                NotifyPropertyChanged(() => Currency);
                RaisePropertyChanged(() => CardCurrencyCode);
            }
        }
        
        private decimal? overdraftLimit;
        [RSavedProperty("B31OVDL", "OverdraftLimit")]
        internal decimal? OverdraftLimit
        {
            get
            {
                CheckLoad() ;
                return overdraftLimit;
            }
            set
            {
                overdraftLimit = value;
                NotifyPropertyChanged(() => OverdraftLimit);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal archDate;
        [RSavedProperty("B31_ARH", "ArchDate")]
        public decimal ArchDate
        {
            get
            {
                CheckLoad();
                return archDate;
            }
            set
            {
                archDate = value;
                NotifyPropertyChanged(() => ArchDate);
                NotifyPropertyChanged("Changed");
            }
        }
 
        private decimal? reserveBallance;
        [RSavedProperty("B31RSVB", "ReserveBallance")]
        public decimal? ReserveBallance
        {
            get
            {
                CheckLoad() ;
                return reserveBallance;
            }
            set
            {
                reserveBallance = value;
                NotifyPropertyChanged(() => ReserveBallance);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal kindOfCard;
        [RSavedProperty("B31KNOC", "KindOfCard")]
        public decimal KindOfCard
        {
            get
            {
                CheckLoad() ;
                return kindOfCard;
            }
            set
            {
                kindOfCard = value;
                NotifyPropertyChanged(() => KindOfCard);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? codeOTB;
        [RSavedProperty("B31COTB", "CodeOTB")]
        public decimal? CodeOTB
        {
            get
            {
                CheckLoad() ;
                return codeOTB;
            }
            set
            {
                codeOTB = value;
                NotifyPropertyChanged(() => CodeOTB);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? cardRestrictionCondition;
        [RSavedProperty("B31CRCO", "CardRestrictionCondition")]
        internal decimal? CardRestrictionCondition
        {
            get
            {
                CheckLoad() ;
                return cardRestrictionCondition; 
            }
            set
            {
                if (value != null)
                {
                    cardRestrictionCondition = value;
                    NotifyPropertyChanged(() => CardRestrictionCondition);
                    NotifyPropertyChanged("Changed");
                }
            }
        }

        private decimal issBINRangCode;
        [RSavedProperty("B31IBRC", "IssBINRangCode")]
        public decimal IssBINRangCode
        {
            get
            {
                CheckLoad();
                return issBINRangCode;
            }
            set
            {
                issBINRangCode = value;
                // Setting the range code always builds a fresh RCardRange, replacing any range
                // object previously given to CardDateRange.
                cardDateRange = new RCardRange(issBINRangCode);
                NotifyPropertyChanged(() => IssBINRangCode);
                RaisePropertyChanged(() => CardDateRange);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// The range field is protected and is read directly by validateBeforeSafe and
        /// GetEmbosName, so those paths need the range to be assigned or loaded through this
        /// property first.
        /// </summary>
        protected QUARATOR.Business.Card.ICardRange cardDateRange;
        public QUARATOR.Business.Card.ICardRange CardDateRange
        {
            get
            {
                // The range is created lazily only for a non-zero code. A card whose range code is
                // 0 returns null here.
                if (cardDateRange == null && IssBINRangCode != 0)
                {
                    cardDateRange = new RCardRange(issBINRangCode);
                }
                return cardDateRange;
            }
            set
            {
                cardDateRange = value;
                // The assigned range must not be null, since its ID is copied straight into the
                // code field without the code setter's notices.
                issBINRangCode = cardDateRange.ID;
                RaisePropertyChanged(() => CardDateRange);
                RaisePropertyChanged(() => IssBINRangCode);
            }
        }

        private decimal? searchPAN;
        [RSavedProperty("B31SPAN", "SearchPAN")]
        public decimal? SearchPAN
        {
            get
            {
                CheckLoad() ;
                return searchPAN;
            }
            set
            {
                searchPAN = value;
                NotifyPropertyChanged(() => SearchPAN);
                NotifyPropertyChanged("Changed");
            }
        }
        private DateTime? dateOutPerson;

        [RSavedProperty("B31DOPR", "DateOutPerson")]
        public DateTime? DateOutPerson
        {
            get
            {
                CheckLoad() ;
                return dateOutPerson;
            }
            set
            {
                dateOutPerson = value;
                NotifyPropertyChanged(() => DateOutPerson);
                NotifyPropertyChanged("Changed");
            }
        }

        private DateTime? dateEndPerson;
        [RSavedProperty("B31DEPR", "DateEndPerson")]
        public DateTime? DateEndPerson
        {
            get
            {
                CheckLoad() ;
                return dateEndPerson;
            }
            set
            {
                dateEndPerson = value;
                NotifyPropertyChanged(() => DateEndPerson);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal agreementID;
        [RSavedProperty("B31AGID", "AgreementID")]
        public decimal AgreementID
        {
            get
            {
                CheckLoad();
                // When no ID was stored but an agreement object was attached directly (as Create
                // does), the agreement's ID is taken and cached. For example, agreementID 0 with
                // an agreement of ID 42 reads 42 from then on.
                if (agreementID == 0 && agree != null)
                {
                    agreementID = agree.ID;
                }
                return agreementID;
            }
            set
            {
                agreementID = value;

                // The value -1 is treated as "no agreement": no object is created, and the
                // previously cached agreement object is left untouched.
                if (agreementID != -1)
                {
                    agree = REnvironment.Current.BusinessObjectFactory.CreateObject<IBaseAgree>(agreementID);
                }

                NotifyPropertyChanged(() => AgreementID);
                RaisePropertyChanged(() => Agree);
                NotifyPropertyChanged("Changed");
            }
        }

        private IBaseAgree agree;

        /// <summary> Договор/соглашение, на основании которого выпущена карта
        public IBaseAgree Agree
        {
            get
            {
                // The agreement is built lazily only when the ID is neither 0 nor -1. Reading
                // AgreementID here can itself run CheckLoad first.
                if (agree == null && AgreementID != 0 && AgreementID != -1)
                {
                    agree = REnvironment.Current.BusinessObjectFactory.CreateObject<IBaseAgree>(agreementID);
                }
                return agree;
            }
            private set
            {
                // The private setter needs a non-null agreement, because its ID is copied into
                // agreementID without the public setter's object creation.
                agree = value;
                agreementID = agree.ID;
                RaisePropertyChanged(() => AgreementID);                
            }
        }

        private decimal? pAN_Active;
        [RSavedProperty("B31PACT", "PAN_Active")]
        public decimal? PAN_Active
        {
            get
            {
                CheckLoad() ;
                return pAN_Active;
            }
            set
            {
                pAN_Active = value;
                NotifyPropertyChanged(() => PAN_Active);
                NotifyPropertyChanged(() => IsActive);
                NotifyPropertyChanged("Changed");
            }
        }
        public bool IsActive
        {
            get
            {
                CheckLoad();
                // Active means exactly 1. A null or any other value reads as inactive.
                return PAN_Active == 1;
            }
            set
            {
                // The field is written directly, so this raises IsActive and PAN_Active notices
                // but not the generic "Changed" notice.
                pAN_Active = value ? 1 : 0; 
                RaisePropertyChanged(() => IsActive);
                NotifyPropertyChanged(() => PAN_Active);
            }
        }
        
        private DateTime renewalDate;
        [RSavedProperty("B31RNDT", "RenewalDate")]
        public DateTime RenewalDate
        {
            get
            {
                CheckLoad();
                // For new cards, VirtSave overwrites this field with the operation date from the
                // save provider's script state just before saving.
                return renewalDate;
            }
            set
            {
                renewalDate = value;
                NotifyPropertyChanged(() => RenewalDate);
                NotifyPropertyChanged("Changed");
            }
        }
        
        private DateTime? stardCardDate;
        /// <summary> Дата выпуска карты
        [RSavedProperty("B31STCD", "StardCardDate")]
        public DateTime? StardCardDate
        {
            get
            {
                CheckLoad();
                return stardCardDate;
            }
            set
            {
                // The date is truncated to the first day of its month at midnight. A value on the
                // 17th at 14:30 is stored as the 1st of that month at 00:00, and null stays null.
                stardCardDate = value != null ? new DateTime(value.Value.Year, value.Value.Month, 1) : value;
                NotifyPropertyChanged(() => StardCardDate);
                NotifyPropertyChanged("Changed");
            }
        }

        private string cardholdEmbossName;
        [RSavedProperty("B31CHEN", "CardholdEmbossName")]
        public string CardholdEmbossName
        {
            get
            {
                CheckLoad() ;
                if (cardholdEmbossName == null)
                    cardholdEmbossName = string.Empty;
                return cardholdEmbossName;
            }
            set
            {
                cardholdEmbossName = value;
                NotifyPropertyChanged(() => CardholdEmbossName);
                NotifyPropertyChanged("Changed");
            }
        }
        
        private DateTime? annulmentDate;
        [RSavedProperty("B31ANND", "AnnulmentDate")]
        public DateTime? AnnulmentDate
        {
            get
            {
                CheckLoad() ;
                return annulmentDate;
            }
            set
            {
                annulmentDate = value;
                NotifyPropertyChanged(() => AnnulmentDate);
                NotifyPropertyChanged("Changed");
            }
        }

        private string pINVerifKeyIndex;
        [RSavedProperty("B31PNKI", "PINVerifKeyIndex")]
        public string PINVerifKeyIndex
        {
            get
            {
                CheckLoad() ;
                // Like the other string fields, a null key index is normalised to an empty string
                // and stored back on first read.
                if (pINVerifKeyIndex == null)
                    pINVerifKeyIndex = string.Empty;
                return pINVerifKeyIndex;
            }
            set
            {
                pINVerifKeyIndex = value;
                NotifyPropertyChanged(() => PINVerifKeyIndex);
                NotifyPropertyChanged("Changed");
            }
        }

        private string pINVerifValue;
        [RSavedProperty("B31PNVV", "PINVerifValue")]
        public string PINVerifValue
        {
            get
            {
                CheckLoad() ;
                if (pINVerifValue == null)
                    pINVerifValue = string.Empty;
                return pINVerifValue;
            }
            set
            {
                pINVerifValue = value;
                NotifyPropertyChanged(() => PINVerifValue);
                NotifyPropertyChanged("Changed");
            }
        }

        private string europayPVV;
        [RSavedProperty("B31EPVV", "EuropayPVV")]
        public string EuropayPVV
        {
            get
            {
                CheckLoad() ;
                if (europayPVV == null)
                    europayPVV = string.Empty;
                return europayPVV;
            }
            set
            {
                europayPVV = value;
                NotifyPropertyChanged(() => EuropayPVV);
                NotifyPropertyChanged("Changed");
            }
        }

        private string trackDigestValue;
        [RSavedProperty("B31TRDV", "TrackDigestValue")]
        public string TrackDigestValue
        {
            get
            {
                CheckLoad() ;
                if (trackDigestValue == null)
                    trackDigestValue = string.Empty;
                return trackDigestValue;
            }
            set
            {
                trackDigestValue = value;
                NotifyPropertyChanged(() => TrackDigestValue);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? serviceCode;
        /// <summary> Код сервиса будет браться из диапазона.
        [RSavedProperty("B31SVCD", "ServiceCode")]
        public decimal? ServiceCode
        {
            get
            {
                CheckLoad() ;
                return serviceCode;
            }
            set
            {
                // Create copies this value from the card's number range; it is not derived
                // anywhere else in this class.
                serviceCode = value;
                NotifyPropertyChanged(() => ServiceCode);
                NotifyPropertyChanged("Changed");
            }
        }
        private decimal clientID;

        [RSavedProperty("B31CLID", "ClientID")]
        public decimal ClientID
        {
            get
            {
                CheckLoad();
                // Mirrors AgreementID: with no stored ID but a client attached directly (as Create
                // does), the client's ID is used and cached.
                if (clientID == 0 && _client != null)
                {
                    clientID = _client.ID;
                }
                return clientID;
            }
            set
            {
                clientID = value;
                // Dropping the cached client makes the next Client read fetch the holder for the
                // new ID.
                _client = null;
                NotifyPropertyChanged(() => ClientID);
                RaisePropertyChanged(() => Client);
                NotifyPropertyChanged("Changed");
            }
        }
        
        private IClient _client;
        /// <summary> Держатель карты
        public IClient Client
        {
            get
            {
                CheckLoad();
                // The client is fetched only for a positive ID. Zero or a negative ID returns null
                // unless a client was attached directly to the field.
                if (_client == null && clientID > 0)
                {
                    _client = RBusinessObjectFactory.Current.GetObject<IClient>(clientID);
                }
                return _client;
            }
        }
        private decimal? cardLimitSeqNum;
        [RSavedProperty("B31CLSN", "CardLimitSeqNum")]
        public decimal? CardLimitSeqNum
        {
            get
            {
                CheckLoad() ;
                return cardLimitSeqNum;
            }
            set
            {
                cardLimitSeqNum = value;
                NotifyPropertyChanged(() => CardLimitSeqNum);
                NotifyPropertyChanged("Changed");
            }
        }

        private int designCode;
        [RSavedProperty("B31DECO", "DesignCode")]
        public int DesignCode
        {
            get
            {
                CheckLoad();
                return designCode;
            }
            set
            {
                designCode = value;
                // A new design object is built for every code assignment, including 0, replacing
                // whatever CardDising held.
                _cardDisign = new RCardDising(designCode);
                NotifyPropertyChanged(() => DesignCode);
                NotifyPropertyChanged("Changed");
                RaisePropertyChanged(() => CardDising);
            }
        }

        private QUARATOR.Business.Card.ICardDising _cardDisign;
        /// <summary> Дизайн карты
        public QUARATOR.Business.Card.ICardDising CardDising
        {
            get
            {
                if (_cardDisign == null && DesignCode != 0)
                {
                    _cardDisign = new RCardDising(DesignCode);
                }
                return _cardDisign;
            }
            set
            {
                _cardDisign = value;
                // The design must not be null, and its decimal ID is converted to int. A
                // fractional part is dropped, and a value outside the int range throws
                // OverflowException.
                designCode = (int)_cardDisign.ID;
                RaisePropertyChanged(() => DesignCode);
                RaisePropertyChanged(() => CardDising);
            }
        }

        private DateTime? purgeDate;
        /// <summary> Дата уничтожения карты
        [RSavedProperty("B31PURD", "PurgeDate")]
        public DateTime? PurgeDate
        {
            get
            {
                CheckLoad() ;
                return purgeDate;
            }
            set
            {
                purgeDate = value;
                NotifyPropertyChanged(() => PurgeDate);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? insertionReason;
        [RSavedProperty("B31ISRS", "InsertionReason")]
        public decimal? InsertionReason
        {
            get
            {
                CheckLoad() ;
                return insertionReason;
            }
            set
            {
                insertionReason = value;
                NotifyPropertyChanged(() => InsertionReason);
                NotifyPropertyChanged("Changed");
                // Dropping the cached reason item makes StatusInsertionReason look it up again for
                // the new code.
                objStatusInsertionReason = null;
                NotifyPropertyChanged(() => StatusInsertionReason);
            }
        }

        private RStandardCollectionItem objStatusInsertionReason;
        public RStandardCollectionItem StatusInsertionReason
        {
            get
            {
                if (objStatusInsertionReason == null)
                {
                    // The lifted comparison is false for null, so only a positive reason triggers
                    // a lookup. The decimal is converted to int for the standard collection's
                    // FindByID.
                    if (InsertionReason > 0)
                    {
                        objStatusInsertionReason = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CardBlockInsertionReasons).FindByID((int)InsertionReason.Value);
                    }
                }
                return objStatusInsertionReason;
            }
            set
            {
                objStatusInsertionReason = value;
                NotifyPropertyChanged(() => StatusInsertionReason);
                // Clearing the item stores a null reason. Either way, the field is written
                // directly without the generic "Changed" notice.
                insertionReason = objStatusInsertionReason != null ? (decimal?)objStatusInsertionReason.ID : null;
                NotifyPropertyChanged(() => InsertionReason);
            }
        }
		
        private decimal? cardReserveBalanceSum;
        [RSavedProperty("B31CRBS", "CardReserveBalanceSum")]
        public decimal? CardReserveBalanceSum
        {
            get
            {
                CheckLoad() ;
                return cardReserveBalanceSum;
            }
            set
            {
                cardReserveBalanceSum = value;
                NotifyPropertyChanged(() => CardReserveBalanceSum);
                NotifyPropertyChanged("Changed");
            }
        }
        
        private string identText1;
        [RSavedProperty("B31IDT1", "IdentText1")]
        public string IdentText1
        {
            get
            {
                CheckLoad() ;
                if (identText1 == null)
                    identText1 = string.Empty;
                return identText1;
            }
            set
            {
                identText1 = value;
                NotifyPropertyChanged(() => IdentText1);
                NotifyPropertyChanged("Changed");
            }
        }

        private string identText2;
        [RSavedProperty("B31IDT2", "IdentText2")]
        public string IdentText2
        {
            get
            {
                CheckLoad() ;
                if (identText2 == null)
                    identText2 = string.Empty;
                return identText2;
            }
            set
            {
                identText2 = value;
                NotifyPropertyChanged(() => IdentText2);
                NotifyPropertyChanged("Changed");
            }
        }

        private string identText3;
        [RSavedProperty("B31IDT3", "IdentText3")]
        public string IdentText3
        {
            get
            {
                CheckLoad() ;
                if (identText3 == null)
                    identText3 = string.Empty;
                return identText3;
            }
            set
            {
                identText3 = value;
                NotifyPropertyChanged(() => IdentText3);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? cardholderNumber;
        [RSavedProperty("B31CHNB", "CardholderNumber")]
        public decimal? CardholderNumber
        {
            get
            {
                CheckLoad() ;
                return cardholderNumber;
            }
            set
            {
                cardholderNumber = value;
                NotifyPropertyChanged(() => CardholderNumber);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? documentType;
		/// <summary>
        /// ИД Типа Документа
        /// </summary>
        [RSavedProperty("B31DCTP", "DocumentType")]
        public decimal? DocumentType
        {
            get
            {
                CheckLoad();
                return documentType;
            }
            set
            {
                documentType = value;
                NotifyPropertyChanged(() => DocumentType);
                RaisePropertyChanged(() => DocType);
                NotifyPropertyChanged("Changed");
            }
        }

        public QUARATOR.Business.Client.INaturalIdentDocType DocType
        {
            get
            {
                // The document type is not cached: each read searches the shared identity-document
                // type collection again, and a null DocumentType gives null.
                if (DocumentType != null)
                    return RClientIdentDocTypeCollection.ClientIdentDocTypeCollection.Find((decimal)documentType);
                return null;
            }
            set
            {
                // The new type must not be null, since its ID is copied straight into the field.
                documentType = value.ID;
                RaisePropertyChanged(() => DocumentType);
            }
        }

        private string companyEmbossName;
        [RSavedProperty("B31CMEN", "CompanyEmbossName")]
        public string CompanyEmbossName
        {
            get
            {
                CheckLoad() ;
                if (companyEmbossName == null)
                    companyEmbossName = string.Empty;
                return companyEmbossName;
            }
            set
            {
                companyEmbossName = value;
                NotifyPropertyChanged(() => CompanyEmbossName);
                NotifyPropertyChanged("Changed");
            }
        }

        private string cVC1;
        [RSavedProperty("B31CVC1", "CVC1")]
        public string CVC1
        {
            get
            {
                CheckLoad() ;
                if (cVC1 == null)
                    cVC1 = string.Empty;
                return cVC1;
            }
            set
            {
                cVC1 = value;
                NotifyPropertyChanged(() => CVC1);
                NotifyPropertyChanged("Changed");
            }
        }

        private string cVC2;
        [RSavedProperty("B31CVC2", "CVC2")]
        public string CVC2
        {
            get
            {
                CheckLoad() ;
                if (cVC2 == null)
                    cVC2 = string.Empty;
                return cVC2;
            }
            set
            {
                cVC2 = value;
                NotifyPropertyChanged(() => CVC2);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? cardGroupeTypeCode;

        /// <summary> Набор характеристик карты.
        [RSavedProperty("B31CGCD", "CardGroupeTypeCode")]
        public decimal? CardGroupeTypeCode
        {
            get
            {
                CheckLoad() ;
                return cardGroupeTypeCode;
            }
            set
            {
                // A null value is ignored. Any non-null code drops the cached group so that
                // CardGroup reloads it on its next read.
                if (value != null)
                {
                    cardGroupeTypeCode = value;
                    cardGroup = null;
                    NotifyPropertyChanged(() => CardGroupeTypeCode);
                    RaisePropertyChanged(() => CardGroup);
                    NotifyPropertyChanged("Changed");
                }
            }
        }

        protected RCardGroup cardGroup;
        public QUARATOR.Business.Card.ICardGroup CardGroup
        {
            get
            {
                if (cardGroup == null)
                {
                    // The group is created and loaded only for a non-zero, non-null code. Reading
                    // CardGroupeTypeCode also runs CheckLoad.
                    if (CardGroupeTypeCode != 0 && CardGroupeTypeCode != null)
                    {
                        cardGroup = new RCardGroup(cardGroupeTypeCode.Value);
                        try
                        {
                            cardGroup.Load();
                        }
                        catch (RDBNotFoundException)
                        {
                            // When the group does not exist in the database, both the cached group
                            // and its code are cleared. Later reads then return null without
                            // trying again, and any other load error propagates.
                            cardGroup = null;
                            cardGroupeTypeCode = null;
                        }
                    }
                }
                return cardGroup;
            }
            set
            {
                // Only RCardGroup instances are accepted: other ICardGroup implementations throw
                // InvalidCastException, and null fails when its ID is read.
                cardGroup = (RCardGroup)value;
                cardGroupeTypeCode = cardGroup.ID;
                RaisePropertyChanged(() => CardGroupeTypeCode);
                RaisePropertyChanged(() => CardGroup);
            }
        }

        private decimal objectType;
        /// <summary> Вид карты (цифровая/не цифровая).
        [RSavedProperty("B31OBTP", "ObjectType")]
        public decimal ObjectType
        {
            get
            {
                CheckLoad();
                return objectType;
            }
            set
            {
                objectType = value;
                NotifyPropertyChanged(() => ObjectType);
                NotifyPropertyChanged(() => CardType);
                NotifyPropertyChanged("Changed");
            }
        }
        public QUARATOR.Business.Card.CardTypes CardType
        {
            get
            {
                // The decimal object type is converted to int and then to the enum. Any integer is
                // accepted even if the enum defines no member for it.
                return (QUARATOR.Business.Card.CardTypes)(int)ObjectType;
            }
        }

        private decimal? cardRestrictionRegion;
        [RSavedProperty("B31CRRE", "CardRestrictionRegion")]
        internal decimal? CardRestrictionRegion
        {
            get
            {
                CheckLoad() ;
                return cardRestrictionRegion;
            }
            set
            {
                if (value != null)
                {
                    cardRestrictionRegion = value;
                    NotifyPropertyChanged(() => CardRestrictionRegion);
                    NotifyPropertyChanged("Changed");
                }
            }
        }
        
        private decimal? distributionDepartment;
        [RSavedProperty("B31DIDE", "DistributionDepartment")]
        public decimal? DistributionDepartment
        {
            get
            {
                CheckLoad() ;
                return distributionDepartment;
            }
            set
            {
                distributionDepartment = value;
                NotifyPropertyChanged(() => DistributionDepartment);
                NotifyPropertyChanged("Changed");
                // Dropping the cached department makes DistrDepartment create and load one for the
                // new code on its next read.
                _department = null;
                RaisePropertyChanged(() => DistrDepartment);
            }
        }

        private IDepartment _department;
        /// <summary> Департамент, в котором выпущена карта (для сбора статистки)
        public IDepartment DistrDepartment
        {
            get 
            {
                CheckLoad();
                if (_department == null)
                    if (DistributionDepartment != null && (DistributionDepartment != 0 || DistributionDepartment == null))
                    {
                        _department = REnvironment.Current.BusinessObjectFactory.CreateObject<IDepartment>((decimal)DistributionDepartment);
                        _department.Load();
                    }
                return _department;
            }
            set 
            {
                _department = value;
                // A null department is accepted and clears the code. Otherwise the department's ID
                // becomes the code, without the code setter's "Changed" notice.
                distributionDepartment = ((_department == null) ? null : (decimal?)_department.ID);
                RaisePropertyChanged(() => DistributionDepartment);
                RaisePropertyChanged(() => DistrDepartment);
            }
        }


        /// <summary>
        /// This private nullable view carries the same column name as CardCurrencyCode but with an
        /// empty second argument, and it backs the RCurrency-typed CardCurrency below.
        /// </summary>
        [RSavedProperty("B31CCRC", "")]
        private decimal? CurrencyCodeID
        {
            get
            {
                CheckLoad();
                return currencyCodeID;
            }
            set
            {
                currencyCodeID = value;
                RaisePropertyChanged(() => CurrencyCodeID);
            }
        }
        
        private decimal? currencyCodeID; 

        private RCurrency objCardCurrency;
        public RCurrency CardCurrency
        {
            get
            {
                CheckLoad();
                if (objCardCurrency == null)
                {
                    if (CurrencyCodeID != null)
                    {
                        // The currency comes from the factory as an RCurrency. If the factory
                        // returns another type, the as-cast yields null and the lookup repeats on
                        // the next read.
                        objCardCurrency = REnvironment.Current.BusinessObjectFactory.GetObject(CurrencyCodeID, typeof(RCurrency)) as RCurrency;
                    }
                }
                return objCardCurrency;
            }
            set
            {
                objCardCurrency = value;
                CurrencyCodeID = objCardCurrency == null ? null : (decimal?)objCardCurrency.ID;
                RaisePropertyChanged(() => CardCurrency);
            }
        }

        /// <summary>
        /// Plain field with no saved-property attribute and no change notification, so it lives
        /// only in memory.
        /// </summary>
        private QUARATOR.Business.Card.cardActionType _actionType;
        public QUARATOR.Business.Card.cardActionType ActType
        {
            get { return _actionType; }
            set { _actionType = value; }
        }
        
        private RCardAddInfo additionalInfo;
        public RCardAddInfo AdditionalInfo
        {
            get 
            {
                // While a group code is set, every read builds and loads a new RCardAddInfo for
                // that code, replacing the stored one. A value given to the setter is returned
                // only while the code is null.
                if (CardGroupeTypeCode != null)
                {
                    additionalInfo = new RCardAddInfo((decimal)CardGroupeTypeCode);
                    additionalInfo.Load();
                }
                return additionalInfo;
            }
            set
            {
                additionalInfo = value;
            }
        }

        private IContactInfoCollection objContactInfoCollection;		
        public virtual IContactInfoCollection ContactInfoCollection
        {
            get
            {
                // The collection is created with this card as owner and loaded on first read.
                // VirtSave and NeedToSave look only at the field, so a never-read collection is
                // neither saved nor counted as changed.
                if (objContactInfoCollection == null)
                {
                    objContactInfoCollection = new RContactInfoCollection(this, false);
                    (objContactInfoCollection as RContactInfoCollection).Load();
                }
                return objContactInfoCollection;
            }
            set
            {
                objContactInfoCollection = value;
            }
        }

		#region Onlines
        protected QUARATOR.Business.Card.ICardLimitActivityCollection limitActivities;
        [RNonServiceProperty]
        internal virtual QUARATOR.Business.Card.ICardLimitActivityCollection LimitsCollection
        {
            get
            {
                if (limitActivities == null)
                {
                    // A card with a non-zero ID loads its limits by PAN. An unsaved card starts
                    // with an empty collection, unless Create has already filled the field through
                    // getNewActivityLimits.
                    if (ID != 0)
                    {
                        getActivityLimits(this);
                    }
                    else
                    {
                        limitActivities = new RCardLimitActivityCollection();
                    }
                }
                return limitActivities;                
            }
        }
        private IList<QUARATOR.Business.Card.ICardLimitActivityBase> limitActivitiesList
        {
            // Each read copies the current limits into a new list; OnlineParameters uses this copy
            // when it is first built.
            get { return new List<QUARATOR.Business.Card.ICardLimitActivityBase>(LimitsCollection); }
        }

        private QUARATOR.Business.Card.ICardOnlineParameters objOnlineParameters;
        public QUARATOR.Business.Card.ICardOnlineParameters OnlineParameters
        {
            get
            {
                CheckLoad();
                if (objOnlineParameters == null)
                {
                    // The parameters are built once from the current fields and then cached. The
                    // currency falls back from the card's own currency to the agreement's currency
                    // and finally to RCurrency.ResidentCurrency. Later field changes are not
                    // pushed into this object; NeedToSave copies values the other way.
                    objOnlineParameters = new RCardOnlineParameters(ServiceFlag,
                                                                        CodeOTB,
                                                                        (Currency != null ? Currency : (Agree != null
                                                                                                            ? Agree.AgreeCurrency
                                                                                                            : RCurrency.ResidentCurrency)),
                                                                        OverdraftLimit,
                                                                        ReserveBallance,
                                                                        CardRestrictionCondition,
                                                                        CardRestrictionRegion,
                                                                        limitActivitiesList);
                }
                return objOnlineParameters;
            }
        }

        #region  static

        private static RCardManger cardManager;
        private static RCardManger CardManager
        {
            get
            {
                // One RCardManger is created on first use and shared by all cards through the
                // masking, access and emboss-name helpers below.
                if (cardManager == null)
                {
                    cardManager = new RCardManger();
                }
                return cardManager;
            }
        }

        public static string MakeMask(String n_Str)
        {
            // Static helper used by VisibleCardNumber; the result depends on the shared manager,
            // including its IsVisibleFullCardNumberAccess setting.
            return CardManager.VisibleCardNumber(n_Str);
        }

        public static string MaskCardNumber(string cardNumber)
        {
            return CardManager.MaskCardNumber(cardNumber);
        }

        public static bool IsCardNumberAccess
        {
            get
            {
                // Reports the shared manager's full-number access setting, which the masking
                // helpers above also depend on.
                return CardManager.IsVisibleFullCardNumberAccess;
            }
        }
        #endregion
        #endregion
        [RSavedProperty("", "IsNew")]
        public decimal IsNew
        {
            get
            {
                // Passed to the save procedure as 1 for a new object and 0 otherwise, per the
                // class-level IsNew mapping.
                return New ? 1 : 0;
            }
        }

        [RSavedProperty("", "Deleted")]
        public decimal IsDeleted
        {
            get
            {
                // Passed to the save procedure as 1 when the object is marked deleted, which is
                // how a delete goes through the shared save procedure.
                return Deleted ? 1 : 0;
            }
        }
        
        /// <summary>
        /// Filled only in VirtSave for new cards, from the script state or its single operation
        /// document. It stays null otherwise.
        /// </summary>
        [RSavedProperty("", "p_nSEID")]
        private decimal? SEID { get; set; }

        #endregion Properties

        #region ICard Members
		
		public RCardBase()
			: base()
		{
			// The parameterless constructor leaves New as the base class sets it; Create then sets
			// New to true explicitly.
			Initialize();
		}

        public RCardBase(decimal ID)
            : base(ID)
        {
            // Cards built from an ID are marked as existing, so saving treats them as updates and
            // LimitsCollection loads their limits by PAN.
            New = false;
            Initialize();
        }

        public RCardBase(decimal ID, long typeID)
            : base(ID, typeID, string.Empty)
        {
            New = false;
            Initialize();
        }
		
		protected override void Initialize()
		{
			base.Initialize();

			// The type ID is fixed after base initialisation and matches the value returned by
			// VirtGetB88TypeID.
			TypeID = 160;
		}
        #region SaveServices
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            try
            {
                // Validation runs first, so a wrong PAN length stops the save before contact info
                // or the card itself is written.
                validateBeforeSafe();
                if (objContactInfoCollection != null && (objContactInfoCollection as RContactInfoCollection).Changed)
                {
                    (objContactInfoCollection as RContactInfoCollection).Save(pConnection);
                }

                if (New)
                {
                    // New cards take the operation date from the script state as their renewal
                    // date; the field is written directly, with no change notice.
                    renewalDate = pConnection.ScriptState.OPDT;
                    //главное - найти ИД ОД
                    if (pConnection.ScriptState.SEID != null)
                    {
                        SEID = pConnection.ScriptState.SEID;
                    }
                    else
                    if (pConnection.ScriptState.OperationDocuments.Count == 1)
                    {
                        SEID = pConnection.ScriptState.OperationDocuments[0].ID;
                    }
                }
				
                // The base save runs after SEID and renewalDate are assigned, and before the
                // limits, which are stamped with the card's PAN.
                base.VirtSave(pConnection);
                if (limitActivities != null)
                {
                    foreach (QUARATOR.Business.Card.ICardLimitActivity aObj in limitActivities)
                    {
                        // Limits are loaded by PAN in getActivityLimits, so each one receives the
                        // card's current PAN field before it is saved on the same connection.
                        aObj.PAN = pAN;
                        aObj.Save(pConnection);
                    }
                }

                // Runs only when New is false at this point. The operation-document procedure is
                // keyed by the PAN and the script state.
                if (!New)
                {
                    SaveRCardOPerationDocumentAdupter storedProcedure = new SaveRCardOPerationDocumentAdupter(pConnection.ScriptState, pAN);
                    storedProcedure.Execute(pConnection);
                    if (!string.IsNullOrEmpty(storedProcedure.p_sError))
                    {
                        // A non-empty error text from the procedure becomes an RGeneralException
                        // carrying the error parameters.
                        throw new RGeneralException(new RErrorCollection(storedProcedure.p_sError, storedProcedure.p_sErrorParams));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion SaveServices

        public override bool NeedToSave
        {
            get
            {
                (OnlineParameters as RCardOnlineParameters).GetOnlineParameters(out serviceFlag, out codeOTB, out overdraftLimit, out reserveBallance, out cardRestrictionCondition, out cardRestrictionRegion);
                // LimitsCollection is read here so the limits field is populated before the loop
                // below iterates it directly.
                if (LimitsCollection == null) throw new Exception("Не заданны лимиты активности для карты");
                bool limitInnerChanged = false;
                // The loop stops at the first limit that needs saving. For example, with two
                // limits where only the second changed, the flag becomes true after two checks.
                foreach (QUARATOR.Business.Card.ICardLimitActivity objActivitieLimit in limitActivities)
                {
                    if (objActivitieLimit.NeedToSave)
                    {
                        limitInnerChanged = true;
                        break;
                    }
                }
                bool contactInfoChanged = false;
                if (objContactInfoCollection != null && (objContactInfoCollection as RContactInfoCollection).Changed)
                {
                    contactInfoChanged = true;
                }
                // The result is true when the base object or any limit changed; otherwise it
                // reports whether the loaded contact info changed.
                if (!base.NeedToSave && !limitInnerChanged)
                {
                    return contactInfoChanged;
                }
                else
                {
                    return true;
                }
            }
        }

        protected override long VirtGetB88TypeID()
        {
            return 160;        
        }
        #endregion ICard Members
        #region Operations
        private void validateBeforeSafe()
        {
            // The PAN length is checked only for a prepared card range. For example, a range with
            // PANLength 16 rejects a 15-character PAN. The range and PAN fields are used directly,
            // so both must be set.
            if (cardDateRange.IsPreparedCardRange)//подготовленный карточный материал
                if (pAN.Length != cardDateRange.PANLength)
                {
                    throw new Exception("Неверно задан номер карты");
                }
        }
		
        #endregion Operations
        #region Methods

        public bool IsVisaCard()
        {
            // A negative ID returns false without any database call. Zero or a positive ID runs
            // the adapter with the "VISA" argument and returns its flag.
            if (ID >= 0)
            {
                try
                {
                    var procedure = new RCardIsPSFLAdapter(this, "VISA");
                    procedure.Execute();

                    return procedure.IsCardPSFL;
                }
                catch (RGeneralException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                return false;
            }
        }
        
        public bool IsMCICard()
        {
            // Same pattern as IsVisaCard, but the adapter receives the "MCI" argument.
            if (ID >= 0)
            {
                try
                {
                    var procedure = new RCardIsPSFLAdapter(this, "MCI");
                    procedure.Execute();

                    return procedure.IsCardPSFL;
                }
                catch (RGeneralException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                return false;
            }
        }

        private int getCardDateRange()
        {
            // The group's value is used as a number of months by Create. Without a group the
            // result is 0, which makes the expiry date one day before the start date.
            if (CardGroup != null)
                return CardGroup.GetCardGroupDateRange();
            return 0;
        }

        public string getCardNumber(decimal opid)
        {
            // The number is formed by the range from the agreement field and the operation ID;
            // without a range the result is an empty string.
            if (CardDateRange != null) return (CardDateRange as RCardRange).FormCardNumber(agree, opid);
            return "";
        }

        public string GetEmbosName()
        {
            string enboseName = "";
            try
            {
                // Without a range, the returned text is an error message rather than a name.
                // Create sets the range before calling, so it does not reach this branch.
                if (CardDateRange == null) return "Не задан диапазон номеров карт";
                // The agreement field must be set. Only a natural-person owner yields a name; any
                // other owner leaves the result empty.
                if (agree.Owner is INatural)
                {
                    enboseName = GetClientEmbossName(agree.Owner as INatural, cardDateRange);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return enboseName;
        }

        public static string GetClientEmbossName(INatural client, QUARATOR.Business.Card.ICardRange cardRange)
        {
            // Delegates to the shared manager, which derives the name from the client and the card
            // range.
            return CardManager.GetEmbossNameByClientID(client, cardRange);
        }

        private void getNewActivityLimits(RCardGroup gGroup)
        {
            // The local variable shadows the LimitsCollection property. The result is assigned to
            // the limitActivities field at the end.
            RCardLimitActivityCollection LimitsCollection = new RCardLimitActivityCollection();
            
            #region purchase
            RCardLimitActivity objActivityLimitDomestic = new RCardLimitActivity();            
            objActivityLimitDomestic.New = true;
            objActivityLimitDomestic.ActivityVariant = QUARATOR.Business.Card.LimitActivityVariants.First; //Внутриресурбликанских операций
            objActivityLimitDomestic.SetEmpty();            

            RCardLimitActivity objActivityLimitForeign = new RCardLimitActivity();
            objActivityLimitForeign.New = true;
            objActivityLimitForeign.SetEmpty();
            objActivityLimitForeign.ActivityVariant = QUARATOR.Business.Card.LimitActivityVariants.Second; //Вне республик е(International)
            #endregion purchase 

            // The first template of the matching variant is copied only when it exists and is not
            // empty; otherwise the new entry keeps its empty values.
            QUARATOR.Business.Card.ICardLimitActivityBase objActivitieLimitDomain = gGroup.OnlineParameters.LimitActivities.Where(v => v.ActivityVariant == QUARATOR.Business.Card.LimitActivityVariants.First).FirstOrDefault();
            if (objActivitieLimitDomain != null && !objActivitieLimitDomain.IsEmpty)
                objActivitieLimitDomain.CopyTo(objActivityLimitDomestic);

            QUARATOR.Business.Card.ICardLimitActivityBase objActivityLimitForeignTemp = gGroup.OnlineParameters.LimitActivities.Where(v => v.ActivityVariant == QUARATOR.Business.Card.LimitActivityVariants.Second).FirstOrDefault();
            if (objActivityLimitForeignTemp != null && !objActivityLimitForeignTemp.IsEmpty)
                objActivityLimitForeignTemp.CopyTo(objActivityLimitForeign);                

            // The collection always holds exactly two entries, the First variant followed by the
            // Second.
            LimitsCollection.Add(objActivityLimitDomestic);
            LimitsCollection.Add(objActivityLimitForeign);
            
            limitActivities = LimitsCollection;
        }
        
        private static void getActivityLimits(RCardBase card)
        {
            // Limits are loaded for the card's PAN. Reading PAN runs CheckLoad, so the number is
            // available before the query.
            card.limitActivities = new RCardLimitActivityCollection(card.PAN);
            for (int i = 0; i < card.limitActivities.Count; i++)
            {
                // Either branch sets New to false, so every loaded entry is treated as existing
                // when it is saved later.
                if (card.limitActivities[i].ActivityVariant == QUARATOR.Business.Card.LimitActivityVariants.First)
                {
                    card.limitActivities[i].New = false;                
                }
                else
                {
                    card.limitActivities[i].New = false;
                }
             }
        }

        private string toMaskP002_()
        {
            try
            {
                string ret = ""; // значение переменной что ввернет функция

                if (!string.IsNullOrEmpty(PAN))
                {
                    // The provider is taken from the pool and released by the using block. The
                    // mask comes from the adapter's output, and an empty PAN returns "" without a
                    // database call.
                    using (var session = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        var procedure = new RCardMaskAdapter(PAN);
                        procedure.Execute(session);
                        ret = procedure.MASK_P002;
                    }
                }
                return ret;
            }
            catch (RGeneralException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public QUARATOR.Business.Card.ICardGroupCollection getCardGroups()
        {
            // Without an agreement there is nothing to filter by, so null is returned. The
            // agreement's creating department and bank product then select the groups.
            if(Agree == null  ) return null;
            RCardGroupCollection res = new RCardGroupCollection(Agree.CreateDepartment.ID, Agree.BankProduct.ID);
            res.Load();
            // The loaded groups are sorted by Name and copied into a new collection; the loaded
            // one is discarded.
            return new RCardGroupCollection(from p in res orderby p.Name select p);
        }

        /// <summary>
        /// Определяет список дизайнов карт
        /// </summary>
        public QUARATOR.Business.Card.ICardDisingCollection getCardDisings()
        {
            if (Agree == null) return null; 
            // Designs are loaded for the agreement's ID; a null agreement returns null instead.
            RCardDisingCollection res = new RCardDisingCollection(Agree.ID);
            res.Load();
            return res;
        }

        /// <summary>
        /// Определяет вид карты
        /// </summary>
        public QUARATOR.Business.Card.ICardDising getCardDising()
        {
            // Each call builds a new design object from the current code and does not touch the
            // cached CardDising.
            return new RCardDising(DesignCode);
        }
        #endregion Methods

        public void ChangeCardDocumentType(IBankOperation bankOperation, QUARATOR.Business.Client.INaturalIdentDocType newDocumentType)
        {
            // The comparison is by reference on the interface, so the procedure runs whenever a
            // different instance is passed. DocType is looked up again for this check.
            if (newDocumentType != DocType)
            {
                var procedure = new RChangeCardDocumentType(bankOperation, this, newDocumentType);
                procedure.Execute();            
            }
        }

        public static void ValidateCardOnVMTPossibility(string p_sCardNumber, decimal p_nWorkPlaceID, string p_sExternalSystemName)
        {
            // The service object is built before the checks but executed only after all three
            // pass, on a pooled provider released by the using block.
            var storedProcedure = new RValidateCardOnVMTPossibilityService(p_sCardNumber, p_nWorkPlaceID, p_sExternalSystemName);

            if (p_sCardNumber == string.Empty || p_sCardNumber == null)
            {
                throw new RGeneralException("Не задан номер карты");
            }
            // Accepted lengths are 13 to 19 characters inclusive. For example, a 16-digit string
            // passes this check and the following digit check.
            if (p_sCardNumber.Length < 13 || p_sCardNumber.Length > 19)
            {
                throw new RGeneralException("Неправильный номер карты");
            }
            long someNumber;
            if (!long.TryParse(p_sCardNumber, out someNumber))
            {
                throw new RGeneralException("Номер карты должен состоять только из цифр");
            }
            using (var connection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                storedProcedure.Execute(connection);
            }
        }

        #region ICard Members

        public QUARATOR.Business.Card.ICard Create(IBaseAgree _agree)
        {         
            // Only the active flag and the agreement are carried over. Because agree is set
            // directly, AgreementID resolves to the agreement's ID on its first read.
            return new RCardBase() { New = true, pAN_Active = this.pAN_Active, agree = _agree };
        }

        public QUARATOR.Business.Card.ICard Create(IBaseAgree _agree, QUARATOR.Business.Card.ICardGroup gGroup, decimal opid)
        {
            try
            {
                // The range comes from the group's range code and decides which card class is
                // built, whether a PAN and emboss name are generated, and the later PAN-length
                // check.
                RCardRange objRange = new RCardRange(gGroup.IssBINRangCode);
                RCardBase card = null;
                if (objRange.IsPreparedCardRange)
                {
                    card = new RCardPersen();
                    // The object-type field is set directly here, with no change notice.
                    card.objectType = 620; //карт. материал неперс.
                }
                else
                {
                    card = new RCardBase();
                    card.ObjectType = 160; //Цифровая карта                     
                }

                card.New = true;
                card.pAN_Active = this.pAN_Active;
                card.agree = _agree;
                // The DistrDepartment setter also copies the department's ID into the distribution
                // code.
                card.DistrDepartment = _agree.CreateDepartment;
                card._client = _agree.Owner;
                // The DocType setter needs the agreement's document type to be non-null.
                card.DocType = _agree.DocumentType;
                card.CardDateRange = objRange;
                #region картогруппа
                card.CardGroup = (RCardGroup)gGroup;
                // Setting the code drops the group cached by the line above, so the next CardGroup
                // read creates and loads the group from the database.
                card.CardGroupeTypeCode = ((RCardGroup)gGroup).ID;
                card.DesignCode = gGroup.DesignCode;
                // Limits must exist before OnlineParameters is first read, because those
                // parameters capture the limit list when they are built.
                card.getNewActivityLimits((RCardGroup)gGroup);
                gGroup.OnlineParameters.CopyTo(card.OnlineParameters);
                #endregion картогруппа
                // The IssBINRangCode setter replaces the range assigned above with a new
                // RCardRange built from the same code.
                card.IssBINRangCode = gGroup.IssBINRangCode;            
                card.pAN_Active = 1;
                card.KindOfCard = 1;
                card.DateOutPerson = null;
                card.SupplExistanceFlag = 0;
                card.CardCurrencyCode = _agree.CURC;
                card.AnnulmentDate = null;
                card.PurgeDate = null;
                card.ExceptionIndicator = "00";
                card.CardholderNumber = null;
                card.CardLimitSeqNum = 1;
                card.ServiceCode = objRange.ServiceCode;                
                if (!objRange.IsPreparedCardRange)//естьПерсонофикация
                {
                    // The emboss name uses the agreement and range fields already set above.
                    card.CardholdEmbossName = card.GetEmbosName();
                }
                if (!objRange.IsPreparedCardRange)
                {
                    // A prepared range gets no PAN here. validateBeforeSafe later requires the PAN
                    // to match the range's length before saving.
                    card.PAN = card.getCardNumber(opid);
                }
                card.StardCardDate = DateTime.Now;
                // The expiry date is the day before the start month plus the group's months.
                // Starting on the 1st of a month with 36 months gives the last day of the 35th
                // month after it.
                card.ExpiryDate = card.stardCardDate.Value.AddMonths(card.getCardDateRange()).AddDays(-1);
                // The group's additional info is applied last, copying all user attributes onto
                // the card.
                card.Assign(((RCardGroup)gGroup).AdditionalInfo, AssignOptions.AllUserAttributes);
                return card;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public QUARATOR.Business.Card.ICard GetCard(string cardNumber)
        {
            return GetCardByNumber(cardNumber);
        }

        public static QUARATOR.Business.Card.ICard GetCardByNumber(string cardNumber)
        {
            // Each call creates its own RCardManger rather than using the shared static instance.
            RCardManger rCardManger = new RCardManger();
            return rCardManger.GetCard(cardNumber);
        }
        #endregion
        /// <summary>
        ///   Динамические свойства можно сохранять только в транзакции.
        /// </summary>
        public void SaveDynamicProperties(IRSaveProvider pConnection)
        {
            // Dynamic properties are written through the caller's connection, so this must be
            // called inside that connection's transaction.
            base.SaveDynamicProperties(pConnection);
        }
    }
}

#pragma warning restore 1591
