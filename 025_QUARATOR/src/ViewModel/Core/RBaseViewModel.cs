/*
 * The shared base of activity view models. It keeps title, visibility, the long-action flag and
 * edit mode, each raising PropertyChanged. It also builds the close and transition commands
 * lazily, relays child-activity termination to overridable hooks, shows errors and messages, and
 * forwards server events to OnEvent. The activity drives the order: IViewModel.Initialize
 * subscribes to events, runs OnInitialize and refreshes commands, and Close unsubscribes, sets
 * IsClosed and runs OnClose. GetResult returns RActivityResult.Ok until a derived model calls
 * SetResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;

namespace QUARATOR.ViewModel.Core
{
	/// <summary>
	/// Модель представления деятельности: заголовок, режим ожидания, команда закрытия,
	/// результат, который деятельность забирает при завершении, и события сервера,
	/// передаваемые в OnEvent, пока модель открыта
	/// </summary>
	public abstract class RBaseViewModel : RValidateableObject, IViewModel
	{
		/// <summary>
		/// Owning activity; it is cast to RBaseVisualActivity or IVisualActivity wherever the
		/// waiting state or the view is needed.
		/// </summary>
		private IActivity m_Activity;
		/// <summary>
		/// Read by GetResult; SetResult rejects null, so only the constructor's value or a non-null
		/// result is ever stored here.
		/// </summary>
		private IActivityResult m_Result;
		/// <summary>
		/// Both commands are created on first read inside a double-checked lock on SyncObject, so
		/// concurrent readers share one instance.
		/// </summary>
		private RDelegateCommand m_CloseCommand;
		private RDelegateCommand m_ExecuteTransitionCommand;
		/// <summary>
		/// Filled once on first read of InputCommandBindings and cached afterwards.
		/// </summary>
		private List<KeyBinding> m_InputCommandBindings;
		private Visibility m_Visibility = Visibility.Visible;
		private string m_Title;
		private bool m_IsLongAction;
		private string m_LongActionText;
		private ViewModelEditMode m_EditMode = ViewModelEditMode.None;
		/// <summary>
		/// Non-null means subscribed; SubscribeEvents and UnsubscribeEvents test it to stay
		/// idempotent.
		/// </summary>
		private OnEventHandler m_EventHandler;
		/// <summary>
		/// Keeps the manager that was subscribed to, so unsubscribing detaches from that same
		/// instance even if REnvironment.Current changes.
		/// </summary>
		private IEventManager m_EventManager;
		/// <summary>
		/// True when the handler has been moved from OnEvent to OnOperationEvent, so
		/// UnsubscribeEvents knows which event to detach from.
		/// </summary>
		private bool m_OperationEvents;

		protected RBaseViewModel(IActivity activity)
		{
			m_Activity = activity;
			// Default result, so a model that never calls SetResult reports Ok to its activity.
			m_Result = RActivityResult.Ok;
		}

		#region Свойства

		/// <summary>
		/// Деятельность, которой принадлежит модель
		/// </summary>
		public IActivity Activity
		{
			get { return m_Activity; }
			protected set { m_Activity = value; }
		}

		public string Title
		{
			get { return m_Title; }
			set
			{
				m_Title = value;
				RaisePropertyChanged("Title");
			}
		}

		public Visibility Visibility
		{
			get { return m_Visibility; }
			set
			{
				m_Visibility = value;
				RaisePropertyChanged("Visibility");
			}
		}

		public bool IsLongAction
		{
			get { return m_IsLongAction; }
			set
			{
				m_IsLongAction = value;
				RaisePropertyChanged("IsLongAction");
			}
		}

		public string LongActionText
		{
			get { return m_LongActionText; }
			set
			{
				m_LongActionText = value;
				RaisePropertyChanged("LongActionText");
			}
		}

		public ViewModelEditMode EditMode
		{
			get { return m_EditMode; }
			set
			{
				m_EditMode = value;
				RaisePropertyChanged("EditMode");
				// The hook runs after the EditMode notification; the IsViewObject, IsNewObject and
				// similar flags below are computed from EditMode on each read.
				OnEditModeChanged(value);
			}
		}

		public bool IsViewObject
		{
			get { return EditMode == ViewModelEditMode.ViewObject; }
		}

		public bool IsNewObject
		{
			get { return EditMode == ViewModelEditMode.NewObject; }
		}

		public bool IsEditObject
		{
			get { return EditMode == ViewModelEditMode.EditObject; }
		}

		public bool IsDeleteObject
		{
			get { return EditMode == ViewModelEditMode.DeleteObject; }
		}

		protected void SetEditMode(ViewModelEditMode mode)
		{
			EditMode = mode;
		}

		/// <summary>
		/// Объект можно изменять: создание, редактирование или создание копией
		/// </summary>
		public bool IsCanEditObject
		{
			get
			{
				// CreateNewAsCopy counts as editable; None, ViewObject and DeleteObject do not.
				return EditMode == ViewModelEditMode.NewObject || EditMode == ViewModelEditMode.EditObject
					|| EditMode == ViewModelEditMode.CreateNewAsCopy;
			}
		}

		/// <summary>
		/// Деятельность ждёт завершения модальной дочерней деятельности
		/// </summary>
		public bool IsWaiting
		{
			get
			{
				RBaseVisualActivity activity = m_Activity as RBaseVisualActivity;
				// An activity that is not an RBaseVisualActivity, or a null activity, is never
				// waiting, so closing stays enabled.
				return activity != null && activity.IsWaiting;
			}
		}

		public ICommand CloseCommand
		{
			get
			{
				if (m_CloseCommand == null)
				{
					lock (SyncObject)
					{
						if (m_CloseCommand == null)
						{
							// The delegates go through the virtual OnCloseCommand and
							// OnCanCloseCommand, so overrides change behaviour without replacing
							// the command.
							RDelegateCommand command = new RDelegateCommand(param => OnCloseCommand(), param => OnCanCloseCommand());
							command.Text = "Закрыть";
							m_CloseCommand = command;
						}
					}
				}

				return m_CloseCommand;
			}
		}

		public IList<KeyBinding> InputCommandBindings
		{
			get
			{
				if (m_InputCommandBindings == null)
				{
					List<KeyBinding> bindings = new List<KeyBinding>();
					// The virtual hook runs only on this first read; later state changes do not
					// rebuild the cached list.
					OnGetInputCommands(bindings);
					m_InputCommandBindings = bindings;
				}

				return m_InputCommandBindings;
			}
		}

		public IOperationEngineHelper OperationEngineHelper
		{
			get { return REnvironment.Current.OperationEngineHelper; }
		}

		#endregion

		#region Жизненный цикл

		void IViewModel.Initialize()
		{
			Initialize();
		}

		/// <summary>
		/// Вызывается деятельностью при запуске: подписывает модель на события сервера и инициализирует её
		/// (не путать с ObservableObject.Initialize, который вызывается из конструктора)
		/// </summary>
		protected new virtual void Initialize()
		{
			// ValidateCommands runs last so that command availability reflects whatever
			// OnInitialize set up.
			SubscribeEvents();
			OnInitialize();
			ValidateCommands();
		}

		protected virtual void OnInitialize()
		{
		}

		/// <summary>
		/// Вызывается деятельностью при завершении
		/// </summary>
		public void Close()
		{
			// Detaching first stops OnEvent calls before teardown; IsClosed is already true when
			// OnClose overrides run.
			UnsubscribeEvents();
			IsClosed = true;
			OnClose();
		}

		/// <summary>
		/// Деятельность модели завершена, модель закрыта
		/// </summary>
		public bool IsClosed { get; private set; }

		protected virtual void OnClose()
		{
		}

		public void Activate()
		{
			IVisualActivity activity = m_Activity as IVisualActivity;
			if (activity != null && activity.IsViewValid)
			{
				activity.View.Activate();
			}
		}

		/// <summary>
		/// Закрытие по команде пользователя завершает деятельность
		/// </summary>
		protected virtual void OnCloseCommand()
		{
			if (m_Activity != null)
			{
				// Terminating the activity is what actually ends the model's life; the activity
				// then calls Close.
				m_Activity.Terminate();
			}
		}

		protected virtual bool OnCanCloseCommand()
		{
			// Close is disabled while a modal child activity runs, matching IsWaiting.
			return !IsWaiting;
		}

		protected virtual void OnEditModeChanged(ViewModelEditMode mode)
		{
		}

		protected virtual void OnGetInputCommands(List<KeyBinding> inputCommands)
		{
			// Escape triggers CloseCommand; overrides must call the base method to keep this
			// binding.
			inputCommands.Add(new KeyBinding(CloseCommand, Key.Escape, ModifierKeys.None));
		}

		/// <summary>
		/// Обновить доступность команд
		/// </summary>
		protected virtual void ValidateCommands()
		{
			// Only the close command is refreshed here, and only once it has been created; derived
			// models refresh their own commands in overrides.
			if (m_CloseCommand != null)
			{
				m_CloseCommand.RaiseCanExecuteChanged();
			}
		}

		internal void RaiseValidateCommands()
		{
			ValidateCommands();
		}

		#endregion

		#region Результат и дочерние деятельности

		public IActivityResult GetResult()
		{
			return m_Result;
		}

		protected void SetResult(IActivityResult result)
		{
			if (result == null)
			{
				throw new ArgumentNullException("result");
			}

			m_Result = result;
		}

		/// <summary>
		/// Запустить дочернюю деятельность деятельности модели: её завершение передаётся деятельности
		/// (OnTerminatingChildActivity), как и при запуске с ожиданием
		/// </summary>
		public void StartChildActivity(IActivity childActivity, IActivityParameters parameters)
		{
			// The child is registered with the owning activity before it starts, so its
			// termination reaches the activity.
			m_Activity.AddChildActivity(childActivity);
			childActivity.Start(parameters);
		}

		/// <summary>
		/// Запустить дочернюю деятельность, переведя деятельность модели в режим ожидания до её завершения
		/// </summary>
		public void StartChildActivityWithWait(IActivity childActivity, string waitText, IActivityParameters parameters)
		{
			// A non-visual owning activity is passed as null here, since the cast yields no visual
			// parent.
			childActivity.Start(parameters, m_Activity as IVisualActivity, waitText);
		}

		public void StartChildActivityWithWait(IActivity childActivity, string waitText)
		{
			StartChildActivityWithWait(childActivity, waitText, new ActivityParameters());
		}

		/// <summary>
		/// Завершилась модальная дочерняя деятельность
		/// </summary>
		protected virtual void OnChildModalActivityTerminate(IActivity activity)
		{
		}

		internal void SetModalActivityResult(IActivity activity)
		{
			// Command availability is refreshed after the override reacts, because IsWaiting has
			// changed with the modal child gone.
			OnChildModalActivityTerminate(activity);
			ValidateCommands();
		}

		internal void SetChildActivityResult(IActivity activity)
		{
			OnChildActivityTerminate(activity);
			ValidateCommands();
		}

		/// <summary>
		/// Завершилась немодальная дочерняя деятельность
		/// </summary>
		protected virtual void OnChildActivityTerminate(IActivity activity)
		{
		}

		#endregion

		#region Меню и панель инструментов

		/// <summary>
		/// Элементы панели инструментов
		/// </summary>
		protected ObservableCollection<object> GetToolBarItems()
		{
			return VirtGetToolBarItems();
		}

		protected virtual ObservableCollection<object> VirtGetToolBarItems()
		{
			return new ObservableCollection<object>();
		}

		/// <summary>
		/// Элементы контекстного меню
		/// </summary>
		protected ObservableCollection<object> GetContextMenuItems()
		{
			return VirtGetContextMenuItems();
		}

		protected virtual ObservableCollection<object> VirtGetContextMenuItems()
		{
			ObservableCollection<object> items = new ObservableCollection<object>();
			foreach (IViewModelMenuItem item in GetBusinessObjectTransitionsContextMenuItems())
			{
				items.Add(item);
			}

			return items;
		}

		/// <summary>
		/// Объекты, для которых строится контекстное меню переходов
		/// </summary>
		protected virtual IList<IBDObjectReference> GetContextMenuObjectList()
		{
			return new List<IBDObjectReference>();
		}

		/// <summary>
		/// Пункты меню переходов бизнес-объектов из GetContextMenuObjectList; пункты выполняются
		/// командой ExecuteTransitionCommand
		/// </summary>
		protected virtual ObservableCollection<IViewModelMenuItem> GetBusinessObjectTransitionsContextMenuItems()
		{
			IList<IBDObjectReference> objects = GetContextMenuObjectList();
			// With no objects, the transition menu builder is not called at all.
			if (objects == null || objects.Count == 0)
			{
				return new ObservableCollection<IViewModelMenuItem>();
			}

			// Every built item executes through ExecuteTransitionCommand, which re-reads
			// GetContextMenuObjectList at execution time.
			return new QUARATOR.TypeManager.RDynamicMenuBuilder().GetTransitionMenu(objects).GetViewModelCollection(ExecuteTransitionCommand);
		}

		/// <summary>
		/// Команда выполнения перехода над объектами контекстного меню
		/// </summary>
		public ICommand ExecuteTransitionCommand
		{
			get
			{
				if (m_ExecuteTransitionCommand == null)
				{
					lock (SyncObject)
					{
						if (m_ExecuteTransitionCommand == null)
						{
							m_ExecuteTransitionCommand = new RDelegateCommand(VirtOnExecuteTransitionCommand, VirtOnCanExecuteTransitionCommand);
						}
					}
				}

				return m_ExecuteTransitionCommand;
			}
		}

		/// <summary>
		/// Переход задаётся RExecuteTransitionParameter (по имени, либо по системному имени, если имени нет)
		/// или своим названием
		/// </summary>
		protected virtual bool VirtOnCanExecuteTransitionCommand(object param)
		{
			// A null parameter disables the command; a parameter naming a transition, or any other
			// non-null object, enables it.
			if (param == null)
			{
				return false;
			}

			RExecuteTransitionParameter transition = param as RExecuteTransitionParameter;
			if (transition != null && transition.TransitionName == null)
			{
				// Only transitions given by system name are checked against the engine for the
				// current objects.
				return OperationEngineHelper.CanExecuteTransitionBySystemName(GetContextMenuObjectList(), transition.TransitionSystemNameID);
			}

			return true;
		}

		protected virtual void VirtOnExecuteTransitionCommand(object param)
		{
			if (param == null)
			{
				return;
			}

			IList<IBDObjectReference> objects = GetContextMenuObjectList();
			RExecuteTransitionParameter transition = param as RExecuteTransitionParameter;
			if (transition != null && transition.TransitionName == null)
			{
				OperationEngineHelper.ExecuteTransitionBySystemName(transition.TransitionSystemNameID, objects);
			}
			else
			{
				// A plain object parameter is used by its ToString value as the transition name,
				// for example the string "Approve".
				OperationEngineHelper.ExecuteTransition(transition != null ? transition.TransitionName : param.ToString(), objects);
			}
		}

		/// <summary>
		/// Выполнить пункт контекстного меню переходов, назначенный горячей клавише
		/// </summary>
		public virtual void TryRunCommandByHotKey(string hotKey)
		{
			// The transition menu is rebuilt on every hot key, so it matches the current object
			// list.
			IViewModelMenuItem item = CommonExt.FindByHotKey(GetBusinessObjectTransitionsContextMenuItems(), hotKey);
			if (item != null && item.ItemCommand != null)
			{
				item.ItemCommand.Execute(item.ItemCommandParameter);
			}
		}

		#endregion

		#region Ошибки

		/// <summary>
		/// Показать ошибки пользователю
		/// </summary>
		/// <returns>true - можно продолжать</returns>
		public bool ShowErrors(IErrorCollection errors)
		{
			// This overload goes through the static RValidateResultForm; the captioned overload
			// below uses the form from REnvironment.Current.
			return RValidateResultForm.ShowErrors(errors);
		}

		/// <summary>
		/// Показать ошибки пользователю в окне с заголовком
		/// </summary>
		protected bool ShowErrors(IErrorCollection errors, string caption)
		{
			return REnvironment.Current.ValidateResultForm.ShowErrors(errors, caption);
		}

		public bool ShowErrors(Exception exception)
		{
			RGeneralException generalException = exception as RGeneralException;
			if (generalException == null)
			{
				// Any other exception is wrapped so its message reaches the user as an error
				// collection.
				generalException = new RGeneralException(exception.Message, exception);
			}

			return ShowErrors(generalException.ErrorCollection);
		}

		#endregion

		#region Сообщения пользователю

		public MessageBoxServiceResult ShowMessageWindow(string messageBoxText)
		{
			return GetMessageBoxService().Show(messageBoxText);
		}

		public MessageBoxServiceResult ShowMessageWindow(string messageBoxText, string caption)
		{
			return GetMessageBoxService().Show(messageBoxText, caption);
		}

		public MessageBoxServiceResult ShowMessageWindow(string messageBoxText, string caption, MessageBoxServiceButton button, MessageBoxServiceImage icon)
		{
			return GetMessageBoxService().Show(messageBoxText, caption, button, icon);
		}

		public MessageBoxServiceResult ShowMessageWindow(string messageBoxText, string caption, MessageBoxServiceButton button, MessageBoxServiceImage icon, MessageBoxServiceResult defaultResult)
		{
			return GetMessageBoxService().Show(messageBoxText, caption, button, icon, defaultResult);
		}

		/// <summary>
		/// Записать исключение в протокол и показать его текст
		/// </summary>
		public MessageBoxServiceResult ShowMessageWindow(Exception exception)
		{
			return ShowMessageWindow(exception, null);
		}

		public MessageBoxServiceResult ShowMessageWindow(Exception exception, string message)
		{
			// The exception is logged before the window opens, so it is recorded even if the user
			// just dismisses it.
			REnvironment.Current.Protocol.PutExceptionMessage(exception);
			// With message "Save failed" and an exception message "Timeout", the text is "Save
			// failed", a line break, then "Timeout"; a null or empty message shows only "Timeout".
			string text = string.IsNullOrEmpty(message) ? exception.Message : message + Environment.NewLine + exception.Message;
			return ShowMessageWindow(text, "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
		}

		private static IMessageBoxService GetMessageBoxService()
		{
			return ServiceLocator.Instance.Resolve<IMessageBoxService>();
		}

		#endregion

		#region Поток интерфейса

		/// <summary>
		/// Выполнить VirtMainThreadMethod в потоке интерфейса
		/// </summary>
		protected void CallVirtMainThreadMethod(object obj)
		{
			System.Windows.Application application = System.Windows.Application.Current;
			// With no WPF application, or when already on the UI thread, the method runs directly;
			// otherwise Dispatcher.Invoke blocks the caller until it finishes.
			if (application == null || application.Dispatcher.CheckAccess())
			{
				VirtMainThreadMethod(obj);
			}
			else
			{
				application.Dispatcher.Invoke(new Action<object>(VirtMainThreadMethod), obj);
			}
		}

		protected virtual void VirtMainThreadMethod(object obj)
		{
		}

		#endregion

		#region События сервера

		private void SubscribeEvents()
		{
			// Repeated calls do nothing once subscribed, so RegisterOperationEventHandler can call
			// this safely after Initialize.
			if (m_EventHandler == null)
			{
				m_EventManager = REnvironment.Current.EventManager;
				m_EventHandler = new OnEventHandler(OnEvent);
				m_EventManager.OnEvent += m_EventHandler;
			}
		}

		/// <summary>
		/// Subscribes the model to the bank operations' events too: the event manager then registers
		/// the operations and hands their events, with all others, to OnEvent once.
		/// </summary>
		protected void RegisterOperationEventHandler()
		{
			SubscribeEvents();
			if (!m_OperationEvents)
			{
				// The handler is moved, not added twice; the flag keeps a second call from
				// detaching it from OnOperationEvent.
				m_EventManager.OnEvent -= m_EventHandler;
				m_EventManager.OnOperationEvent += m_EventHandler;
				m_OperationEvents = true;
			}
		}

		private void UnsubscribeEvents()
		{
			if (m_EventHandler != null)
			{
				// Detaching from both events covers both states, whether or not
				// RegisterOperationEventHandler was called.
				if (m_OperationEvents)
					m_EventManager.OnOperationEvent -= m_EventHandler;
				m_OperationEvents = false;
				m_EventManager.OnEvent -= m_EventHandler;
				// Clearing the handler lets a later SubscribeEvents attach again with a fresh
				// manager.
				m_EventHandler = null;
				m_EventManager = null;
			}
		}

		/// <summary>
		/// Событие сервера, полученное пока модель открыта
		/// </summary>
		protected virtual void OnEvent(IEvent e)
		{
		}

		#endregion
	}
}
