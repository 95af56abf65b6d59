/*
 * Converts a card's online parameters between six nullable decimal codes (SRVF, COTB, OVDL, RSVB,
 * CRCO, CRRE) and typed, observable properties. The eight-argument constructor decodes the codes
 * into enums, flag sets, a sum and four per-network region entries. GetOnlineParameters encodes
 * the current property values back into the same six codes, so every bit the constructor maps
 * survives a decode followed by an encode. Every setter raises a property-changed notification,
 * and VirtCheckValue adds extra errors for two properties. CopyTo, LimitActivitiesCopyTo and
 * CopyAllOnlineParametersTo push these settings into another instance, merging limit activities by
 * ActivityVariant.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using QUARATOR.Core.ClientData;
using QUARATOR.Core.ErrorInfo;
using QUARATOR.Core.DependencySource;
using QUARATOR.Core.Aspects.EntityCreation;
using QUARATOR.Core.ExproLanguage.Implementation;
using QUARATOR.Data.DataAgent;
using QUARATOR.CS.Exceptions;
using QUARATOR.DCT.DocumentContainer;
using QUARATOR.Globalization;
using QUARATOR.Money;
using QUARATOR.Money.DataAgent;
using QUARATOR.Card.DataAgent;
using QUARATOR.Admin.ExternalProcess.ATM;
using QUARATOR.Business.Card;
using QUARATOR.Business.Money;
using QUARATOR.Business.Core;
using QUARATOR.Business.Admin;
using QUARATOR.Card.Language.Implementation;
using QUARATOR.Core.ExproLanguage;

using QUARATOR.Card.Enums;
using QUARATOR.Card.Collections;

namespace QUARATOR.Card.Model.Implementation
{
    /// <summary>
    /// Stores the decoded online parameters as notifying properties; the base class supplies
    /// RaisePropertyChanged and the VirtCheckValue hook that this class extends.
    /// </summary>
    public class RCardOnlineParameters : RBaseObject, ICardOnlineParameters
    {
        /// <summary>
        /// Leaves every property at its default, so Currency, OverdraftLimit,
        /// RegionRestrictionsCollection and LimitActivities stay null; CopyTo, GetOnlineParameters
        /// and limit-activity validation dereference some of these, so they must be set before
        /// those calls.
        /// </summary>
        public RCardOnlineParameters() { }

        /// <summary>
        /// Decodes the raw codes into properties. A null SRVF, CRCO or CRRE is treated as 0, a null
        /// OVDL as an amount of 0, and a null COTB counts as non-zero; RSVB is stored as given.
        /// Each assignment goes through a setter, so notifications fire during construction.
        /// </summary>
        public RCardOnlineParameters(decimal? SRVF, decimal? COTB, ICurrency CURC, decimal? OVDL, decimal? RSVB, decimal? CRCO, decimal? CRRE, IList<ICardLimitActivityBase> limitActivities) : this()
        {
            #region Parameters logic emulate
                Currency = CURC;      
			
			    // With SRVF null the value becomes 0 and every flag below reads false. The decode
			    // then gives WorkingArea None, MethodOfService Any, OperationType Any and
			    // ConversionType Nothing, sets all three overdraft check events, and turns both
			    // bans off.
			    SRVF = SRVF == null ? 0 : SRVF;

                // The explicit decimal-to-enum conversion drops any fractional part. Bits that
                // none of the checks below read are kept nowhere, so GetOnlineParameters returns
                // them cleared.
                RCardUsabilityRestrictionFlags target = (RCardUsabilityRestrictionFlags)SRVF.Value;
                
                // The two servicing-area bits form a two-bit code: both set is world,
                // ServicingArea2 alone is national, ServicingArea1 alone is international, and
                // neither is None. GetOnlineParameters writes the same pairs back, so this field
                // round-trips exactly.
                Boolean FLAG_WA0 = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.ServicingArea1);
                Boolean FLAG_WA1 = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.ServicingArea2);
                if (FLAG_WA1 && FLAG_WA0) WorkingArea = CardOnlineWorkingAreas.world;
                else if (FLAG_WA1 && !FLAG_WA0) WorkingArea = CardOnlineWorkingAreas.national;
                else if (!FLAG_WA1 && FLAG_WA0) WorkingArea = CardOnlineWorkingAreas.international;
                else if (!FLAG_WA1 && !FLAG_WA0) WorkingArea = CardOnlineWorkingAreas.None;
                
                // Manual is chosen when AllowNonOperationalService is set alone, and Electron when
                // AllowOperationalService is set alone. Both set and both clear map to Any, and
                // Any is written back with both bits set, so an SRVF with neither bit set returns
                // with both.
                Boolean FLAG_MS0 = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.AllowOperationalService);
                Boolean FLAG_MS1 = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.AllowNonOperationalService);
                if (FLAG_MS1 && !FLAG_MS0) MethodOfService = CardOnlineMethodOfServices.Manual;
                else if (!FLAG_MS1 && FLAG_MS0) MethodOfService = CardOnlineMethodOfServices.Electron;
                else MethodOfService = CardOnlineMethodOfServices.Any;

                // Follows the same pattern as the service bits: AllowCashOperations alone gives
                // Cash, AllowNonCashOperations alone gives MerchandisePayment, and either other
                // combination gives Any.
                Boolean FLAG_ST0 = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.AllowNonCashOperations);
                Boolean FLAG_ST1 = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.AllowCashOperations);
                if (FLAG_ST1 && !FLAG_ST0) OperationType = CardOnlineOperationTypes.Cash;
                else if (!FLAG_ST1 && FLAG_ST0) OperationType = CardOnlineOperationTypes.MerchandisePayment;
                else OperationType = CardOnlineOperationTypes.Any;

                // Unlike the two pairs above, each of the four combinations of the conversion bits
                // has its own value, so ConversionType round-trips exactly, including Nothing when
                // both bits are clear.
                Boolean FLAG_ST20 = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.AllowNonCashConversion);
                Boolean FLAG_ST21 = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.AllowCashConversion);
                if (FLAG_ST21 && FLAG_ST20) ConversionType = CardOnlineConversionTypes.Any;
                else if (!FLAG_ST21 && !FLAG_ST20) ConversionType = CardOnlineConversionTypes.Nothing;
                else if (FLAG_ST21 && !FLAG_ST20) ConversionType = CardOnlineConversionTypes.Cash;
                else if (!FLAG_ST21 && FLAG_ST20) ConversionType = CardOnlineConversionTypes.MerchandisePayment;
                
                Boolean FLAG_OL0 = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.MerchandisePayment);
                Boolean FLAG_OL1 = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.CashOut);
                Boolean FLAG_OL2 = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.StripeWalletTranslation);

                // Each check event is the inverse of its SRVF bit: the event is set when the bit
                // is clear. The value is built up from an empty set because events are only ever
                // added here. Example: with MerchandisePayment set and CashOut and
                // StripeWalletTranslation clear, the result is CashOut | StripeWalletTranslation.
                OverdraftLimitCheckEvent = (CardOnlineOverdraftLimitCheckEvents)0;
                if (FLAG_OL0 == false) OverdraftLimitCheckEvent = BitUtility.BitSet(OverdraftLimitCheckEvent, CardOnlineOverdraftLimitCheckEvents.MerchandisePayment);
                if (FLAG_OL1 == false) OverdraftLimitCheckEvent = BitUtility.BitSet(OverdraftLimitCheckEvent, CardOnlineOverdraftLimitCheckEvents.CashOut);
                if (FLAG_OL2 == false) OverdraftLimitCheckEvent = BitUtility.BitSet(OverdraftLimitCheckEvent, CardOnlineOverdraftLimitCheckEvents.StripeWalletTranslation);
                
                // The PIN flag and the instant-replenishment flag below map straight to the ban
                // properties, with no inversion.
                Boolean FLAG_PN = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.NotAllowOperationWithoutPIN);
                this.BanForNonPINOperation = FLAG_PN;

                Boolean FLAG_BI = BitUtility.BitGet(target, RCardUsabilityRestrictionFlags.NotAllowInstantReplenishment);
                this.BanForInstantReplenishment = FLAG_BI;

                // The caller's list reference is stored as is, so later changes to that list show
                // up here and in validation.
                LimitActivities = limitActivities;          

                #region Sets OTB
				    // Only a COTB of exactly 0 enables. Null and every other value disable, and
				    // GetOnlineParameters writes disable back as 1, so a COTB of 5 returns as 1.
				    this.OTBCode = (COTB == 0 ? CardOnlineOTBCodes.enable : CardOnlineOTBCodes.disable);
                #endregion

                #region Sets OVDL
                    // The overdraft amount is wrapped in a new sum in the card currency, with a
                    // null OVDL becoming 0. OverdraftLimit is therefore never null after this
                    // constructor, which CopyTo relies on when it writes into a destination's sum.
                    this.OverdraftLimit = new RSum(CURC, OVDL.HasValue ? OVDL.Value : (decimal)0);
                #endregion

                #region Sets RSVB
                    // Stored unchanged, null included; the upper bound is checked only when
                    // VirtCheckValue runs for this property.
                    this.ReserveBallance = RSVB;
                #endregion

                #region Sets CRCO
				    CRCO = CRCO == null ? (decimal)0 : CRCO;
                    // The number is cast directly to the condition enum, so CRCO comes back from
                    // GetOnlineParameters as the same whole number.
                    this.CardRestrictionCondition = (CardOnlineCardRestrictionConditions)CRCO;
				#endregion

				#region Sets CRRE
				    CRRE = CRRE == null ? (decimal)0 : CRRE;

                    // CRRE packs three permission bits per acquirer network, in the groups b0–b2
                    // (visa), b4–b6 (mastercard), b8–b10 (jcb) and b12–b14 (unionPay). Flags
                    // outside these groups are not read.
                    CardRestrictionRegionFlags target_CRRE = (CardRestrictionRegionFlags)CRRE;
                    
                    // A new collection is created each time and gets exactly four entries, one per
                    // network. GetOnlineParameters matches entries by AquirerNet and not by
                    // position.
                    RegionRestrictionsCollection = new RCardRegionRestrictionsCollection();

                    // Within each network's group, the three bits in ascending order mean card
                    // currency, country currency and alien currency.
                    RCardRegionRestrictions reg = new RCardRegionRestrictions();
                    reg.AquirerNet = CardOnlineAquirerNetTypes.visa;
                    reg.PermitCardCurrency = BitUtility.BitGet(target_CRRE, CardRestrictionRegionFlags.b0);
                    reg.PermitCountryCurrency = BitUtility.BitGet(target_CRRE, CardRestrictionRegionFlags.b1);
                    reg.PermitAlienCurrency = BitUtility.BitGet(target_CRRE, CardRestrictionRegionFlags.b2);
                    RegionRestrictionsCollection.Add(reg);

                    // The reg variable is pointed at a new object; the previous instance is
                    // already held by the collection, so it is not affected.
                    reg = new RCardRegionRestrictions();
                    reg.AquirerNet = CardOnlineAquirerNetTypes.mastercard;
                    reg.PermitCardCurrency = BitUtility.BitGet(target_CRRE, CardRestrictionRegionFlags.b4);
                    reg.PermitCountryCurrency = BitUtility.BitGet(target_CRRE, CardRestrictionRegionFlags.b5);
                    reg.PermitAlienCurrency = BitUtility.BitGet(target_CRRE, CardRestrictionRegionFlags.b6);
                    RegionRestrictionsCollection.Add(reg);

                    reg = new RCardRegionRestrictions();
                    reg.AquirerNet = CardOnlineAquirerNetTypes.jcb;
                    reg.PermitCardCurrency = BitUtility.BitGet(target_CRRE, CardRestrictionRegionFlags.b8);
                    reg.PermitCountryCurrency = BitUtility.BitGet(target_CRRE, CardRestrictionRegionFlags.b9);
                    reg.PermitAlienCurrency = BitUtility.BitGet(target_CRRE, CardRestrictionRegionFlags.b10);
                    RegionRestrictionsCollection.Add(reg);

                    reg = new RCardRegionRestrictions();
                    reg.AquirerNet = CardOnlineAquirerNetTypes.unionPay;
                    reg.PermitCardCurrency = BitUtility.BitGet(target_CRRE, CardRestrictionRegionFlags.b12);
                    reg.PermitCountryCurrency = BitUtility.BitGet(target_CRRE, CardRestrictionRegionFlags.b13);
                    reg.PermitAlienCurrency = BitUtility.BitGet(target_CRRE, CardRestrictionRegionFlags.b14);
                    RegionRestrictionsCollection.Add(reg);
				#endregion
            #endregion
        }

        /// <summary>
        /// These are the backing fields for the properties below. They are assigned only inside the
        /// setters, so every change raises a notification.
        /// </summary>
        CardOnlineMethodOfServices methodOfService;
        CardOnlineWorkingAreas workingArea;
        CardOnlineOperationTypes operationType;
        CardOnlineConversionTypes conversionType;
        CardOnlineOTBCodes oTBCode;
        ISum overdraftLimit;
        decimal? reserveBallance;
        RCardRegionRestrictionsCollection regionRestrictionsCollection;
        CardOnlineOverdraftLimitCheckEvents overdraftLimitCheckEvent;
        CardOnlineCardRestrictionConditions cardRestrictionCondition;
        Boolean banForNonPINOperation;
        Boolean banForInstantReplenishment;
        IList<ICardLimitActivityBase> limitActivities;
        ICurrency currency;

        public CardOnlineMethodOfServices MethodOfService { get { return methodOfService; } set { methodOfService = value; RaisePropertyChanged(() => MethodOfService); } }

        public CardOnlineWorkingAreas WorkingArea { get { return workingArea; } set { workingArea = value; RaisePropertyChanged(() => WorkingArea); } }

        public CardOnlineOperationTypes OperationType { get { return operationType; } set { operationType = value; RaisePropertyChanged(() => OperationType); } }

        public CardOnlineConversionTypes ConversionType { get { return conversionType; } set { conversionType = value; RaisePropertyChanged(() => ConversionType); } }

        public CardOnlineOTBCodes OTBCode { get { return oTBCode; } set { oTBCode = value; RaisePropertyChanged(() => OTBCode); } }

        public ISum OverdraftLimit { get { return overdraftLimit; } set { overdraftLimit = value; RaisePropertyChanged(() => OverdraftLimit); } }

        /// <summary>
        /// VirtCheckValue adds an error when this value rounds to more than 999.
        /// </summary>
        [RValidateProperty]
        public decimal? ReserveBallance { get { return reserveBallance; } set { reserveBallance = value; RaisePropertyChanged(() => ReserveBallance); } }

        /// <summary>
        /// The setter converts with as, so a collection of any other
        /// ICardRegionRestrictionsCollection type is stored as null, and the notification still
        /// fires.
        /// </summary>
        public ICardRegionRestrictionsCollection RegionRestrictionsCollection { get { return regionRestrictionsCollection; } set { regionRestrictionsCollection = value as RCardRegionRestrictionsCollection; RaisePropertyChanged(() => RegionRestrictionsCollection); } }

        public CardOnlineOverdraftLimitCheckEvents OverdraftLimitCheckEvent { get { return overdraftLimitCheckEvent; } set { overdraftLimitCheckEvent = value; RaisePropertyChanged(() => OverdraftLimitCheckEvent); } }

        public CardOnlineCardRestrictionConditions CardRestrictionCondition { get { return cardRestrictionCondition; } set { cardRestrictionCondition = value; RaisePropertyChanged(() => CardRestrictionCondition); } }

        public bool BanForNonPINOperation { get { return banForNonPINOperation; } set { banForNonPINOperation = value; RaisePropertyChanged(() => BanForNonPINOperation); } }

        public bool BanForInstantReplenishment { get { return banForInstantReplenishment; } set { banForInstantReplenishment = value; RaisePropertyChanged(() => BanForInstantReplenishment); } }

        /// <summary>
        /// Validation of this property gathers the errors that the activities themselves already
        /// hold.
        /// </summary>
        [RValidateProperty]
        public IList<ICardLimitActivityBase> LimitActivities { get { return limitActivities; } set { limitActivities = value; RaisePropertyChanged(() => LimitActivities); } }

        /// <summary>
        /// Only the eight-argument constructor sets this; CopyTo does not copy it.
        /// </summary>
        public ICurrency Currency { get { return currency; } private set { currency = value; RaisePropertyChanged(() => Currency); } }

        /// <summary>
        /// Starts from the base class's errors for the property and appends errors for two property
        /// names; every other name gets only the base result. The names are compared as exact
        /// strings, so renaming either property means updating these literals.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errCollection = base.VirtCheckValue(propName, propValue);

            if (propName == "ReserveBallance")
            {
                if (ReserveBallance != null)
                {
                    // Math.Round uses banker's rounding here, so 999.4 passes, 999.5 rounds to
                    // 1000 and fails, and 1000.5 rounds to 1000 and fails. A negative value never
                    // fails this check.
                    if (Math.Round(ReserveBallance.Value) > 999)
                    {
                        IError err = new RError("TEXT", @"Нарушена размерность поля 'Дополнительный процент'");
                        errCollection.Add(err);
                    }
                }
            }
            else if (propName == "LimitActivities")
            {
                // Collects errors each limit activity already carries instead of checking values
                // here, so LimitActivities must be non-null when this name is validated.
                foreach (ICardLimitActivityBase limitActivity in LimitActivities)
                {
                    foreach (ICardValidationError validationError in limitActivity.ValidationErrors)
                    {
                        errCollection.AddRange(validationError.Errors);
                    }
                }
            }

            return errCollection;
        }

        /// <summary>
        /// Encodes the properties into the six codes the constructor reads. SRVF, COTB, CRCO and
        /// CRRE always get a value, OVDL can be null, and RSVB is whatever ReserveBallance holds.
        /// RegionRestrictionsCollection must be set before this call.
        /// </summary>
        public void GetOnlineParameters(out decimal? SRVF, out decimal? COTB, out decimal? OVDL, out decimal? RSVB, out decimal? CRCO, out decimal? CRRE)
        {
            #region SRVF logic emulate
                // Starts with no bits set, so any SRVF bit the constructor did not map comes back
                // cleared.
                RCardUsabilityRestrictionFlags target = RCardUsabilityRestrictionFlags.NoBits;
             
                Boolean FLAG_ST20 = false;
                Boolean FLAG_ST21 = false;
                // A ConversionType outside the four handled values leaves both conversion bits
                // clear, the same as Nothing.
                if (ConversionType == CardOnlineConversionTypes.Any)
                {
                    FLAG_ST20 = true;
                    FLAG_ST21 = true;
                }
                else if (ConversionType == CardOnlineConversionTypes.Nothing)
                {
                    FLAG_ST20 = false;
                    FLAG_ST21 = false;
                }
                else if (ConversionType == CardOnlineConversionTypes.Cash)
                {
                    FLAG_ST20 = false;
                    FLAG_ST21 = true;
                }
                else if (ConversionType == CardOnlineConversionTypes.MerchandisePayment)
                {
                    FLAG_ST20 = true;
                    FLAG_ST21 = false;
                }

                if (FLAG_ST21)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.AllowCashConversion);
                if (FLAG_ST20)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.AllowNonCashConversion);
                            

                Boolean FLAG_BO = false;
                Boolean FLAG_BN = false;
                // Any sets both operation bits, and a value outside the three handled ones sets
                // neither.
                if (OperationType == CardOnlineOperationTypes.Any)
                {
                    FLAG_BO = true;
                    FLAG_BN = true;
                }
                else if (OperationType == CardOnlineOperationTypes.Cash)
                {
                    FLAG_BO = true;
                    FLAG_BN = false;
                }
                else if (OperationType == CardOnlineOperationTypes.MerchandisePayment)
                {
                    FLAG_BO = false;
                    FLAG_BN = true;
                }

                if (FLAG_BO == true)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.AllowCashOperations);
                if (FLAG_BN == true)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.AllowNonCashOperations);

                
                Boolean FLAG_MS1 = false;
                Boolean FLAG_MS0 = false;
                // Manual is written as AllowNonOperationalService and Electron as
                // AllowOperationalService, matching how the constructor reads those same bits.
                if (MethodOfService == CardOnlineMethodOfServices.Any)
                {
                    FLAG_MS0 = true;
                    FLAG_MS1 = true;
                }
                else if (MethodOfService == CardOnlineMethodOfServices.Manual)
                {
                    FLAG_MS0 = true;
                    FLAG_MS1 = false;
                }
                else if (MethodOfService == CardOnlineMethodOfServices.Electron)
                {
                    FLAG_MS0 = false;
                    FLAG_MS1 = true;
                }
                if (FLAG_MS0)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.AllowNonOperationalService);
                if (FLAG_MS1)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.AllowOperationalService);

                // World, national, international and None mirror the constructor's two-bit code
                // exactly.
                Boolean FLAG_WA1 = false;
                Boolean FLAG_WA0 = false;
                if (WorkingArea == CardOnlineWorkingAreas.world)
                {
                    FLAG_WA1 = true;
                    FLAG_WA0 = true;
                }
                else if (WorkingArea == CardOnlineWorkingAreas.national)
                {
                    FLAG_WA1 = true;
                    FLAG_WA0 = false;
                }
                else if (WorkingArea == CardOnlineWorkingAreas.international)
                {
                    FLAG_WA1 = false;
                    FLAG_WA0 = true;
                }
                else if (WorkingArea == CardOnlineWorkingAreas.None)
                {
                    FLAG_WA1 = false;
                    FLAG_WA0 = false;
                }
                if (FLAG_WA1)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.ServicingArea2);
                if (FLAG_WA0)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.ServicingArea1);

                // This is the inverse mapping again: a restriction bit is set only when its check
                // event is absent. Example: if OverdraftLimitCheckEvent is CashOut alone, CashOut
                // stays clear while MerchandisePayment and StripeWalletTranslation are set.
                Boolean FLAG_OL0 = BitUtility.BitGet(OverdraftLimitCheckEvent, CardOnlineOverdraftLimitCheckEvents.MerchandisePayment);
                Boolean FLAG_OL1 = BitUtility.BitGet(OverdraftLimitCheckEvent, CardOnlineOverdraftLimitCheckEvents.CashOut);
                Boolean FLAG_OL2 = BitUtility.BitGet(OverdraftLimitCheckEvent, CardOnlineOverdraftLimitCheckEvents.StripeWalletTranslation);
                if (FLAG_OL2 == false)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.StripeWalletTranslation);
                if (FLAG_OL1 == false)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.CashOut);
                if (FLAG_OL0 == false)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.MerchandisePayment);

                Boolean FLAG_PN = BanForNonPINOperation;
                if (FLAG_PN == true)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.NotAllowOperationWithoutPIN);

                Boolean FLAG_BI = BanForInstantReplenishment;
                if (FLAG_BI == true)
                    target = BitUtility.BitSet(target, RCardUsabilityRestrictionFlags.NotAllowInstantReplenishment);

                // The flags pass through Int32 before widening to decimal, so SRVF is always a
                // whole number.
                SRVF = (decimal?)(Int32)target;
            #endregion

            #region COTB logic emulate
                // Every code other than enable, including values outside the enum, is written as
                // 1.
                COTB = (decimal?)(OTBCode == CardOnlineOTBCodes.enable ? 0 : 1);
            #endregion

            #region OVDL logic emulate
                // The result is null when there is no sum or the sum has no minimal-unit amount.
                OVDL = (OverdraftLimit == null || OverdraftLimit.AmountInMinimalUnit == null) ? null : (decimal?)OverdraftLimit.AmountInMinimalUnit.Value;
            #endregion

            #region RSVB logic emulate
                RSVB = ReserveBallance;
            #endregion

            #region CRCO logic emulate
                CRCO = (decimal?)(Int32)CardRestrictionCondition;
            #endregion

            #region CRRE logic emulate
                // Starts empty and ORs in bits per region entry. Entries for other networks add
                // nothing, and two entries for one network combine. Example: a visa entry
                // permitting card and alien currency plus a jcb entry permitting country currency
                // gives b0 | b2 | b9.
                CardRestrictionRegionFlags target_CRRE = (CardRestrictionRegionFlags)0;
               foreach (ICardRegionRestrictions currRegion in RegionRestrictionsCollection)
                {
                    if (currRegion.AquirerNet == CardOnlineAquirerNetTypes.visa)
                    {
                        if (currRegion.PermitCardCurrency)
                            target_CRRE = BitUtility.BitSet(target_CRRE, CardRestrictionRegionFlags.b0);
                        if (currRegion.PermitCountryCurrency)
                            target_CRRE = BitUtility.BitSet(target_CRRE, CardRestrictionRegionFlags.b1);
                        if (currRegion.PermitAlienCurrency)
                            target_CRRE = BitUtility.BitSet(target_CRRE, CardRestrictionRegionFlags.b2);
                    }
                    else if (currRegion.AquirerNet == CardOnlineAquirerNetTypes.mastercard)
                    {
                        if (currRegion.PermitCardCurrency)
                            target_CRRE = BitUtility.BitSet(target_CRRE, CardRestrictionRegionFlags.b4);
                        if (currRegion.PermitCountryCurrency)
                            target_CRRE = BitUtility.BitSet(target_CRRE, CardRestrictionRegionFlags.b5);
                        if (currRegion.PermitAlienCurrency)
                            target_CRRE = BitUtility.BitSet(target_CRRE, CardRestrictionRegionFlags.b6);
                    }
                    else if (currRegion.AquirerNet == CardOnlineAquirerNetTypes.jcb)
                    {
                        if (currRegion.PermitCardCurrency)
                            target_CRRE = BitUtility.BitSet(target_CRRE, CardRestrictionRegionFlags.b8);
                        if (currRegion.PermitCountryCurrency)
                            target_CRRE = BitUtility.BitSet(target_CRRE, CardRestrictionRegionFlags.b9);
                        if (currRegion.PermitAlienCurrency)
                            target_CRRE = BitUtility.BitSet(target_CRRE, CardRestrictionRegionFlags.b10);
                    }
                    else if (currRegion.AquirerNet == CardOnlineAquirerNetTypes.unionPay)
                    {
                        if (currRegion.PermitCardCurrency)
                            target_CRRE = BitUtility.BitSet(target_CRRE, CardRestrictionRegionFlags.b12);
                        if (currRegion.PermitCountryCurrency)
                            target_CRRE = BitUtility.BitSet(target_CRRE, CardRestrictionRegionFlags.b13);
                        if (currRegion.PermitAlienCurrency)
                            target_CRRE = BitUtility.BitSet(target_CRRE, CardRestrictionRegionFlags.b14);
                    }
                }

                CRRE = (decimal?)(Int32)target_CRRE;
            #endregion      
        }
        #region ICardOnlineParameters Members

        /// <summary>
        /// Copies every setting except Currency and LimitActivities; the region collection is
        /// copied through the collection's own CopyTo. The destination must be an
        /// RCardOnlineParameters whose OverdraftLimit and region collection are non-null, because
        /// the cast result and both of those are dereferenced directly.
        /// </summary>
        public void CopyTo(ICardOnlineParameters destination)
        {
            RCardOnlineParameters destination_ = destination as RCardOnlineParameters;

            destination_.MethodOfService = MethodOfService;
            destination_.WorkingArea = WorkingArea;

            destination_.OperationType = OperationType;
            destination_.ConversionType = ConversionType;
            destination_.OTBCode = OTBCode;
            // Writes the currency and amount into the destination's existing sum rather than
            // assigning this object's sum to it.
            destination_.OverdraftLimit.Currency = OverdraftLimit.Currency;
            destination_.OverdraftLimit.AmountInMinimalUnit = OverdraftLimit.AmountInMinimalUnit;
            destination_.ReserveBallance = ReserveBallance;
            
            ((RCardRegionRestrictionsCollection)RegionRestrictionsCollection).CopyTo(destination.RegionRestrictionsCollection as RCardRegionRestrictionsCollection);
            destination_.OverdraftLimitCheckEvent = OverdraftLimitCheckEvent;
            destination_.CardRestrictionCondition = CardRestrictionCondition;
            destination_.BanForNonPINOperation = BanForNonPINOperation;
            destination_.BanForInstantReplenishment = BanForInstantReplenishment;
        }

        /// <summary>
        /// Merges this object's limit activities into destination by ActivityVariant. A matching
        /// entry is overwritten through the activity's CopyTo; otherwise this object's own instance
        /// is added, so both lists then hold the same object. Destination entries with no
        /// counterpart here are left unchanged.
        /// </summary>
        public void LimitActivitiesCopyTo(IList<ICardLimitActivityBase> destination)
        {
            ICardLimitActivityBase destinationCardLimitActivityBase;
            foreach (ICardLimitActivityBase clab in LimitActivities)
            {
                // If destination holds several entries with one variant, only the first is
                // updated. Items added in earlier iterations are included in the search, so when
                // two activities here share a variant, the second is copied into the first.
                destinationCardLimitActivityBase = destination.Where(p => p.ActivityVariant == clab.ActivityVariant).FirstOrDefault();
                if (destinationCardLimitActivityBase != null)
                {
                    clab.CopyTo(destinationCardLimitActivityBase);
                } else {
                    destination.Add(clab);
                }
            }
        }

        /// <summary>
        /// Copies all settings through CopyTo, then merges limit activities into
        /// destination.LimitActivities, which must be non-null. With addEmptyOnlineParameters true,
        /// the list is first replaced by the entries of a new empty limit-activity collection, so
        /// the merge fills those entries by variant and appends any variant not among them. With
        /// false, the merge runs on the destination's current list.
        /// </summary>
        public void CopyAllOnlineParametersTo(ICardOnlineParameters destination, bool addEmptyOnlineParameters)
        {
            CopyTo(destination);
            if (addEmptyOnlineParameters != false) {
            destination.LimitActivities.Clear();
            foreach (ICardLimitActivityBase limitActivity in new RCardLimitActivityCollection().EmptyLimitActivityCollection) {
                destination.LimitActivities.Add(limitActivity);
                }
            }
            LimitActivitiesCopyTo(destination.LimitActivities);
        }

        #endregion
    }
}
