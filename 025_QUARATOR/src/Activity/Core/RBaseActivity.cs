/*
 * Implements the life cycle that every activity shares: Created, then Starting, then Started, then
 * Terminating, then Terminated. Start copies the launch parameters into the subclass's properties
 * under SyncObject, then runs OnStarting and OnStarted on a background thread. A Terminate call
 * made on that thread while it is still starting unwinds it with RTerminateActivityException.
 * Termination runs on another background thread: it first terminates the running children, and it
 * completes only once the last of them has reported through ChildActivity_Terminated. At that
 * point Terminated is raised once. AddChildActivity and RemoveChildActivity keep the child
 * collection, the parent link and the shared Terminated subscription consistent with each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Windows;
using QUARATOR.Activity.Event;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Реализация деятельности
	/// </summary>
	public abstract class RBaseActivity : MultiThreadCompatibleObject, IActivity, INotifyPropertyChanged
	{
		#region Свойства

		/// <summary>
		/// Получить родительскую деятельность. Если деятельность не имеет родителя, то возвращается <see langword="null"/>
		/// </summary>
		/// <returns>Родительская деятельность либо <see langword="null"/></returns>
		public IActivity Parent
		{
			get
			{
				return GetParent();
			}
		}

		/// <summary>
		/// Возвращает родительские деятельности
		/// </summary>
		/// <returns>Родительские деятельности</returns>
		public ReadOnlyCollection<IActivity> ParentActivities { get => GetParentActivities(); }

		/// <summary>
		/// Текущее состояние
		/// </summary>
		public ActivityState State { get { return m_State; } }

		/// <summary>
		/// Получить параметры запуска
		/// </summary>
		/// <returns>Коллекция параметров запуска</returns>
		public IActivityParameters Parameters { get { return m_Parameters; } }

		/// <summary>
		/// Created once, on the first AddChildActivity, and then reused for every child, so that
		/// RemoveChildActivity can unsubscribe with the same delegate instance it subscribed with.
		/// </summary>
		private TerminateEventHandler m_TerminatedEventHandler;

		/// <summary>
		/// Коллекция активных дочерних деятельностей
		/// </summary>
		public IActivityCollection ChildActivities { get { return GetChildActivities(); } }

		/// <summary>
		/// Результат выполнения деятельности
		/// </summary>
		public IActivityResult Result
		{
			get
			{
				// The result is only readable after termination. Until SetResult is called it
				// holds RActivityResult.Ok, which Initialize assigns.
				if (State != ActivityState.Terminated)
				{
					throw new InvalidActivityOperationException("Получить результат работы деятельности можно только в состоянии Terminated");
				}

				return m_Result;
			}
		}

		/// <summary>
		/// Получить или установить название
		/// </summary>
		public string Name
		{
			get => m_sName;
			// Null, empty or whitespace-only names are stored as string.Empty, so Name never
			// returns null once it has been set.
			set => m_sName = string.IsNullOrWhiteSpace(value) ? string.Empty : value;
		}

		/// <summary>
		/// Set when a termination was requested while the activity was still starting.
		/// StartInternal checks it after the start finishes and then terminates.
		/// </summary>
		internal bool InternalRequestToTerminating { get => m_bInternalRequestToTerminating; set => m_bInternalRequestToTerminating = value; }
		#endregion Свойства

		#region Методы

		#region Конструкторы

		/// <summary>
		/// Инициализации нового экземпляра
		/// </summary>
		public RBaseActivity()
		{
		}

		/// <summary>
		/// Инициализации нового экземпляра
		/// </summary>
		/// <param name="name">Наименование деятельности</param>
		public RBaseActivity(string name)
		{
			Name = name;
		}

		#endregion Конструкторы

		/// <summary>
		/// Останавливает деятельность. 
		/// </summary>
		public void Terminate()
		{
			// While the start is still in progress, only the flag is set. If the call comes from
			// the starting thread itself, the exception also aborts the rest of OnStarting and
			// OnStarted, and StartInternal catches it. After the start, the call goes straight to
			// StartTerminate.
			lock (SyncObject)
			{
				if (m_bRaiseExceptionOnTerminate)
				{
					InternalRequestToTerminating = true;

					if (m_TerminateScopeThread == Thread.CurrentThread)
					{
						throw new RTerminateActivityException();
					}
				}
				else
				{
					StartTerminate();
				}
			}
		}

		/// <summary>
		/// Запустить деятельность на выполнение. В процедуре запуска необходимо вычислить и выставить параметры
		/// </summary>
		public void Start()
		{
			Start(null);
		}

		/// <summary>
		/// Builds, once per concrete type, a case-insensitive map from property names (and their
		/// alternative names) to PropertyInfo. Start uses it to assign launch parameters by name.
		/// </summary>
		private PropertyMap GetPropertyMap()
		{
			PropertyMap map = null;

			Type type = GetType();

			lock (typeof(PropertyMap))
			{
				if (!g_TypePopertyMapCache.TryGetValue(type, out map))
				{
					//формируем список из свойств RBaseActivity, чтобы не учитывать их в создаваемом списке.
					List<Type> basePropertyWithActivityParameter = new List<Type>();
					// Collects RBaseActivity and all its ancestors. Properties declared on these
					// types, such as Name, State or Parent, are never filled from parameters; only
					// properties declared in subclasses are.
					for (Type baseType = typeof(RBaseActivity); baseType != null; baseType = baseType.BaseType)
					{
						basePropertyWithActivityParameter.Add(baseType);
					}

					map = new PropertyMap();
					PropertyInfo[] infoArray = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

					for (int i = 0; i < infoArray.Length; i++)
					{
						if (!basePropertyWithActivityParameter.Contains(infoArray[i].DeclaringType))
						{
							// The map is a Dictionary, so Add throws if a key is already present.
							// That happens with two properties differing only in case, or with an
							// alternative name equal to another property's name.
							map.Add(infoArray[i].Name, infoArray[i]);
							foreach (object attribute in infoArray[i].GetCustomAttributes(typeof(ActivityParameterAttribute), true))
							{
								ActivityParameterAttribute argAttribute = attribute as ActivityParameterAttribute;
								// The alternative name is added only when it differs from the
								// property name ignoring case. For example, a property "Count"
								// whose AlternativeName is "count" gets a single entry.
								if (!string.IsNullOrWhiteSpace(argAttribute.AlternativeName) &&
									string.Compare(infoArray[i].Name, argAttribute.AlternativeName, true) != 0)
								{
									map.Add(argAttribute.AlternativeName, infoArray[i]);
								}
							}
						}
					}

					g_TypePopertyMapCache.Add(type, map);
				}
			}

			// The whole lookup and fill happen under a lock on typeof(PropertyMap), so concurrent
			// first starts of the same type build the map only once.
			return map;
		}

		/// <summary>
		/// Запустить деятельность на выполнение
		/// </summary>
		/// <param name="parameters">Параметры запуска</param>
		public void Start(IActivityParameters parameters)
		{
			lock (SyncObject)
			{
				// An activity can be started only once. Any state other than Created is logged as
				// an error and rejected.
				if (State != ActivityState.Created)
				{
					ThrowExceptionOnStartInvalid();
				}

				if (RProtocolManager.Current.DebugMode)
				{
					PutProtocolMessageOnStart(parameters);
				}

				ActivityState oldState = State;

				try
				{
					// The state is set before the properties are filled, and a second Start
					// arriving meanwhile sees Starting and is rejected.
					SetState(ActivityState.Starting);

					m_Parameters = parameters;

					#region Копирование параметров

					// Each parameter is matched to a property by name, ignoring case. Parameters
					// with no matching property are silently skipped.
					if (!(this is IOperationDocumentsMonitorActivity) && parameters != null && parameters.Count > 0) //Нужно пропустить деятельности Monitor для документа операции т.к. там параметры уже есть и их нет смысла создавать
					{
						var map = GetPropertyMap();

						foreach (INamedNullableValue pValue in parameters)
						{
							PropertyInfo info = null;
							map.TryGetValue(pValue.Name, out info);

							if (info != null)
							{
								bool bSetProperty = true;

								Type propertyType = info.PropertyType;
								// A parameter whose Value is null has no value type here and is
								// passed to SetValue as is below.
								Type valueType = pValue.Value?.GetType();

								// Type.IsAssignableFrom(null) returns false, so a null value never
								// takes this branch.
								if (propertyType.IsAssignableFrom(valueType))
								{
									bSetProperty = false;
									info.SetValue(this, pValue.Value, null);
								}
								else
								{
									// A wrapped value is unwrapped when its inner value fits the
									// property. For example, an ObjectWrapper around the int 5
									// sets an int property to 5. If the inner value does not fit,
									// the wrapper itself is tried below.
									ObjectWrapper objectWrapperPValue = pValue.Value as ObjectWrapper;

									if (objectWrapperPValue != null && objectWrapperPValue.Value != null)
									{
										valueType = objectWrapperPValue.Value.GetType();

										if (propertyType.IsAssignableFrom(valueType))
										{
											bSetProperty = false;
											info.SetValue(this, objectWrapperPValue.Value, null);
										}
									}
									else
									{
										StringWrapper stringWrapperPValue = pValue.Value as StringWrapper;
										if (stringWrapperPValue != null && stringWrapperPValue.Value != null)
										{
											valueType = stringWrapperPValue.Value.GetType();

											if (propertyType.IsAssignableFrom(valueType))
											{
												bSetProperty = false;
												info.SetValue(this, stringWrapperPValue.Value, null);
											}
										}
									}
								}

								if (bSetProperty)
								{
									try
									{
										info.SetValue(this, pValue.Value, null);
									}
									catch (ArgumentException)
									{
										// A type mismatch reported by SetValue is rethrown with
										// the parameter, property and type names. The catch block
										// below then rolls the start back.
										throw new Exception(string.Format("Activity: Тип параметра '{0}' не соответствует типу свойства '{1}' в типе '{2}'", pValue.Name, info.Name, info.DeclaringType.FullName));
									}
								}
							}
						}
					}

					#endregion Копирование параметров
				}
				catch (Exception)
				{
					// Rollback: the activity is detached from its parent and returned to Created,
					// so it can be started again, and then the exception is rethrown to the caller
					// of Start.
					RBaseActivity parent = Parent as RBaseActivity;
					if (parent != null)
					{
						parent.RemoveChildActivity(this);
					}

					SetState(oldState);
					throw;
				}
			}

			if (RProtocolManager.Current.DebugMode)
			{
				RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, "Activity: Call StartInternal " + ToString());
			}

			// OnStarting and OnStarted run off the caller's thread, so Start returns as soon as
			// the parameters are applied.
			ParameterizedThreadStart d = new ParameterizedThreadStart(StartInternal);
			Thread thread = new Thread(d);
			thread.IsBackground = true;
			thread.Start(parameters);
		}

		private void PutProtocolMessageOnStart(IActivityParameters parameters)
		{
			StringBuilder protocol = new StringBuilder(1000);

			protocol.Append("Activity: Start " + ToString());
			if (Parent != null)
			{
				protocol.Append(", Parent Activity: " + Parent.ToString());
			}
			protocol.AppendLine();

			if (parameters != null && parameters.Count > 0)
			{
				protocol.AppendLine("Параметры запуска");
				string nvalue;
				foreach (INamedNullableValue parameter in parameters)
				{
					nvalue = "NULL";
					if (parameter.Value != null)
					{
						nvalue = parameter.Value.Serialize();
					}

					protocol.AppendLine(string.Format("\tПараметр: {0} = {1}", parameter.Name, nvalue));
				}
			}
			else
			{
				protocol.AppendLine("Без параметров");
			}

			RProtocolManager.Current.PutDebugMessage(protocol.ToString());
		}

		private void ThrowExceptionOnStartInvalid()
		{
			string s = ToString() + ", Метод Start может быть вызван только для деятельности, находящейся в состоянии 'Created'";
			RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Error, s);
			throw new InvalidActivityOperationException(s);
		}

		private void StartInternal(object obj)
		{
			try
			{
				try
				{
					// Marks this thread as the one on which Terminate throws, so a termination
					// requested from inside OnStarting or OnStarted stops them at once.
					m_TerminateScopeThread = Thread.CurrentThread;
					IActivityParameters parameters = (IActivityParameters)obj;
					OnStarting(parameters);
					OnStarted();
					// From here on Terminate no longer throws; it terminates directly through
					// StartTerminate.
					m_bRaiseExceptionOnTerminate = false;
					m_TerminateScopeThread = null;
				}
				catch (RTerminateActivityException)
				{
					InternalRequestToTerminating = true;
				}
				catch (Exception e)
				{
					// A start failure becomes the activity's result and leads to immediate
					// termination rather than propagating, since nothing on this background thread
					// would receive the exception.
					SetResult(new RActivityResult(e));
					InternalRequestToTerminating = true;
					RProtocolManager.Current.PutExceptionMessage(e);
				}
			}
			finally
			{
				// Started is set even after a failure, because StartTerminate only acts on a
				// Started activity.
				SetState(ActivityState.Started);
			}

			if (RProtocolManager.Current.DebugMode)
			{
				RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, "Activity: Exit StartInternal " + ToString());
			}

			if (InternalRequestToTerminating)
			{
				StartTerminate();
				return;
			}

			// Reached only when the start completed and no termination was requested during it.
			OnFinallyStarted();
		}

		private void OnStartInternalAsyncCallback(IAsyncResult ar)
		{
			try
			{
				try
				{
					AsyncResult asyncResult = ar as AsyncResult;
					OnStartingDelegate d = (OnStartingDelegate)asyncResult.AsyncDelegate;
					d.EndInvoke(ar);
					m_bRaiseExceptionOnTerminate = false;
					m_TerminateScopeThread = null;
				}
				catch (RTerminateActivityException)
				{
					InternalRequestToTerminating = true;
				}
				catch (Exception e)
				{
					SetResult(new RActivityResult(e));
					InternalRequestToTerminating = true;
					RProtocolManager.Current.PutExceptionMessage(e);
				}
			}
			finally
			{
				SetState(ActivityState.Started);
			}

			if (RProtocolManager.Current.DebugMode)
			{
				RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, "Activity: Exit StartInternal " + ToString());
			}

			if (InternalRequestToTerminating)
			{
				StartTerminate();
				return;
			}

			OnFinallyStarted();
		}

		/// <summary>
		/// Метод вызывается после окончательного запуска деятельности
		/// </summary>
		protected virtual void OnFinallyStarted()
		{
		}

		/// <summary>
		/// Метод вызывается в фоновом потоке в процессе запуска деятельности
		/// </summary>
		/// <param name="parameters">Параметры запуска</param>
		protected virtual void OnStarting(IActivityParameters parameters)
		{
		}

		/// <summary>
		/// Метод вызывается после запуска деятельности
		/// </summary>
		protected virtual void OnStarted()
		{
			RaiseStartedEvent();
		}

		private void EndOnStarting(IAsyncResult ar)
		{
			if (ar != null)
			{
				OnStartingDelegate d = (OnStartingDelegate)ar.AsyncState;
				d.EndInvoke(ar);
			}

			SetState(ActivityState.Started);
			OnStarted();
		}

		/// <summary>
		/// Метод вызывается при завершении деятельности
		/// </summary>
		protected virtual void OnTerminating()
		{
			// Unregisters from the queue activities only if RegisterOperationEventSubscriber
			// actually registered. Clearing the flag first makes a second call do nothing.
			if (m_bRegisteredOperationEventSubscriber)
			{
				m_bRegisteredOperationEventSubscriber = false;
				UnRegisterOperationEventSubscriber();
			}
		}

		private IAsyncResult BeginOnTerminating(AsyncCallback callback)
		{
			TerminateDelegate d = new TerminateDelegate(OnTerminating);
			return d.BeginInvoke(callback, d);
		}

		private void StartTerminate()
		{
			// Only a Started activity begins terminating, so repeated Terminate calls after the
			// first do nothing here.
			if (State == ActivityState.Started)
			{
				SetState(ActivityState.Terminating);
				DUMPTerminate();

				RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, "Activity: Terminate " + ToString());

				ThreadStart ts = new ThreadStart(TerminateInternal);
				Thread thr = new Thread(ts);
				thr.IsBackground = true;
				thr.Start();
			}
		}

		/// <summary>
		/// Этот метод используется только в тестовых целях. Не вызывается в рабочих алгоритмах
		/// </summary>
		protected internal virtual void DUMPTerminate()
		{
		}

		private void TerminateInternalAsyncCallback(IAsyncResult ar)
		{
			AsyncResult asyncResult = ar as AsyncResult;
			TerminateDelegate d = (TerminateDelegate)asyncResult.AsyncDelegate;
			d.EndInvoke(ar);
		}

		private void EndOnTerminating(IAsyncResult ar)
		{
			if (ar != null)
			{
				AsyncResult asyncResult = ar as AsyncResult;
				TerminateDelegate d = (TerminateDelegate)asyncResult.AsyncDelegate;
				d.EndInvoke(ar);
			}

			// The state is checked again under the lock, so that when two paths reach this point
			// only one of them moves the activity to Terminated and raises the event.
			if (State == ActivityState.Terminating)
			{
				bool bCallRaiseTerminatedEvent = false;
				lock (SyncObject)
				{
					if (State == ActivityState.Terminating)
					{
						SetState(ActivityState.Terminated);
						bCallRaiseTerminatedEvent = true;
					}
				}

				if (bCallRaiseTerminatedEvent)
				{
					RaiseTerminatedEvent();
				}
			}

			DisposeEvents();
		}

		private IActivity GetParent()
		{
			return m_ParentActivity;
		}

		private ReadOnlyCollection<IActivity> GetParentActivities()
		{
			List<IActivity> parentActivities = new List<IActivity>();
			IActivity parent = Parent;
			// The list runs from the direct parent up to the root. It is empty for an activity
			// without a parent.
			while (parent != null)
			{
				parentActivities.Add(parent);
				parent = parent.Parent;
			}

			return new ReadOnlyCollection<IActivity>(parentActivities);
		}

		private void SetState(ActivityState state)
		{
			m_State = state;
		}

		internal void SetParentActivity(IActivity parentActivity)
		{
			if (parentActivity != null)
			{
				RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
					string.Format("Activity: У деятельности {0} установили родительскую деятельность {1}", ToString(), parentActivity.ToString()));
			}
			else
			{
				RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
					string.Format("Activity: У деятельности {0} отключили родительскую деятельность", ToString()));
			}

			m_ParentActivity = parentActivity;
		}

		private void RaiseStartedEvent()
		{
			EventHandler h = (EventHandler)Events[EVENT_STARTED];
			if (h != null)
			{
				h(this, EventArgs.Empty);
			}
		}

		private void RaiseTerminatedEvent()
		{
			TerminateEventHandler h = (TerminateEventHandler)Events[EVENT_TERMINATED];
			if (h != null)
			{
				// Each handler is called separately and its exception is only logged, so one
				// failing subscriber does not prevent the rest from being notified.
				Delegate[] handlers = h.GetInvocationList();
				foreach (var handler in handlers)
				{
					TerminateEventHandler eh = (TerminateEventHandler)handler;
					try
					{
						eh(this);
					}
					catch (Exception ex)
					{
						REnvironment.Current.Protocol.PutExceptionMessage(ex);
					}
				}
			}
		}

		/// <summary>
		/// Инициализировать объект
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			m_ParentActivity = null;
			m_Result = RActivityResult.Ok;
			m_ChildActivities = new ActivityCollection();
			SetState(ActivityState.Created);
			// Termination requests throw or defer until StartInternal clears this, that is, for
			// the whole start phase.
			m_bRaiseExceptionOnTerminate = true;
		}

		/// <summary>
		/// Метод вызывается для добавления дочерней деятельности. Непосредственных действий по добавлению дочерней деятельности в коллекцию не производится
		/// </summary>
		/// <param name="cont">Добавляемая деятельность</param>
		protected virtual void OnAddChildActivity(IActivity cont)
		{
		}

		/// <summary>
		/// Получить текущий результат работы деятельности
		/// </summary>
		/// <returns>Результат работы деятельности</returns>
		protected IActivityResult GetResult()
		{
			return m_Result;
		}

		/// <summary>
		/// Установить результат работы деятельности
		/// </summary>
		/// <param name="result">Результат работы деятельности</param>
		protected void SetResult(IActivityResult result)
		{
			// Null is rejected, so the result is never null.
			if (result == null)
			{
				throw new ArgumentNullException("result");
			}

			m_Result = result;
		}

		/// <summary>
		/// Метод вызывается перед завершением деятельности
		/// </summary>
		protected virtual void BeforeTerminate()
		{
		}

		private void TerminateInternal()
		{
			if (RProtocolManager.Current.DebugMode)
			{
				RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, "Activity: TerminateInternal " + ToString());
			}
			BeforeTerminate();

			// Works on a snapshot of the children. Children that are still Created or already
			// Terminated are neither terminated nor waited for.
			IActivityCollection activities = ChildActivities;
			bool bCallOnTerminating = true;
			if (activities.Count > 0)
			{
				foreach (IActivity activity in activities)
				{
					if (activity.State != ActivityState.Created && activity.State != ActivityState.Terminated)
					{
						// When at least one child had to be terminated, completion is deferred.
						// ChildActivity_Terminated finishes the termination once the collection
						// becomes empty.
						bCallOnTerminating = false;
						try
						{
							activity.Terminate();
						}
						catch (RTerminateActivityException)
						{
							//недопустимое исключение - проверяется давание вызова Terminate
						}
						catch (Exception e)
						{
							RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, "Activity: Исключение в TerminateInternal");
							RProtocolManager.Current.PutExceptionMessage(e);
						}
					}
				}
			}

			if (RProtocolManager.Current.DebugMode)
			{
				RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, "Activity: Exit TerminateInternal " + ToString());
			}

			// With no running children, OnTerminating and the switch to Terminated happen right
			// here on the termination thread.
			if (bCallOnTerminating)
			{
				try
				{
					OnTerminating();
					EndOnTerminating(null);
				}
				catch (Exception e)
				{
					if (RProtocolManager.Current.DebugMode)
					{
						RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, "Activity: Исключение в TerminateInternal");
					}
					RProtocolManager.Current.PutExceptionMessage(e);
				}
			}
		}

		/// <summary>
		/// Этот метода должен вызываться для регистрации события о начале выполнения операции
		/// </summary>
		protected void RegisterOperationEventSubscriber()
		{
			// Subscribes through every queue activity known to the factory. The flag is set only
			// if at least one exists, so OnTerminating unsubscribes only in that case.
			ReadOnlyActivityCollection activities = RActivityFactory.Current.GetAllActivities<IQueueActivity>();
			if (activities != null)
			{
				foreach (IQueueActivity queueActivity in activities)
				{
					//создает подписку на окончание выполнения деятельности
					queueActivity.RegisterOperationEventSubscriber();
					m_bRegisteredOperationEventSubscriber = true;
				}
			}
		}

		private void UnRegisterOperationEventSubscriber()
		{
			ReadOnlyActivityCollection activities = RActivityFactory.Current.GetAllActivities<IQueueActivity>();
			if (activities != null)
			{
				foreach (IQueueActivity queueActivity in activities)
				{
					//удаляет подписку на окончание выполнения деятельности
					queueActivity.UnRegisterOperationEventSubscriber();
				}
			}
		}

		/// <summary>
		/// Метод вызывается для завершения дочерней деятельности. Непосредственных действий по удалению дочерней деятельности из коллекции не производится
		/// </summary>
		/// <param name="cont">Завершающаяся деятельность</param>
		protected virtual void OnTerminatingChildActivity(IActivity cont)
		{
		}

		private ReadOnlyActivityCollection GetChildActivities()
		{
			ReadOnlyActivityCollection res = null;

			List<IActivity> lst = null;
			lock (SyncObject)
			{
				// The copy is taken under SyncObject. Callers iterate a snapshot that later
				// AddChildActivity or RemoveChildActivity calls do not change.
				lst = new List<IActivity>(m_ChildActivities);
			}

			res = new ReadOnlyActivityCollection(lst);

			return res;
		}

		private void ChildActivity_Terminated(IActivity activity)
		{
			// Runs when a child raises Terminated. The child is removed before the checks below,
			// so it is no longer counted among the children.
			RemoveChildActivity(activity);

			OnTerminatingChildActivity(activity);

			// The parent is already terminating and this was the last child it was waiting for, so
			// the deferred OnTerminating is now run asynchronously and completes in
			// EndOnTerminating.
			if (State == ActivityState.Terminating && ChildActivities.Count == 0)
			{
				BeginOnTerminating(new AsyncCallback(EndOnTerminating));
				return;
			}

			// Otherwise the subclass decides whether a running parent ends now. For example, the
			// base rule ends it only after its last child has finished.
			if (CanTerminateOnTerminateChildActivity(activity) && State == ActivityState.Started)
			{
				Terminate();
			}
		}

		/// <summary>
		/// Определяет возможность завершить выполнение родительской деятельности, после завершения дочерней
		/// </summary>
		/// <param name="activity">Завершевшаяся дочерняя деятельность</param>
		/// <returns><see langword="true"/> если можно завершать родительскую деятельность, в противном случае - <see langword="false"/></returns>
		protected virtual bool CanTerminateOnTerminateChildActivity(IActivity activity)
		{
			// True only when no children remain. With two children, the first one finishing leaves
			// one child, so the result is false; the second leaves none, so the result is true.
			bool res = false;

			IActivityCollection childActivities = ChildActivities;
			if (childActivities.Count == 0)
			{
				res = true;
			}

			return res;
		}

		/// <summary>
		/// Удалить дочернюю деятельность из коллекции дочерних деятельностей
		/// </summary>
		/// <param name="activity">Деятельность для удаления</param>
		protected void RemoveChildActivity(IActivity activity)
		{
			lock (SyncObject)
			{
				// Unsubscribes with the same shared delegate that AddChildActivity used, so the
				// parent hears no further termination from this child.
				activity.Terminated -= m_TerminatedEventHandler;
				m_ChildActivities.Remove(activity);

				// The child's parent link is cleared only when it points to this activity, since a
				// child can sit in this collection while having a different parent.
				if (activity.Parent == this)
				{
					RBaseActivity act = activity as RBaseActivity;
					act.SetParentActivity(null);
				}
			}
		}

		/// <summary>
		/// Добавить дочернюю деятельность к родительской
		/// </summary>
		/// <param name="activity">Деятельность для добавления</param>
		public void AddChildActivity(IActivity activity)
		{
			if (activity == null)
			{
				throw new ArgumentNullException("activity");
			}

			// An already terminated child is ignored, because it would never raise Terminated to
			// remove itself.
			if (activity.State != ActivityState.Terminated)
			{
				lock (SyncObject)
				{
					if (m_TerminatedEventHandler == null)
					{
						m_TerminatedEventHandler = new TerminateEventHandler(ChildActivity_Terminated);
					}

					//Изменяю порядок - изменение должно учесть работу обработчика события окончания выполнения
					m_ChildActivities.Add(activity);
					activity.Terminated += m_TerminatedEventHandler;
				}

				IVisualActivity thisVisualActivity = this as IVisualActivity;
				IVisualActivity childVisualActivity = activity as IVisualActivity;

				// A child without a parent takes this activity as its parent.
				if (activity.Parent == null)
				{
					RBaseActivity act = activity as RBaseActivity;
					act.SetParentActivity(this);
				}
				else
				{
					// A child that already has a parent is moved only from a non-visual parent to
					// this activity, and only when both this activity and the child are visual.
					IVisualActivity actParentVisual = activity.Parent as IVisualActivity;
					//Замещаем только, если дочерняя деятельность не визуальная, а вновь добавляемая - визуальная актвиность
					if (actParentVisual == null && thisVisualActivity != null && childVisualActivity != null)
					{
						RBaseActivity act = activity as RBaseActivity;
						act.SetParentActivity(this);
					}
				}

				OnAddChildActivity(activity);
			}
		}

		/// <summary>
		/// Запустить деятельность
		/// </summary>
		/// <param name="parameters">Параметры запуска</param>
		/// <param name="ownerActivity">Деятельность, в рамках которой будет запущена деятельность</param>
		/// <param name="waitText">Текст, отображаемый для пользователя в момент исполняения деятельности</param>
		public void Start(IActivityParameters parameters, IVisualActivity ownerActivity, string waitText)
		{
			RBaseVisualActivity ownVisActivity = ownerActivity as RBaseVisualActivity;
			if (ownVisActivity != null)
			{
				// The owner is put into waiting mode with the given text before the start is
				// requested.
				ownVisActivity.EnterWaitingMode(this, waitText);
			}

			Start(parameters);
		}
		#endregion Методы

		#region Поля
		/// <summary>
		/// Событие вызывается после успешного запуска деятельности в фоновом потоке
		/// </summary>
		public event EventHandler Started
		{
			add
			{
				lock (SyncObject)
				{
					Events.AddHandler(EVENT_STARTED, value);
				}
			}
			remove
			{
				lock (SyncObject)
				{
					Events.RemoveHandler(EVENT_STARTED, value);
				}
			}
		}

		/// <summary>
		/// Событие вызывается после успешного завершения выполнения деятельности
		/// </summary>
		public event TerminateEventHandler Terminated
		{
			add
			{
				lock (SyncObject)
				{
					// The same handler is added at most once. Repeated subscriptions, such as the
					// shared child handler, therefore do not produce duplicate notifications.
					bool mustAdd = true;
					Delegate eatist = Events[EVENT_TERMINATED];
					if (eatist != null)
					{
						mustAdd = !eatist.Contains(value);
					}
					if (mustAdd)
					{
						Events.AddHandler(EVENT_TERMINATED, value);
					}
				}
			}
			remove
			{
				lock (SyncObject)
				{
					Events.RemoveHandler(EVENT_TERMINATED, value);
				}
			}
		}

		internal delegate void TerminateDelegate();
		internal delegate void OnStartingDelegate(IActivityParameters parameters);

		/// <summary>
		/// Keys into the Events handler list. They are static, so every instance uses the same two
		/// keys.
		/// </summary>
		private static readonly Object EVENT_STARTED = new Object();

		private static readonly Object EVENT_TERMINATED = new Object();

		private IActivityParameters m_Parameters;

		private IActivity m_ParentActivity;

		private string m_sName;

		private ActivityState m_State;
		private IActivityResult m_Result;

		private ActivityCollection m_ChildActivities;

		private bool m_bInternalRequestToTerminating = false;

		/// <summary>
		/// True during the start phase, where Terminate defers or throws. False afterwards, where
		/// Terminate terminates directly.
		/// </summary>
		private bool m_bRaiseExceptionOnTerminate = false;

		/// <summary>
		/// The thread running StartInternal during the start. It is the only thread on which
		/// Terminate throws RTerminateActivityException.
		/// </summary>
		private Thread m_TerminateScopeThread = null;

		private bool m_bRegisteredOperationEventSubscriber = false;

		private class PropertyMap : Dictionary<string, PropertyInfo>
		{
			/// <summary>
			/// Parameter names are matched against property names without regard to case, in the
			/// invariant culture.
			/// </summary>
			public PropertyMap() : base(StringComparer.InvariantCultureIgnoreCase)
			{
			}
		}

		/// <summary>
		/// Shared by all activity types and guarded by the lock on typeof(PropertyMap). A map, once
		/// built, is kept for the lifetime of the process.
		/// </summary>
		private static IDictionary<Type, PropertyMap> g_TypePopertyMapCache = new Dictionary<Type, PropertyMap>();

		#endregion Поля
	}
}
