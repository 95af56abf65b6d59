/*
 * Short department item: ID from T28OWID and Name from T28OWNM.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RSavedClassProperty("T28OWNM", "Name")]
    [RSavedClassProperty("T28OWID", "ID")]
    public class RShortDepartment : RObject
    {
        public RShortDepartment() { }

    }
}
