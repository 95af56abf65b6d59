/*
 * Adds to the transition parameter the collection of object references the transition applies to.
 * Both ExecuteTransitionBySystemName and CanExecuteTransitionBySystemName accept it.
 */
namespace QUARATOR.Core.OperationEngine {
    using System.Collections;
    using System.Collections.Generic;
    using System.Security;
    using System.Security.Principal;
    using System.Security.Permissions;
    
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.UserObject;
    using QUARATOR.Business.TypeManager;

    public interface IExecuteTransitionForObjectParameter : IExecuteTransitionParameter{
        ICollection<IBDObjectReference> Objects { get;}
    }
}
