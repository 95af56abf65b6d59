/*
 * Lookup item reading ID from column T81CNMK and Name from T81CLDS.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RSavedClassProperty("T81CLDS", "Name")]
    [RSavedClassProperty("T81CNMK", "ID")]
    public class RKeySafeCellType : RObject
    {
        public RKeySafeCellType() { }

    }
}
