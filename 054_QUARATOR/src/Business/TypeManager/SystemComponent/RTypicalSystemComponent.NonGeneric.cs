/*
 * Closes the generic component base over TypicalSystemComponentState, which gives the concrete
 * components a single non-generic base class. The constructors only forward the edit-mode flag
 * and, for the internal one, the ID to the generic base.
 */
using System.Linq.Expressions;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.TypeManager.SystemComponent.Internal;
using System.Security;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    internal abstract class RTypicalSystemComponent :
        RTypicalSystemComponent<TypicalSystemComponentState>
    {
        #region constructors
        protected RTypicalSystemComponent() {}

        protected RTypicalSystemComponent(bool editMode) : base(editMode) { }

        internal RTypicalSystemComponent(decimal id, bool editMode) :  base(id, editMode) { }
        #endregion       
    }
}
