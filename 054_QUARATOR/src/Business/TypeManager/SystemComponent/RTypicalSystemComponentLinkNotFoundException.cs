/*
 * An RGeneralException with error code TP080 that carries the component link ID as text.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    public class RTypicalSystemComponentLinkNotFoundException : RGeneralException
    {
        public RTypicalSystemComponentLinkNotFoundException(decimal componentLinkID)
            : base("TP080", componentLinkID.ToString())
        {
        }
    }
}
