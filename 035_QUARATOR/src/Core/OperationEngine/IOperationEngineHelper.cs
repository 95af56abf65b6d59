/*
 * Declares the entry points for running transitions and bank operations. A transition is chosen by
 * name, by TransitionSystemName, by a type id for constructor transitions, or as the default one,
 * and runs on object references, parameters or neither. Bank operations can be started, created,
 * started as service operations owned by a view model, started as children of a parent, executed
 * by id or instance, and rolled back. Many overloads also take a TerminateEventHandler callback
 * and an explicit user, workstation, department and operation date.
 */
namespace QUARATOR.Core.OperationEngine {
    using System;
    using System.Collections;
    using System.Collections.Generic;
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
    using QUARATOR.Activity.Core;
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Extends IDisposable, so every implementer has a Dispose method for releasing the helper.
    /// </summary>
    public interface IOperationEngineHelper:IDisposable{
        /// <summary>
        /// Runs the default transition for one object reference. The next overload does the same
        /// for a collection.
        /// </summary>
        void ExecuteDefaultTransition(IBDObjectReference obj);
        void ExecuteDefaultTransition(ICollection<IBDObjectReference> objects);
        /// <summary>
        /// Collection form that also passes the user, workstation, department and operation date
        /// explicitly.
        /// </summary>
        void ExecuteDefaultTransition(ICollection<IBDObjectReference> objects, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate);
        /// <summary>
        /// Runs a named transition on objects and takes a TerminateEventHandler as
        /// terminateCallback.
        /// </summary>
        void ExecuteTransition(string transitionName, ICollection<IBDObjectReference> objects, TerminateEventHandler terminateCallback);
        void ExecuteTransition(string transitionName, ICollection<IBDObjectReference> objects, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate);
        void ExecuteTransition(string transitionName, ICollection<IBDObjectReference> objects, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, TerminateEventHandler terminateCallback);
        /// <summary>
        /// The widest ExecuteTransition form, taking a name, objects, parameters, the full user
        /// context, an operation date and a callback. Every other ExecuteTransition overload takes
        /// a subset of these arguments.
        /// </summary>
        void ExecuteTransition(string transitionName, ICollection<IBDObjectReference> objects, INamedNullableValueList parameters, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, TerminateEventHandler terminateCallback);
        /// <summary>
        /// Takes a name and the user context, with no objects, parameters or callback.
        /// </summary>
        void ExecuteTransition(string transitionName, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate);
        /// <summary>
        /// Takes only the transition name: no objects, parameters, context or callback.
        /// </summary>
        void ExecuteTransition(string transitionName);
        void ExecuteTransition(string transitionName, ICollection<IBDObjectReference> objects);
        /// <summary>
        /// Runs a named transition with parameters and no objects. The next overload adds a
        /// callback.
        /// </summary>
        void ExecuteTransition(string transitionName, INamedNullableValueList parameters);
        void ExecuteTransition(string transitionName, INamedNullableValueList parameters, TerminateEventHandler terminateCallback);
        void ExecuteTransition(string transitionName, ICollection<IBDObjectReference> objects, INamedNullableValueList parameters, TerminateEventHandler terminateCallback);
        /// <summary>
        /// Constructor transitions are chosen by a long type id rather than by objects. The three
        /// overloads differ only in whether parameters and a callback are passed.
        /// </summary>
        void ExecuteConstructorTransition(long typeID, string transitionName, INamedNullableValueList parameters, TerminateEventHandler terminateCallback);
        void ExecuteConstructorTransition(long typeID, string transitionName, INamedNullableValueList parameters);
        void ExecuteConstructorTransition(long typeID, string transitionName);

        /// <summary>
        /// In the StartBankOperation family, the typical operation is given either as a decimal id
        /// or as an ITypicalOperation instance, and each overload returns an IBankOperation.
        /// </summary>
        IBankOperation StartBankOperation(decimal typicalOperationID);
        IBankOperation StartBankOperation(ITypicalOperation typicalOperation);
        IBankOperation StartBankOperation(decimal typicalOperationID, INamedNullableValueList parameters);
        IBankOperation StartBankOperation(ITypicalOperation typicalOperation, INamedNullableValueList parameters);
        IBankOperation StartBankOperation(ITypicalOperation typicalOperation, INamedNullableValueList parameters, TerminateEventHandler terminateCallback);
        IBankOperation StartBankOperation(decimal typicalOperationID, INamedNullableValueList parameters, TerminateEventHandler terminateCallback);
        
