/*
 * Safe lookup item mapping T81CNMK to ID and T81CLDS to Name.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RSavedClassProperty("T81CLDS", "Name")]
    [RSavedClassProperty("T81CNMK", "ID")]
    public class RSafe : RObject
    {
        public RSafe() { }

    }
}
