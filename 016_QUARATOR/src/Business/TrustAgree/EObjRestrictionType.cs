/*
 * Gives three restriction kinds, none, list and report, numbered 0 to 2.
 */
using System.Collections.Generic;

namespace QUARATOR.Business.TrustAgree
{
    public enum EObjRestrictionType
    {
        None = 0,
        List = 1,
        Report = 2
    }
}
