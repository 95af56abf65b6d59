/*
 * Watches a set of bank operations and ends the phase once they are finished. Assigning
 * OperationModels, directly or through ChildOperations, rebuilds the set of watched IDs. OnEvent
 * copies into m_ChangedOPIDs the IDs of watched operations, or of their parents, that appear in
 * BankOperation events. A background thread started in OnInitialize wakes about once a second,
 * takes and clears that set, refreshes the matching models and asks CheckToFinished whether the
 * phase may end. After a finish in which only user-break errors are present, the errors are
 * cleared and the activity is terminated if closing is allowed. OnClose aborts the thread.
 */
using System;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Protocol.Core;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.BankOperation;
using QUARATOR.ViewModel.SqlCollection;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessProxy.WCF.SQL;
using QUARATOR.Core.DataProvider.Debugging;
using QUARATOR.Core.Event;
using QUARATOR.BankOperation;


namespace QUARATOR.ViewModel.OperationEngine
{
  /// <summary>
  /// Абстрактный класс модели представления монитора выполнения операции.
  /// </summary>
  abstract partial class ROperationsFinishingMonitorViewModel : RBasePhaseViewModel
  {
    /// <summary>
    /// Поток обновления информации об операциях.
    /// </summary>
    private Thread m_RefresherThread;
    /// <summary>
    /// Идентификаторы изменённых операций.
    /// </summary>
    private HashSet<long> m_ChangedOPIDs;
    /// <summary>
    /// Модели представления одверяемых операций.
    /// </summary>
    private List<RBankOperationMonitor> m_OperationModels;
    /// <summary>
    /// Созданные операции.
    /// </summary>
    private HashSet<long> m_MonitoringOPIDs;
    /// <summary>
    /// Закрыть окно при завершении операции.
    /// </summary>
    private bool m_CloseAfterOperationFinished;
    /// <summary>
    /// Команда обновления.
    /// </summary>
    private RDelegateCommand m_RefreshCommand;
    /// <summary>
    /// Запускть поток обновления информации об операциях
    /// </summary>
    protected bool m_bStartRefreshThread;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="activity">Этап сценария.</param>
    public ROperationsFinishingMonitorViewModel(IActivity activity)
      : base(activity)
    {
      // This goes through the property setter, so the starting value is logged and a change
      // notification is raised.
      CloseAfterOperationFinished = true;
      ScriptState.ErrorCollection.Clear();
      // The phase starts out reporting a user break. The refresher clears this error only after a
      // successful finish check, and only when no error with a different code has been added.
      ScriptState.ErrorCollection.Add(RError.USER_BREAK);
      m_ChangedOPIDs = new HashSet<long>();
      m_MonitoringOPIDs = new HashSet<long>();
      // StartRefresherThread starts a thread only while this is true. The field is protected, so a
      // derived class can set it to false to run without a refresher.
      m_bStartRefreshThread = true;

      // In hidden-UI mode the refresher terminates the activity on finish even when
      // CloseAfterOperationFinished is false.
      if (ScriptState.IsHideUserInterface)
      {
        Visibility = Visibility.Collapsed;
        PutDebugMessage("Установлен безинтерфейсный режим");
      }
    }

    /// <summary>
    /// Признак того, что в списке только одна дочерняя операция
    /// </summary>
    public bool IsOnlyOneChild
    {
      get
      {
        // This is also true when nothing is watched. The refresher passes the negation to Refresh,
        // so with zero or one watched operation Refresh(false) is called.
        return m_MonitoringOPIDs.Count <= 1;
      }
    }

    /// <summary>
    /// Модели представления проверяемых операций.
    /// </summary>
    public List<RBankOperationMonitor> OperationModels
    {
      get
      {
        if (m_OperationModels == null)
        {
          // A second null check inside the lock makes threads that race on the first read share a
          // single list.
          lock (SyncObject)
          {
            if (m_OperationModels == null)
              m_OperationModels = new List<RBankOperationMonitor>();
          }
        }
        return m_OperationModels;
      }
      protected set
      {
        m_OperationModels = value;
        // The watched-ID set is rebuilt from scratch from the new models. A null value leaves it
        // empty.
        m_MonitoringOPIDs.Clear();
        if (value != null)
          foreach (var elem in value)
          {
            var opID = Convert.ToInt64(elem.OperationID.Value);
            m_MonitoringOPIDs.Add(opID);
          }

        IProtocol protocol = Protocol;
        if ((protocol != null) && protocol.DebugMode)
        {
          List<long> list = new List<long>(m_MonitoringOPIDs);
          if (list.Count > 0)
          {
            protocol.PutDebugMessage("Отслеживаемые операции:");
            foreach (var elem in list)
              protocol.PutDebugMessage(elem.ToString());
          }
          else
            protocol.PutDebugMessage("Нет отслеживаемых операций");
        }

        RaisePropertyChanged(() => OperationModels);
        // IsOnlyOneChild depends on the watched-ID set, so it is raised here as well.
        RaisePropertyChanged(() => IsOnlyOneChild);
      }
    }

