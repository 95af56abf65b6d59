/*
 * Typed RObjectCollection of NameUnit, adding nothing beyond a parameterless constructor.
 */
using QUARATOR.Common;

namespace QUARATOR.PayRatingKorAccounts
{
    public class NamesUnits : RObjectCollection<NameUnit>
    {
        public NamesUnits()
        { }
    }
}
