/*
 * Base for pocket ESIDs that only fixes MessageType to "ESIDPocket"; loading and the other members
 * come from RBaseED. Subclasses, such as RBasePocketEPD, may override the type again.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core.Collections;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RLoadProcedure("EMPTY")]
    public abstract class RBasePocketED : RBaseED
    {
        #region CTOR
        public RBasePocketED() : base()
        {
        }
        public RBasePocketED(decimal id) : base(id)
        {
        }        
        #endregion

        #region MESSAGE TYPE
        /// <summary>
        /// A constant, so it needs no load, unlike the message number in RBaseMessageESID.
        /// </summary>
        public override string MessageType
        {
            get {
                return "ESIDPocket";
            }
        }
        #endregion
    }
}