    /// <summary>
    /// Закрыть окно при завершении операции.
    /// </summary>
    public bool CloseAfterOperationFinished
    {
      get { return m_CloseAfterOperationFinished; }
      set
      {
        m_CloseAfterOperationFinished = value;
        PutDebugMessage(String.Format("Для свойства 'CloseAfterOperationFinished' установлено значение: {0}", value));
        RaisePropertyChanged(() => CloseAfterOperationFinished);
      }
    }

    /// <summary>
    /// Закрытие этапа.
    /// </summary>
    protected override void OnClose()
    {
      //Остановить поток обновления информации об операциях
      Thread refresherThread = Interlocked.Exchange(ref m_RefresherThread, null);
      // The field was swapped to null atomically, so only one OnClose call gets the thread to
      // stop. After that, StartRefresherThread could create a new thread.
      if (refresherThread != null)
      {
        try
        {
          if (refresherThread.IsAlive)
          {
            // Abort raises ThreadAbortException inside the refresher. Its handler calls
            // ResetAbort, so the thread still runs its closing code and final log. Join waits at
            // most 10 seconds for that.
            refresherThread.Abort();
            refresherThread.Join(10000);
          }
        }
        catch (Exception e)
        {
          // If Abort or Join fails, the exception is logged and base.OnClose still runs.
          RProtocolManager.Current.PutExceptionMessage(e);
        }
      }

      base.OnClose();
    }

    /// <summary>
    /// Инициализация этапа.
    /// </summary>
    protected override void OnInitialize()
    {
      //Инициализация бызового состояния
      base.OnInitialize();

      //Стартовать поток обновления информации об операциях
      StartRefresherThread();

      //Зарегистрировать обработчика событий для операций
      RegisterOperationEventHandler();
    }

    /// <summary>
    /// Обработка события.
    /// </summary>
    /// <param name="e">Событие.</param>
    protected override void OnEvent(IEvent e)
    {
      // Events for other object types are ignored. Both the object ID and its parent ID are
      // checked. For example, with {10} watched, an event for object 25 whose parent is 10 marks
      // 10 as changed.
      if (e.ObjectType == RObjectStandardTypes.BankOperation)
      {
        long opID;
        // The refresher uses this same lock when it copies and clears the set, so no ID is lost in
        // between.
        lock (m_ChangedOPIDs)
          foreach (var objectWithID in e.Objects)
          {
            opID = objectWithID.ObjectID;
            if (m_MonitoringOPIDs.Contains(opID))
            {
              m_ChangedOPIDs.Add(opID);
              PutDebugMessage(String.Format("Получено событие по отслеживаемой операции: {0}", opID));
            }
            opID = objectWithID.ParentObjectID;
            if (m_MonitoringOPIDs.Contains(opID))
            {
              m_ChangedOPIDs.Add(opID);
              PutDebugMessage(String.Format("Получено событие по отслеживаемой операции: {0}", opID));
            }
          }
      }
    }

    /// <summary>
    /// Получение/Выставление дочерних операций
    /// </summary>
    protected IBankOperationCollection ChildOperations
    {
      get
      {
        // Each read builds a new collection, so adding to or removing from it does not change
        // OperationModels.
        RBankOperationCollection retVal = new RBankOperationCollection();
        foreach (var elem in OperationModels)
          retVal.Add(elem.BankOperation);
        return retVal;
      }
      set
      {
        // Each operation is wrapped in a monitor model. The assignment through OperationModels
        // then replaces the watched IDs. A null value gives an empty list.
        List<RBankOperationMonitor> operationModels = new List<RBankOperationMonitor>();
        if (value != null)
          foreach (var elem in value)
            operationModels.Add(new RBankOperationMonitor(elem));
        OperationModels = operationModels;
      }
    }

