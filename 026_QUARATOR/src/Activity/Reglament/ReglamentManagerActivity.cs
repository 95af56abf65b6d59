/*
 * Runs due reglament tasks in the background and schedules the next check. On start, and on each
 * insert, update or delete of a reglament task, a pass is queued on a thread-pool thread. Under
 * SyncObject, the pass reads the server date and loads the ready tasks. It runs those that are
 * due, allowed and pass their extra condition, then sets a one-shot timer for the nearest future
 * start or repeat. Tasks needing confirmation ask the user on the UI thread; a refused task is
 * either moved forward by its repeat period or paused. Termination disposes the timer and
 * unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Reglament.Internal;
using QUARATOR.Business.TypeManager.Reglament;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.Reglament
{
    using Core = QUARATOR.Core;
    using Event = QUARATOR.Core.Event;

    internal class ReglamentManagerActivity : RBaseActivity
    {
        /// <summary>
        /// One-shot timer for the next pass. Every pass replaces it under SyncObject, and
        /// OnTerminating clears it.
        /// </summary>
        private Timer m_Timer = null;
        /// <summary>
        /// Kept so that the same delegate instance can be removed from the event manager in
        /// OnTerminating.
        /// </summary>
        private Core.Event.OnEventHandler m_EventHandler;

        public ReglamentManagerActivity()
        {
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, "Исполнение регламентных операций: Запуск обработки регламентных заданий...");

            base.OnStarting(parameters);
        }

        protected override void OnStarted()
        {
            // Queues the first pass at once, so tasks that are already due run without waiting for
            // an event or a timer tick.
            ProcessReglamentsAsync();

            m_EventHandler = new Core.Event.OnEventHandler(OnEvent);
            REnvironment.Current.EventManager.OnEvent += m_EventHandler;

            base.OnStarted();
        }

        private void OnEvent(Event.IEvent e)
        {
            // An insert, delete or update of a reglament task each triggers a full new pass. Other
            // event types and object types are ignored.
            if (e.ObjectType == Core.RObjectStandardTypes.ReglamentTask)
            {
                if (e.EventType == Event.REventType.Insert)
                {
                    ProcessReglamentsAsync();
                }
                else if (e.EventType == Event.REventType.Delete)
                {
                    ProcessReglamentsAsync();
                }
                else if (e.EventType == Event.REventType.Update)
                {
                    ProcessReglamentsAsync();
                }
            }
        }

        private void ProcessReglamentsAsync()
        {
            // BeginInvoke runs ProcessReglaments on a thread-pool thread and returns at once, so
            // event handlers and the timer callback are not blocked by the pass.
            Action action = ProcessReglaments;
            action.BeginInvoke(null, action);
        }

        private void ProcessReglaments()
        {
            RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, "Исполнение регламентных операций: Поиск регламентных заданий");

            List<ReglamentTask> reglaments = new List<ReglamentTask>();
            // Starts at 365 days as a "no candidate yet" value. Tasks can lower it, and it is
            // capped to one day before the timer is set.
            TimeSpan shortestTimeSpan = new TimeSpan(365, 0, 0, 0);
            // Becomes true when some task gives a reason to check again: a confirmed repeating
            // task, a future start, or a due task whose extra condition failed.
            bool workNeeded = false;

            bool lockTaken = false;

            try
            {
                // Holding SyncObject for the whole pass keeps passes started by events and by the
                // timer from overlapping, and keeps m_Timer consistent. A second pass waits here
                // until the first ends.
                Monitor.Enter(SyncObject, ref lockTaken);

                // Drops the previous timer so that at most one pending timer exists. A new one is
                // created at the end only if work is needed.
                if(m_Timer != null)
                {
                    m_Timer.Dispose();
                    m_Timer = null;
                }

                GetSysDateTimeService service = new GetSysDateTimeService();
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // Fills ServerDate once, so every comparison in this pass uses the same server
                    // date.
                    service.Execute(provider);

                    // Получаем список заданий, готовых к запуску и проверяем каждое на дополнительное условие запуска (переданное в виде метода)
                    RReglamentsReadyToExecuteLoadService svc = new RReglamentsReadyToExecuteLoadService();
                    using (IRDataReader rdr = svc.GetDataReader(provider))
                    {
                        while (rdr.Read())
                        {
                            // Проверяем доп условие
                            ReglamentTask reglTask = new ReglamentTask();
                            reglTask.Load(rdr);

                            // Tasks whose typical reglament the user has no right to are skipped
                            // entirely and do not affect the timer.
                            if (reglTask.TypicalReglament.HasRight)
                            {
                                bool additionalCondition = false;
                                // The extra condition is evaluated only for tasks already due. It
                                // receives the provider, the current user and department IDs, the
                                // server date and the operational date.
                                if (reglTask.StartDate_Plan <= service.ServerDate)
                                {
                                    additionalCondition = reglTask.CheckAdditionalCondition(provider, (Int64)REnvironment.Current.User.ID, (Int64)REnvironment.Current.Department.ID, service.ServerDate, REnvironment.Current.OperDate);
                                }
                                    
                                // Проверяем время запуска
                                if(additionalCondition && reglTask.StartDate_Plan <= service.ServerDate)
                                {
                                    // Only queued here; execution happens after the reader and
                                    // provider are released.
                                    reglaments.Add(reglTask);
                                    // A confirmed repeating task may be refused and then moved on
                                    // by RepeatPeriod minutes, so its period is a candidate for
                                    // the next check. Example: RepeatPeriod 30 gives
                                    // TimeSpan(0,30,0), which replaces the initial 365 days.
                                    if (reglTask.IsConfirmStart && reglTask.RepeatPeriod > 0)
                                    {
                                        TimeSpan nextRunTime = new TimeSpan(0, reglTask.RepeatPeriod, 0);
                                        if (nextRunTime < shortestTimeSpan)
                                        {
                                            shortestTimeSpan = nextRunTime;
                                            workNeeded = true;
                                        }
                                    }
                                    RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, string.Format("Исполнение регламентных операций: Регламентное задание с ID = {0} добавлено в список запуска", (Int64)reglTask.ID));
                                }
                                else
                                {
                                    // Выясняем наиболее близкое время запуска
                                    TimeSpan currentTimeSpan = reglTask.StartDate_Plan - service.ServerDate;
                                    // A negative span means the task is due but its extra
                                    // condition was false. A check is still flagged, but the span
                                    // is not lowered; with no other candidates, the 365 days are
                                    // capped to one day.
                                    if (currentTimeSpan < TimeSpan.Zero)
                                    {
                                        workNeeded = true;
                                    }
                                    else if (currentTimeSpan < shortestTimeSpan)
                                    {
                                        // A future start, for example planned 10:20 against server
                                        // 10:05, gives 15 minutes. That becomes the timer delay if
                                        // it is the smallest span found.
                                        shortestTimeSpan = currentTimeSpan;
                                        workNeeded = true;
                                    }
                                    RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, string.Format("Исполнение регламентных операций: Регламентное задание с ID = {0} подготовлено, но еще не пришло время запуска", (Int64)reglTask.ID));
                                }
                            }
                        }
                    }
                }

                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, String.Format("Исполнение регламентных операций: Найдено {0} регламентных заданий", reglaments.Count));
                // SyncObject is still held here, so a new pass waits until every listed task has
                // run or been handled.
                foreach (ReglamentTask reglTask in reglaments)
                {
                    bool readyToStart = true;

                    // Запрашиваем подтверждение начала работы, если задание требует подтверждения
                    if (reglTask.IsConfirmStart)
                    {
                        // Blocks this background thread until the user answers on the UI thread.
                        readyToStart = ConfirmMessageWindow(reglTask);
                    }

                    if (readyToStart)
                    {
                        reglTask.Execute();
                    }
                    else if (reglTask.IsConfirmStart)
                    {
                        // A refused task with a repeat period gets a new planned start of server
                        // date plus RepeatPeriod minutes. The new start is saved in its own
                        // transaction, so the task is offered again later.
                        if (reglTask.RepeatPeriod > 0)
                        {
                            reglTask.StartDate_Plan = service.ServerDate + new TimeSpan(0, reglTask.RepeatPeriod, 0);
                            // Отодвигаем время очередного запуска
                            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                            {
                                // Locks the provider while its transaction is open. On failure the
                                // transaction is rolled back and the exception leaves the pass, so
                                // the remaining tasks and the timer setup are skipped; the finally
                                // still releases SyncObject.
                                lock (provider)
                                {
                                    provider.BeginTransaction(null);
                                    try
                                    {
                                        reglTask.Save(provider);
                                        provider.Commit();
                                    }
                                    catch (Exception)
                                    {
                                        provider.Rollback();
                                        throw;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Если запрет на запуск и повторы не нужны, то приостанавливаем задание
                            reglTask.Pause();
                        }
                    }
                }

                // When nothing is pending no timer is set, and the next pass then comes only from
                // a reglament task event.
                if (workNeeded)
                {
                    // Caps the delay at one day. For example, a task planned three days ahead is
                    // rechecked after one day, and the wait shrinks on each later pass.
                    if (shortestTimeSpan.TotalDays > 1)
                    {
                        shortestTimeSpan = new TimeSpan(1, 0, 0, 0);
                    }

                    // The negative one-tick period makes this a one-shot timer. OnTimer queues a
                    // new pass, which creates the next timer.
                    m_Timer = new Timer(OnTimer, null, shortestTimeSpan, new TimeSpan(-1));
                    RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, String.Format("Исполнение регламентных операций: Установлен таймер проверки регламентных заданий. Интервал: {0}", shortestTimeSpan.ToString()));
                }

            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(SyncObject);
                }
            }
        }

        /// <summary>
        /// Lets ConfirmMessageWindow marshal a call of itself to the UI thread through the
        /// Dispatcher.
        /// </summary>
        private delegate bool ConfirmMessageBoxDelegate(ReglamentTask reglTask);

        private bool ConfirmMessageWindow(ReglamentTask reglTask)
        {
            // On the UI thread the message box is shown directly. On any other thread the same
            // method is invoked synchronously through the dispatcher, where it enters this branch,
            // and its bool result is returned to the caller.
            if (System.Windows.Application.Current.CheckAccess())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Запустить регламентное задание?");
                sb.AppendLine(string.Empty);
                sb.AppendLine("Типовой регламент: " + reglTask.TypicalReglament.Name);
                sb.AppendLine("Типовая операция: " + reglTask.TypicalReglament.TypicalOperation.Name);
                sb.AppendLine("Плановое время запуска: " + reglTask.StartDate_Plan.ToString("dd.MM.yyyy HH:mm"));

                IMessageBoxService messageBoxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                MessageBoxServiceResult result = messageBoxService.Show(sb.ToString(), "Вопрос", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);

                // Only Yes confirms. Any other result counts as a refusal, which leads to
                // rescheduling or pausing in ProcessReglaments.
                return result == MessageBoxServiceResult.Yes;
            }
            else
            {
                ConfirmMessageBoxDelegate cmbd = new ConfirmMessageBoxDelegate(ConfirmMessageWindow);
                return (bool)System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, cmbd, reglTask);
            }
        }

        private void OnTimer(object state)
        {
            // Ticks that arrive after the activity has left the Started state are ignored, so no
            // pass is queued during termination.
            if (this.State == ActivityState.Started)
            {
                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, "Исполнение регламентных операций: Сработал таймер проверки регламентных заданий");
                ProcessReglamentsAsync();
            }
        }

        protected override void OnTerminating()
        {
            RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, "Исполнение регламентных операций: Остановка обработки регламентных заданий");

            // Interlocked.Exchange takes the timer without waiting for SyncObject, so termination
            // is not held up by a running pass. Only the thread that gets the non-null reference
            // disposes the timer.
            Timer timer = Interlocked.Exchange(ref m_Timer, null);
            if (timer != null)
            {
                timer.Dispose();
            }

            // The handler is set to null after removal, so a later call does not unsubscribe
            // again.
            if (m_EventHandler != null)
            {
                REnvironment.Current.EventManager.OnEvent -= m_EventHandler;
                m_EventHandler = null;
            }

            base.OnTerminating();
        }

    }
}
