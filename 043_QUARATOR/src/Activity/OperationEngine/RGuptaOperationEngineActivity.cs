/*
 * Asks the host's main window to run or roll back one operation, then waits until operation events
 * show that it has stopped. OnStarting subscribes OnEvent to the environment's event manager. It
 * then sends a synchronous window message whose LParam carries an XML request in unmanaged ANSI
 * memory. OnEvent may run on whichever thread raises events; it matches events for this operation,
 * re-reads the operation state under SyncObject, stores the activity result and then sets
 * m_Terminate. Process polls that flag and afterwards waits for all child activities to terminate,
 * and OnTerminating removes the event subscription.
 */
using System;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.Exceptions;
using QUARATOR.Core.GuptaInterop;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Protocol.Core;
using QUARATOR.WindowsAPI;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Активность, обслуживающая работу механизма исполнения процедур Операционного обеспечения
    /// </summary>
    internal class RGuptaOperationEngineActivity :
        RLongActionActivity, IGuptaOperationEngineActivity
    {
        /// <summary>
        /// Код оконного сообщения с запросом на выполнение операции
        /// </summary>
        private const int WM_OPERATION_RQ = 34359;

        /// <summary>
        /// Тип объекта события "Операция"
        /// </summary>
        private const long OPERATION_OBJECT_TYPE = 202L;

        /// <summary>
        /// Written only through the OperationID setter, which rejects values below 1; the
        /// parameterless constructor leaves it at 0.
        /// </summary>
        private long m_OperationID;
        /// <summary>
        /// Shared between OnEvent, its only writer, and Process, which polls it; once set to true
        /// it is never cleared in this class.
        /// </summary>
        private bool m_Terminate;
        /// <summary>
        /// Holds the exact delegate added in OnStarting so that OnTerminating can remove the same
        /// instance.
        /// </summary>
        private OnEventHandler m_OnEvent;
        /// <summary>
        /// None means normal execution; any other value makes IsRollback true and is also sent as
        /// its integer value in the request.
        /// </summary>
        private RollbackOptions m_RollbackOptions;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public RGuptaOperationEngineActivity()
        {

        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="operationID">Идентификатор операции</param>
        /// <param name="rollbackOptions">Опции отката операции</param>
        /// <param name="executeBySingleOperationDocumentMode">Параметр выполнения процедур сценария для одного операционного документа в режиме вызова процедуры обработки конкретного операционного документа</param>
        public RGuptaOperationEngineActivity(long operationID, RollbackOptions rollbackOptions, bool executeBySingleOperationDocumentMode) 
        {
            // Goes through the property, so a non-positive ID throws before the other fields are
            // set.
            this.OperationID = operationID;
            m_RollbackOptions = rollbackOptions;
            this.IsExecuteBySingleOperationDocument = executeBySingleOperationDocumentMode;
        }

        /// <summary>
        /// Свойство, отвечающее за выполнение всех процедур сценария
        /// для одного операционного документа в режиме вызова
        /// процедуры обработки конкретного операционного документа.
        /// </summary>
        private bool IsExecuteBySingleOperationDocument
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор операции
        /// </summary>
        public long OperationID
        {
            get
            {
                return m_OperationID;
            }
            set
            {
                // Zero and negative IDs throw ArgumentOutOfRangeException, e.g. 0 is rejected and
                // 1 is accepted.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Идентификатор операции должен быть больше нуля");
                }

                m_OperationID = value;
            }
        }

		/// <summary>
		/// Выполняется ли операция в режиме отката
		/// </summary>
		public bool IsRollback
		{
			get
			{
                return m_RollbackOptions != RollbackOptions.None;
			}
		}

		/// <summary>
		/// Начинает выполнение активности-действия.
		/// </summary>
		/// <param name="parameters">Параметры активности-действия.</param>
		protected override void OnStarting(IActivityParameters parameters)
		{            
            RegisterOperationEventSubscriber();
			base.OnStarting(parameters);

			//создание обработчика оповещения о новых событиях
			m_OnEvent = new OnEventHandler(this.OnEvent);
            // Subscribing before the message is sent means that events raised while the request is
            // being handled reach OnEvent.
            REnvironment.Current.EventManager.OnEvent += m_OnEvent;

            //посылка XML-сообщения главному окну RWS
            bool bDebugMode = RProtocolManager.Current.DebugMode;

            StringBuilder strBuilder = new StringBuilder(200);
            strBuilder.AppendLine("<?xml version=\"1.0\" encoding=\"windows-1251\"?>");
            // For OperationID 1234 in single-document mode without rollback, this yields
            // operation="1234" rollback="no" executeBySingleOperationDocument="yes", with
            // rollbackOptions holding the integer value of RollbackOptions.None.
            strBuilder.Append(string.Format("<ExecuteOperationRq operation=\"{0}\" rollback=\"{1}\" executeBySingleOperationDocument=\"{2}\" rollbackOptions=\"{3}\"></ExecuteOperationRq>",
                this.OperationID, this.IsRollback ? "yes" : "no", this.IsExecuteBySingleOperationDocument ? "yes" : "no", (int)m_RollbackOptions));
            string strRq = strBuilder.ToString();

            System.Windows.Forms.Message m = new System.Windows.Forms.Message();
            m.Msg = WM_OPERATION_RQ;
            m.HWnd = GuptaInteropHelper.GuptaMDI;
            // Copies the request into unmanaged memory whose pointer travels in LParam; the
            // finally block frees it whether sending succeeds or throws.
            m.LParam = Marshal.StringToHGlobalAnsi(strRq);
            try
            {
                if (bDebugMode)
                {
                    // Reusing the builder does not affect the request, because strRq already holds
                    // its own string.
                    strBuilder.Clear();
                    strBuilder.Append(this.ToString());
                    strBuilder.AppendLine(": Посылка XML-сообщения главному окну RWS.EXE");
                    strBuilder.AppendLine(strRq);
                    string strMessage = strBuilder.ToString();
                    RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, strMessage);
                }

                // The buffer is released only after this call returns, so it stays allocated for
                // the whole send.
                NativeMethods.SendMessage(ref m);

                if (bDebugMode)
                {
                    strBuilder.Clear();
                    strBuilder.Append(this.ToString());
                    strBuilder.Append(": Завершена посылка XML-сообщения главному окну RWS.EXE");
                    string strMessage = strBuilder.ToString();
                    RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, strMessage);
                }
            }
            finally 
            {
                Marshal.FreeHGlobal(m.LParam);
            }
		}


        /// <summary>
        /// Позволяет ли данная активность терминировать(завершать, выполнять в ней метод Terminate) при вызове метода TerminateChildActivity
        /// </summary>
        /// <param name="activity">активность</param>
        /// <returns>Всегда false</returns>
        protected override bool CanTerminateOnTerminateChildActivity(IActivity activity)
        {
            // Returning false keeps TerminateChildActivity from ending this activity, which
            // finishes through its own event-driven flow instead.
            return false;
        }


		/// <summary>
		/// Выполняет операции завершения работы активности.
		/// </summary>
		protected override void OnTerminating()
		{
			// Atomically takes and clears the handler so that only one caller unsubscribes; null
			// means the handler was never added or has already been removed.
			OnEventHandler receiver = Interlocked.Exchange(ref m_OnEvent, null);
			if(receiver != null)
			{
				REnvironment.Current.EventManager.OnEvent -= receiver;
			}
			base.OnTerminating();
		}

		/// <summary>
        /// Действия над активностью
		/// </summary>
		/// <param name="parameters">Параметры активности-действия.</param>
		protected override void Process(IActivityParameters parameters)
		{
			//ждём пока внешние полностью свою деятельность не завершат
			while (!m_Terminate)
			{
				// Returns only after OnEvent has stored a result and set the flag; if no stopping
				// event arrives, this loop keeps waiting.
				Thread.Sleep(500);
			}

			ActivityCollection childs = new ActivityCollection(this.ChildActivities);
			// The null check never fails after construction; an empty collection skips the wait.
			if(childs != null && childs.Count > 0)
			{
				bool result = false;
				// Rescans every 200 ms; the first child not yet Terminated ends a scan early and
				// triggers another sleep.
				while(!result)
				{
					result = true;
					foreach (IActivity child in childs)
					{
						if(child.State != ActivityState.Terminated)
						{
							result = false;
							break;
						}
					}

					if(!result)
					{
						Thread.Sleep(200);
					}
				}
			}
		}

		/// <summary>
		/// Обработчик события оповещения о новом событии операции
		/// </summary>
		/// <param name="e">Предоставляемая информация</param>
        private void OnEvent(IEvent e)
        {
            //если уже выполнили работу, то никак не реагируем на события, а только ждём...
            bool terminated = m_Terminate;

			// Events for other object types, and any event arriving after termination, are
			// ignored; the flag is read before the lock is taken.
			if((long)e.ObjectType == OPERATION_OBJECT_TYPE
				&&
				!terminated)
			{
                foreach (IEventObject obj in e.Objects)
                {
                    if (obj.ObjectID == this.OperationID)
                    {
						bool takenLock = false;
						try
						{
							// takenLock records whether the lock was obtained, so the finally
							// block releases it only in that case.
							Monitor.Enter(this.SyncObject, ref takenLock);

							if (e is IOperationEvent)
							{
								// A stopped operation event ends tracking without reading the
								// operation state; with no errors collected, the result is Success
								// unless loading the result fails.
								terminated = ((IOperationEvent)e).Stopped;
							}

							IErrorCollection resultErrors = null;
							string strMessage = this.ToString() + ": Получено новое событие по отслеживаемой операции: " + this.OperationID.ToString();
							RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, strMessage);

							if (!terminated)
							{
								try
								{
									// Loads the current operation state by ID on each matching
									// event.
									RBankOperation op = new RBankOperation(this.OperationID);
									// Finished or Canceled stops tracking; Canceled also records
									// USER_CANCEL.
									if (op.State == BankOperationState.Finished || op.State == BankOperationState.Canceled) //-2 = ОтменаПоЗапросу
									{
										terminated = true;
										if (op.State == BankOperationState.Canceled)
										{
											resultErrors = new RErrorCollection(RError.USER_CANCEL);
											var typicalOperation = op.TypicalOperation;

											// When the typical operation is deleted after its end
											// and the current phase is Finished, the cancel error
											// is dropped and the result becomes Success. An
											// exception while reading the phase is logged and the
											// error is kept.
											if (typicalOperation != null && typicalOperation.IsDeletingAfterEnd)
                                            {
                                                IBankPhase p = null;
                                                try
                                                {
                                                    p = op.CurrentPhase;
                                                    if (p != null && p.State == BankPhaseState.Finished)
                                                    {
                                                        resultErrors.Clear();
                                                    }
                                                }
                                                catch (Exception exc)
                                                {
                                                    REnvironment.Current.Protocol.PutExceptionMessage(exc);
                                                }
                                            }
										}
                                    }
									else if (op.State == BankOperationState.Process)
									{
										IBankPhase phase = op.CurrentPhase;
										// Only an Error or Blocked phase stops a running
										// operation, carrying that phase's errors; other phase
										// states keep waiting.
										if ((phase.State == BankPhaseState.Error || phase.State == BankPhaseState.Blocked))
										{
											terminated = true;
											resultErrors = new RErrorCollection(phase.Errors, phase.ErrorParams);
										}
                                    }
                                }
								catch (RBankOperationNotFoundException)
								{
									// An operation that no longer exists counts as stopped with no
									// errors.
									terminated = true;
                                }
                            }

							if (terminated)
							{
								ActivityResultStatus resultStatus = ActivityResultStatus.Success;
								if (resultErrors == null)
								{
									resultErrors = new RErrorCollection();
								}
								RBankOperationResult oResult = null;

								try
								{
									// If the result cannot be loaded, the exception becomes an
									// error and oResult stays null.
									oResult = new RBankOperationResult(this.OperationID);
								}
								catch (Exception exc)
								{
									resultErrors.Add(exc);
								}

								// Any error, including USER_CANCEL, gives Error, because the loop
								// below only ever assigns Error.
								if (resultErrors != null && resultErrors.Count > 0)
								{
									resultStatus = ActivityResultStatus.Error;
									foreach (IError err in resultErrors)
									{
										if (err.Code != QUARATOR.Common.RError.USER_CANCEL.Code)
										{
											resultStatus = ActivityResultStatus.Error;
										}
									}
								}

								strMessage = this.ToString() + ": Отслеживаемая операция " + this.OperationID.ToString() + " остановлена,\n"
                                    + "результат = " + resultStatus.ToString();
								RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, strMessage);
								// The result is stored before the flag is set, so Process cannot
								// return before the result exists.
								this.SetResult(new RActivityResult(resultStatus, oResult));
								// terminated is always true here; from now on the check at the top
								// of OnEvent ignores further events.
								m_Terminate = terminated;
							}
						}
						finally
						{
							if (takenLock)
							{
								Monitor.Exit(this.SyncObject);
							}
						}
                    }
				}
			}
        }
    }
}
