/*
 * Represents a card group record that is loaded, saved and deleted through database procedures
 * named in its class attributes, and exposes the group's settings as properties. Each getter calls
 * CheckLoad before returning its backing field. Each setter stores the value and raises change
 * notifications, mostly including a generic "Changed" event. Related objects (design, BIN range,
 * online parameters, limit rows, additional info) are cached in fields and built on first read. On
 * save, NeedToSaveBase first copies the online parameter values back into the fields and marks
 * empty limit rows deleted. VirtSaveBase then writes the pending limit rows and the additional
 * info. RCardGroupXML and RLoadFromXMLGroupService move a group to and from XML through the
 * database.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Card;
using QUARATOR.Card.PLSQL.Implementation;
using QUARATOR.Card.PLSQL.StroredProcedures;
using QUARATOR.Common;
using QUARATOR.Business.Agree;
using QUARATOR.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;

namespace QUARATOR.Card.Model.Implementation
{
    /// <summary>
    /// The class attributes map ID, TypeID, New and Name to procedure parameters; ID is InputOutput
    /// on save, so the procedure can write the group code back, while New is only sent on save and
    /// never loaded.
    /// </summary>
    [RSavedProcedure("RCARD_NET.Save_CardGroup", AutoAddErrorParam = true, ThisOnly = true)]
    [RLoadProcedure("RCARD_NET.Load_CardGroup", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nCGCD", "p_nCGCD", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("B30OBTP", "p_nOBTP", "TypeID", DeleteName = "")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("B30CGDS", "p_sCGDS", "Name")]
    [RDeleteProcedure("RCARD_NET.Delete_CardGroup", AutoAddErrorParam = true, ThisOnly = true)]
    public class RCardGroup : ROverloadedOnServerObject, ICardGroup
    {
        /// <summary>
        /// In-memory flag behind IsDelete; it has no saved-property attribute and is not tied to
        /// VirtDelete or to the limit rows' Deleted flag.
        /// </summary>
        private bool _isDel;
        /// <summary>
        /// Backing fields for the saved properties below; they hold valid data only after CheckLoad
        /// has run, which every getter does first.
        /// </summary>
        private decimal? serviceFlag;
        private decimal activityLimitsFlag;
        private int designCode;
        private decimal? codeOTB;
        private decimal smDebFlagOffline;
        private decimal smDebLimitAmnt;
        private decimal smDebLimAmntNoPin;
        private decimal smDebLimTrxnOffl;
        private decimal smDebOfflinePeriod;
        private decimal smDebRiskCategory;
        private decimal smDebOverdOffServ;
        private decimal smartCardTypeModel;
        private decimal? cardRestrictionCondition;
        private int issBINRangCode;
        private decimal agreementCode;
        private int linkCardMax;
        private decimal? overdraftLimit;
        private decimal? expiryMonth;
        private decimal? cardRestrictionRegion;
        private decimal? reserveBallance;
        private decimal smDebCoefTrxnOffl;
        private decimal smDebCoefRateLimit;
        private decimal smDebCoefOfflPeriod;
        private decimal smDebCoefLimAmnt;
        private decimal? objFCHF;

        public RCardGroup() { }

        public RCardGroup(decimal ID) : base(ID) { }

        /// <summary>
        /// Passes the new-object flag to the base; SetAsNew in the subclass reaches the same state
        /// on an existing instance by setting New and an ID of 0.
        /// </summary>
        public RCardGroup(bool IsNew) : base(IsNew) { }

        /// <summary>
        /// Assigns the default card group type only when nothing has set TypeID yet; the subclass
        /// sets its own type before calling this, so its value is kept.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            if (this.TypeID == 0)
            {
                SetTypeID(RObjectStandardTypes.CargGroup);
            }
        }

        /// <summary>
        /// Passed to the RCardGroupAddInfo constructor when additional info is first built; the
        /// subclass returns true.
        /// </summary>
        protected virtual bool IsSimpleAddInfoMetadata { get { return false; } }

        private RCardGroupAddInfo additionalInfo;
        /// <summary>
        /// Built once from the current ID and loaded right away; later reads return the same
        /// object. Its ID is the negated group ID, e.g. group 42 gives -42.
        /// </summary>
        public RCardGroupAddInfo AdditionalInfo
        {
            get
            {
                CheckLoad();
                if (additionalInfo == null)
                {
                    additionalInfo = new RCardGroupAddInfo(ID, IsSimpleAddInfoMetadata);
                    additionalInfo.Load();
                }
                return additionalInfo;
            }
        }

        #region ICardGroup Members

        /// <summary>
        /// The six internal nullable properties (ServiceFlag, CodeOTB, OverdraftLimit,
        /// ReserveBallance, CardRestrictionCondition, CardRestrictionRegion) feed OnlineParameters
        /// when it is built. NeedToSaveBase also overwrites them from that object.
        /// </summary>
        [RSavedProperty("B30SRVF", "p_nSRVF")]
        internal decimal? ServiceFlag
        {
            get
            {
                CheckLoad();
                return serviceFlag;
            }
            set
            {
                serviceFlag = value;
                NotifyPropertyChanged(() => ServiceFlag);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30ACLF", "p_nACLF")]
        public decimal ActivityLimitsFlag
        {
            get
            {
                CheckLoad();
                return activityLimitsFlag;
            }
            set
            {
                activityLimitsFlag = value;
                NotifyPropertyChanged(() => ActivityLimitsFlag);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30DECO", "p_nDECO")]
        public int DesignCode
        {
            get
            {
                CheckLoad();
                return designCode;
            }
            // Changing the code drops the cached design object, so the next CardDesign read
            // resolves it again from the new code.
            set
            {
                designCode = value;

                NotifyPropertyChanged(() => DesignCode);
                objCardDesign = null;
                NotifyPropertyChanged(() => CardDesign);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30COTB", "p_nCOTB")]
        internal decimal? CodeOTB
        {
            get
            {
                CheckLoad();
                return codeOTB;
            }
            set
            {
                codeOTB = value;
                NotifyPropertyChanged(() => CodeOTB);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30SDFO", "p_nSDFO")]
        public decimal SmDebFlagOffline
        {
            get
            {
                CheckLoad();
                return smDebFlagOffline;
            }
            set
            {
                smDebFlagOffline = value;
                NotifyPropertyChanged(() => SmDebFlagOffline);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30SDLA", "p_nSDLA")]
        public decimal SmDebLimitAmnt
        {
            get
            {
                CheckLoad();
                return smDebLimitAmnt;
            }
            set
            {
                smDebLimitAmnt = value;
                NotifyPropertyChanged(() => SmDebLimitAmnt);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30SDWP", "p_nSDWP")]
        public decimal SmDebLimAmntNoPin
        {
            get
            {
                CheckLoad();
                return smDebLimAmntNoPin;
            }
            set
            {
                smDebLimAmntNoPin = value;
                NotifyPropertyChanged(() => SmDebLimAmntNoPin);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30SDLT", "p_nSDLT")]
        public decimal SmDebLimTrxnOffl
        {
            get
            {
                CheckLoad();
                return smDebLimTrxnOffl;
            }
            set
            {
                smDebLimTrxnOffl = value;
                NotifyPropertyChanged(() => SmDebLimTrxnOffl);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30SDOP", "p_nSDOP")]
        public decimal SmDebOfflinePeriod
        {
            get
            {
                CheckLoad();
                return smDebOfflinePeriod;
            }
            set
            {
                smDebOfflinePeriod = value;
                NotifyPropertyChanged(() => SmDebOfflinePeriod);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30SDRC", "p_nSDRC")]
        public decimal SmDebRiskCategory
        {
            get
            {
                CheckLoad();
                return smDebRiskCategory;
            }
            set
            {
                smDebRiskCategory = value;
                NotifyPropertyChanged(() => SmDebRiskCategory);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30SDOO", "p_nSDOO")]
        public decimal SmDebOverdOffServ
        {
            get
            {
                CheckLoad();
                return smDebOverdOffServ;
            }
            set
            {
                smDebOverdOffServ = value;
                NotifyPropertyChanged(() => SmDebOverdOffServ);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30SCTM", "p_nSCTM")]
        public decimal SmartCardTypeModel
        {
            get
            {
                CheckLoad();
                return smartCardTypeModel;
            }
            set
            {
                smartCardTypeModel = value;
                NotifyPropertyChanged(() => SmartCardTypeModel);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30CRCO", "p_nCRCO")]
        internal decimal? CardRestrictionCondition
        {
            get
            {
                CheckLoad();
                return cardRestrictionCondition;
            }
            set
            {
                cardRestrictionCondition = value;
                NotifyPropertyChanged(() => CardRestrictionCondition);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30IBRC", "p_nIBRC")]
        public int IssBINRangCode
        {
            get
            {
                CheckLoad();
                return issBINRangCode;
            }
            // Changing the code drops the cached range object, so CardBinRange is looked up again
            // for the new code on its next read.
            set
            {
                issBINRangCode = value;
                NotifyPropertyChanged(() => IssBINRangCode);
                objCardBinRange = null;
                NotifyPropertyChanged(() => CardBinRange);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30AGRC", "p_nAGRC")]
        public decimal AgreementCode
        {
            get
            {
                CheckLoad();
                return agreementCode;
            }
            set
            {
                agreementCode = value;
                NotifyPropertyChanged(() => AgreementCode);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30LMAX", "p_nLMAX")]
        public int LinkCardMax
        {
            get
            {
                CheckLoad();
                return linkCardMax;
            }
            set
            {
                linkCardMax = value;
                NotifyPropertyChanged(() => LinkCardMax);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30OVDL", "p_nOVDL")]
        internal decimal? OverdraftLimit
        {
            get
            {
                CheckLoad();
                return overdraftLimit;
            }
            set
            {
                overdraftLimit = value;
                NotifyPropertyChanged(() => OverdraftLimit);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30EXPM", "p_nEXPM")]
        public decimal? ExpiryMonth
        {
            get
            {
                CheckLoad();
                return expiryMonth;
            }
            set
            {
                expiryMonth = value;
                NotifyPropertyChanged(() => ExpiryMonth);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30CRRE", "p_nCRRE")]
        internal decimal? CardRestrictionRegion
        {
            get
            {
                CheckLoad();
                return cardRestrictionRegion;
            }
            set
            {
                cardRestrictionRegion = value;
                NotifyPropertyChanged(() => CardRestrictionRegion);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30RSVB", "p_nRSVB")]
        internal decimal? ReserveBallance
        {
            get
            {
                CheckLoad();
                return reserveBallance;
            }
            set
            {
                reserveBallance = value;
                NotifyPropertyChanged(() => ReserveBallance);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B30SDCT", "p_nSDCT")]
        public decimal SmDebCoefTrxnOffl
        {
            get
            {
                CheckLoad();
                return smDebCoefTrxnOffl;
            }
            set
            {
                smDebCoefTrxnOffl = value;
                NotifyPropertyChanged(() => SmDebCoefTrxnOffl);
                NotifyPropertyChanged("Changed");
            }
        }
        [RSavedProperty("B30SDCR", "p_nSDCR")]
        public decimal SmDebCoefRateLimit
        {
            get { CheckLoad(); return smDebCoefRateLimit; }
            set
            {
                smDebCoefRateLimit = value;
                NotifyPropertyChanged(() => SmDebCoefRateLimit);
                NotifyPropertyChanged("Changed");
            }
        }
        [RSavedProperty("B30SDCP", "p_nSDCP")]
        public decimal SmDebCoefOfflPeriod
        {
            get { CheckLoad(); return smDebCoefOfflPeriod; }
            set
            {
                smDebCoefOfflPeriod = value;
                NotifyPropertyChanged(() => SmDebCoefOfflPeriod);
                NotifyPropertyChanged("Changed");
            }
        }
        [RSavedProperty("B30SDCL", "p_nSDCL")]
        public decimal SmDebCoefLimAmnt
        {
            get { CheckLoad(); return smDebCoefLimAmnt; }
            set
            {
                smDebCoefLimAmnt = value;
                NotifyPropertyChanged(() => SmDebCoefLimAmnt);
                NotifyPropertyChanged("Changed");
            }
        }

        private RCardDising objCardDesign;
        /// <summary>
        /// The getter resolves the design from the pool only when the code is above zero; for 0 or
        /// a negative code it returns null and tries again on every read.
        /// </summary>
        public RCardDising CardDesign
        {
            get
            {
                CheckLoad();
                if (objCardDesign == null && DesignCode > 0)
                {
                    // The as-cast leaves null when the pool returns another type, and the lookup
                    // is then repeated on the next read.
                    objCardDesign = RCardDesignCollectionPull.GetCardDesign(DesignCode) as RCardDising;
                }
                return objCardDesign;
            }
            // The setter writes the designCode field directly rather than the DesignCode property,
            // because that property would clear the design just stored. A design with ID 7 sets
            // the code to 7; null sets it to 0.
            set
            {
                if (objCardDesign != value)
                {
                    objCardDesign = value;

                    designCode = objCardDesign != null ? (int)objCardDesign.ID : 0;
                    NotifyPropertyChanged(() => CardDesign);
                    NotifyPropertyChanged(() => DesignCode);
                    NotifyPropertyChanged("Changed");
                }
            }
        }

        private ICardRange objCardBinRange;
        /// <summary>
        /// Works like CardDesign: the lookup runs only for a code above zero, and setting a range
        /// or null updates the code field directly.
        /// </summary>
        public ICardRange CardBinRange
        {
            get
            {
                CheckLoad();
                if (objCardBinRange == null && IssBINRangCode > 0)
                {
                    // Only an RCardRange survives the as-cast; any other result leaves the cache
                    // null.
                    objCardBinRange = (RCardDataRangeCollectionPull.GetCardRange(IssBINRangCode)) as RCardRange;
                }

                return objCardBinRange;
            }
            set
            {
                if (objCardBinRange != value)
                {
                    objCardBinRange = value;
                    issBINRangCode = objCardBinRange != null ? (int)objCardBinRange.ID : 0;
                    NotifyPropertyChanged(() => CardBinRange);
                    NotifyPropertyChanged(() => IssBINRangCode);
                    NotifyPropertyChanged("Changed");
                }
            }
        }

        private ICardOnlineParameters objOnlineParameters;
        /// <summary>
        /// Built once from the current values of the six internal fields, the resident currency and
        /// a copy of the limit rows list. Later changes to those properties do not reach this
        /// object. After it exists, NeedToSaveBase treats it as the source and copies its values
        /// back.
        /// </summary>
        public ICardOnlineParameters OnlineParameters
        {
            get
            {
                CheckLoad();

                if (objOnlineParameters == null)
                {
                    objOnlineParameters
                            = new RCardOnlineParameters(
                                            this.ServiceFlag
                                            , this.CodeOTB
                                            , RCurrency.ResidentCurrency
                                            , this.OverdraftLimit
                                            , this.ReserveBallance
                                            , this.CardRestrictionCondition
                                            , this.CardRestrictionRegion
                                            , this.limitActivitiesList);
                }
                return objOnlineParameters;
            }
        }

        /// <summary>
        /// The column that RCardGroupSeparateParameters uses to store its enable flags. Unlike the
        /// other setters, this one names the field in its notification and does not raise
        /// "Changed".
        /// </summary>
        [RSavedProperty("B30FCHF", "p_nFCHF")]
        protected decimal? FCHF
        {
            get { CheckLoad(); return objFCHF; }
            set
            {
                objFCHF = value;
                RaisePropertyChanged(() => objFCHF);
            }
        }

        /// <summary>
        /// Filled lazily by the LimitsCollection property. NeedToSaveBase reads this field
        /// directly.
        /// </summary>
        private ICardGroupLimitActivityCollection limitsCollection;
        #endregion

        #region RBaseObject Members
        /// <summary>
        /// Only limit rows that report NeedToSave are written, and each is stamped with the group
        /// ID first, so rows of a group that has just received its ID are tied to it.
        /// </summary>
        protected override void VirtSaveBase(IRSaveProvider pConnection)
        {
            foreach (var item in LimitsCollection)
            {
                if (item.NeedToSave)
                {
                    item.CardGroupeTypeCode = this.ID;
                    item.Save(pConnection);
                }
            }

            // Keeps the additional info keyed by the negated group ID, e.g. after SetAsNew and a
            // save that assigns 42, the info built for the old ID is switched to -42 before
            // saving.
            if (AdditionalInfo.ID != (-1) * this.ID) { AdditionalInfo.ID = (-1) * this.ID; }
            AdditionalInfo.Save(pConnection);
        }

        /// <summary>
        /// The group row is deleted before its limits and extra fields. This loop reads the
        /// property, so the limits collection is built if it has not been yet.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            base.VirtDelete(provider);
            foreach (var item in LimitsCollection)
            {
                item.Delete(provider);
            }
            AdditionalInfo.Delete(provider);
        }

        /// <summary>
        /// Delegates to RCardGroupXML and returns the group code reported by the database service,
        /// which throws if the service reports an error.
        /// </summary>
        protected override decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument)
        {
            RCardGroupXML xml = new RCardGroupXML(this);
            return xml.SaveFromXML(loadedFromXMLDocument, pConnection);
        }

        protected override bool NeedToSaveBase
        {
            // The cast holds because OnlineParameters is only ever built as RCardOnlineParameters
            // here. Reading it first also ensures limitsCollection exists: when the object is
            // constructed, its limitActivitiesList argument goes through the LimitsCollection
            // property.
            get
            {
                ((RCardOnlineParameters)OnlineParameters).GetOnlineParameters(
                out this.serviceFlag,
                out this.codeOTB,
                out this.overdraftLimit,
                out this.reserveBallance,
                out this.cardRestrictionCondition,
                out this.cardRestrictionRegion);
                bool needToSaveOfflineParameters = false;
                // Reads the field, not the property, so the limits collection must already exist
                // when this runs. Every row is flagged first; the second loop stops at the first
                // row that needs saving.
                foreach (var item in limitsCollection)
                {
                    // Deleted is recomputed on every check, so a row that became empty turns
                    // deleted and a row filled again is undeleted.
                    item.Deleted = item.IsEmpty;
                }
                foreach (var item in limitsCollection)
                {
                    if (item.NeedToSave)
                    {
                        needToSaveOfflineParameters = true;
                        break;
                    }
                }

                // The result reflects only the limit rows and the additional info.
                return needToSaveOfflineParameters || AdditionalInfo.NeedToSave;
            }
        }

        #endregion
        /// <summary>
        /// Builds and loads a new design collection from AgreementCode on every call; nothing is
        /// cached.
        /// </summary>
        public ICardDisingCollection getGroupDisigns()
        {
            RCardDisingCollection _result = new RCardDisingCollection(this.AgreementCode);
            _result.Load();
            return _result;
        }

        /// <summary>
        /// Loads a new range collection on every call; no group value is passed to it.
        /// </summary>
        public ICardDataRangeCollection getRanges()
        {
            RCardDataRangeCollection _result = new RCardDataRangeCollection();
            _result.Load();
            return _result;
        }

        /// <summary>
        /// Runs the date range procedure for this group's ID and returns the integer it writes to
        /// its out parameter, named days.
        /// </summary>
        public int GetCardGroupDateRange()
        {
            try
            {
                RGetCardDateRange _execService = new RGetCardDateRange(this.ID);
                int days;
                _execService.ExecuteProcedure(out days);
                return days;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Runs the expiry service with the card, this group and the start date, then returns the
        /// service's Result.
        /// </summary>
        public DateTime GetCardDateOfExpiry(ICard card, DateTime startingDate)
        {
            RGetCardDateOfExpiryService _execService = new RGetCardDateOfExpiryService(card, this, startingDate);
            _execService.Execute();
            return _execService.Result;
        }

        #region LimitsCollection

        void FillEmptyLimitsCollection()
        {
            // A collection with no rows is replaced by an empty template for this ID, and a single
            // row is expanded by FillToFullVariants. Two or more rows are left as loaded. The
            // property use in the single-row case does not recurse, because the field is already
            // set.
            if (limitsCollection.Count == 0)
            {
                limitsCollection = RCardGroupLimitActivityCollection.GetEmptyCollection(this.ID);
            }
            else if (limitsCollection.Count == 1)
            {
                (LimitsCollection as RCardGroupLimitActivityCollection).FillToFullVariants();
            }
        }

        /// <summary>
        /// Assigns the field before calling FillEmptyLimitsCollection, which reads both the field
        /// and this property.
        /// </summary>
        private ICardGroupLimitActivityCollection LimitsCollection
        {
            get
            {
                if (limitsCollection == null)
                {
                    limitsCollection = new RCardGroupLimitActivityCollection(this.ID);
                    FillEmptyLimitsCollection();
                }
                return limitsCollection;
            }
        }

        /// <summary>
        /// Returns a new list holding the same row objects, so adding or removing entries in it
        /// leaves the collection unchanged.
        /// </summary>
        IList<ICardLimitActivityBase> limitActivitiesList
        {
            get
            {
                return new List<ICardLimitActivityBase>(LimitsCollection);
            }
        }

        /// <summary>
        /// Reading CardDesign may trigger the pool lookup; a group without a resolvable design is
        /// never obsolete.
        /// </summary>
        public bool IsObsolete
        {
            get
            {
                return CardDesign != null && (this.CardDesign.ApplicationState == CardDesingStates.Obsolete);
            }
        }



        #endregion

        #region RXmlObject Members

        /// <summary>
        /// The XML comes from a database function evaluated for this group's ID, not from the
        /// in-memory property values.
        /// </summary>
        protected override string GetXML()
        {
            RCardGroupXML xml = new RCardGroupXML(this);
            return xml.GetXMLClobContent();
        }

        public bool IsDelete
        {
            get
            {
                return _isDel;
            }
            set
            {
                _isDel = value;
            }
        }

        #endregion

        /// <summary>
        /// Maps the interface Name to the base Name; the subclass repeats this mapping for its own
        /// interface implementation.
        /// </summary>
        string ICardGroup.Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }
    }

    /// <summary>
    /// Card group variant with type 1117 whose online parameter enable flags are kept in the FCHF
    /// column; it also asks for simple additional info metadata.
    /// </summary>
    public class RCardGroupSeparateParameters : RCardGroup, ICardGroupSeparateParameters
    {
        private RCardOnlineParametersEnableFlags? changeParameterFlag;

        public RCardGroupSeparateParameters(decimal ID) : base(ID) { }

        public RCardGroupSeparateParameters(bool IsNew) : base(IsNew) { }

        public RCardGroupSeparateParameters() { }

        /// <summary>
        /// Converted from FCHF on first read, via int to the enum. For example, FCHF 5 gives flags
        /// value 5, a fraction is truncated, and null gives 0. The cached value is then returned
        /// even if FCHF changes later. The setter updates both the cache and FCHF.
        /// </summary>
        public RCardOnlineParametersEnableFlags ChangeParameterFlag
        {
            get
            {
                CheckLoad();
                if (!changeParameterFlag.HasValue)
                {
                    if (FCHF != null)
                        changeParameterFlag = (RCardOnlineParametersEnableFlags)(int)FCHF.Value;
                    else changeParameterFlag = (RCardOnlineParametersEnableFlags)0;
                }
                return changeParameterFlag.Value;
            }
            set { changeParameterFlag = value; FCHF = (decimal?)changeParameterFlag; RaisePropertyChanged(() => ChangeParameterFlag); }
        }

        protected override bool IsSimpleAddInfoMetadata { get { return true; } }

        /// <summary>
        /// Sets type 1117 before base.Initialize, so the base class's TypeID check finds it already
        /// set.
        /// </summary>
        protected override void Initialize()
        {
            if (this.TypeID == 0)
            {
                SetTypeID(1117);
            }
            base.Initialize();
        }

        /// <summary>
        /// After this, the next save sends New and an ID of 0. VirtSaveBase then restamps limit
        /// rows and the additional info with whatever ID the group has at that point.
        /// </summary>
        public void SetAsNew()
        {
            this.New = true;
            this.SetID(0);
        }

        string ICardGroup.Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }
    }

    #region service
    /// <summary>
    /// Moves one group's data to and from XML through the database, using the group only for its
    /// ID.
    /// </summary>
    class RCardGroupXML
    {
        public RCardGroupXML(RCardGroup group)
        {
            Group = group;
        }

        public RCardGroup Group
        {
            get;
            set;
        }

        /// <summary>
        /// Reads one value for the bound group ID; when there is no row or the value is DBNull, the
        /// result is an empty string.
        /// </summary>
        public string GetXMLClobContent()
        {
            var result = string.Empty;
            var sql = "select RCARD_NET.CardGroup_GetXML(:nCGCD).GetClobVal() AS VAL from DUAL";

            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            var command = new RBaseCommand(sql);
            command.Parameters.Add("nCGCD", Group.ID);

            using (var reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                if (reader.Read())
                {
                    var val = reader["VAL"];
                    result = val != DBNull.Value ? val.ToString() : string.Empty;
                }
            }
            return result;
        }

        public decimal SaveFromXML(System.Xml.XmlNode node, IRSaveProvider provider)
        {
            // OuterXml includes the node's own element, not just its children.
            var xmlService = new RLoadFromXMLGroupService(node.OuterXml);
            xmlService.Execute(provider);
            // Any non-empty error text from the procedure becomes an RGeneralException carrying
            // the error parameter. Otherwise the CGCD output is returned.
            if (!string.IsNullOrEmpty(xmlService.Error))
            {
                throw new RGeneralException(xmlService.Error, xmlService.ErrorParam);
            }
            return xmlService.CGCD;
        }
    }

    /// <summary>
    /// The property attributes map ClobContent to the input parameter and CGCD, Error and
    /// ErrorParam to output parameters of the named procedure.
    /// </summary>
    [RServiceName("RCARD_NET.CardGroup_SaveFromClobXML", AutoAddErrorParam = false)]
    class RLoadFromXMLGroupService : RExecServiceAdapter
    {
        public RLoadFromXMLGroupService(string clobContent)
        {
            this.ClobContent = clobContent;
        }

        [RServiceProperty("p_sCLOB")]
        public string ClobContent
        {
            get;
            set;
        }

        [RServiceProperty("p_nCGCD", OutDbType = DbParameterType.Decimal, Direction = System.Data.ParameterDirection.Output)]
        public decimal CGCD
        {
            get;
            set;
        }

        [RServiceProperty("p_sError", OutDbType = DbParameterType.String, Size = 32000, Direction = System.Data.ParameterDirection.Output)]
        public string Error
        {
            get;
            set;
        }

        [RServiceProperty("p_sErrorParam", OutDbType = DbParameterType.String, Size = 32000, Direction = System.Data.ParameterDirection.Output)]
        public string ErrorParam
        {
            get;
            set;
        }
    }
    #endregion service
}
