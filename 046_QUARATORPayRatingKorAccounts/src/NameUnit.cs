/*
 * An RObject subclass adding only constructors; one sets ID from a decimal.
 */
using QUARATOR.Common;

namespace QUARATOR.PayRatingKorAccounts
{
    public class NameUnit : RObject
    {
        public NameUnit(decimal id)
        {
            this.ID = id;
        }
        public NameUnit()
        { }
    }
}
