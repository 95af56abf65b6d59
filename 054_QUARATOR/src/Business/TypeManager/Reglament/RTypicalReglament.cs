/*
 * Holds a typical reglament whose fields are read from T16-prefixed columns in VirtLoad and
 * written through insert or update services in VirtSave, with four boolean options packed into one
 * Flags bitmask. Its Timetable is parsed from the T16EVEN text during a record load and dropped on
 * refresh, and GetStartDate asks it for the next planned start. CreateOrMoveNextGroup is the
 * scheduling entry point: inside a transaction it takes a lock through a lock service and rereads
 * the current ReglamentTask. When there is none or it is Finished, it builds the next task with
 * CreateNextTask and moves the IsCurrent mark onto it. The current task is cached in m_CurrentTask
 * and shared by CurrentTask and CreateOrMoveNextGroup.
 */
#region

using System;
using System.Data;
using System.Xml.Serialization;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.TypeManager.Reglament.Service;
using QUARATOR.Common;
using QUARATOR.Core;

#endregion

namespace QUARATOR.Business.TypeManager.Reglament
{
    #region класс RTypicalReglament

    /// <summary>
    /// Описывает тип регламента
    /// </summary>
    [RBusinessFactoryCacheable(KeepForever = true)]
    [RSavedClassProperty("T16NAME", "Name"), RSavedClassProperty("T16SCDE", "ApplicationStateID")]
    [RSavedProcedure("EMPTY")]
    [RLoadProcedure("EMPTY")]
    [XmlRoot("RTypicalReglament")]
    public class RTypicalReglament : RBaseTypicalReglament, ITypicalReglament
    {


        #region Constructors
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances of a type it
        /// serializes, and this class carries XmlRoot and XmlElement attributes for it.
        /// </summary>
        public RTypicalReglament()
        {
        }

        /// <summary>
        /// Initializes an <see cref="RTypicalReglament"/> instance.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="usingMode">The using mode.</param>
        public RTypicalReglament(Decimal id, ObjectUsingMode usingMode) : base(id, usingMode) { }


        #endregion

        #region Timetable

        /// <summary>
        /// Время старта регламента
        /// </summary>
        /// <value>The timetable.</value>
        [XmlIgnore]
        public Timetable Timetable
        {
            get
            {
                // m_Timetable is only filled when a record is loaded, so CheckLoad runs before the
                // field is read; the result is null when T16EVEN is blank or the object's TypeID
                // is not TypicalReglament.
                CheckLoad();
                return m_Timetable;
            }
        }

        /// <summary>
        /// Reset to null at the start of each record load and in OnRefresh, so a blank T16EVEN
        /// never leaves an earlier schedule in place.
        /// </summary>
        private Timetable m_Timetable;
        #endregion

        #region HasRight
        [XmlIgnore]
        public bool HasRight
        {
            get
            {

                // With no typical operation attached the right is granted; otherwise the answer is
                // taken from the operation's own HasRight.
                bool result = true;
                ITypicalOperation typicalOperation = this.TypicalOperation;
                if (typicalOperation != null)
                {
                    result = typicalOperation.HasRight;
                }
                return result;
            }
        }
        #endregion


        #region Необходимость подтверждения схемы запуска следующего задания
        /// <summary>
        /// Необходимость подтверждения схемы запуска следующего задания
        /// </summary>
        [XmlElement("IsConfirmStart", Order = 7)]
        public bool IsConfirmStart
        {
            // Each boolean option is one bit of the Flags bitmask, which VirtSave writes as an int
            // and VirtLoad reads back from T16FLAG; the getter tests that the bit is set, and the
            // setter rewrites Flags through SetFlag before raising the change notification for
            // this property.
            get { return (Flags & TypicalReglamentFlags.ConfirmStart) == TypicalReglamentFlags.ConfirmStart; }
            set
            {
                Flags = Flags.SetFlag(TypicalReglamentFlags.ConfirmStart, value);
                NotifyPropertyChanged(() => IsConfirmStart);
            }
        }
        #endregion