    /// <summary>
    /// Стартовать поток обновления информации об операциях
    /// </summary>
    protected void StartRefresherThread()
    {
      // The thread is started only while the field is null and starting is enabled. Holding
      // SyncObject stops two callers from each starting one.
      lock (SyncObject)
        if ((m_RefresherThread == null) && m_bStartRefreshThread)
        {
          // The 1000 ms interval reaches the thread inside an object array, which is the thread's
          // start parameter.
          int refreshTimeout = 1000;
          m_RefresherThread = new Thread(RefresherThread);
          m_RefresherThread.Name = GetType().Name + "Refresher";
          m_RefresherThread.Priority = ThreadPriority.BelowNormal;
          m_RefresherThread.Start(new object[] { refreshTimeout });
        }
    }

    /// <summary>
    /// Команда обновления.
    /// </summary>
    public ICommand RefreshCommand
    {
      get
      {
        if (m_RefreshCommand == null)
        {
          // The command is created lazily without a lock. CanRefreshCommand always returns true.
          m_RefreshCommand = new RDelegateCommand(
            ExecuteRefreshCommand,
            CanRefreshCommand);
          m_RefreshCommand.Text = "Обновить";

        }
        return m_RefreshCommand;
      }
    }

    private bool CanRefreshCommand(object param)
    {
      return true;
    }

    private void ExecuteRefreshCommand(object param)
    {
      if (CanRefreshCommand(param) == true)
      {
        //Вызвать обработку события обновления
        List<long> list = new List<long>(m_MonitoringOPIDs);
        // The refresh is not done on this thread. Each watched ID from a snapshot is passed to
        // OnEvent as a synthetic BankOperation Update event, so it enters the changed set and the
        // refresher refreshes it on its next tick.
        foreach (var opID in list)
        {
          var _event = REnvironment.Current.EventManager.CreateEvent(
                            this,
                            REventType.Update,
                            opID,
                            0,
                            (long)RObjectStandardTypes.BankOperation);
          OnEvent(_event);
        }
      }
    }

    /// <summary>
    /// Признак завершения этапа, если количество дочерних операций равно нулю.
    /// </summary>
    protected virtual bool IsTerminateIfEmpty
    {
      get
      {
        // By default the refresher does no polling when no operation is watched. A derived class
        // can override this to keep polling.
        return true;
      }
    }

