/*
 * Describes a transition request by its TransitionSystemName id and by name, with a flag for
 * whether starting it needs confirmation.
 */
namespace QUARATOR.Core.OperationEngine {
    using System.Security;
    using System.Security.Principal;
    using System.Security.Permissions;
    
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.UserObject;
    using QUARATOR.Business.TypeManager;

    public interface IExecuteTransitionParameter {
        TransitionSystemName TransitionSystemNameID{get;}
        string TransitionName { get;}
        bool IsConfirmStart{get;}
    }
}
