/*
 * Keeps an in-memory set of the typical reglaments the user has rights to, and asks each one to
 * create or advance its task group. The set is loaded synchronously at start. Afterwards, events
 * keep it current under SyncObject: inserts add, deletes remove, other changes refresh. A pass is
 * queued on a thread-pool thread at start, after each typical reglament event, and when a
 * reglament task update finds the task Finished. Each pass calls CreateOrMoveNextGroup on every
 * member while holding SyncObject, so set changes and processing never interleave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Reglament.Internal;
using QUARATOR.Business.TypeManager.Reglament;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Activity.Reglament
{
    using Core = QUARATOR.Core;
    using Event = QUARATOR.Core.Event;

    internal class TypicalReglamentManagerActivity : RBaseActivity
    {
        /// <summary>
        /// Null until FillTypicalReglaments runs in OnStarting. It is assigned only there, and
        /// afterwards its contents change only under SyncObject.
        /// </summary>
        private HashSet<ITypicalReglament> m_TypicalReglaments = null;

        public TypicalReglamentManagerActivity()
        {

        }

        private HashSet<ITypicalReglament> TypicalReglaments
        {
            get { return m_TypicalReglaments; }
        }

        private void FillTypicalReglaments()
        {
            RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, "Исполнение регламентных операций: Запуск обработки типовых регламентов...");

            // Built in a local set and assigned to the field only after the reader finishes, so
            // the field never holds a partly filled set.
            HashSet<ITypicalReglament> typicalReglaments = new HashSet<ITypicalReglament>();

            // Получаем список объектов
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RTypicalReglamentsLoadService svc = new RTypicalReglamentsLoadService();
                using (IRDataReader rdr = svc.GetDataReader(provider)) 
                {
                    while (rdr.Read())
                    {
                        // Each row gives an object ID and an object type ID, used to load the
                        // business object with business rules. Rows that do not yield an
                        // ITypicalReglament, or that the user has no right to, are skipped.
                        Int64 objectID = Convert.ToInt64(rdr["T16PFID"]);
                        Int64 objectTypeID = Convert.ToInt64(rdr["T16OBTP"]);

                        ITypicalReglament objectReference = RBusinessObjectFactory.Current.GetObject(objectID, objectTypeID, ObjectUsingMode.BusinessRules) as ITypicalReglament;
                        if ((objectReference != null) && objectReference.HasRight)
                        {
                            typicalReglaments.Add(objectReference);
                            RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, String.Format("Исполнение регламентных операций: Найден типовой регламент: '{0}'", objectReference.Name));
                        }
                    }
                }
            }

            m_TypicalReglaments = typicalReglaments;
            RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, String.Format("Исполнение регламентных операций: Найдено {0} типовых регламентов", typicalReglaments.Count));
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // Runs before base.OnStarting, so the set exists before OnStarted subscribes to events
            // and queues processing.
            FillTypicalReglaments();

            base.OnStarting(parameters);
        }

        protected override void OnStarted()
        {
            // Subscribing first means changes made from this point on are applied to the set
            // before or between passes.
            REnvironment.Current.EventManager.OnEvent += OnEvent;

            // Начинаем обработку типовых регламентов
            ProcessTypicalReglamentsAsync();

            base.OnStarted();
        }

        private void OnEvent(Event.IEvent e)
        {
            // Events for either typical reglament object type may change the set and then queue a
            // pass.
            if (e.ObjectType == Core.RObjectStandardTypes.TypicalReglament || e.ObjectType == Core.RObjectStandardTypes.RTypicalReglament)
            {
                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, String.Format("Исполнение регламентных операций: Получено событие об изменении типовых регламентов"));

                bool lockTaken = false;

                try
                {
                    Monitor.Enter(SyncObject, ref lockTaken);

                    // Each object in the event is handled in its own try, so a failure on one is
                    // logged and the rest are still processed.
                    foreach (Event.IEventObject eventObj in e.Objects)
                    {
                        ITypicalReglament reglament = null;

                        try
                        {
                            if (e.EventType == Event.REventType.Insert)
                            {
                                // The cast is to RTypicalReglament, so an object of another
                                // implementing type becomes null and is not added. Add returns
                                // false for an object already in the set, which suppresses the log
                                // line.
                                reglament = RBusinessObjectFactory.Current.GetObject(eventObj.ObjectID, e.ObjectTypeID, ObjectUsingMode.BusinessRules) as RTypicalReglament;
                                if ((reglament != null) && reglament.HasRight && TypicalReglaments.Add(reglament))
                                {
                                    RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, string.Format("Исполнение регламентных операций: Создан новый типовой регламент: ID = {0}", (Int64)reglament.ID));
                                }
                            }
                            else
                            {
                                // Updates and deletes look the reglament up by ID in the set, so
                                // objects that are not in it, such as those without rights, are
                                // ignored. SingleOrDefault throws if two members share an ID, and
                                // the catch logs that.
                                reglament = TypicalReglaments.SingleOrDefault(regl => regl.ID == eventObj.ObjectID);
                                if (reglament != null)
                                {
                                    if (e.EventType == Event.REventType.Delete)
                                    {
                                        TypicalReglaments.Remove(reglament);
                                    }
                                    else
                                    {
                                        // Any event type other than Insert and Delete refreshes
                                        // the existing object in place.
                                        reglament.Refresh();
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            RProtocolManager.Current.PutExceptionMessage(exc);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(SyncObject);
                    }
                }

                // Queued after the lock is released. It is queued for every typical reglament
                // event, even when no member changed.
                ProcessTypicalReglamentsAsync();
            }

            // The task's state is read from a ReglamentTask given only its ID. Each object that is
            // Finished queues its own pass, so two finished tasks in one event give two passes,
            // which run one after another under SyncObject.
            if (e.ObjectType == Core.RObjectStandardTypes.ReglamentTask && e.EventType == Event.REventType.Update)
            {
                foreach (Event.IEventObject eventObj in e.Objects)
                {
                    try
                    {
                        ReglamentTask reglTask = new ReglamentTask();
                        reglTask.ID = (decimal)eventObj.ObjectID;
                        if (reglTask.State == ReglamentTaskState.Finished)
                        {
                            // Проверяем типовые регламенты
                            RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, String.Format("Исполнение регламентных операций: Завершена обработка группы регламентных заданий: ID = {0}", eventObj.ObjectID));
                            ProcessTypicalReglamentsAsync();
                        }
                    }
                    catch (Exception exc)
                    {
                        RProtocolManager.Current.PutExceptionMessage(exc);
                    }
                }
            }
        }

        private void ProcessTypicalReglamentsAsync()
        {
            // Runs ProcessTypicalReglaments on a thread-pool thread and returns at once, so
            // OnStarted and OnEvent are not blocked by it.
            Action action = ProcessTypicalReglaments;
            action.BeginInvoke(null, action);
        }

        private void ProcessTypicalReglaments()
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(SyncObject, ref lockTaken);

                // The set is iterated under SyncObject, the same lock OnEvent holds while changing
                // it, so the set is not modified during enumeration. A failure in one reglament is
                // logged and the rest still run.
                foreach (ITypicalReglament reglament in TypicalReglaments)
                {
                    try
                    {
                        // Создаем задачи
                        reglament.CreateOrMoveNextGroup();
                    }
                    catch (Exception e)
                    {
                        RProtocolManager.Current.PutExceptionMessage(e);
                    }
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

        protected override void OnTerminating()
        {
            RProtocolManager.Current.PutMessage(RProtocolMessageTypes.VerboseSystemOnly, "Исполнение регламентных операций: Остановка обработки типовых регламентов");

            // Removes the handler added in OnStarted. The method group gives an equal delegate
            // (same target and method), so the removal matches.
            REnvironment.Current.EventManager.OnEvent -= OnEvent;

            base.OnTerminating();
        }

    }
}
