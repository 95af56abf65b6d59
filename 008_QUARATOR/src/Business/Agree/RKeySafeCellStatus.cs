/*
 * Lookup item pairing the P04SCDE code with its P04NAME display name.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RSavedClassProperty("P04SCDE", "ID")]
    [RSavedClassProperty("P04NAME", "Name")]
    public class RKeySafeCellStatus : RObject
    {
        public RKeySafeCellStatus() { }

    }
}