    private void RefresherThread(object param)
    {
      bool doWork = true;
      // This snapshot is used only for the empty check and the log text. Forced full refreshes
      // later read m_MonitoringOPIDs as it is at that time.
      List<long> monitoringOPIDs = new List<long>(m_MonitoringOPIDs);
      if (IsTerminateIfEmpty)
        doWork = monitoringOPIDs.Count > 0;
      const int finishCounterLimit = 5; //Время простоя в тактах 
      object[] parameters = param as object[];
      // The interval is in milliseconds, so one tick is roughly one second.
      int refreshTimeout = (int)parameters[0];
      bool canBreak = !doWork;

      //Признак выполняемой операции и информация для сообщений
      string monitoringInfo = String.Empty;
      IProtocol protocol = Protocol;
      if ((protocol != null) && protocol.DebugMode)
      {
        StringBuilder builder = new StringBuilder(1000);
        builder.Append(@"Монитор для операций:");
        builder.Append(' ');
        for (int opOrd = 0; opOrd < monitoringOPIDs.Count; opOrd++)
        {
          if (opOrd > 0)
          {
            builder.Append(',');
            builder.Append(' ');
          }
          builder.Append(monitoringOPIDs[opOrd]);
        }
        monitoringInfo = builder.ToString();
        builder.AppendLine(String.Empty);
        // Integer division: 1000 / 1000 shows as 1 second.
        builder.AppendLine(String.Format("Минимальный период обновления: {0} сек.", refreshTimeout / 1000));
        protocol.PutDebugMessage(builder.ToString());
        builder = null;
      }

      try
      {
        // The counter starts at the limit, so the first idle tick (5 becomes 6, which is over 5)
        // forces a full refresh straight away. After a reset to 0, idle ticks 1 to 5 do nothing
        // and the sixth forces another.
        int timeOutCounter = finishCounterLimit;
        while (doWork == true)
        {
          //Ожидание
          Thread.Sleep(refreshTimeout);

          //Получение поступивших изменений
          List<long> changedOPIDs = null;
          lock (m_ChangedOPIDs)
            if (m_ChangedOPIDs.Count > 0)
            {
              // The set is copied and cleared under the lock. IDs that arrive after this are
              // handled on the next tick.
              changedOPIDs = new List<long>(m_ChangedOPIDs);
              m_ChangedOPIDs.Clear();
            }

          //Если авточенек по событию закончился, то периодически обновляем информацию обо всех
          if ((changedOPIDs == null) || (changedOPIDs.Count == 0))
          {
            timeOutCounter++;
            if (timeOutCounter > finishCounterLimit)
            {
              changedOPIDs = new List<long>(m_MonitoringOPIDs);
              PutDebugMessage("Принудительно обновить информацию по всем операциям");
            }
          }
          if (changedOPIDs != null)
          {
            // Any refresh, whether caused by events or forced, restarts the idle count.
            timeOutCounter = 0;
            // The same lock guards the lazy list creation and thread start, so the models are
            // refreshed and checked without those running at the same time.
            lock (SyncObject)
            {
              foreach (var operationModel in OperationModels)
              {
                // Models without an operation ID are skipped.
                if (operationModel.OperationID.HasValue == true)
                {
                  var opID = (long)operationModel.OperationID.Value;
                  if (changedOPIDs.Contains(opID) == true)
                  {
                    PutDebugMessage(String.Format("Обновить состояние операции: {0}", opID));
                    operationModel.Refresh(!IsOnlyOneChild);
                  }
                }
              }//foreach
              PutDebugMessage("Проверить возможность завершения этапа");
              // The loop stops after a tick in which this returns true.
              canBreak = CheckToFinished();
              PutDebugMessage(String.Format("Результат проверки возможности завершения этапа: {0}", canBreak));
            }
            if (canBreak)
              doWork = false;

            //Сбросить команды
            this.ValidateCommands();
          }//if

          changedOPIDs = null;
        }
        //Если работа может быть завершена, то нужно проверить - не была ли 
        //при этом возникшая ошибка пользовательского прерывания.
        //В этом случае - нужно вернуть ошибку как нормальное завершение,
        //если кроме ошибок пользоватеьского прерывания в списке нет других
        if (canBreak)
        {
          // Errors are cleared only when every code matches USER_BREAK, ignoring case. For
          // example, [USER_BREAK] is cleared, while [USER_BREAK, another code] is kept.
          bool isFinishError = true;
          IError error = RError.USER_BREAK;
          var errors = ScriptState.ErrorCollection;
          foreach (IError err in errors)
            if (String.Compare(err.Code, error.Code, true) != 0)
            {
              isFinishError = false;
              break;
            }
          if (isFinishError)
            ScriptState.ErrorCollection.Clear();
        }
      }//try
      catch (ThreadAbortException)
      {
        doWork = false;
        // ResetAbort stops the abort from being raised again, so the method goes on to its closing
        // lines. canBreak keeps its last computed value.
        Thread.ResetAbort();
        PutDebugMessage(monitoringInfo + @": Поток обновления прерван");
      }
      catch (Exception e)
      {
        // Any other failure is recorded as a script error and forces canBreak, so the phase can
        // end with that error present.
        ScriptState.ErrorCollection.Add(e);
        canBreak = true;
        if (protocol != null)
          protocol.PutExceptionMessage(e);
        else
          RProtocolManager.Current.PutExceptionMessage(e);
      }

      //Попробовать закрыть окно
      if (canBreak)
        if (CloseAfterOperationFinished || ScriptState.IsHideUserInterface)
          if (Activity.State == ActivityState.Started ||
              Activity.State == ActivityState.Created)
          {
            // Termination happens only while the activity is still Created or Started. In any
            // other state the thread just logs and exits.
            PutDebugMessage(monitoringInfo + @": Завершить работу этапа");
            Activity.Terminate();
          }

      // The log text is the "Монитор для операций" ID list, built only in debug mode. Otherwise it
      // is empty and only the suffix is logged.
      PutDebugMessage(monitoringInfo + @": Поток обновления завершен");
    }
  }
}