        /// <summary>
        /// Takes StartBankOperationOptions in place of a callback.
        /// </summary>
        IBankOperation StartBankOperation(ITypicalOperation typicalOperation, INamedNullableValueList parameters, StartBankOperationOptions options);
        /// <summary>
        /// Receives the typical operation and its parameters bundled in one
        /// IExecuteOperationParameters.
        /// </summary>
        IBankOperation StartBankOperation(IExecuteOperationParameters data);
        
        /// <summary>
        /// These forms also pass draft operation documents. The last two add an explicit operation
        /// date.
        /// </summary>
        IBankOperation StartBankOperation(decimal typicalOperationID, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters);
        IBankOperation StartBankOperation(DateTime operDate, ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters);
        IBankOperation StartBankOperation(DateTime operDate, decimal typicalOperationID, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters);

        /// <summary>
        /// Takes a date, documents, parameters and a callback. The following overloads add, in
        /// turn, options, then a started callback of type EventHandler, then a parent operation.
        /// </summary>
        IBankOperation StartBankOperation(DateTime operDate, ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, TerminateEventHandler terminateCallback);
        IBankOperation StartBankOperation(DateTime operDate, ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, TerminateEventHandler terminateCallback, StartBankOperationOptions options);
        IBankOperation StartBankOperation(DateTime operDate, ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, TerminateEventHandler terminateCallback, EventHandler startedCallback, StartBankOperationOptions options);
        IBankOperation StartBankOperation(IBankOperation parentOperation, DateTime operDate, ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, TerminateEventHandler terminateCallback, EventHandler startedCallback, StartBankOperationOptions options);
        /// <summary>
        /// Id-based form that takes both the terminate callback and the started callback, but no
        /// documents or options.
        /// </summary>
        IBankOperation StartBankOperation(decimal typicalOperationID, INamedNullableValueList parameters, TerminateEventHandler terminateCallback, EventHandler startedCallback);
        
        /// <summary>
        /// CreateBankOperation overloads return an IBankOperation built from a typical operation.
        /// The first four take an IRSaveProvider, and several take a parent operation along with an
        /// explicit user, workstation, department and operation date.
        /// </summary>
        IBankOperation CreateBankOperation(IRSaveProvider provider, ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, StartBankOperationOptions options);
        IBankOperation CreateBankOperation(IRSaveProvider provider, ITypicalOperation typicalOperation, IBankOperation parentBankOperation, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate);
        IBankOperation CreateBankOperation(IRSaveProvider provider, ITypicalOperation typicalOperation, IBankOperation parentBankOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate);
        IBankOperation CreateBankOperation(IRSaveProvider provider, ITypicalOperation typicalOperation, IBankOperation parentBankOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, StartBankOperationOptions options);
        IBankOperation CreateBankOperation(ITypicalOperation typicalOperation, IBankOperation parentBankOperation, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate);
        IBankOperation CreateBankOperation(ITypicalOperation typicalOperation, IBankOperation parentBankOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate);
        IBankOperation CreateBankOperation(ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate);
        /// <summary>
        /// Id-based forms that take parameters, and optionally draft documents, with no provider,
        /// parent or user context.
        /// </summary>
        IBankOperation CreateBankOperation(decimal typicalOperationID, INamedNullableValueList parameters);
        IBankOperation CreateBankOperation(decimal typicalOperationID, INamedNullableValueList parameters, ICollection<IDraftOperationDocument> operDocuments);

        /// <summary>
        /// Service operations take an IViewModel owner and a typical operation given as an id or an
        /// instance. The third form adds draft documents.
        /// </summary>
        IBankOperation StartServiceBankOperation(IViewModel owner, decimal typicalOperationID, INamedNullableValueList parameters);
        IBankOperation StartServiceBankOperation(IViewModel owner, ITypicalOperation typicalOperation, INamedNullableValueList parameters);
        IBankOperation StartServiceBankOperation(IViewModel owner, ITypicalOperation typicalOperation, INamedNullableValueList parameters, ICollection<IDraftOperationDocument> operDocuments);