        #region Запрет перепланирования выполнения задания со следующего операционного дня,
        /// <summary>
        /// Запрет перепланирования выполнения задания со следующего операционного дня,
        /// </summary>
        [XmlElement("IsProhibitSecondStart", Order = 8)]
        public bool IsProhibitSecondStart
        {
            get { return (Flags & TypicalReglamentFlags.ProhibitSecondStart) == TypicalReglamentFlags.ProhibitSecondStart; }
            set
            {
                Flags = (TypicalReglamentFlags)Flags.SetFlag(TypicalReglamentFlags.ProhibitSecondStart, value);
                NotifyPropertyChanged(() => IsProhibitSecondStart);
            }
        }
        #endregion

        #region Корректировка отло¬женного старта на следующий операционный день

        /// <summary>
        /// Корректировка отло¬женного старта на следующий операционный день (в случае если окончание операционного дня наз¬начено на следующие сутки по календарному времени, когда прерывать и откладывать старт задания нельзя).
        /// </summary>
        [XmlElement("IsAdjustToOperdate", Order = 9)]
        public bool IsAdjustToOperdate
        {
            get { return (Flags & TypicalReglamentFlags.AdjustToOperdate) == TypicalReglamentFlags.AdjustToOperdate; }
            set
            {
                Flags = (TypicalReglamentFlags)Flags.SetFlag(TypicalReglamentFlags.AdjustToOperdate, value);
                NotifyPropertyChanged(() => IsAdjustToOperdate);
            }
        }
        #endregion

        #region Задача выполняет только бесфор¬менную операцию
        /// <summary>
        /// Задача выполняет только бесфор¬менную операцию
        /// </summary>
        [XmlElement("IsHideUserInterface", Order = 10)]
        public bool IsHideUserInterface
        {
            // Stored under the ExecuteProfileWithoutForm bit, even though the property and its XML
            // element are named IsHideUserInterface.
            get { return (Flags & TypicalReglamentFlags.ExecuteProfileWithoutForm) == TypicalReglamentFlags.ExecuteProfileWithoutForm; }
            set
            {
                Flags = (TypicalReglamentFlags)Flags.SetFlag(TypicalReglamentFlags.ExecuteProfileWithoutForm, value);
                NotifyPropertyChanged(() => IsHideUserInterface);
            }
        }
        #endregion

        [XmlIgnore]
        public override bool NeedToSave
        {
            get
            {
                return base.NeedToSave;
            }
        }

        #region CurrentTask
        /// <summary>
        /// Each read borrows a provider from the pool through GetCurrentTask; the database is only
        /// queried while no task is cached.
        /// </summary>
        public ReglamentTask CurrentTask
        {
            get
            {
                return GetCurrentTask();
            }
        }
        /// <summary>
        /// Returns DateTime.MaxValue when there is no Timetable. firstTry is passed through
        /// unchanged: true asks for the nearest allowed moment from originDate itself, false for
        /// the next step after it, which is how CreateNextTask uses it when a previous task exists.
        /// </summary>
        public DateTime GetStartDate(DateTime originDate, bool firstTry)
        {
            CheckLoad();
            DateTime cutoffFromDate = DateTime.MaxValue;
            DateTime cutoffToDate = DateTime.MaxValue;
            DateTime eventDate = DateTime.MaxValue;
            if (this.Timetable != null)
            {
                eventDate = Timetable.GetNextDate(originDate, firstTry);
            }
            return eventDate;
        }
        #endregion

        #region Инициализация объекта
        /// <summary>
        /// After base initialization the type is fixed to TypicalReglament, which VirtLoad compares
        /// TypeID against before parsing a timetable, and ApplicationStateID starts at 0, the same
        /// value a NULL T16SCDE loads as.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.TypicalReglament);
            this.ApplicationStateID = 0;
        }
        #endregion

        #region VirtDelete
        /// <summary>
        /// The reglament's own delete service runs on the same provider before the base deletion.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            RTypicalReglamentDeleteService objectDeleteService = new RTypicalReglamentDeleteService(this);
            objectDeleteService.Execute(provider);

