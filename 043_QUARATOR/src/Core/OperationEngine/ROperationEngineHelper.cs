/*
 * Runs state-machine transitions and bank operations in two phases. First, inside the transaction
 * of a pooled save provider, a database service does the work, and the IDs of the operations it
 * started are read back through STATE_MACHINE.GetStartedOperationList. Then, after commit, an
 * ROperationEngineActivity is created and started for each of those IDs. Most public overloads
 * only supply defaults (the current user, workstation, department and operation date from
 * REnvironment.Current, or null parameters and callbacks) and forward to a few core methods. Named
 * and system-named transitions split their objects into bank operations and other business
 * objects, and each group takes its own path. A lazily created, lock-protected cache records per
 * object and transition name whether the transition can run, and events from the environment's
 * event manager drop the affected entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.BankOperation;
using QUARATOR.BankOperation.Service;
using QUARATOR.BankTopology;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.OperationEngine
{
	/// <summary>
	/// Derives from RDisposableObject because the first use of the transition cache subscribes this
	/// instance to the global event manager, and disposing is what removes that subscription.
	/// </summary>
	public class ROperationEngineHelper : RDisposableObject, IOperationEngineHelper
    {
        #region CanExecuteTransition cache

        /// <summary>
        /// Outer key is the string built by GetTransitionCacheKey from object ID and type ID, for
        /// example "12;3". Inner key is a transition name or a system-name string, compared
        /// case-insensitively, mapped to whether that transition can run for that object.
        /// </summary>
        private Dictionary<string, Dictionary<string, bool>> m_CanExecuteTransitionCache;
        /// <summary>
        /// Lazy accessor using double-checked locking on SyncObject. The outer null check skips the
        /// lock once the cache exists. The inner check stops two threads that both passed the outer
        /// check from each creating a dictionary and each subscribing a handler.
        /// </summary>
        private Dictionary<string, Dictionary<string, bool>> CanExecuteTransitionCache
        {
            get                        
            {
                if (m_CanExecuteTransitionCache == null)
                {
                    lock (SyncObject)
                    {
                        if (m_CanExecuteTransitionCache == null)
                        {
                            // The outer dictionary ignores case, so keys like "12;3" match
                            // regardless of case. The digits and separator are not affected by
                            // this.
                            m_CanExecuteTransitionCache = new Dictionary<string, Dictionary<string, bool>>(StringComparer.InvariantCultureIgnoreCase);
                            // The delegate is kept in a field so that Disposing can unsubscribe
                            // the very instance that was added. Creating the cache and subscribing
                            // happen together, so the event handler exists only once something has
                            // used the cache.
                            m_EventHandler = new OnEventHandler(this.OnEvent);
                            REnvironment.Current.EventManager.OnEvent += m_EventHandler;
                        }
                    }
                }
                // Callers that add or remove entries through this property take SyncObject
                // themselves. The property only guards creation.
                return m_CanExecuteTransitionCache;
            }        
        }
        /// <summary>
        /// Null until the cache is first created, and set back to null by Disposing.
        /// </summary>
        private OnEventHandler m_EventHandler = null;
        #endregion


        public ROperationEngineHelper()
            : base()
        { }

        /// <summary>
        /// Cleanup runs only on direct disposal. On the finalizer path (false), only the base class
        /// is called.
        /// </summary>
        protected override void Disposing(bool bDirectlyDispose)
        {
            if (bDirectlyDispose)
            {
                // Interlocked.Exchange reads the handler and clears the field in one step. If
                // Disposing runs twice, or on two threads, only the first call gets a non-null
                // handler and unsubscribes.
                var eventHandler = System.Threading.Interlocked.Exchange(ref m_EventHandler, null);
                if (eventHandler != null)
                {
                    REnvironment.Current.EventManager.OnEvent -= eventHandler;
                }
                // Clearing the field makes OnEvent and ResetCache skip their work. A later read of
                // CanExecuteTransitionCache would, however, create a new cache and subscribe
                // again.
                m_CanExecuteTransitionCache = null;
            }
            base.Disposing(bDirectlyDispose);
        }

		#region | ExecuteDefaultTransition ( string transitionName )                  |

		/// <summary>
		/// Wraps the single reference in a one-element list so the collection overload does all the
		/// work.
		/// </summary>
		public void ExecuteDefaultTransition(IBDObjectReference obj)
		{
		    var objs = new List<IBDObjectReference>();
		    objs.Add(obj);
		    ExecuteDefaultTransition(objs);
		}

		/// <summary>
		/// Takes the execution context from REnvironment.Current at call time.
		/// </summary>
		public void ExecuteDefaultTransition(ICollection<IBDObjectReference> objects)
		{
			ExecuteDefaultTransition(objects
							  ,REnvironment.Current.User 
							  ,REnvironment.Current.Workstation 
							  ,REnvironment.Current.Department 
							  ,REnvironment.Current.OperDate
			);
		}

		/// <summary>
		/// Runs the default transition for the given objects. The objects are written to the
		/// session selection, RExecuteDefaultTransitionService runs and the created operation IDs
		/// are collected, all inside one transaction. Only after commit are the workflows started,
		/// so an operation is never started for work that was rolled back.
		/// </summary>
		public void ExecuteDefaultTransition(ICollection<IBDObjectReference> objects, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate)
		{
			// Replaced inside the try block. The loop below only runs when commit succeeded,
			// because any failure is rethrown first.
			IList<Int64> startedOperations = new List<Int64>();

			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				// Locks the provider object so that no other thread using the same instance can
				// interleave commands while this transaction is open.
				lock (provider)
				{
					provider.BeginTransaction(null);
					try
					{
						// The selection must be written before the service runs. FillObjectsToZ08
						// reads objects.Count, so a null collection throws here and the
						// transaction is rolled back.
						FillObjectsToZ08(provider, objects);

						RExecuteDefaultTransitionService execService = new RExecuteDefaultTransitionService(user, workstation, department, operDate);

						execService.Execute(provider);
						// Read through the same provider before Commit, so the query runs in the
						// session that just created the operations.
						startedOperations = GetCreatedOperationsList(provider);

						provider.Commit();
					}
					catch (Exception)
					{
						// Rolls back and then rethrows with a bare throw, which keeps the original
						// exception and stack trace for the caller.
						provider.Rollback();
						throw;
					}
				}
				 
			}

			// Начинаем операции
			foreach (Int64 operID in startedOperations)
			{
				// создаем экземпляр операции
				IBankOperation operObj = RBankOperation.GetOperation(operID);

				// создаем Workflow
				ROperationEngineActivity operWorkflow = new ROperationEngineActivity(operObj, false, user, workstation, department);

				// выполняем операцию
				operWorkflow.Start(null);
			}
		}
		#endregion
            
        #region | ExecuteTransition (string transitionName) |
        /// <summary>
        /// Passes a null object collection. The core named-transition method then writes no
        /// selection and still runs the service.
        /// </summary>
        public void ExecuteTransition(string transitionName)
        {
            ExecuteTransition(transitionName, null, null, null);
        }
        #endregion

        #region | ExecuteTransition (transitionName, params) |
        /// <summary>
        /// Same as the overload above, with parameters applied to every operation the transition
        /// creates.
        /// </summary>
        public void ExecuteTransition(String transitionName, INamedNullableValueList parameters)
        {
            ExecuteTransition(transitionName,null,parameters, null);
        }

        /// <summary>
        /// Like the previous overload, and the callback is attached to the Terminated event of each
        /// started workflow.
        /// </summary>
        public void ExecuteTransition(string transitionName, INamedNullableValueList parameters, TerminateEventHandler terminateCallback)
        {
            ExecuteTransition(transitionName, null, parameters, terminateCallback);
        }

        /// <summary>
        /// Fills user, workstation, department and operation date from REnvironment.Current.
        /// </summary>
        public void ExecuteTransition(string transitionName, ICollection<IBDObjectReference> objects, INamedNullableValueList parameters, TerminateEventHandler terminateCallback)
        {
            ExecuteTransition(transitionName, objects, parameters, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate, terminateCallback);
        }
        #endregion

        #region | ExecuteTransitionBySystemName |
        /// <summary>
        /// Runs a system-named transition without writing any objects to the selection first. The
        /// service works on whatever the database side already has.
        /// </summary>
        public void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID)
        {
            ExecuteTransitionBySystemName(transitionSystemNameID, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate);
        }

        /// <summary>
        /// Same two-phase pattern as ExecuteDefaultTransition, using
        /// RExecuteTransitionBySysNameService. Unlike the business-object variant further down,
        /// this method does not check execService.Error.
        /// </summary>
        public void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate)
        {
            // Stays null only if the try block throws. The exception is then rethrown, so the loop
            // below never sees null.
            IList<Int64> startedOperations = null;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(null);
                    try
                    {
                        var execService = new RExecuteTransitionBySysNameService(transitionSystemNameID, user, workstation, department, operDate);
                        execService.Execute(provider);

                        startedOperations = GetCreatedOperationsList(provider);

                        provider.Commit();
                    }
                    catch (Exception)
                    {
                        provider.Rollback();
                        throw;
                    }
                }
            }

            foreach (Int64 operID in startedOperations)
            {
                // создаем экземпляр операции
                IBankOperation operObj = RBankOperation.GetOperation(operID);

                // создаем Workflow
                ROperationEngineActivity operWorkflow = new ROperationEngineActivity(operObj
                                                                    , false
                                                                    , user
                                                                    , workstation
                                                                    , department);                

                // The system name chosen for the transition also decides what the workflow does
                // with each created operation. For example, RollbackClose leads to Rollback with
                // RollbackOptions.RollbackClose.
                switch (transitionSystemNameID)
                {
                    case TransitionSystemName.ROLLBACK:
                        // ROLLBACK uses the parameterless Rollback. The two close variants below
                        // pass explicit RollbackOptions.
                        operWorkflow.Rollback();
                        break;
                    
                    case TransitionSystemName.RollbackClose:
						operWorkflow.Rollback(RollbackOptions.RollbackClose);
						break;

                    case TransitionSystemName.RollbackCloseWithoutOperAccess:
						operWorkflow.Rollback(RollbackOptions.RollbackCloseWithoutOperAccess);
						break;
                    
                    case TransitionSystemName.CreateProtocol: 
						// CreateProtocol runs the operation through
						// ExecuteBySingleOperationDocument instead of the usual Execute.
						operWorkflow.ExecuteBySingleOperationDocument();
						break;

					// для остальных ставится действие по умолчанию
					default:
						operWorkflow.Execute();
						break;
                }               
            }
        }
        #endregion

        #region | ExecuteTransition (params,objects) |

        /// <summary>
        /// Adds the current environment context and forwards without parameters or a terminate
        /// callback.
        /// </summary>
        public void ExecuteTransition(string transitionName, ICollection<IBDObjectReference> objects)
        {
            ExecuteTransition(transitionName, objects, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate);
        }

        /// <summary>
        /// Passes null objects, so no selection is written before the named transition runs.
        /// </summary>
        public void ExecuteTransition(String transitionName, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate)
        {
            ExecuteTransition(transitionName,null, user, workstation, department, operDate);
        }

        /// <summary>
        /// Reads the four context values from REnvironment.Current once, so every forwarded
        /// argument comes from the same moment.
        /// </summary>
        public void ExecuteTransition(string transitionName, ICollection<IBDObjectReference> objects, TerminateEventHandler terminateCallback)
        {
            IUser user = REnvironment.Current.User;
            IWorkstation workstation = REnvironment.Current.Workstation;
            IDepartment department = REnvironment.Current.Department;
            DateTime operDate = REnvironment.Current.OperDate;
            this.ExecuteTransition(transitionName, objects, user, workstation, department, operDate, terminateCallback);
        }

        /// <summary>
        /// Forwards with a null terminate callback.
        /// </summary>
        public void ExecuteTransition(string transitionName, ICollection<IBDObjectReference> objects, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate)
        {
            ExecuteTransition(transitionName, objects, user, workstation, department, operDate, null);
        }

        /// <summary>
        /// Inserts null parameters and forwards to the core method.
        /// </summary>
        public void ExecuteTransition(String transitionName, ICollection<IBDObjectReference> objects, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, TerminateEventHandler terminateCallback)
        {
            ExecuteTransition(transitionName, objects, null, user, workstation, department, operDate, terminateCallback);
        }

        /// <summary>
        /// For every started operation, writes each non-null parameter value through a service
        /// chosen by the value's kind: number, boolean, date or string. Booleans are stored as
        /// numbers 1 or 0. For example, {Flag = true} applied to operations 10 and 11 runs two
        /// RSetParamValueNumberService calls with Value 1. Nothing happens when parameters is null
        /// or no operations were started. It must be called inside the caller's transaction, before
        /// Commit.
        /// </summary>
        private void SetOperationParameters(IList<Int64> startedOperations, INamedNullableValueList parameters, IRSaveProvider provider)
        {
            if (parameters != null)
            {
                foreach (Int64 operID in startedOperations)
                {
                    RSetParamValueService paramValueService;
                    foreach (RNamedNullableValue namedParam in parameters)
                    {
                        paramValueService = null;
                        // Null values are skipped, not written as empty. The operation keeps
                        // whatever value it already had for that name.
                        if (!namedParam.Value.IsNull)
                        {
                            if (namedParam.Value.IsNumber)
                            {
                                paramValueService = new RSetParamValueNumberService { Value = ((NumberWrapper)namedParam.Value).Value };
                            }
                            else if (namedParam.Value.IsBoolean)
                            {
                                // Unwraps the nullable boolean with .Value.Value. The wrapper is
                                // already known not to be null here because of the IsNull check
                                // above.
                                paramValueService = new RSetParamValueNumberService { Value = ((BoolWrapper)namedParam.Value).Value.Value ? 1 : 0 };
                            }
                            else if (namedParam.Value.IsDate)
                            {
                                paramValueService = new RSetParamValueDateService { Value = ((DateWrapper)namedParam.Value).Value };
                            }
                            else if (namedParam.Value.IsString)
                            {
                                paramValueService = new RSetParamValueStringService { Value = ((StringWrapper)namedParam.Value).Value };
                            }

                            paramValueService.OperationID = operID;
                            paramValueService.Name = namedParam.Name;
                            // The value is always recorded against phase number 0.
                            paramValueService.PhaseNumberAssignedValue = 0;

                            paramValueService.Execute(provider);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Main named-transition path. Bank operations are split from other business objects. If
        /// the name matches a transition of the bank-operation type that has a system name,
        /// operations take the system-name path. Otherwise they are handled like business objects
        /// through the named transition. Without an objects collection, the named transition runs
        /// on the objects already selected in the database session.
        /// </summary>
        public void ExecuteTransition(string transitionName, ICollection<IBDObjectReference> objects, INamedNullableValueList parameters, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, TerminateEventHandler terminateCallback)
        {
            // NoName is the default. It stays NoName unless a bank-operation transition with this
            // name and a system name is found below, and in that case operations are rerouted to
            // the business-object path.
            TransitionSystemName transitionSystemName = TransitionSystemName.NoName;
            transitionName.ToUpper();            
            
            List<IBDObjectReference> otherObj = new List<IBDObjectReference>();
            List<IBDObjectReference> operationObj = new List<IBDObjectReference>();

            // A null collection is split as if it were empty. The original objects reference is
            // still tested for null further down to decide whether the business path runs.
            foreach (IBDObjectReference obj in objects ?? new List<IBDObjectReference>())
            {
                // Отделяем операции
                if (obj.TypeID == (Int64)RObjectStandardTypes.BANK_OPERATION)
                {
                    operationObj.Add(obj);
                }
                else 
                {
                    otherObj.Add(obj);
                }      
            }

            // Для операций определяем системное имя перехода по его имени
            if (operationObj.Count > 0)
            {
                // Type metadata for bank operations is fetched only when at least one operation
                // reference was passed.
                IType operationType = RTypePull.GetMetadataType(RObjectStandardTypes.BANK_OPERATION);
                // Tries every application state in order and takes the first state in which a
                // transition with this name has a system name. For example, if state A has the
                // name without a system name and state B has it as ROLLBACK, ROLLBACK is used.
                foreach (IState state in operationType.ApplicationStates)
                {
                    ITransition transition = operationType.Transitions.FindByName(state.ApplicationStateID, transitionName);
                    if (transition != null && transition.SystemName != TransitionSystemName.NoName)
                    {
                        transitionSystemName = transition.SystemName;
                        break;
                    }
                }

                // переход без системного имени выполняем так же, как для бизнес-объектов
                if (transitionSystemName == TransitionSystemName.NoName)
                {
                    // Operations with no matching system-named transition are merged into the
                    // business-object list. They are then written to the selection and handled by
                    // the named-transition service together with the other objects.
                    otherObj.AddRange(operationObj);
                    operationObj.Clear();
                }
            }

            // Дальше запускаем по очереди на какие объекты могут быть наложены переходы (бизнес-объекты и операции)
            //
            // В данной реализации будет два различных потока обработки, так как операции все таки затратнее (грубо говоря включают в себя создание множества объектов)
            // В будущем можно будет составить план выполнения, причем он может получится смешанным (то есть часть - из потока обработки операций, часть из набора бизнес-объектов)

            // тут пока обрабатываем только бизнес-объекты
            if (otherObj.Count > 0 || objects == null)
            {
                // This block runs when there are business objects, or when objects was null. In
                // the null case the named transition runs without anything new being written to
                // the selection.
                IList<Int64> startedOperations = new List<Int64>();

                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (provider)
                    {
                        provider.BeginTransaction(null);
                        try
                        {
                            // записываем выбранные объекты в селект объекты (z/08)
                            if (otherObj != null)
                            {
                                // When the list is empty, FillObjectsToZ08 writes nothing. That is
                                // what happens on the null-objects route.
                                this.FillObjectsToZ08(provider, otherObj);
                            }

                            RExecuteTransitionService execService = new RExecuteTransitionService(transitionName, user, workstation, department, operDate);

                            execService.Execute(provider);

                            // A non-empty Error from the service becomes an RGeneralException. The
                            // catch block below then rolls back, and the exception reaches the
                            // caller before any workflow starts.
                            if (!String.IsNullOrEmpty(execService.Error))
                            {
                                throw new RGeneralException(execService.Error, execService.ErrorParams);
                            }

                            startedOperations = GetCreatedOperationsList(provider);
                            // Parameters are written in the same transaction as the operations, so
                            // they are in place before any workflow runs.
                            SetOperationParameters(startedOperations, parameters, provider);

                            provider.Commit();
                        }
                        catch (Exception)
                        {
                            provider.Rollback();
                            throw;
                        }
                    }
                }

                // создаем workflow и выполняем их все
                foreach (Int64 operID in startedOperations)
                {
                    // создаем экземпляр операции
                    IBankOperation operObj = RBankOperation.GetOperation(operID);

                    // создаем Workflow
                    ROperationEngineActivity operWorkflow = RActivityFactory.Current.CreateActivity<ROperationEngineActivity>();
                    // Activities on this path come from RActivityFactory and are then initialised,
                    // instead of being built with the constructor as in ExecuteDefaultTransition.
                    operWorkflow.Initialize(operObj, false, user, workstation, department);
                    // One callback may be attached to many workflows, one for each operation the
                    // transition created.
                    if (terminateCallback != null)
                    {
                        operWorkflow.Terminated += terminateCallback;
                    }

                    // выполняем операцию
                    operWorkflow.Start(null);
                }
            }

            // обрабатываем операции
            if (operationObj.Count > 0)
            {
                // Operations with a resolved system name are handled last, after the
                // business-object commit and workflow starts. operDate, parameters and
                // terminateCallback are not passed on to this path.
                this.ExecuteOperationTransitionBySystemName(transitionSystemName, operationObj, user, workstation, department);
            }
        }
        #endregion

        #region | ExecuteConstructorTransition |
        /// <summary>
        /// Constructor transitions name a type instead of existing objects. The database service
        /// creates new operations from typeID and transitionName.
        /// </summary>
        public void ExecuteConstructorTransition(Int64 typeID, string transitionName)
        {
            ExecuteConstructorTransition(typeID, transitionName, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate);
        }

        /// <summary>
        /// Same as the overload above, with parameters applied to the created operations.
        /// </summary>
        public void ExecuteConstructorTransition(Int64 typeID, string transitionName, INamedNullableValueList parameters)
        {
            ExecuteConstructorTransition(typeID, transitionName, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate, parameters);
        }

        /// <summary>
        /// Also attaches the terminate callback to every started workflow.
        /// </summary>
        public void ExecuteConstructorTransition(Int64 typeID, string transitionName, INamedNullableValueList parameters, TerminateEventHandler terminateCallback)
        {
            ExecuteConstructorTransition(typeID, transitionName, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate, parameters, terminateCallback);
        }

        /// <summary>
        /// Adds a null parameter list.
        /// </summary>
        public void ExecuteConstructorTransition(Int64 typeID, string transitionName, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate)
        {
            ExecuteConstructorTransition(typeID, transitionName, user, workstation, department, operDate, null);
        }

        /// <summary>
        /// Adds a null terminate callback and forwards to the core overload.
        /// </summary>
        public void ExecuteConstructorTransition(Int64 typeID, string transitionName, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, INamedNullableValueList parameters)
        {
            ExecuteConstructorTransition(typeID, transitionName, user, workstation, department, operDate, parameters, null);
        }

        /// <summary>
        /// Core constructor transition. The service is configured, run in a transaction, its
        /// started operations are collected and parameters applied, and after commit a workflow is
        /// started for each operation.
        /// </summary>
        public void ExecuteConstructorTransition(Int64 typeID, string transitionName, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, INamedNullableValueList parameters, TerminateEventHandler terminateCallback)
        {
            IList<Int64> startedOperations = new List<Int64>();

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(null);
                    try
                    {
                        // Configured through properties rather than constructor arguments. The IDs
                        // are converted to Int64, so a null user, workstation or department throws
                        // here, inside the try, and is rolled back.
                        RExecuteConstructorTransitionService execService = new RExecuteConstructorTransitionService();
                        execService.TypeID = typeID;
                        execService.TransitionName = transitionName;
                        execService.UserID = Convert.ToInt64(user.ID);
                        execService.WorkplaceID = Convert.ToInt64(workstation.ID);
                        execService.DepartmentID = Convert.ToInt64(department.ID);
                        execService.OperDate = operDate;

                        execService.Execute(provider);

                        startedOperations = GetCreatedOperationsList(provider);
                        SetOperationParameters(startedOperations, parameters, provider);

                        provider.Commit();
                    }
                    catch (Exception)
                    {
                        provider.Rollback();
                        throw;
                    }
                }
            }

            // Начинаем операции
            foreach (Int64 operID in startedOperations)
            {
                // создаем экземпляр операции
                IBankOperation operObj = RBankOperation.GetOperation(operID);

                // создаем Workflow
                ROperationEngineActivity operWorkflow = new ROperationEngineActivity(operObj, false, user, workstation, department);
                if (terminateCallback != null)
                {
                    operWorkflow.Terminated += terminateCallback;
                }

                // выполняем операцию
                operWorkflow.Start(null);
            }

        }
        #endregion

        #region | StartBankOperation |

        /// <summary>
        /// Every StartBankOperation overload ends in the parentOperation overload below. Overloads
        /// that take no operDate use REnvironment.Current.OperDate.
        /// </summary>
        public IBankOperation StartBankOperation(ITypicalOperation typicalOperation)
        {
            return this.StartBankOperation(typicalOperation, null);
        }

        /// <summary>
        /// Unpacks the typical operation and parameters from the data object. A null data argument
        /// throws here.
        /// </summary>
        public IBankOperation StartBankOperation(IExecuteOperationParameters data)
        {
            return this.StartBankOperation(data.TypicalOperation, data.Parameters);
        }

        public IBankOperation StartBankOperation(ITypicalOperation typicalOperation, INamedNullableValueList parameters)
        {
            // Options default to StartBankOperationOptions.None.
            return StartBankOperation(typicalOperation, parameters, StartBankOperationOptions.None);
        }

        public IBankOperation StartBankOperation(ITypicalOperation typicalOperation, INamedNullableValueList parameters, TerminateEventHandler terminateCallback)
        {
            // Goes through the operDate overloads with no documents, and ends with a null started
            // callback and no options.
            return this.StartBankOperation(REnvironment.Current.OperDate, typicalOperation, null, parameters, terminateCallback);
        }

        /// <summary>
        /// The decimal ID is cast to Int64, so any fractional part is dropped before the typical
        /// operation is looked up.
        /// </summary>
        public IBankOperation StartBankOperation(decimal typicalOperationID, INamedNullableValueList parameters, TerminateEventHandler terminateCallback, EventHandler startedCallback)
        {
            ITypicalOperation operation = RTypicalOperation.GetOperation((Int64)typicalOperationID);

            return StartBankOperation(REnvironment.Current.OperDate, operation, null, parameters, terminateCallback, startedCallback, StartBankOperationOptions.None);
        }

        public IBankOperation StartBankOperation(decimal typicalOperationID, INamedNullableValueList parameters, TerminateEventHandler terminateCallback)
        {
            ITypicalOperation operation = RTypicalOperation.GetOperation((Int64)typicalOperationID);
            // Resolves the typical operation and reuses the callback-only overload.
            return this.StartBankOperation(operation, parameters, terminateCallback);
        }

        public IBankOperation StartBankOperation(ITypicalOperation typicalOperation, INamedNullableValueList parameters, StartBankOperationOptions options)
        {
            // Supplies no documents and no terminate callback.
            return this.StartBankOperation(REnvironment.Current.OperDate, typicalOperation, null, parameters, null, options);
        }

        public IBankOperation StartBankOperation(decimal typicalOperationID)
        {
            // Chains to the decimal, parameters overload with null parameters.
            return this.StartBankOperation(typicalOperationID, null);
        }

        public IBankOperation StartBankOperation(decimal typicalOperationID, INamedNullableValueList parameters)
        {
            // Adds null documents and moves on to the operDate overloads.
            return this.StartBankOperation(typicalOperationID, null, parameters);
        }

        public IBankOperation StartBankOperation(decimal typicalOperationID, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters)
        {
            return this.StartBankOperation(REnvironment.Current.OperDate, typicalOperationID, operDocuments, parameters);
        }

        public IBankOperation StartBankOperation(decimal typicalOperationID, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, TerminateEventHandler terminateCallback, EventHandler startedCallback, StartBankOperationOptions options)
        {
            var typicalOperation = RTypicalOperation.GetOperation((Int64)typicalOperationID);
            // Only this decimal overload passes a started callback and options through unchanged.
            return StartBankOperation(REnvironment.Current.OperDate, typicalOperation, operDocuments, parameters, terminateCallback, startedCallback, options);
        }

        public IBankOperation StartBankOperation(DateTime operDate, decimal typicalOperationID, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters)
        {
            var typicalOperation = RTypicalOperation.GetOperation((Int64)typicalOperationID);
            // Resolves the typical operation by ID, then continues with the ITypicalOperation
            // chain.
            return this.StartBankOperation(operDate, typicalOperation, operDocuments, parameters);
        }

        public IBankOperation StartBankOperation(DateTime operDate, ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters)
        {
            // Adds a null terminate callback.
            return this.StartBankOperation(operDate, typicalOperation, operDocuments, parameters, null);
        }

        public IBankOperation StartBankOperation(DateTime operDate, ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, TerminateEventHandler terminateCallback)
        {
            // Adds StartBankOperationOptions.None.
            return this.StartBankOperation(operDate, typicalOperation, operDocuments, parameters, terminateCallback, StartBankOperationOptions.None);
        }

        public IBankOperation StartBankOperation(DateTime operDate, ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, TerminateEventHandler terminateCallback, StartBankOperationOptions options)
        {
            // Adds a null started callback.
            return this.StartBankOperation(operDate, typicalOperation, operDocuments, parameters, terminateCallback, null, options);
        }


        /// <summary>
        /// Core start. The operation is created inside a transaction on a pooled provider, and only
        /// after commit is an activity created, hooked to the callbacks and started. The context
        /// comes from REnvironment.Current while operDate comes from the caller, so operations can
        /// be created for a date other than the current one. The created operation is returned, or
        /// null if creation produced none.
        /// </summary>
        public IBankOperation StartBankOperation(IBankOperation parentOperation, DateTime operDate, ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, TerminateEventHandler terminateCallback, EventHandler startedCallback, StartBankOperationOptions options)
        {
            IUser user = REnvironment.Current.User;
            IWorkstation workstation = REnvironment.Current.Workstation;
            IDepartment department = REnvironment.Current.Department;
            IBankOperation operation = null;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(null);
                    try
                    {
                        // CreateBankOperation does not open a transaction itself. It relies on the
                        // one opened here, so its writes commit or roll back together.
                        operation = this.CreateBankOperation(provider, typicalOperation, parentOperation, operDocuments, parameters, user, workstation, department, operDate, options);

                        provider.Commit();
                    }
                    catch (Exception)
                    {
                        provider.Rollback();
                        throw;
                    }
                }
            }


            // If creation returned null, no activity is created and the method returns null.
            if (operation != null)
            {
                ROperationEngineActivity operationActivity = RActivityFactory.Current.CreateActivity<ROperationEngineActivity>();
                operationActivity.Initialize(operation, false, user, workstation, department);

                if (terminateCallback != null)
                {
                    operationActivity.Terminated += terminateCallback;
                }
                if (startedCallback != null)
                {
                    // The Started handler is attached before Start is called, so it can see the
                    // start of this run.
                    operationActivity.Started += startedCallback;
                }

                operationActivity.Start(null);
            }
            return operation;
        }

        public IBankOperation StartBankOperation(DateTime operDate, ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, TerminateEventHandler terminateCallback, EventHandler startedCallback, StartBankOperationOptions options)
        {
            // Inserts a null parent operation, so the new operation is created without a parent.
            return this.StartBankOperation(null, operDate, typicalOperation, operDocuments, parameters, terminateCallback, startedCallback, options);
        }

        /// <summary>
        /// Variants that take a provider open no transaction and do not commit. The caller owns the
        /// transaction and commits it.
        /// </summary>
        public IBankOperation CreateBankOperation(IRSaveProvider provider, ITypicalOperation typicalOperation, IBankOperation parentBankOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate)
        {
            IBankOperation result = this.CreateBankOperation(provider, typicalOperation, parentBankOperation, operDocuments, parameters, user, workstation, department, operDate, StartBankOperationOptions.None);

            return result;
        }

        public IBankOperation CreateBankOperation(IRSaveProvider provider, ITypicalOperation typicalOperation, IBankOperation parentBankOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, StartBankOperationOptions options)
        {
            IBankOperation result = null;
            // A new ROperationEngine is created for each call. It builds the operation, and the
            // result is read from its BankOperation property afterwards.
            ROperationEngine opEngine = new ROperationEngine(user, workstation, department);

            opEngine.CreateBankOperation(provider, parentBankOperation, operDate, typicalOperation, operDocuments, parameters, options);
            result = opEngine.BankOperation;

            return result;
        }

        /// <summary>
        /// Uses REnvironment.Current for the context and passes no parent operation.
        /// </summary>
        public IBankOperation CreateBankOperation(IRSaveProvider provider, ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, StartBankOperationOptions options)
        {
            return this.CreateBankOperation(provider, typicalOperation, null, operDocuments, parameters, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate, options);
        }

        /// <summary>
        /// Creates the operation without documents or parameters, with options None, inside the
        /// caller's transaction.
        /// </summary>
        public IBankOperation CreateBankOperation(IRSaveProvider provider, ITypicalOperation typicalOperation, IBankOperation parentBankOperation, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate)
        {
            IBankOperation result = null;
            ROperationEngine opEngine = new ROperationEngine(user, workstation, department);

            opEngine.CreateBankOperation(provider, parentBankOperation, operDate, typicalOperation, null, null, StartBankOperationOptions.None);
            result = opEngine.BankOperation;

            return result;
        }

        /// <summary>
        /// Provider-less variant. It opens and commits its own transaction, so the returned
        /// operation is already committed. No activity is started.
        /// </summary>
        public IBankOperation CreateBankOperation(ITypicalOperation typicalOperation, IBankOperation parentBankOperation, ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate)
        {
            IBankOperation result = null;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(null);
                    try
                    {
                        result = this.CreateBankOperation(provider, typicalOperation, parentBankOperation, operDocuments, parameters, user, workstation, department, operDate);

                        provider.Commit();
                    }
                    catch (Exception)
                    {
                        provider.Rollback();
                        throw;
                    }
                }
            }

            return result;
        }

        public IBankOperation CreateBankOperation(ITypicalOperation typicalOperation, IBankOperation parentBankOperation, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate)
        {
            IBankOperation result = null;
            // Adds null documents and parameters to the transactional overload.
            result = this.CreateBankOperation(typicalOperation, parentBankOperation, null, null, user, workstation, department, operDate);

            return result;
        }

        public IBankOperation CreateBankOperation(ITypicalOperation typicalOperation, ICollection<IDraftOperationDocument> operDocuments, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate)
        {
            IBankOperation result = null;
            // Adds a null parent and null parameters.
            result = this.CreateBankOperation(typicalOperation, null, operDocuments, null, user, workstation, department, operDate);

            return result;
        }

        /// <summary>
        /// Casts the ID to Int64 and creates a committed operation under the current environment
        /// context.
        /// </summary>
        public IBankOperation CreateBankOperation(decimal typicalOperationID, INamedNullableValueList parameters)
        {
            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation((Int64)typicalOperationID);
            return this.CreateBankOperation(typicalOperation, null, null, parameters, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate);
        }

        /// <summary>
        /// Same as above, with draft operation documents included.
        /// </summary>
        public IBankOperation CreateBankOperation(decimal typicalOperationID, INamedNullableValueList parameters, ICollection<IDraftOperationDocument> operDocuments)
        {
            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation((Int64)typicalOperationID);
            return this.CreateBankOperation(typicalOperation, null, operDocuments, parameters, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate);
        }

        /// <summary>
        /// Resolves the typical operation by ID and starts it with no documents.
        /// </summary>
        public IBankOperation StartServiceBankOperation(IViewModel owner, decimal typicalOperationID, INamedNullableValueList parameters)
        {
            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation((Int64)typicalOperationID);
            return this.StartServiceBankOperation(owner, typicalOperation, parameters, null);
        }

        /// <summary>
        /// Creates and commits the operation through the decimal CreateBankOperation overload,
        /// which looks the typical operation up again by its ID. It then starts an activity for it.
        /// With an owner view model, the activity runs as that owner's child and shows a wait
        /// message. Without an owner, it is started directly.
        /// </summary>
        public IBankOperation StartServiceBankOperation(IViewModel owner, ITypicalOperation typicalOperation, INamedNullableValueList parameters, ICollection<IDraftOperationDocument> operDocuments)
        {
            IBankOperation operation = this.CreateBankOperation(typicalOperation.ID, parameters, operDocuments);
            if (operation != null)
            {
                ROperationEngineActivity operationActivity = RActivityFactory.Current.CreateActivity<ROperationEngineActivity>();
                operationActivity.Initialize(operation, false, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department);
                if (owner != null)
                {
                    owner.StartChildActivityWithWait(operationActivity, "Подождите...", null);
                }
                else
                {
                    operationActivity.Start();
                }
            }
            return operation;
        }



        #endregion

        #region | StartChildBankOperation |
        /// <summary>
        /// Loads the parent operation and the typical operation by ID, then forwards every setting
        /// unchanged.
        /// </summary>
        public IBankOperationCollection StartChildBankOperation(decimal parentOperationID, decimal typicalOperationID, RChildOperationDocumentCopyingMode operationDocumentCopyingMode, Boolean copyOnlyMarkedOperationDocuments, RChildIDTPSettingMode IDTPSettingMode, decimal typicalOperationDocumentID, RChildOperDateSettingMode operDateSettingMode, ParametersCopyMode copyParameters, Boolean saveSourceDocumentID,
            Boolean linkChildOperationToParent, ChildOperationStartMode childOperationStartMode, Int32 shiftOperDate, Boolean unlinkDenied)
        {
            IBankOperationCollection operations = null;

            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation((Int64)typicalOperationID);
            IBankOperation parentOperation = RBankOperation.GetOperation((Int64)parentOperationID);
            operations = this.StartChildBankOperation(parentOperation, typicalOperation, operationDocumentCopyingMode, copyOnlyMarkedOperationDocuments, IDTPSettingMode, typicalOperationDocumentID, operDateSettingMode, copyParameters, saveSourceDocumentID, linkChildOperationToParent, childOperationStartMode, shiftOperDate, unlinkDenied);

            return operations;
        }

        public IBankOperationCollection StartChildBankOperation(IBankOperation parentOperation, ITypicalOperation typicalOperation, RChildOperationDocumentCopyingMode operationDocumentCopyingMode, Boolean copyOnlyMarkedOperationDocuments, RChildIDTPSettingMode IDTPSettingMode, decimal typicalOperationDocumentID, RChildOperDateSettingMode operDateSettingMode, ParametersCopyMode copyParameters, Boolean saveSourceDocumentID,
            Boolean linkChildOperationToParent, ChildOperationStartMode childOperationStartMode, Int32 shiftOperDate, Boolean unlinkDenied)
        {
            // waitFinish is false on this route, so WaitChildOperationMode is sent as 0.
            return this.StartChildBankOperation(parentOperation, typicalOperation, operationDocumentCopyingMode, copyOnlyMarkedOperationDocuments, IDTPSettingMode, typicalOperationDocumentID, operDateSettingMode, copyParameters, saveSourceDocumentID, linkChildOperationToParent, childOperationStartMode, shiftOperDate, unlinkDenied, false);
        }

        /// <summary>
        /// Creates child operations of parentOperation in one transaction, marks them unlink-denied
        /// if requested, and commits. Afterwards it starts activities only for children that are
        /// ready to run. All created children are returned, including those with no activity
        /// started.
        /// </summary>
        public IBankOperationCollection StartChildBankOperation(IBankOperation parentOperation, ITypicalOperation typicalOperation, RChildOperationDocumentCopyingMode operationDocumentCopyingMode, Boolean copyOnlyMarkedOperationDocuments, RChildIDTPSettingMode IDTPSettingMode, decimal typicalOperationDocumentID, RChildOperDateSettingMode operDateSettingMode, ParametersCopyMode copyParameters, Boolean saveSourceDocumentID,
            Boolean linkChildOperationToParent, ChildOperationStartMode childOperationStartMode, Int32 shiftOperDate, Boolean unlinkDenied, Boolean waitFinish)
        {
            RBankOperationCollection operations = new RBankOperationCollection();

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(null);
                    try
                    {
                        RCreateChildBankOperationService createChildOperationService = new RCreateChildBankOperationService();
                        // Booleans are sent to the service as 1 or 0 and enum modes as their Int32
                        // values. The department, user and workplace always come from
                        // REnvironment.Current.
                        createChildOperationService.ParentOperationID = (Int64)parentOperation.ID;
                        createChildOperationService.TypicalOperationID = (Int64)typicalOperation.ID;
                        createChildOperationService.CopyElementsMode = (Int32)operationDocumentCopyingMode;
                        createChildOperationService.CopyParameters = (Int32)copyParameters;
                        createChildOperationService.DepartmentID = (Int64)REnvironment.Current.Department.ID;
                        createChildOperationService.LinkOperation = linkChildOperationToParent ? 1 : 0;
                        createChildOperationService.OnlyMarkedDocuments = copyOnlyMarkedOperationDocuments ? 1 : 0;
                        createChildOperationService.ChildOperationStartMode = (Int32)childOperationStartMode;
                        createChildOperationService.OperDateMode = (Int32)operDateSettingMode;
                        createChildOperationService.SaveReferenceToSourceDoc = saveSourceDocumentID ? 1 : 0;
                        createChildOperationService.UserID = (Int64)REnvironment.Current.User.ID;
                        createChildOperationService.WorkplaceID = (Int64)REnvironment.Current.Workstation.ID;
                        createChildOperationService.ShiftOperDate = shiftOperDate;
                        createChildOperationService.WaitChildOperationMode = waitFinish ? 1 : 0;

                        // The IDTPSettingMode field carries one of two kinds of value. With
                        // SettingIDTP it holds the typical operation document ID, for example 42.
                        // Otherwise it holds the enum value of the mode itself.
                        if (IDTPSettingMode == RChildIDTPSettingMode.SettingIDTP)
                        {
                            createChildOperationService.IDTPSettingMode = (Int64)typicalOperationDocumentID;
                        }
                        else
                        {
                            createChildOperationService.IDTPSettingMode = (Int32)IDTPSettingMode;
                        }

                        createChildOperationService.Execute(provider);
                        // Read in the same transaction, before Commit, so the newly created child
                        // operations are visible.
                        IList<Int64> startedOperations = GetCreatedOperationsList(provider);

                        if (startedOperations.Count > 0)
                        {
                            foreach (Int64 operID in startedOperations)
                            {
                                // Operation objects are built from each returned ID so that they
                                // can be changed within this transaction and returned to the
                                // caller.
                                RBankOperation operation = new RBankOperation(operID);
                                // Unlink denial is applied only when the child is linked to its
                                // parent and unlinkDenied is true. It is written before Commit, so
                                // it is part of the same transaction.
                                if (linkChildOperationToParent)
                                {
                                    if (unlinkDenied)
                                    {
                                        operation.SetUnlinkDenied(provider);
                                    }
                                }

                                operations.Add(operation);
                            }

                        }

                        provider.Commit();
                    }
                    catch (Exception)
                    {
                        provider.Rollback();
                        throw;
                    }
                }
            }

            // Runs after commit. An activity starts for an operation whose State is Works, or
            // whose State is Created and whose current phase is ReadyForExecute or Awaiting. For
            // example, a Created operation whose phase is in any other state is returned but not
            // started.
            foreach (IBankOperation operation in operations)
            {
                Boolean startActivity = false;
                if ((operation.State == BankOperationState.Works) || (operation.State == BankOperationState.Created))
                {
                    if (operation.State == BankOperationState.Works)
                    {
                        startActivity = true;
                    }
                    else if (operation.State == BankOperationState.Created)
                    {
                        if ((operation.CurrentPhase.State == BankPhaseState.ReadyForExecute) || (operation.CurrentPhase.State == BankPhaseState.Awaiting))
                        {
                            startActivity = true;
                        }
                    }
                }

                if (startActivity)
                {
                    ROperationEngineActivity operationActivity = RActivityFactory.Current.CreateActivity<ROperationEngineActivity>();
                    operationActivity.Initialize(operation, false, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department);
                    operationActivity.Start();
                }
            }

            return operations;
        }
        #endregion

        #region | ExecuteBankOperation |
        /// <summary>
        /// Loads the operation by its Int64-cast ID and calls Execute rather than Start. The
        /// activity is returned so the caller can keep track of it.
        /// </summary>
        public IActivity ExecuteBankOperation(decimal operationID)
        {
            ROperationEngineActivity operationActivity = RActivityFactory.Current.CreateActivity<ROperationEngineActivity>();

            IBankOperation curOperation = RBankOperation.GetOperation((Int64)operationID);
            operationActivity.Initialize(curOperation, false, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department);
            operationActivity.Execute();

            return operationActivity;
        }
        #endregion

        #region | RollbackBankOperation |
        /// <summary>
        /// Unlike the execute paths, this Initialize call passes true as its second argument.
        /// Rollback is then called with the given options.
        /// </summary>
        public IActivity RollbackBankOperation(decimal operationID, RollbackOptions options)
        {
            ROperationEngineActivity operationActivity = RActivityFactory.Current.CreateActivity<ROperationEngineActivity>();

            IBankOperation curOperation = RBankOperation.GetOperation((Int64)operationID);
            operationActivity.Initialize(curOperation, true, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department);

            operationActivity.Rollback(options);
            return operationActivity;
        }

        public IActivity RollbackBankOperation(decimal operationID)
        {
            // Defaults to RollbackOptions.RollbackOnly.
            return this.RollbackBankOperation(operationID, RollbackOptions.RollbackOnly);
        }
        #endregion

        #region | Execute BankOperation new |
        /// <summary>
        /// Forwards with no terminate callback.
        /// </summary>
        public IActivity ExecuteBankOperation(IBankOperation bankOperation)
        {
            return this.ExecuteBankOperation(bankOperation, null);
        }

        /// <summary>
        /// Uses the given operation object as it is, without reloading it by ID, and calls Execute
        /// after attaching the optional callback.
        /// </summary>
        public IActivity ExecuteBankOperation(IBankOperation bankOperation, TerminateEventHandler terminateCallback)
        {
            ROperationEngineActivity operationActivity = RActivityFactory.Current.CreateActivity<ROperationEngineActivity>();

            operationActivity.Initialize(bankOperation, false, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department);
            if (terminateCallback != null)
            {
                operationActivity.Terminated += terminateCallback;
            }
            operationActivity.Execute();

            return operationActivity;
        }
        #endregion

        #region | private FillObjectsToZ08()
        /// <summary>
        /// Writes the references to the selection through RFillSelectedService. An empty collection
        /// writes nothing, and a null collection throws at Count.
        /// </summary>
        private void FillObjectsToZ08(IRSaveProvider provider, ICollection<IBDObjectReference> objects)
        {
            if (objects.Count > 0)
            {
                RFillSelectedService fillSelectedObjectService = new RFillSelectedService(objects);
                fillSelectedObjectService.Execute(provider);
            }
        }
        #endregion

        #region | private GetCreatedOperationsList |

        /// <summary>
        /// Возвращает список созданных операций
        /// </summary>
        /// <param name="provider">Провайдер, в транзакции которого были созданы операции</param>
        /// <returns></returns>

        private IList<Int64> GetCreatedOperationsList(IRSaveProvider provider)
        {
            // Collects, in reader order, the IDs that the STATE_MACHINE table function returns for
            // the provider's current session. It returns an empty list when there are none.
            List<Int64> list = new List<Int64>();

            string sql = String.Format("select Id from table (STATE_MACHINE.GetStartedOperationList)");

            RBaseCommand command = new RBaseCommand(sql);

            using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                while (reader.Read())
                {
                    // Reads the first column as Int64. The query selects only Id.
                    list.Add(reader.GetInt64(0));
                }
            }

            return list;
        }
        #endregion

        #region IOperationEngineHelper Members

        #region | Execute transition for object |

        #region | ExecuteTransitionBySystemName |
        /// <summary>
        /// Dispatches on the parameter object. A set system name goes to the system-name path.
        /// Otherwise the transition name goes through the named-transition path with the current
        /// environment context.
        /// </summary>
        public void ExecuteTransitionBySystemName(IExecuteTransitionForObjectParameter tranParam)
        {
            if (tranParam.TransitionSystemNameID != TransitionSystemName.NoName)
            {
                this.ExecuteTransitionBySystemName(tranParam.TransitionSystemNameID, tranParam.Objects);
            }
            else
            {
                this.ExecuteTransition(tranParam.TransitionName, tranParam.Objects);
            }
        }

        /// <summary>
        /// Adds the current context and a null terminate callback.
        /// </summary>
        public void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, ICollection<IBDObjectReference> objects)
        {
            ExecuteTransitionBySystemName(transitionSystemNameID, objects, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate, null);
        }

        /// <summary>
        /// Same, and also passes parameters through.
        /// </summary>
        public void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, ICollection<IBDObjectReference> objects, INamedNullableValueList parameters)
        {
            ExecuteTransitionBySystemName(transitionSystemNameID, objects, parameters, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate, null);
        }

        /// <summary>
        /// Adds the current context and passes the callback through.
        /// </summary>
        public void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, ICollection<IBDObjectReference> objects, TerminateEventHandler terminateCallback)
        {
            ExecuteTransitionBySystemName(transitionSystemNameID, objects, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate, terminateCallback);
        }

        /// <summary>
        /// Single-object form, using the current environment context.
        /// </summary>
        public void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, IBDObjectReference obj)
        {
            ExecuteTransitionBySystemName(transitionSystemNameID, obj, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate);
        }

        public void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, IBDObjectReference obj, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate)
        {
            // Wraps the single reference in a list, with no callback.
            List<IBDObjectReference> objList = new List<IBDObjectReference>();
            objList.Add(obj);
            ExecuteTransitionBySystemName(transitionSystemNameID, objList, user, workstation, department, operDate, null);
        }

        public void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, ICollection<IBDObjectReference> objects, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, TerminateEventHandler terminateCallback)
        {
            // Inserts null parameters.
            ExecuteTransitionBySystemName(transitionSystemNameID, objects, null, user, workstation, department, operDate, terminateCallback);
        }

        /// <summary>
        /// Core system-name path. Unlike the named path, operations stay in the operation group
        /// without any metadata lookup. objects must not be null, because objects.Count is read
        /// immediately.
        /// </summary>
        public void ExecuteTransitionBySystemName(TransitionSystemName transitionSystemNameID, ICollection<IBDObjectReference> objects, INamedNullableValueList parameters, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, TerminateEventHandler terminateCallback)
        {
            List<IBDObjectReference> otherObj = new List<IBDObjectReference>(objects.Count);
            List<IBDObjectReference> operationObj = new List<IBDObjectReference>();

            foreach (IBDObjectReference obj in objects)
            {
                // Отделяем операции
                if (obj.TypeID == (Int64)RObjectStandardTypes.BANK_OPERATION)
                {
                    operationObj.Add(obj);
                }
                else
                {
                    otherObj.Add(obj);
                }
            }

            // Дальше запускаем по очереди на какие объекты могут быть наложены переходы (бизнес-объекты и операции)
            //
            // В данной реализации будет два различных потока обработки, так как операции все таки затратнее (грубо говоря включают в себя создание множества объектов)
            // В будущем можно будет составить план выполнения, причем он может получится смешанным (то есть часть - из потока обработки операций, часть из набора бизнес-объектов)

            // тут пока обрабатываем только бизнес-объекты


            if (otherObj.Count > 0)
            {
                // Business objects are handled first, in their own transaction, before any
                // operation is processed.
                this.ExecuteBusinessObjectTransitionBySystemName(transitionSystemNameID, otherObj, user, workstation, department, operDate, parameters, terminateCallback);
            }

            // обрабатываем операции
            if (operationObj.Count > 0)
            {
                // Operations are processed after the business objects. operDate, parameters and
                // the callback are not passed here.
                this.ExecuteOperationTransitionBySystemName(transitionSystemNameID, operationObj, user, workstation, department);
            }
        }

        /// <summary>
        /// Business-object system transition. The objects are written to the selection and
        /// RExecuteTransitionBySysNameService runs in a transaction. Created operations are
        /// collected and given parameters before commit, then a workflow is started for each one,
        /// with the optional terminate callback attached.
        /// </summary>
        private void ExecuteBusinessObjectTransitionBySystemName(TransitionSystemName transitionSystemNameID, List<IBDObjectReference> objects, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, INamedNullableValueList parameters, TerminateEventHandler terminateCallback)
        {
            IList<Int64> startedOperations = new List<Int64>();

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(null);
                    try
                    {
                        FillObjectsToZ08(provider, objects); // записываем выбранные объекты в селект объекты (z/08)

                        RExecuteTransitionBySysNameService execService = new RExecuteTransitionBySysNameService(transitionSystemNameID, user, workstation, department, operDate);
                        execService.Execute(provider);

                        // IsNullOrWhiteSpace is used here, where the named path uses
                        // IsNullOrEmpty, so an error made only of spaces is not raised on this
                        // path.
                        if (!String.IsNullOrWhiteSpace(execService.Error))
                        {
                            // The error text and parameters are wrapped in an RError before the
                            // exception is thrown. The rollback below then runs.
                            throw new RGeneralException(new RError (execService.Error, execService.ErrorParams));
                        }

                        startedOperations = GetCreatedOperationsList(provider);
                        SetOperationParameters(startedOperations, parameters, provider);

                        provider.Commit();
                    }
                    catch (Exception)
                    {
                        provider.Rollback();
                        throw;
                    }
                }
            }

            // создаем workflow и выполняем их все
            foreach (Int64 operID in startedOperations)
            {
                // создаем экземпляр операции
                IBankOperation operObj = RBankOperation.GetOperation(operID);

                // создаем Workflow
                ROperationEngineActivity operWorkflow = RActivityFactory.Current.CreateActivity<ROperationEngineActivity>();
                operWorkflow.Initialize(operObj, false, user, workstation, department);
                if (terminateCallback != null)
                {
                    operWorkflow.Terminated += terminateCallback;
                }

                // выполняем операцию
                operWorkflow.Start(null);
            }

        }

        /// <summary>
        /// Applies a system transition to existing operations. With AddCorrected, a new operation
        /// is started from a fixed typical operation for each reference. Any other system name runs
        /// the matching workflow action on the referenced operation itself.
        /// </summary>
        private void ExecuteOperationTransitionBySystemName(TransitionSystemName transitionSystemNameID, List<IBDObjectReference> operations, IUser user, IWorkstation workstation, IDepartment department)
        {
            if (transitionSystemNameID == TransitionSystemName.AddCorrected)
            {
                // The typical operation is looked up once for the whole loop.
                ITypicalOperation typicalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(1662);
                foreach (IBDObjectReference obj in operations)
                {
                    List<IDraftOperationDocument> operDocs = new List<IDraftOperationDocument>();
                    // The draft document points at the referenced operation through
                    // PrimaryObjectID and its base type.
                    RDraftOperationDocument operDoc = new RDraftOperationDocument();
                    operDoc.PrimaryObjectID = obj.ID;
                    operDoc.PrimaryObjectBaseTypeID = obj.TypeID;
                    operDocs.Add(operDoc);

                    // This StartBankOperation overload uses REnvironment.Current for user, date
                    // and department, not the user, workstation and department passed in. Each new
                    // operation gets its own transaction and activity.
                    this.StartBankOperation(typicalOperation.ID, operDocs, null);
                }
            }
            else
            {
                foreach (IBDObjectReference obj in operations)
                {
                    IBankOperation operation = RBankOperation.GetOperation((Int64)obj.ID);
                    // This constructor overload takes no boolean argument, unlike the ones used in
                    // the other paths.
                    ROperationEngineActivity workFlow = new ROperationEngineActivity(operation, user, workstation, department);

                    // DeleteDocument, CheckDocBeforeSign and any system name not listed create the
                    // workflow but call no action on it.
                    switch (transitionSystemNameID)
                    {
                        case TransitionSystemName.EXECUTE:
                            workFlow.Execute();
                            break;
                        case TransitionSystemName.ROLLBACK:
                            workFlow.Rollback();
                            break;
                        case TransitionSystemName.RollbackClose:
                            workFlow.Rollback(RollbackOptions.RollbackClose);
                            break;
                        case TransitionSystemName.RollbackCloseWithoutOperAccess:
                            workFlow.Rollback(RollbackOptions.RollbackCloseWithoutOperAccess);
                            break;
                        case TransitionSystemName.CreateProtocol:
                            workFlow.ExecuteBySingleOperationDocument();
                            break;
                        case TransitionSystemName.DeleteDocument:
                            break;
                        case TransitionSystemName.CheckDocBeforeSign:
                            break;
                    }
                }
            }
        }
        #endregion

        #region | Cache |
        /// <summary>
        /// Сбрасывает кэш func(id+typeID) = (transitionName, bool)
        /// </summary>
        public void ResetCache()
        {
            // Tests the field rather than the property, so a reset never creates the cache or
            // subscribes to events just to clear it.
            lock (SyncObject)
            {
                if (m_CanExecuteTransitionCache != null)
                {
                    CanExecuteTransitionCache.Clear();
                }
            }
        }

        /// <summary>
        /// Builds the cache key from whole-number IDs. For example, id 12 and typeID 3 give "12;3".
        /// Convert.ToInt64 rounds decimals to the nearest whole number rather than truncating them.
        /// </summary>
        private String GetTransitionCacheKey(decimal id, decimal typeID)
        {
            // The key layout must match in every place that builds it: the CanExecute lookups, the
            // rows read back from the database, and OnEvent.
            return String.Format("{0};{1}", Convert.ToInt64(id), (Convert.ToInt64(typeID)));
        }

        /// <summary>
        /// Event-manager callback. For every object in the event, it removes that object's whole
        /// set of cached transition results, using the event's ObjectTypeID as the type. After
        /// disposal the field is null and nothing is done.
        /// </summary>
        private void OnEvent(QUARATOR.Core.Event.IEvent e)
        {
            String sKey;
            // Taken together with the lock held by CanExecute, so an event cannot remove entries
            // while another thread is adding an object's dictionary.
            lock (SyncObject)
            {
                if (m_CanExecuteTransitionCache != null)
                {
                    foreach (IEventObject obj in e.Objects)
                    {
                        sKey = GetTransitionCacheKey(obj.ObjectID, e.ObjectTypeID);
                        CanExecuteTransitionCache.Remove(sKey);
                    }
                }
            }
        }
        #endregion

        #region | SelectedObject (Фиксируются в глобальном объекте) |
        /// <summary>
        /// Writes the references through RSetSelectedService, a different service from the one
        /// FillObjectsToZ08 uses. The CanExecute check uses it before querying. An empty collection
        /// writes nothing.
        /// </summary>
        internal void FillObjectsToSelectedObjects(IRSaveProvider provider, ICollection<IBDObjectReference> objects)
		{
			if (objects.Count > 0)
			{
				RSetSelectedService fillSelectedObjectService = new RSetSelectedService(objects);
				fillSelectedObjectService.Execute(provider);
			}
		}
        #endregion

        /// <summary>
        /// Проверяет возможность выполнения системного перехода для объекта.
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <param name="transitionSystemName">Системный переход</param>
        /// <returns></returns>
        public Boolean CanExecuteTransitionBySystemName(IBDObjectReference obj, TransitionSystemName transitionSystemName)
        {
            // Wraps the single object in a list for the collection check.
            var list = new List<IBDObjectReference>();
            list.Add(obj);
            return this.CanExecuteTransitionBySystemName(list, transitionSystemName);
        }

        /// <summary>
        /// Проверяет возможность выполнения системного перехода для объектов.
        /// </summary>
        /// <param name="objects">Объекты</param>
        /// <param name="transitionSystemName">Системный переход</param>
        /// <returns></returns>
        public Boolean CanExecuteTransitionBySystemName(ICollection<IBDObjectReference> objects, TransitionSystemName transitionSystemName)
        {
            // Only the system name is set, so the name checked becomes the system name's string
            // form.
            var canTran = new RExecuteTransitionForObjectParameter();
            canTran.TransitionSystemNameID = transitionSystemName;
            // Copies the references into a new list, so the parameter object does not hold the
            // caller's collection.
            var objs = new List<IBDObjectReference>(objects);
            canTran.Objects = objs;
            return this.CanExecuteTransitionBySystemName(canTran);
        }

        /// <summary>
        /// Проверяет возможность выполнения перехода для объекта.
        /// Если способ выполнения перехода задан по имени системного перехода, то проверяется и по имени перехода, полученному из системного перехода (частичная проверка)
        /// </summary>
        /// <param name="tranParam">Параметр проверки выполнения перехода в бд-объекте</param>
        /// <returns>True - при доступности выполнения перехода, иначе - false. При ошибке выбрасывает исключение.</returns>
        public Boolean CanExecuteTransitionBySystemName(IExecuteTransitionForObjectParameter tranParam)
        {
            // Returns true only if every object can take the transition. It returns false for a
            // null parameter, a null or empty object list, or an empty transition name. Cached
            // answers are used first, and only objects with no cached answer are sent to the
            // database. The database results are then cached, and the result also requires that a
            // row came back for each object that was sent.
            Boolean result = false;
            if (tranParam != null && tranParam.Objects != null && tranParam.Objects.Count > 0)
            {
                //используем имя перехода по умолчанию
                String tranName = tranParam.TransitionName;
                if (tranParam.TransitionSystemNameID != QUARATOR.Business.TypeManager.TransitionSystemName.NoName)
                { //иначе - по имени системного перехода
                    // When a system name is set, its enum string form, for example "ROLLBACK", is
                    // used as the cache key name instead of TransitionName.
                    tranName = tranParam.TransitionSystemNameID.ToString();
                }
                result = !String.IsNullOrEmpty(tranName);

                if (result)
                {
                    // работаем со списком объектов, возвращаем объекты, по которым нет в кэше информации (строит список вопросительных знаков)
                    var objsToCheck = new List<IBDObjectReference>();
                    String id;
                    Dictionary<String, Boolean> tranDict;
                    Boolean tranValue;
                    foreach (var obj in tranParam.Objects)
                    {
                        // Null entries in the list are skipped and do not affect the result.
                        if (obj != null)
                        {
                            id = GetTransitionCacheKey(obj.ID, obj.TypeID);
                            lock (SyncObject)
                            {
                                // The object's inner dictionary is created under the lock. The
                                // name lookup below happens after the lock is released.
                                if (!CanExecuteTransitionCache.TryGetValue(id, out tranDict))
                                {//Создаем JIT при необходимости
                                    tranDict = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
                                    CanExecuteTransitionCache.Add(id, tranDict);
                                }
                            }
                            // Нет информации в кэше
                            if (!tranDict.TryGetValue(tranName, out tranValue))
                            {
                                objsToCheck.Add(obj);
                                // The provisional false makes a second occurrence of the same
                                // object in the list read a cached false. For example, [A, A] with
                                // nothing cached for A: the first A is queued, the second A reads
                                // false, the result becomes false, A's provisional entry is
                                // removed, and the loop stops.
                                tranDict.Add(tranName, false); // используется для проверки дубликатов объектов в списке...
                            }
                            else
                            {
                                // A cached true leaves the result unchanged and moves on. A cached
                                // false stops the scan below.
                                result = result && tranValue;
                                if (!result)
                                {
                                    // Objects gathered before this one are not checked now, so
                                    // their provisional false is dropped rather than cached.
                                    lock (SyncObject)
                                    {
                                        foreach (var checkObj in objsToCheck)
                                        {
                                            if (CanExecuteTransitionCache.TryGetValue(GetTransitionCacheKey(checkObj.ID, checkObj.TypeID), out tranDict))
                                            {
                                                tranDict.Remove(tranName);
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    // По оставшимся объектам выполняем функцию проверки
                    if (result && objsToCheck.Count > 0)
                    {
                        // Unlike the execute paths, no transaction is opened here. The selection
                        // write and the query run on the pooled provider directly.
                        using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            string sql = null;
                            RBaseCommand command = null;
                            // The database function is chosen the same way as the cache name. A
                            // set system name is passed as its int value, otherwise TransitionName
                            // is passed as a string.
                            if (tranParam.TransitionSystemNameID != TransitionSystemName.NoName)
                            {
                                sql = "select ID, Base_ID as TypeID, Levl as Enabled from table(STATE_MACHINE.IsSelectedObjectSysTransEnable(:nTranSysName))";
                                command = new RBaseCommand(sql);
                                command.Parameters.Add("nTranSysName", (int)tranParam.TransitionSystemNameID);
                            }
                            else
                            {
                                sql = "select ID, Base_ID as TypeID, Levl as Enabled from table(STATE_MACHINE.IsSelectedObjectsTransEnable(:sTranName))";
                                command = new RBaseCommand(sql);
                                command.Parameters.Add("sTranName", tranParam.TransitionName);
                            }

                            IDataReader reader = null;
                            // The selection write and the query start under the provider lock, so
                            // another user of the provider cannot replace the selection in
                            // between. The rows are read after the lock is released.
                            lock (provider)
                            {
                                // Помещаем объекты во временную таблицу
                                this.FillObjectsToSelectedObjects(provider, objsToCheck);
                                reader = provider.ExecuteReader(command.SQL, command.Parameters);
                            }
                            int count = 0;
                            using (reader)
                            {
                                while (reader.Read())
                                {
                                    ++count;
                                    // Each row is mapped back to its cache key by ID and TypeID,
                                    // so the rows can come back in any order.
                                    decimal objID = Convert.ToDecimal(reader["ID"]);
                                    decimal typeID = Convert.ToDecimal(reader["TypeID"]);
                                    Boolean canExec = Convert.ToBoolean(reader["Enabled"]);

                                    String tKey = GetTransitionCacheKey(objID, typeID);
                                    Dictionary<string, bool> trans;
                                    lock (SyncObject)
                                    {
                                        if (!CanExecuteTransitionCache.TryGetValue(tKey, out trans))
                                        {
                                            trans = new Dictionary<String, Boolean>();
                                            CanExecuteTransitionCache.Add(tKey, trans);
                                        }
                                    }
                                    // Replaces the provisional false with the real answer for this
                                    // object. Objects that return no row keep the provisional
                                    // false in the cache until an event or ResetCache removes it.
                                    trans[tranName] = canExec;
                                    result = result && canExec;
                                }
                            }
                            if (result)
                            {
                                // Missing rows count as failure. For example, 3 objects checked
                                // and 2 rows returned, both enabled, gives false.
                                result = objsToCheck.Count == count; //проверка на наличие объектов в системе
                            }
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region | Execute constructor transition |

        /// <summary>
        /// Passes no draft documents to the four-argument overload.
        /// </summary>
        public QUARATOR.Business.BankOperation.IBankOperation StartServiceBankOperation(IViewModel owner, ITypicalOperation typicalOperation, INamedNullableValueList parameters)
        {
            return StartServiceBankOperation(owner, typicalOperation, parameters, null);
        }
        #endregion

        #endregion

    }
}
