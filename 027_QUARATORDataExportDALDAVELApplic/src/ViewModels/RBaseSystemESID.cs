/*
 * Intermediate base for system ESIDs that adds nothing to RBaseMessageESID beyond its own empty
 * load attribute.
 */
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RLoadProcedure("EMPTY")]
    public abstract class RBaseSystemESID : RBaseMessageESID
    {
        #region CTORs
        public RBaseSystemESID() : base()
        {

        }

        public RBaseSystemESID(decimal id) : base(id)
        {

        }
        #endregion
    }
}
