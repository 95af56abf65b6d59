using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Operation engine activity: creates or resumes a bank operation and runs its phases one after
    /// another, forward or in rollback. Screens resolve it through the service locator and start it
    /// with a typical operation.
    /// </summary>
    public interface IOperationEngineActivity : IActivity
    {
        /// <summary>
        /// Script state of the running engine
        /// </summary>
        IScriptState ScriptState { get; }

        /// <summary>
        /// The operation is rolled back
        /// </summary>
        Boolean IsRollback { get; }

        /// <summary>
        /// Rollback options
        /// </summary>
        RollbackOptions RollbackOptions { get; }

        IUser User { get; }

        IWorkstation Workstation { get; }

        IDepartment Department { get; }

        /// <summary>
        /// Whether an unfinished operation may be stopped when the session ends
        /// </summary>
        Boolean CanTerminateByQueryEndSession { get; }

        /// <summary>
        /// Starts a new operation of the typical operation with the given parameters
        /// </summary>
        void Start(ITypicalOperation typicalOperation, INamedNullableValueList parameters);

        /// <summary>
        /// Runs the operation to its end
        /// </summary>
        void Execute();

        /// <summary>
        /// Runs (or rolls back) the single unprocessed operation document of the current phase
        /// </summary>
        void ExecuteBySingleOperationDocument();

        void Rollback();

        void Rollback(RollbackOptions options);

        /// <summary>
        /// Rolls the operation back to the given phase
        /// </summary>
        void RollbackTo(Int32 phaseNumber);
    }
}
