/*
 * Holds the settings of one activity limit: period unit, length and start point, activation
 * method, reset flag, validation flag, and count and amount caps. Each setting is a decimal
 * column, with typed enum views over some of them. A lazily built static template defines what an
 * empty limit is. IsEmptyLimitActivity compares an item with that template, and SetEmpty copies
 * the template into an item through CopyTo. ValidationErrors builds a new error list on every
 * read. Property getters call CheckLoad first, so reading a value may load the object.
 */
using System;
using System.Linq.Expressions;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Card;

namespace QUARATOR.Card.Model.Implementation
{
    [RLoadProcedure("DUMMY", ThisOnly = true)]
    [RSavedProcedure("DUMMY", ThisOnly = true)]
    [RDeleteProcedure("DUMMY", ThisOnly = true)]
    public class RCardLimitActivityBase : RBaseObject, ICardLimitActivityBase
    {
        private RCardValidationErrorCollection validationErrors;
        private Decimal activityVariantID;
        private Decimal activizationMethodPeriod;
        private Decimal activityControlPeriodReset;
        /// <summary>
        /// Nullable. A fresh object has null here while the template has 1, so a newly constructed
        /// item is not empty until SetEmpty is called.
        /// </summary>
        private Decimal? activityPeriodPoint;
        private Decimal activityLimitsFlag;
        /// <summary>
        /// Unit and length start at 1 and every cap starts at -1, the same values the template
        /// uses.
        /// </summary>
        private Decimal activityUnitPeriod = 1;
        private Decimal activityLengthPeriod = 1;
        private Decimal activityCountAllPeriod = -1;
        private Decimal activityCountRetailPeriod = -1;
        private Decimal activityAmountAllPeriod = -1;
        private Decimal activityAmountCashPeriod = -1;
        private Decimal activityAmountRetailPeriod = -1;
        private Decimal activityAmountTransferPeriod = -1;
        private Decimal actualConstantCurrency = -1;
        private Decimal actualCashConstant = -1;

        public RCardLimitActivityBase()
        {
        }

        /// <summary>
        /// Validation runs only while the validation flag is not DoNotValidate. Checked errors are
        /// keyed by the property they concern.
        /// </summary>
        public RCardValidationErrorCollection ValidationErrors
        {
            get
            {
                // The label numbers limits from 1, so variant 0 appears as limit 1.
                String limitNameText = "Лимит активности " + (((Int32)this.ActivityVariant) + 1).ToString();
                // A new collection replaces the previous one on every read, so errors from an
                // earlier read are not kept.
                validationErrors = new RCardValidationErrorCollection();
                if (this.ActivityLimitValidateType != ActivityLimitValidateType.DoNotValidate)
                {
                    //Отсутствует период действия лимита
                    if (this.ActivityLengthPeriod <= 0)
                    {
                        // A length of zero or less is reported; for example, 0 fails and 1 passes.
                        validationErrors.AddError("ActivityLengthPeriod", new RErrorCollection { new RError("TEXT", limitNameText + ": неверно задана продолжительность по периоду") });
                    }

                    // For weeks the start point must be exactly 1. A null point also fails,
                    // because the lifted != against 1 is true.
                    if (this.LimitTimeUnitType == LimitTimeUnitType.Week)
                    {
                        if (this.ActivityPeriodPoint != 1)
                        {
                            validationErrors.AddError("ActivityPeriodPoint", new RErrorCollection { new RError("TEXT", limitNameText + ": неверно задан день отсчета по периоду") });
                        }
                    }
                    else
                        if (this.LimitTimeUnitType == LimitTimeUnitType.LimitPeriodHalfMonth)
                        {
                            // For half-months any point from 0 to 7 inclusive passes. A null point
                            // passes too, because both lifted comparisons with null are false.
                            if (this.ActivityPeriodPoint < 0 || this.ActivityPeriodPoint > 7)
                            {
                                validationErrors.AddError("ActivityPeriodPoint", new RErrorCollection { new RError("TEXT", limitNameText + ": неверно задан день отсчета по периоду") });
                            }
                        }
                        else
                            if (this.LimitTimeUnitType == LimitTimeUnitType.Month)
                            {
                                // For months the range is 0 to 31 inclusive. Other time units have
                                // no point check.
                                if (this.ActivityPeriodPoint < 0 || this.ActivityPeriodPoint > 31)
                                {
                                    validationErrors.AddError("ActivityPeriodPoint", new RErrorCollection { new RError("TEXT", limitNameText + ": неверно задан день отсчета по периоду") });
                                }
                            }
                }

                return validationErrors;
            }
        }

