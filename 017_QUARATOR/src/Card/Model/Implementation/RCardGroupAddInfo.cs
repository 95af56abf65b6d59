/*
 * Additional fields of a card group, stored as an object of type 160 whose ID is the negated group
 * ID; its VirtLoad override is empty.
 */
using QUARATOR.Card.PLSQL.StroredProcedures;
using QUARATOR.Common;
using QUARATOR.Card.PLSQL.Implementation;

namespace QUARATOR.Card.Model.Implementation
{
    public class RCardGroupAddInfo : RObject
    {
        public RCardGroupAddInfo(decimal id, bool isSimpleMetadata)
            : base(-id, 160L)
        {
            this.IsSimpleMetadata = isSimpleMetadata;
        }

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
        }
    }
}