            base.VirtDelete(provider);
        }
        #endregion

        #region VirtSave
        /// <summary>
        /// Writes nothing unless the object is New or Changed. A new object with ID 0 first gets an
        /// identifier from the next-ID service, so the insert carries it. The update service is
        /// held in the insert-service variable, so it derives from that type and both receive the
        /// same fields below.
        /// </summary>
        protected override void VirtSave(IRSaveProvider provider)
        {
            RTypicalReglamentInsertService saveService = null;
            if (New || Changed)
            {
                if (New)
                {
                    if (ID == 0)
                    {
                        RTypicalReglamentGetNextIDService getNextID = new RTypicalReglamentGetNextIDService();
                        getNextID.Execute(provider);
                        ID = getNextID.TypicalReglamentID;
                    }
                    saveService = new RTypicalReglamentInsertService(this);
                }
                else
                {
                    saveService = new RTypicalReglamentUpdateService(this);
                }

                saveService.TypicalOperationID = (decimal)TypicalOperationID;
                saveService.Flags = (int)Flags;
                saveService.Name = this.Name;
                saveService.RepeatPeriod = RepeatPeriod;
                // The type column is always written as TypicalReglament, matching the check
                // VirtLoad makes on T16TYPE before it reads the typical operation.
                saveService.ReglamentType = (int)ReglamentType.TypicalReglament;
                saveService.SerializedParameters = SerializedParameters;
                saveService.ApplicationStateID = ApplicationStateID;
                // Condition is stored with surrounding whitespace removed; VirtLoad reads it back
                // through Convert.ToString, which turns a DBNull into an empty string.
                saveService.Condition = Condition.Trim();

                saveService.Execute(provider);
            }
        }
        #endregion

        #region VirtLoad
        protected override void VirtLoad(IRSaveProvider provider)
        {
            // Only the first row is read; when the query returns none, Load is not called and the
            // fields keep their current values.
            RTypicalReglamentLoadService saveService = new RTypicalReglamentLoadService((long)ID);
            using (System.Data.IDataReader reader = saveService.GetDataReader(provider))
            {
                if (reader.Read())
                    Load(reader);
            }
        }
        /// <summary>
        /// Maps one record onto the object. TypicalOperationID is only assigned when T16TYPE equals
        /// TypicalReglament, with NULL read as 0; for any other type it keeps its previous value.
        /// RepeatPeriod and ApplicationStateID load NULL as 0, and T16SQLQ loads NULL as an empty
        /// string.
        /// </summary>
        protected override void VirtLoad(IDataRecord reader)
        {
            object dbValue = reader["T16PFID"];
            this.SetID(Convert.ToDecimal(dbValue));

            dbValue = reader["T16OBTP"];
            this.SetTypeID(Convert.ToInt64(dbValue));

            this.Name = Convert.ToString(reader["T16NAME"]);


            dbValue = reader["T16TYPE"];
            int nType = Convert.ToInt32(dbValue);
            dbValue = reader["T16OPTP"];
            if (nType == (int)ReglamentType.TypicalReglament)
                this.TypicalOperationID = dbValue == DBNull.Value ? 0 : Convert.ToInt64(dbValue);

            this.Flags = (TypicalReglamentFlags)Convert.ToInt32(reader["T16FLAG"]);

            dbValue = reader["T16REPT"];
            this.RepeatPeriod = dbValue == DBNull.Value ? 0 : Convert.ToInt32(dbValue);

            dbValue = reader["T16SCDE"];
            this.ApplicationStateID = dbValue == DBNull.Value ? 0 : Convert.ToInt32(dbValue);

            dbValue = reader["T16SQLQ"];
            this.SerializedParameters = dbValue == DBNull.Value ? string.Empty : Convert.ToString(dbValue);

            dbValue = reader["T16COND"];
            this.Condition = Convert.ToString(dbValue);



            // The timetable is rebuilt from T16EVEN only for objects whose type is
            // TypicalReglament; a blank or whitespace-only value leaves it null, and GetStartDate
            // then returns DateTime.MaxValue.
            m_Timetable = null;
            if (TypeID == (long)RObjectStandardTypes.TypicalReglament)
            {
                dbValue = reader["T16EVEN"];
                string timetable = Convert.ToString(dbValue);
                if (!string.IsNullOrWhiteSpace(timetable))
                {
                    m_Timetable = Timetable.GetTimetable(timetable);
                }


            }

            if (this.IsEditMode)
                SavedPropColl.SetDinProp(this);

        }
        #endregion

        #region GetCurrentTask
        /// <summary>
        /// The parsed timetable is dropped before the base refresh, so it cannot outlast the data
        /// it came from; the next record load rebuilds it.
        /// </summary>
        protected override void OnRefresh()
        {
            m_Timetable = null;
            base.OnRefresh();
        }

        /// <summary>
        /// The pooled provider lives only for this query and is disposed before the task is
        /// returned.
        /// </summary>
        private ReglamentTask GetCurrentTask()
        {
            ReglamentTask result = null;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                result = GetCurrentTask(provider);
            }
            return result;
        }
        /// <summary>
        /// Double-checked caching: the field is read without the lock, then read again under
        /// SyncObject so only one thread runs the query. A task is cached only when the service
        /// returns a group ID above 0; when none exists, null is returned and every later call
        /// queries again.
        /// </summary>
        private ReglamentTask GetCurrentTask(IRSaveProvider provider)
        {
            ReglamentTask result = m_CurrentTask;
            if (result == null)
            {
                lock (SyncObject)
                {
                    result = m_CurrentTask;
                    if (result == null)
                    {
                        RTypicalReglamentGetCurrentGroupIDService getID = new RTypicalReglamentGetCurrentGroupIDService();
                        getID.TypicalReglamentID = ID;
                        getID.Execute(provider);
                        if (getID.ReglamentGroupID > 0)
                        {
                            result = new ReglamentTask();
                            result.ID = getID.ReglamentGroupID;
                            result.Load(provider);
                            m_CurrentTask = result;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Cache of the current task; CreateOrMoveNextGroup clears it before rereading inside its
        /// transaction.
        /// </summary>
        ReglamentTask m_CurrentTask;
        #endregion
        #region CreateNextGroup
        /// <summary>
        /// Makes at most 100 attempts. Each attempt borrows a provider, opens a transaction and
        /// tries to lock the reglament; the loop ends as soon as an attempt both acquires the lock
        /// and commits. An attempt that fails to lock still commits, and the next one starts at
        /// once. An exception rolls back, is logged and also leads to another attempt. After 100
        /// unsuccessful attempts the method returns without an error.
        /// </summary>
        public void CreateOrMoveNextGroup()
        {
            int trycount = 100;
            bool bTry = true;
            PutDebugMessage(string.Format("Обработка типового регламента '{0}'", Name));
            while (trycount > 0 && bTry == true)
            {
                --trycount;
                QUARATOR.Common.IRSaveProvider arbProvider;
                RTypicalReglamentLockService lockService;
                ReglamentTask currentGroup;
                using (arbProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // The provider object stays locked for the whole transaction, so other code
                    // that locks the same provider cannot interleave statements with it.
                    lock (arbProvider)
                    {
                        arbProvider.BeginTransaction(null);
                        try
                        {
                            lockService = new RTypicalReglamentLockService(this);
                            lockService.Execute(arbProvider);
                            if (lockService.IsLocked)
                            {
                                PutDebugMessage(string.Format("Типовой регламент '{0}' монопольно захвачен", Name));
                                // The cached task is discarded so the current task is read again
                                // through the transaction's provider while the lock is held.
                                m_CurrentTask = null;
                                currentGroup = GetCurrentTask(arbProvider);
                                // A new task is planned only when there is no current task or the
                                // current one is Finished; an unfinished task is left as it is and
                                // only logged.
                                if (currentGroup == null || currentGroup.State == ReglamentTaskState.Finished)
                                {
                                    if (currentGroup == null)
                                    {
                                        PutDebugMessage(string.Format("Для типового регламента '{0}' не найдено текущее задание", Name));
                                    }
                                    else
                                    {
                                        PutDebugMessage(string.Format("Для типового регламента '{0}' найдено исполненное задание", Name));
                                        REnvironment.Current.Protocol.PutDebugMessage(string.Format("\tID = {0}", currentGroup.ID));
                                        REnvironment.Current.Protocol.PutDebugMessage(string.Format("\tСостояние = {0}", currentGroup.State));
                                        REnvironment.Current.Protocol.PutDebugMessage(string.Format("\tПланируемое время запуска = {0}", currentGroup.StartDate_Plan));
                                        REnvironment.Current.Protocol.PutDebugMessage(string.Format("\tФактическое время запуска = {0}", currentGroup.StartDate_Fact));
                                    }

                                    PutDebugMessage(string.Format("Для типового регламента '{0}' создаем новое задание", Name));


                                    ReglamentTask nextTask = CreateNextTask(currentGroup, arbProvider);

                                    if (nextTask != null)
                                    {
                                        if (currentGroup != null)
                                        {
                                            // Clearing the old task's IsCurrent and marking the
                                            // new one happen in the same transaction, so the
                                            // commit applies both together and a rollback undoes
                                            // both.
                                            currentGroup.IsCurrent = false;
                                            currentGroup.Save(arbProvider);
                                        }
                                        nextTask.IsCurrent = true;
                                        nextTask.Save(arbProvider);
                                        PutDebugMessage(string.Format("Для типового регламента '{0}' создано новое задание", Name));
                                        REnvironment.Current.Protocol.PutDebugMessage(string.Format("\tID = {0}", nextTask.ID));
                                        REnvironment.Current.Protocol.PutDebugMessage(string.Format("\tСостояние = {0}", nextTask.State));
                                        REnvironment.Current.Protocol.PutDebugMessage(string.Format("\tПланируемое время запуска = {0}", nextTask.StartDate_Plan));
                                    }
                                }
                                else
                                {
                                    PutDebugMessage("Найдено неисполненное задание");
                                    REnvironment.Current.Protocol.PutDebugMessage(string.Format("\tID = {0}", currentGroup.ID));
                                    REnvironment.Current.Protocol.PutDebugMessage(string.Format("\tСостояние = {0}", currentGroup.State));
                                    REnvironment.Current.Protocol.PutDebugMessage(string.Format("\tПланируемое время запуска = {0}", currentGroup.StartDate_Plan));
                                    REnvironment.Current.Protocol.PutDebugMessage(string.Format("\tФактическое время запуска = {0}", currentGroup.StartDate_Fact));
                                }
                            }
                            else
                            {
                                PutDebugMessage(string.Format("Не удалось захватить типовой регламент '{0}'", Name));
                            }
                            // Commit also runs when the lock was not acquired, ending that
                            // transaction before the next attempt.
                            arbProvider.Commit();
                            if (lockService.IsLocked)
                            {
                                // Cleared only after a successful commit, so a commit that throws
                                // sends control to the catch and the loop retries.
                                bTry = false;
                            }
                        }
                        catch (Exception e)
                        {
                            arbProvider.Rollback();
                            REnvironment.Current.Protocol.PutExceptionMessage(e);
                            PutDebugMessage(string.Format("Ошибка при обработке типового регламента '{0}': {1}", Name, e.Message));
                        }

                    }
                }
            }
            PutDebugMessage(string.Format("Завершение обработки типового регламента '{0}'", Name));
        }

        /// <summary>
        /// Prefixes the message and writes it only when the protocol is in debug mode; the detail
        /// lines in CreateOrMoveNextGroup call Protocol.PutDebugMessage directly, without the
        /// prefix.
        /// </summary>
        void PutDebugMessage(string message)
        {
            if (REnvironment.Current.Protocol.DebugMode)
            {
                REnvironment.Current.Protocol.PutDebugMessage(string.Format("Исполнение регламентных операций: {0}", message));
            }
        }
        #endregion
        #region CreateNextTask
        /// <summary>
        /// With a previous task, its planned start is advanced by the timetable with firstTry
        /// false. Without one, the server's current time from GetSysDateTimeService is used with
        /// firstTry true, giving the nearest allowed moment from now. The task is built in Ready
        /// state, marked New and linked by ID but not saved; CreateOrMoveNextGroup saves it. Its
        /// planned start is DateTime.MaxValue when there is no Timetable.
        /// </summary>
        private ReglamentTask CreateNextTask(ReglamentTask previousGroup, IRSaveProvider provider)
        {
            ReglamentTask result = null;
            bool currentDate = false;
            DateTime previousDate;
            if (previousGroup != null)
            {
                previousDate = previousGroup.StartDate_Plan;
            }
            else
            {
                GetSysDateTimeService getDate = new GetSysDateTimeService();
                getDate.Execute(provider);
                previousDate = getDate.ServerDate;
                currentDate = true;
            }
            DateTime startDate = GetStartDate(previousDate, currentDate);
            result = new ReglamentTask();
            result.New = true;
            result.State = ReglamentTaskState.Ready;
            result.StartDate_Plan = startDate;
            result.TypicalReglamentID = (long)this.ID;
            return result;
        }
        #endregion
    }
    #endregion

}
