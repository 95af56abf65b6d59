/*
 * Register type lookup item: ID from t80cnmk, Name from t80clds columns.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RSavedClassProperty("t80cnmk", "ID")]
    [RSavedClassProperty("t80clds", "Name")]
    public class RRegisterType : RObject
    {
        public RRegisterType() { }

    }
}