        /// <summary>
        /// Starts child operations and returns a collection, because ChildOperationStartMode can
        /// ask for a single child or for one child per parent document. The other arguments set
        /// document copying (optionally only marked documents), the IDTP mode, the typical document
        /// id, the operation date mode, shiftOperDate and parameter copying. Flags also control
        /// saving source document ids, linking the child to its parent, and unlinkDenied.
        /// </summary>
        IBankOperationCollection StartChildBankOperation(decimal parentOperationID, decimal typicalOperationID, RChildOperationDocumentCopyingMode operationDocumentCopyingMode, bool copyOnlyMarkedOperationDocuments, RChildIDTPSettingMode IDTPSettingMode, decimal typicalOperationDocumentID, RChildOperDateSettingMode operDateSettingMode, ParametersCopyMode copyParameters, bool saveSourceDocumentID, bool linkChildOperationToParent, ChildOperationStartMode childOperationStartMode, int shiftOperDate, bool unlinkDenied);
        /// <summary>
        /// Takes the same settings as the id-based form, but the parent and the typical operation
        /// are given as instances.
        /// </summary>
        IBankOperationCollection StartChildBankOperation(IBankOperation parentOperation, ITypicalOperation typicalOperation, RChildOperationDocumentCopyingMode operationDocumentCopyingMode, bool copyOnlyMarkedOperationDocuments, RChildIDTPSettingMode IDTPSettingMode, decimal typicalOperationDocumentID, RChildOperDateSettingMode operDateSettingMode, ParametersCopyMode copyParameters, bool saveSourceDocumentID, bool linkChildOperationToParent, ChildOperationStartMode childOperationStartMode, int shiftOperDate, bool unlinkDenied);

        /// <summary>
        /// Runs a transition chosen by TransitionSystemName rather than by name. Its overloads vary
        /// over objects, parameters, callback and user context, in the same way as
        /// ExecuteTransition.
        /// </summary>
        void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, IBDObjectReference obj);
        void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, ICollection<IBDObjectReference> objects, INamedNullableValueList parameters);
        /// <summary>
        /// Takes its arguments bundled in an IExecuteTransitionForObjectParameter, which carries
        /// the system name id and the objects.
        /// </summary>
        void ExecuteTransitionBySystemName(IExecuteTransitionForObjectParameter tranParam);
        void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID);
        void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, ICollection<IBDObjectReference> objects);
        void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, ICollection<IBDObjectReference> objects, TerminateEventHandler terminateCallback);
        void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, ICollection<IBDObjectReference> objects, INamedNullableValueList parameters, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, TerminateEventHandler terminateCallback);
        /// <summary>
        /// Returns a bool for a bundled parameter, for one object or for a collection. None of
        /// these forms take parameters, a callback or a user context.
        /// </summary>
        bool CanExecuteTransitionBySystemName(IExecuteTransitionForObjectParameter tranParam);
        bool CanExecuteTransitionBySystemName(IBDObjectReference obj, TransitionSystemName transitionSystemName);
        bool CanExecuteTransitionBySystemName(ICollection<IBDObjectReference> objects, TransitionSystemName transitionSystemName);

        void ResetCache();
        
        /// <summary>
        /// Executes an existing operation, given by decimal id or by instance, and returns an
        /// IActivity rather than an IBankOperation. Only the instance form has an overload with a
        /// callback.
        /// </summary>
        IActivity ExecuteBankOperation(decimal operationID);
        IActivity ExecuteBankOperation(IBankOperation bankOperation);
        IActivity ExecuteBankOperation(IBankOperation bankOperation, TerminateEventHandler terminateCallback);

        /// <summary>
        /// Rolls back an operation by decimal id, optionally with RollbackOptions, and also returns
        /// an IActivity.
        /// </summary>
        IActivity RollbackBankOperation(decimal operationID);
        IActivity RollbackBankOperation(decimal operationID, RollbackOptions options);
    }
}
