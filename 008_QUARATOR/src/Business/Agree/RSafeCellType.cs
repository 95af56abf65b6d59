/*
 * Safe cell type lookup item: ID from T81CNMK, Name from T81CSTK.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RSavedClassProperty("T81CNMK", "ID")]
    [RSavedClassProperty("T81CSTK", "Name")]
    public class RSafeCellType : RObject
    {
        public RSafeCellType() { }

    }
}