        /// <summary>
        /// One value is mapped under two names: the saved column and the load input parameter. The
        /// variant therefore also selects which record is loaded.
        /// </summary>
        [RSavedProperty("B21ACVR", "ActivityVariant")]
        [RSavedProperty("Variant_", "", LoadOraType = QUARATOR.Common.DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
        protected Decimal ActivityVariantID
        {
            get
            {
                CheckLoad();
                return activityVariantID;
            }
            set
            {
                // A raw change also notifies the enum view, so bindings on either property
                // refresh.
                activityVariantID = value;
                NotifyPropertyChanged(() => this.ActivityVariantID);
                NotifyPropertyChanged(() => this.ActivityVariant);
                NotifyPropertyChanged("Changed");
            }
        }

        public LimitActivityVariants ActivityVariant
        {
            get
            {
                CheckLoad();
                return (LimitActivityVariants)ActivityVariantID;
            }
            set
            {
                // The enum setter writes the field directly. It raises only its own notification,
                // not ActivityVariantID or "Changed".
                activityVariantID = (Decimal)value;
                RaisePropertyChanged(() => this.ActivityVariant);
            }
        }


        [RSavedProperty("B21ACMT", "ActivizationMethodPeriod")]
        protected Decimal ActivizationMethodPeriod
        {
            get
            {
                CheckLoad();
                return activizationMethodPeriod;
            }
            set
            {
                activizationMethodPeriod = value;
                NotifyPropertyChanged(() => this.ActivizationMethodPeriod);
                NotifyPropertyChanged("Changed");
            }
        }
        public LimitActivationMethodType LimitActivationMethodType
        {
            get
            {
                // This view has no CheckLoad of its own; reading ActivizationMethodPeriod performs
                // it.
                return (LimitActivationMethodType)ActivizationMethodPeriod;
            }
            set
            {
                ActivizationMethodPeriod = (Decimal)value;
                NotifyPropertyChanged("LimitActivationMethodType");
            }
        }

        [RSavedProperty("B21ACRS", "ActivityControlPeriodReset")]
        public Boolean ActivityControlPeriodReset
        {
            get
            {
                CheckLoad();
                // Stored as 1 or 0; any stored value other than 1 reads as false.
                return activityControlPeriodReset == 1;
            }
            set
            {
                activityControlPeriodReset = (Decimal)(value == true ? 1 : 0);
                NotifyPropertyChanged(() => this.ActivityControlPeriodReset);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B21ACUN", "ActivityUnitPeriod")]
        public Decimal ActivityUnitPeriod
        {
            get
            {
                CheckLoad();
                return activityUnitPeriod;
            }
            set
            {
                activityUnitPeriod = value;
                NotifyPropertyChanged(() => this.ActivityUnitPeriod);
                NotifyPropertyChanged("Changed");
            }
        }

        public LimitTimeUnitType LimitTimeUnitType
        {
            get
            {
                // The unit is stored as a decimal and cast to the enum. The validation above
                // branches on this view.
                return (LimitTimeUnitType)ActivityUnitPeriod;
            }
            set
            {
                ActivityUnitPeriod = (Decimal)value;
                NotifyPropertyChanged(() => this.LimitTimeUnitType);
            }
        }

        [RSavedProperty("B21ACPO", "ActivityPeriodPoint")]
        public Decimal? ActivityPeriodPoint
        {
            get
            {
                CheckLoad();
                return activityPeriodPoint;
            }
            set
            {
                activityPeriodPoint = value;
                NotifyPropertyChanged(() => this.ActivityPeriodPoint);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B21ACLN", "ActivityLengthPeriod")]
        public Decimal ActivityLengthPeriod
        {
            get
            {
                CheckLoad();
                return activityLengthPeriod;
            }
            set
            {
                activityLengthPeriod = value;
                NotifyPropertyChanged(() => this.ActivityLengthPeriod);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B21ACCA", "ActivityCountAllPeriod")]
        public Decimal ActivityCountAllPeriod
        {
            get
            {
                CheckLoad();
                return activityCountAllPeriod;
            }
            set
            {
                activityCountAllPeriod = value;
                NotifyPropertyChanged(() => this.ActivityCountAllPeriod);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B21ACCR", "ActivityCountRetailPeriod")]
        public Decimal ActivityCountRetailPeriod
        {
            get
            {
                CheckLoad();
                return activityCountRetailPeriod;
            }
            set
            {
                activityCountRetailPeriod = value;
                NotifyPropertyChanged(() => this.ActivityCountRetailPeriod);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B21ACAA", "ActivityAmountAllPeriod")]
        public Decimal ActivityAmountAllPeriod
        {
            get
            {
                CheckLoad();
                return activityAmountAllPeriod;
            }
            set
            {
                activityAmountAllPeriod = value;
                NotifyPropertyChanged(() => this.ActivityAmountAllPeriod);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B21ACAC", "ActivityAmountCashPeriod")]
        public Decimal ActivityAmountCashPeriod
        {
            get
            {
                CheckLoad();
                return activityAmountCashPeriod;
            }
            set
            {
                activityAmountCashPeriod = value;
                NotifyPropertyChanged(() => this.ActivityAmountCashPeriod);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B21ACAR", "ActivityAmountRetailPeriod")]
        public Decimal ActivityAmountRetailPeriod
        {
            get
            {
                CheckLoad();
                return activityAmountRetailPeriod;
            }
            set
            {
                activityAmountRetailPeriod = value;
                NotifyPropertyChanged(() => this.ActivityAmountRetailPeriod);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B21ACAT", "ActivityAmountTransferPeriod")]
        public Decimal ActivityAmountTransferPeriod
        {
            get
            {
                CheckLoad();
                return activityAmountTransferPeriod;
            }
            set
            {
                activityAmountTransferPeriod = value;
                NotifyPropertyChanged(() => this.ActivityAmountTransferPeriod);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B21ACLF", "ActivityLimitsFlag")]
        public Decimal ActivityLimitsFlag
        {
            get
            {
                CheckLoad();
                return activityLimitsFlag;
            }
            set
            {
                activityLimitsFlag = value;
                NotifyPropertyChanged(() => this.ActivityLimitsFlag);
                NotifyPropertyChanged("Changed");
            }
        }
        public ActivityLimitValidateType ActivityLimitValidateType
        {
            get
            {
                // The setter notifies both names. Its "Changed" notification comes from the
                // ActivityLimitsFlag setter it calls.
                return (ActivityLimitValidateType)ActivityLimitsFlag;
            }
            set
            {
                ActivityLimitsFlag = (Decimal)value;
                NotifyPropertyChanged("ActivityLimitValidateType");
                NotifyPropertyChanged("ActivityLimitsFlag");
            }
        }

        [RSavedProperty("B21ACCC", "ActualConstantCurrency")]
        public Decimal ActualConstantCurrency
        {
            get
            {
                CheckLoad();
                return actualConstantCurrency;
            }
            set
            {
                actualConstantCurrency = value;
                NotifyPropertyChanged(() => this.ActualConstantCurrency);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B21ACCT", "ActualCashConstant")]
        public Decimal ActualCashConstant
        {
            get
            {
                CheckLoad();
                return actualCashConstant;
            }
            set
            {
                actualCashConstant = value;
                NotifyPropertyChanged(() => this.ActualCashConstant);
                NotifyPropertyChanged("Changed");
            }
        }
        /// <summary>
        /// Shared by all instances: it is created on first use and reused afterwards.
        /// </summary>
        private static RCardLimitActivityBase emptyLimitActivity;

        private static RCardLimitActivityBase EmptyLimitActivity
        {
            get
            {
                if (emptyLimitActivity == null)
                {
                    // The template is filled through the typed setters, so its enums are stored as
                    // the same decimals that real items hold and the comparisons line up.
                    emptyLimitActivity = new RCardLimitActivityBase();
                    emptyLimitActivity.New = true;
                    emptyLimitActivity.ActivityLimitValidateType = ActivityLimitValidateType.DoNotValidate;
                    emptyLimitActivity.ActivityControlPeriodReset = false;
                    emptyLimitActivity.LimitActivationMethodType = LimitActivationMethodType.AfterPeriodEnd;
                    emptyLimitActivity.LimitTimeUnitType = LimitTimeUnitType.Week;
                    emptyLimitActivity.ActivityLengthPeriod = 1;
                    emptyLimitActivity.ActivityPeriodPoint = 1;
                    emptyLimitActivity.ActivityAmountAllPeriod = -1;
                    emptyLimitActivity.ActivityAmountCashPeriod = -1;
                    emptyLimitActivity.ActivityAmountRetailPeriod = -1;
                    emptyLimitActivity.ActivityAmountTransferPeriod = -1;
                    emptyLimitActivity.ActivityCountAllPeriod = -1;
                    emptyLimitActivity.ActualConstantCurrency = -1;
                    emptyLimitActivity.ActivityCountRetailPeriod = -1;
                    emptyLimitActivity.ActualCashConstant = -1;
                }

                return emptyLimitActivity;
            }
        }

        /// <summary>
        /// Compares the 14 settings that CopyTo copies. Variant, PAN, New and Deleted are not
        /// compared, so an item of any variant can be empty. For example, an item equal to the
        /// template except for a cash amount of 5000 is not empty. Passing null throws a
        /// NullReferenceException, and reading the item's getters may trigger its load.
        /// </summary>
        public static Boolean IsEmptyLimitActivity(RCardLimitActivityBase limitActivity)
        {
            return
            (
                limitActivity.ActivityLimitValidateType == EmptyLimitActivity.ActivityLimitValidateType &&
                limitActivity.ActivityControlPeriodReset == EmptyLimitActivity.ActivityControlPeriodReset &&
                limitActivity.LimitActivationMethodType == EmptyLimitActivity.LimitActivationMethodType &&
                limitActivity.LimitTimeUnitType == EmptyLimitActivity.LimitTimeUnitType &&
                limitActivity.ActivityLengthPeriod == EmptyLimitActivity.ActivityLengthPeriod &&
                limitActivity.ActivityPeriodPoint == EmptyLimitActivity.ActivityPeriodPoint &&
                limitActivity.ActivityAmountAllPeriod == EmptyLimitActivity.ActivityAmountAllPeriod &&
                limitActivity.ActivityAmountCashPeriod == EmptyLimitActivity.ActivityAmountCashPeriod &&
                limitActivity.ActivityAmountRetailPeriod == EmptyLimitActivity.ActivityAmountRetailPeriod &&
                limitActivity.ActivityAmountTransferPeriod == EmptyLimitActivity.ActivityAmountTransferPeriod &&
                limitActivity.ActivityCountAllPeriod == EmptyLimitActivity.ActivityCountAllPeriod &&
                limitActivity.ActualConstantCurrency == EmptyLimitActivity.ActualConstantCurrency &&
                limitActivity.ActivityCountRetailPeriod == EmptyLimitActivity.ActivityCountRetailPeriod &&
                limitActivity.ActualCashConstant == EmptyLimitActivity.ActualCashConstant
            );
        }

        public void SetEmpty()
        {
            // The template is copied in through this item's setters, so every changed setting
            // raises its notification and "Changed".
            EmptyLimitActivity.CopyTo(this);
        }

        public Boolean IsEmpty
        {
            get
            {
                return IsEmptyLimitActivity(this);
            }
        }

        /// <summary>
        /// Copies the same settings that IsEmptyLimitActivity compares, through the interface
        /// setters, so after copying from the template the destination counts as empty. The variant
        /// is not copied.
        /// </summary>
        public void CopyTo(ICardLimitActivityBase destination)
        {
            destination.ActivityLimitValidateType = this.ActivityLimitValidateType;
            destination.ActivityControlPeriodReset = this.ActivityControlPeriodReset;
            destination.LimitActivationMethodType = this.LimitActivationMethodType;
            destination.LimitTimeUnitType = this.LimitTimeUnitType;
            destination.ActivityLengthPeriod = this.ActivityLengthPeriod;
            destination.ActivityPeriodPoint = this.ActivityPeriodPoint;
            destination.ActivityAmountAllPeriod = this.ActivityAmountAllPeriod;
            destination.ActivityAmountCashPeriod = this.ActivityAmountCashPeriod;
            destination.ActivityAmountRetailPeriod = this.ActivityAmountRetailPeriod;
            destination.ActivityAmountTransferPeriod = this.ActivityAmountTransferPeriod;
            destination.ActivityCountAllPeriod = this.ActivityCountAllPeriod;
            destination.ActualConstantCurrency = this.ActualConstantCurrency;
            destination.ActivityCountRetailPeriod = this.ActivityCountRetailPeriod;
            destination.ActualCashConstant = this.ActualCashConstant;
        }

        #region ICardLimitActivityBase Members
        /// <summary>
        /// Returns the class property, so each read produces a newly built error collection.
        /// </summary>
        ICardValidationErrorCollection ICardLimitActivityBase.ValidationErrors
        {
            get { return this.ValidationErrors; }
        }

        #endregion
    }
}
