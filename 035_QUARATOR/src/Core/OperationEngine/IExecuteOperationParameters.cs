/*
 * Bundles what is needed to start an operation: the typical operation and a named list of nullable
 * parameter values. One StartBankOperation overload takes this bundle.
 */
namespace QUARATOR.Core.OperationEngine {
    using System.Security;
    using System.Security.Principal;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using System.Windows.Threading;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.UserObject;
    using QUARATOR.Business.TypeManager;

    public interface IExecuteOperationParameters {
        ITypicalOperation TypicalOperation { get;}
        INamedNullableValueList Parameters { get;}
    }
}
