/*
 * Typed RObjectCollection of RatingIndicator with only a parameterless constructor.
 */
using QUARATOR.Common;

namespace QUARATOR.PayRatingKorAccounts
{
    public class RatingIndicatorCollection : RObjectCollection<RatingIndicator>
    {
        public RatingIndicatorCollection()
        { }
    }
}
