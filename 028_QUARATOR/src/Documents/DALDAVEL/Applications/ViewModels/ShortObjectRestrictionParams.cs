/*
 * Holds the settings of one restriction: the typical restriction it is based on, a natural client,
 * an agreement, and three limit values (a part, a sum and an operation count). Each limit has a
 * Used flag that says whether it applies and a Set flag that says whether a value is present.
 * IsRestrictionSet combines them, so a limit that does not apply is never checked.
 */
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    public class ShortObjectRestrictionParams
    {
        private decimal? m_RestrictionPart;

        public ShortObjectRestrictionParams(bool isRestrictionPartUsed)
        {
            IsRestrictionPartUsed = isRestrictionPartUsed;
        }

        public ITypicalRestriction TypicalRestriction { get; set; }
        public INatural RestrictionClient { get; set; }
        public IBaseAgree RestrictionAgreement { get; set; }

        public RSum RestrictionSumma { get; set; }
        public bool IsRestrictionSummaUsed
        {
            // The part and the sum exclude each other: when the part is used, the sum is not, and
            // TypicalRestriction is not read here.
            get { return !IsRestrictionPartUsed && TypicalRestriction.SummaCountersEnabled; }
        }
        public bool IsRestrictionSummaSet
        {
            get { return null != RestrictionSumma && RestrictionSumma.Amount.HasValue; }
        }

        public decimal? RestrictionPart
        {
            get { return m_RestrictionPart; }
            set { m_RestrictionPart = value; }
        }
        public bool IsRestrictionPartUsed
        {
            get;
            private set;
        }
        public bool IsRestrictionPartSet
        {
            get { return RestrictionPart.HasValue; }
        }

        public decimal? RestrictionOperationCount { get; set; }
        public bool IsRestrictionOperationCountUsed
        {
            get { return TypicalRestriction.OperationCountersEnabled; }
        }
        public bool IsRestrictionOperationCountSet
        {
            get { return RestrictionOperationCount.HasValue; }
        }

        /// <summary>
        /// Only stored. IsRestrictionSet does not read it.
        /// </summary>
        public bool IsRestrictionUsed { get; set; }

        /// <summary>
        /// Every limit that applies must have a value; with none applying the result is true.
        /// Example: part used but RestrictionPart null gives false. IsRestrictionOperationCountUsed
        /// always reads TypicalRestriction, so that must be assigned before this is read.
        /// </summary>
        public bool IsRestrictionSet
        {
            get
            {
                var restrictionCheckResult = true;
                if (IsRestrictionPartUsed)
                {
                    restrictionCheckResult = restrictionCheckResult && IsRestrictionPartSet;
                }
                if (IsRestrictionSummaUsed)
                {
                    restrictionCheckResult = restrictionCheckResult && IsRestrictionSummaSet;
                }
                if (IsRestrictionOperationCountUsed)
                {
                    restrictionCheckResult = restrictionCheckResult && IsRestrictionOperationCountSet;
                }
                return restrictionCheckResult;
            }
        }
    }
}
