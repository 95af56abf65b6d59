/*
 * Snapshot of one card-group limit activity, passed as parameters to the save procedure. The
 * constructor copies every value from the entity once, turning enums into their numeric values and
 * the reset flag into 1 or 0, so later changes to the entity are not seen.
 * RCardGroupLimitActivity's VirtSave and VirtDelete are its callers; the Deleted flag it carries
 * is what separates those two calls.
 */
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    /// <summary>
    /// Unlike the choose-tree procedure, this call has its error parameter added automatically.
    /// </summary>
    [RServiceNameAttribute("rcard_net.Save_CardGroupLimitActivity", AutoAddErrorParam = true)]
    class SaveCardGroupLimitActivityAdapter : RExecServiceAdapter
    {
        [RServicePropertyAttribute("AgreementCode")]
        public decimal AgreementCode
        {
            get;
            private set;
        }

        [RServicePropertyAttribute("ActivityVariant")]
        public decimal ActivityVariant
        {
            get;
            private set;
        }

        /// <summary>
        /// Carries LimitActivationMethodType, which the load mapper reads back from column B29ACMT.
        /// </summary>
        [RServicePropertyAttribute("ActivizationMethodPeriod")]
        public decimal ActivizationMethodPeriod
        {
            get;
            private set;
        }

        [RServicePropertyAttribute("ActivityControlPeriodReset")]
        public decimal ActivityControlPeriodReset
        {
            get;
            private set;
        }

        /// <summary>
        /// Carries LimitTimeUnitType, which the load mapper reads back from column B29ACUN.
        /// </summary>
        [RServicePropertyAttribute("ActivityUnitPeriod")]
        public decimal ActivityUnitPeriod
        {
            get;
            private set;
        }

        /// <summary>
        /// The only nullable parameter here; it takes the entity's ActivityPeriodPoint as it
        /// stands.
        /// </summary>
        [RServicePropertyAttribute("ActivityPeriodPoint")]
        public decimal? ActivityPeriodPoint
        {
            get;
            private set;
        }

        [RServicePropertyAttribute("ActivityLengthPeriod")]
        public decimal ActivityLengthPeriod
        {
            get;
            private set;
        }

        [RServicePropertyAttribute("ActivityCountAllPeriod")]
        public decimal ActivityCountAllPeriod
        {
            get;
            private set;
        }

        [RServicePropertyAttribute("ActualConstantCurrency")]
        public decimal ActualConstantCurrency
        {
            get;
            private set;
        }

        [RServicePropertyAttribute("ActivityCountRetailPeriod")]
        public decimal ActivityCountRetailPeriod
        {
            get;
            private set;
        }

        /// <summary>
        /// Carries ActivityLimitValidateType as a number, which the load mapper reads back from
        /// column B29ACLF.
        /// </summary>
        [RServicePropertyAttribute("ActivityLimitsFlag")]
        public decimal ActivityLimitsFlag
        {
            get;
            private set;
        }

        /// <summary>
        /// The group ID; GetEmptyCollection and FillToFullVariants set it on new items from the
        /// collection's GroupID.
        /// </summary>
        [RServicePropertyAttribute("CardGroupeTypeCode")]
        public decimal CardGroupeTypeCode
        {
            get;
            private set;
        }

        [RServicePropertyAttribute("ActualCashConstant")]
        public decimal ActualCashConstant
        {
            get;
            private set;
        }

        [RServicePropertyAttribute("ActivityAmountAllPeriod")]
        public decimal ActivityAmountAllPeriod
        {
            get;
            private set;
        }

        [RServicePropertyAttribute("ActivityAmountCashPeriod")]
        public decimal ActivityAmountCashPeriod
        {
            get;
            private set;
        }

        [RServicePropertyAttribute("ActivityAmountRetailPeriod")]
        public decimal ActivityAmountRetailPeriod
        {
            get;
            private set;
        }

        [RServicePropertyAttribute("ActivityAmountTransferPeriod")]
        public decimal ActivityAmountTransferPeriod
        {
            get;
            private set;
        }

        /// <summary>
        /// Copied from the entity's New flag, which the load mapper clears after applying a row.
        /// </summary>
        [RServicePropertyAttribute("IsNew")]
        public bool IsNew
        {
            get;
            private set;
        }
        /// <summary>
        /// VirtSave sets this from IsEmpty and VirtDelete forces it to true, both before this
        /// adapter is built.
        /// </summary>
        [RServicePropertyAttribute("Deleted")]
        public bool Deleted
        {
            get;
            private set;
        }


        public SaveCardGroupLimitActivityAdapter(RCardGroupLimitActivity cardGroupLimitActivivty)
        {
            this.AgreementCode = cardGroupLimitActivivty.AgreementCode;
            // Enum values go out as their numbers; for example the variant with value 1 is sent as
            // 1.
            this.ActivityVariant = (decimal)cardGroupLimitActivivty.ActivityVariant;
            this.ActivizationMethodPeriod = (decimal)cardGroupLimitActivivty.LimitActivationMethodType;
            // true becomes 1 and false becomes 0, the encoding the load mapper turns back into a
            // flag with == 1.
            this.ActivityControlPeriodReset = (decimal)(cardGroupLimitActivivty.ActivityControlPeriodReset ? 1 : 0);
            this.ActivityUnitPeriod = (decimal)cardGroupLimitActivivty.LimitTimeUnitType;
            this.ActivityPeriodPoint = cardGroupLimitActivivty.ActivityPeriodPoint;
            this.ActivityLengthPeriod = cardGroupLimitActivivty.ActivityLengthPeriod;
            this.ActivityCountAllPeriod = cardGroupLimitActivivty.ActivityCountAllPeriod;
            this.ActualConstantCurrency = cardGroupLimitActivivty.ActualConstantCurrency;
            this.ActivityCountRetailPeriod = cardGroupLimitActivivty.ActivityCountRetailPeriod;
            this.ActivityLimitsFlag = (decimal)cardGroupLimitActivivty.ActivityLimitValidateType;
            this.CardGroupeTypeCode = cardGroupLimitActivivty.CardGroupeTypeCode;
            this.ActualCashConstant = cardGroupLimitActivivty.ActualCashConstant;
            this.ActivityAmountAllPeriod = cardGroupLimitActivivty.ActivityAmountAllPeriod;
            this.ActivityAmountCashPeriod = cardGroupLimitActivivty.ActivityAmountCashPeriod;
            this.ActivityAmountRetailPeriod = cardGroupLimitActivivty.ActivityAmountRetailPeriod;
            this.ActivityAmountTransferPeriod = cardGroupLimitActivivty.ActivityAmountTransferPeriod;
            this.IsNew = cardGroupLimitActivivty.New;
            this.Deleted = cardGroupLimitActivivty.Deleted;
        }
    }
}
