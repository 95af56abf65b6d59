/*
 * Models a scheduled task that belongs to a typical reglament. Its row is loaded through
 * RReglamentLoadService and written back through the insert or update service, and it keeps the
 * task's state, flags, planned and actual start dates and a list of linked objects. Execute, Pause
 * and UnPause each take a database lock on the task through RReglamentLockService and then reload
 * the row inside that transaction. They act only when State allows it: Ready becomes Starting or
 * Pause, and Pause becomes Ready. Execute also builds the bank operation inside the transaction
 * and runs it only after commit. CheckAdditionalCondition evaluates the reglament's condition text
 * in a PL/SQL block with bound values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.BankTopology;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Reglament.Service;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Text;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Unity.Core;
using QUARATOR.View.Converter;

namespace QUARATOR.Business.TypeManager.Reglament
{
    /// <summary>
    /// Loading, saving and deleting are implemented by the overridden VirtLoad, VirtSave and
    /// VirtDelete, which call the REGLAMENT services declared in the Service namespace.
    /// </summary>
    [RSavedProcedure("DUMMY")]
    public class ReglamentTask : RObjectReference
    {
        private DateTime m_StartDate_Plan;
        private DateTime? m_StartDate_Fact;
        private long m_GroupID;
        private long m_TypicalReglamentID;
        private long m_BankOperationID;
        private RTypicalReglament m_TypicalReglament;
        private ReglamentTaskState m_State;
        /// <summary>
        /// m_Objects stays null until GetObjects parses m_SerializedObjects. Once it is built, the
        /// SerializedObjects getter regenerates the string from this list instead of returning the
        /// loaded one.
        /// </summary>
        private List<IObject> m_Objects;
        private String m_SerializedObjects;
        private ReglamentTaskGroupFlags m_Flags;

        /// <summary>
        /// New instances carry the ReglamentTask type from construction on. VirtLoad later
        /// overwrites the type with the N16OBTP column.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.ReglamentTask);
        }

        /// <summary>
        /// Необходимо ли возможность включения типового регламента непосредственно для создания
        /// </summary>
        public bool IsConfirmStart
        {
            // Delegates to the typical reglament, which TypicalReglament fetches by
            // TypicalReglamentID on first access.
            get { return TypicalReglament.IsConfirmStart; }
        }

        /// <summary>
        /// Флаги запуска операции
        /// </summary>
        [RSavedProperty("N16FLAG")]
        ReglamentTaskGroupFlags Flags
        {
            get
            {
                // Each persisted getter calls CheckLoad before reading its backing field. The
                // setters do not, so VirtLoad can assign through them while the row is being read.
                CheckLoad();
                return m_Flags;
            }
            set
            {
                m_Flags = value;
                // IsCurrent is derived from the Current bit of these flags, so replacing the whole
                // value raises the IsCurrent notification.
                NotifyPropertyChanged("IsCurrent");
            }
        }

        /// <summary>
        /// Активен ли регламент для запуска
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                // True when the Current bit is set in Flags, whatever the other bits hold.
                return BitUtility.BitGet(Flags, ReglamentTaskGroupFlags.Current);
            }
            internal set
            {
                // Changes only the Current bit and leaves every other flag bit as it was.
                Flags = BitUtility.SetFlag(Flags, ReglamentTaskGroupFlags.Current, value);
                NotifyPropertyChanged("IsCurrent");
            }
        }

        /// <summary>
        /// Период повторения
        /// </summary>
        [RSavedProperty("T16REPT")]
        public int RepeatPeriod
        {
            // Read from the typical reglament on every access; the task itself stores no value for
            // it.
            get { return TypicalReglament.RepeatPeriod; }
        }

        /// <summary>
        /// Запланированная дата старта
        /// </summary>
        [RSavedProperty("N16SDAT")]
        public DateTime StartDate_Plan
        {
            // Stays DateTime.MinValue until it is set, because VirtLoad skips the assignment when
            // N16SDAT is DBNull.
            get 
            {
                CheckLoad();
                return m_StartDate_Plan;
            }
            set
            {
                m_StartDate_Plan = value;
            }
        }

        /// <summary>
        /// Фактическая дата старта
        /// </summary>
        [RSavedProperty("N16LDAT")]
        public DateTime? StartDate_Fact
        {
            // Stays null until a start is recorded. Execute sets it to the new operation's
            // CreateDate, and VirtLoad assigns it only when N16LDAT is not DBNull.
            get
            {
                CheckLoad();
                return m_StartDate_Fact;
            }
            set
            {
                m_StartDate_Fact = value;
            }
        }

        /// <summary>
        /// идентификатор группы
        /// </summary>
        [RSavedProperty("N16GRID")]
        internal long GroupID
        {
            get 
            {
                CheckLoad();
                return m_GroupID;
            }
            set
            {
                m_GroupID = value;
            }
        }

        /// <summary>
        /// идентификатор регламента
        /// </summary>
        [RSavedProperty("N16TRID")]
        internal long TypicalReglamentID
        {
            get 
            {
                CheckLoad();
                return m_TypicalReglamentID;
            }
            set
            {
                m_TypicalReglamentID = value;
            }
        }

        /// <summary>
        /// Состояние
        /// </summary>
        [RSavedProperty("N16STAT")]
        public ReglamentTaskState State
        {
            get 
            { 
                CheckLoad();
                return m_State; 
            }
            // The internal setter limits state changes to this assembly. Inside this class,
            // Execute, Pause and UnPause change it only while holding the database lock.
            internal set 
            {
                m_State = value;
                NotifyPropertyChanged("State");
            }
        }

        /// <summary>
        /// Грамота запущенной операции
        /// </summary>
        [RSavedProperty("N16OPID")]
        private long BankOperationID
        {
            // Stays 0 while no operation has been started. VirtSave then leaves the service's
            // OperationID unset.
            get 
            {
                CheckLoad();
                return m_BankOperationID; 
            }
            set 
            { 
                m_BankOperationID = value; 
            }
        }

        /// <summary>
        /// Сериализованная информация об объектах
        /// </summary>
        [RSavedProperty("N16INFO")]
        private String SerializedObjects
        {
            // While Objects has never been read, the getter returns the string loaded from
            // N16INFO. Once the list exists, it is re-serialized so that additions or removals
            // made through Objects reach VirtSave as service.Data.
            get
            { 
                // Если были изменены объекты, то вычисляем новое строковое представление
                if (m_Objects == null)
                {
                    CheckLoad();
                    return m_SerializedObjects;
                }
                return GetSerializedObjects();
            }

            set 
            { 
                m_SerializedObjects = value; 
            }
        }

        /// <summary>
        /// Операции по регламентному заданию
        /// </summary>
        private List<IObject> GetObjects()
        {
            // Parsing happens once. Later calls return the same list, so callers edit it in place.
            if (m_Objects == null)
            {
                SerializedString2ObjectListConverter converter = new SerializedString2ObjectListConverter();
                // The converter is asked for a ReadOnlyCollection. If it returns null or any other
                // type, the cast yields null.
                System.Collections.ObjectModel.ReadOnlyCollection<IObject> rObjectList = (converter.Convert(m_SerializedObjects, typeof(System.Collections.ObjectModel.ReadOnlyCollection<IObject>), null, System.Globalization.CultureInfo.CurrentCulture)) as System.Collections.ObjectModel.ReadOnlyCollection<IObject>;
                // A null conversion result becomes an empty list. Otherwise the items are copied
                // into a mutable List so callers can change it.
                m_Objects = rObjectList == null ? new List<IObject>() : new List<IObject>(rObjectList);
            }
            return m_Objects;
        }

        /// <summary>
        /// Операции по регламентному заданию
        /// </summary>
        public List<IObject> Objects
        {
            get
            {
                return GetObjects();
            }
        }

        /// <summary>
        /// Получить сериализованое представление объектов
        /// </summary>
        internal String GetSerializedObjects()
        {
            // Builds the inverse of what GetObjects parses. Each non-null object adds its ID and
            // TypeID, each followed by the ¤ separator.
            StringBuilder serializedObjects = new StringBuilder();

            if (m_Objects != null)
            {
                // Example: objects with ID 15, TypeID 3 and ID 20, TypeID 7 give "15¤3¤20¤7¤". A
                // null or empty list gives an empty string, and null entries are skipped.
                foreach (IObject obj in m_Objects)
                {
                    if (obj != null)
                    {
                        serializedObjects.Append(Convert.ToInt64(obj.ID).ToString());
                        serializedObjects.Append("¤");
                        serializedObjects.Append(Convert.ToInt64(obj.TypeID).ToString());
                        serializedObjects.Append("¤");
                    }
                }
            }
            return serializedObjects.ToString();
        }

        /// <summary>
        /// Регламент
        /// </summary>
        public RTypicalReglament TypicalReglament
        {
            get 
            {
                // The instance is cached after the first lookup. Assigning a different
                // TypicalReglamentID later does not reset it.
                if (m_TypicalReglament == null)
                {
                    m_TypicalReglament = (RTypicalReglament)RBusinessObjectFactory.Current.GetObject(TypicalReglamentID, typeof(RTypicalReglament));
                }

                return m_TypicalReglament; 
            }
        }

        #region Data Action

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // The delete procedure runs on the caller's provider, and therefore in its
            // transaction, before the base delete.
            RReglamentDeleteService service = new RReglamentDeleteService(ID, TypeID);
            service.Execute(provider);
            base.VirtDelete(provider);
        }

        protected override void VirtLoad(IRSaveProvider provider)
        {
            RReglamentLoadService loadService = new RReglamentLoadService(ID);
            // Reads at most one row. If the procedure returns none, the fields keep their current
            // values.
            using(IRDataReader reader = loadService.GetDataReader((IRSaveProvider) provider))
            {
                if(reader.Read())
                    Load(reader);
            }
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            object value ;
            value = reader["N16OBID"];
            SetID(Convert.ToDecimal(value));
            value = reader["N16OBTP"];
            SetTypeID(Convert.ToInt64(value));
            value = reader["N16TRID"];
            // Nullable numeric columns map DBNull to 0, so 0 means "not set" for the reglament,
            // group and operation IDs.
            this.TypicalReglamentID = value == System.DBNull.Value ? 0 : Convert.ToInt64(value);
            value = reader["N16GRID"];
            this.GroupID = value == System.DBNull.Value ? 0 : Convert.ToInt64(value);
            // N16FLAG is converted without a DBNull check, so this column must hold a number.
            // Assigning Flags and State here also raises their change notifications.
            this.Flags = (ReglamentTaskGroupFlags) Convert.ToInt32(reader["N16FLAG"]);
            value = reader["N16OPID"];
            this.BankOperationID = value == System.DBNull.Value ? 0 : Convert.ToInt64(value);
            value = reader["N16STAT"];
            this.State = (ReglamentTaskState)(value == System.DBNull.Value ? 0 : Convert.ToInt32(value));
            value = reader["N16SDAT"];
            if (value != System.DBNull.Value)
                this.StartDate_Plan = Convert.ToDateTime(value);
            value = reader["N16LDAT"];
            if (value != System.DBNull.Value)
                this.StartDate_Fact = Convert.ToDateTime(value);

            // A DBNull N16INFO becomes an empty string, which GetObjects later turns into an empty
            // list. A list already built by GetObjects is not cleared by a reload and still takes
            // precedence.
            value = reader["N16INFO"];
            this.SerializedObjects = value == System.DBNull.Value ? String.Empty : Convert.ToString(value);

            SavedPropColl.SetDinProp(this);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            RReglamentUpdateService service = null;
            // An unchanged, already stored task is not written at all.
            if (New || Changed)
            {
                // The insert service derives from the update service, so both receive the same set
                // of properties. The insert variant starts with ID 0.
                if (New)
                    service = new RReglamentInsertService(TypeID);
                else
                    service = new RReglamentUpdateService(ID, TypeID);

                service.TypicalReglamentID = TypicalReglamentID;
                service.GroupID = GroupID;

                // OperationID is nullable, and leaving it unset for 0 keeps the column empty until
                // an operation exists.
                if(BankOperationID != 0)
                    service.OperationID = BankOperationID;

                service.Flags = (int) Flags;

                service.StartDate_Plan = StartDate_Plan;
                service.StartDate_Fact = StartDate_Fact;
                service.ApplicationStateID = (int)State;
                // Reading SerializedObjects here either reuses the loaded string or re-serializes
                // the Objects list.
                service.Data = SerializedObjects;
                service.Execute(provider);

                // The insert procedure returns the new ID through its InputOutput ID parameter,
                // and it is copied into the object here.
                if (New)
                    SetID(service.ReglamentID);
            }
        }
        #endregion

        #region ICheckeble Members
        private void PutDebugMessage(String message)
        {
            // The name lookup, and the possible loading of the typical reglament, happens only in
            // debug mode.
            if (REnvironment.Current.Protocol.DebugMode)
            {
                String name = TypicalReglament.Name;
                REnvironment.Current.Protocol.PutDebugMessage(String.Format("Регламентное задание '{0}': {1}", name,  message));
            }
        }
        /// <summary>
        /// Проверка выполнения дополнительного условия регламента
        /// </summary>
        public bool CheckAdditionalCondition(IRSaveProvider provider, long emid, long owid, DateTime opdt, DateTime oddt)
        {
            // An empty or whitespace condition means there is no extra rule, so the method returns
            // true without touching the database.
            bool result = true;
            
            string condition = TypicalReglament.Condition;

            if (!String.IsNullOrWhiteSpace(condition))
            {
                List<ISavedParam> sqlParams = new List<ISavedParam>();

                // Each GL_ placeholder is replaced with a bind variable, and its parameter is
                // added only when the placeholder occurs. Replace substitutes every occurrence, so
                // one bind serves repeated uses. Example: "GL_OWID = 5" becomes "to_number(:owid)
                // = 5".
                if (condition.Contains("GL_EMID"))
                {
                    condition = condition.Replace("GL_EMID", "to_number(:emid)");
                    RSavedParam empredParam = new RSavedParam();
                    empredParam.Name = "emid";
                    empredParam.OraType = DbParameterType.Number;
                    empredParam.Value = emid;
                    empredParam.Direct = ParameterDirection.Input;
                    sqlParams.Add(empredParam);
                }

                if (condition.Contains("GL_OWID"))
                {
                    condition = condition.Replace("GL_OWID", "to_number(:owid)");
                    RSavedParam ownerParam = new RSavedParam();
                    ownerParam.Name = "owid";
                    ownerParam.OraType = DbParameterType.Number;
                    ownerParam.Value = owid;
                    ownerParam.Direct = ParameterDirection.Input;
                    sqlParams.Add(ownerParam);
                }

                if (condition.Contains("GL_OPTP"))
                {
                    condition = condition.Replace("GL_OPTP", "to_number(:optp)");
                    RSavedParam opTypeParam = new RSavedParam();
                    opTypeParam.Name = "optp";
                    opTypeParam.OraType = DbParameterType.Float;
                    // The operation type value is the ID of the typical reglament's typical
                    // operation, not a method argument.
                    opTypeParam.Value = TypicalReglament.TypicalOperation.ID;
                    opTypeParam.Direct = ParameterDirection.Input;
                    sqlParams.Add(opTypeParam);
                }

                if (condition.Contains("GL_OPDT"))
                {
                    condition = condition.Replace("GL_OPDT", "to_date(:opdt)");
                    RSavedParam operationDateParam = new RSavedParam();
                    operationDateParam.Name = "opdt";
                    operationDateParam.OraType = DbParameterType.Date;
                    operationDateParam.Value = opdt;
                    operationDateParam.Direct = ParameterDirection.Input;
                    sqlParams.Add(operationDateParam);
                }

                if (condition.Contains("GL_ODDT"))
                {
                    condition = condition.Replace("GL_ODDT", "to_date(:oddt)");
                    RSavedParam documentDateParam = new RSavedParam();
                    documentDateParam.Name = "oddt";
                    documentDateParam.OraType = DbParameterType.Date;
                    documentDateParam.Value = oddt;
                    documentDateParam.Direct = ParameterDirection.Input;
                    sqlParams.Add(documentDateParam);
                }


                // The condition is placed inside an IF of an anonymous block. :cond is set to 0
                // first and to 1 only when the condition holds in PL/SQL.
                StringBuilder sqlBuilder = new StringBuilder();
                sqlBuilder.AppendLine("declare ");
                sqlBuilder.AppendLine("SS fcScriptState;");
                sqlBuilder.AppendLine("begin :cond := 0;");
                sqlBuilder.AppendLine("if (" + condition + ") then ");
                sqlBuilder.AppendLine(":cond := 1;");
                sqlBuilder.AppendLine("end if;");
                sqlBuilder.AppendLine("end;");

                condition = sqlBuilder.ToString();

                // The output parameter is added last, after any input binds.
                RSavedParam res = new RSavedParam();
                res.Name = "cond";
                res.OraType = DbParameterType.Float;
                res.TypeVal = typeof(Int32);
                res.Direct = ParameterDirection.Output;
                sqlParams.Add(res);

                RPLSQLAnonumousBlockAdapter adapter = new RPLSQLAnonumousBlockAdapter(condition, false, sqlParams);
                adapter.Execute(provider);

                int flag = Convert.ToInt32(res.Value);

                // Only the value 1 counts as met. A 0 result gives false.
                result = (flag == 1);
            } // if

            return result;
        }
        #endregion

        /// <summary>
        /// Запуск операции по регламенту.
        /// </summary>
        public void Execute()
        {
            // Признак монопольной блокировки
            const int LockMaxAttempts = 100;
            // At most 100 passes. The loop ends as soon as one pass gets the lock, and it also
            // stops when all passes are used without the lock, in which case nothing is started
            // and no exception leaves the method.
            int lockAttempts = LockMaxAttempts; 
            bool block = true;

            PutDebugMessage(String.Format("Запуск задания '{0}'", (Int64)ID));

            ITypicalOperation typicalOperation = TypicalReglament.TypicalOperation;

            // Draft documents are built before any locking, one per linked object, carrying that
            // object's ID and type as the primary object.
            ICollection<IDraftOperationDocument> draftDocuments = new List<IDraftOperationDocument>();
            foreach(IObject obj in Objects)
            {
                IDraftOperationDocument draft = ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
                draft.PrimaryObjectID = obj.ID;
                draft.PrimaryObjectBaseTypeID = obj.TypeID;

                draftDocuments.Add(draft);
            }

            IBankOperation newOperation = null;

            IOperationEngineHelper operationEngineHelper = REnvironment.Current.OperationEngineHelper;
            IRSaveProvider provider = null;

            RNamedNullableValueList fixedValues = new RNamedNullableValueList();
            // A parameter value is fixed unless it is linked to an operation parameter that is not
            // an input. Values without a linked parameter are included.
            foreach (RTypicalReglamentParameterValue param in TypicalReglament.Parameters)
            {
                if (param.TypicalOperationParameter == null || param.TypicalOperationParameter.IsInput)
                {
                    fixedValues.Add(new RNamedNullableValue(param.Name, param.Value));
                }
            }

            while (lockAttempts > 0 && block != false)
            {
                // Each pass takes a fresh provider from the pool and runs its own transaction, so
                // a failed pass leaves nothing behind for the next one.
                using (provider = REnvironment.Current.SaveProviderPool.GetProvider())
                { 
                    #region HARD Code
                    lock (provider)
                    #endregion
                    {
                        provider.BeginTransaction();
                        #region HARD Code
                        try
                        {
                        #endregion
                            // Захватываем регламентное задание
                            RReglamentLockService lockService = new RReglamentLockService(ID);
                            // The lock is taken inside the transaction, so it is held until Commit
                            // or Rollback.
                            lockService.Execute(provider);

                            if (lockService.IsLocked)
                            {
                                PutDebugMessage(String.Format("Задание '{0}' монопольно захвачено", (Int64)ID));
                                // Загружаем изменившиеся данные
                                Load(provider);

                                // Only a Ready task starts an operation. Any other state ends the
                                // loop with no operation.
                                if (State == ReglamentTaskState.Ready)
                                {
                                    // Запускаем операцию
                                    newOperation = operationEngineHelper.CreateBankOperation(provider, typicalOperation, draftDocuments,
                                        fixedValues, StartBankOperationOptions.ExecuteWithoutParams);

                                    State = ReglamentTaskState.Starting;
                                    BankOperationID = (long)newOperation.ID;
                                    // Выставляем фактическую дату запуска
                                    StartDate_Fact = newOperation.CreateDate;
                                    // Сохраняем измененное регламентное задание
                                    Save(provider);
                                }
                                else
                                {
                                    PutDebugMessage(String.Format("Состояние '{0}' регламентного задания '{1}' не соответствует требуемому для запуска", 
                                        State, (Int64)ID));
                                }
                            } // if
                        
                            // Commit also runs when the lock was not obtained, which ends that
                            // pass's transaction before the next attempt.
                            provider.Commit();

                            // Если задание было захвачено, то больше не нужно делать попытки
                            if (lockService.IsLocked)
                                block = false;

                        #region HARD Code
                        } 
                        catch(Exception ex)
                        {
                            // After a rollback, an operation created in the rolled-back
                            // transaction is no longer kept.
                            provider.Rollback();
                            // Clearing newOperation keeps a rolled-back operation from being
                            // executed after the loop. The loop continues with the next attempt.
                            newOperation = null;
                            REnvironment.Current.Protocol.PutExceptionMessage(ex);
                            PutDebugMessage(String.Format("Ошибка при запуске задания '{0}': {1}", (Int64)ID, ex.Message));
                        }
                        #endregion
                    } // lock

                } // using

                lockAttempts--;
            } // while

            // Запуск операции
            if (newOperation != null)
            {
                PutDebugMessage(String.Format("Запуск операции {0} по регламентному заданию {1}", (Int64)newOperation.ID, (Int64)ID));
                // The operation is executed only after its transaction has committed, outside the
                // database lock.
                operationEngineHelper.ExecuteBankOperation(newOperation);
            }

            // Окончание запуска
            PutDebugMessage(String.Format("Завершение запуска регламентного задания '{0}'", ID));
        }

        /// <summary>
        /// Runs Pause(provider) in its own transaction. Errors are rolled back and logged but not
        /// thrown to the caller.
        /// </summary>
        public void Pause()
        {
            // Захватываем регламентное задание
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            #region HARD Code
            lock (provider)
            #endregion
            {
                provider.BeginTransaction();
                #region HARD Code
                try
                {
                #endregion
                    Pause(provider);
                        
                    provider.Commit();

                #region HARD Code
                } 
                catch(Exception ex)
                {
                    provider.Rollback();
                    REnvironment.Current.Protocol.PutExceptionMessage(ex);
                    PutDebugMessage(String.Format("Ошибка при установке паузы регламентного задания '{0}': {1}", ID, ex.Message));
                }
                #endregion
            } // lock
        }

        /// <summary>
        /// The caller owns the transaction on provider. The lock is retried up to 100 times with no
        /// delay between attempts, and if it is never obtained the method returns with the state
        /// unchanged.
        /// </summary>
        public void Pause(IRSaveProvider provider)
        {
            // Признак монопольной блокировки
            const int LockMaxAttempts = 100;
            int lockAttempts = LockMaxAttempts;    
            bool block = true;

            PutDebugMessage(String.Format("Установка 'Паузы' для регламентного задания '{0}'", ID));

            while (lockAttempts > 0 && block != false)
            {
                #region HARD Code
                try
                {
                #endregion
                    // Захватываем регламентное задание
                    RReglamentLockService lockService = new RReglamentLockService(ID);
                    lockService.Execute(provider);

                    if (lockService.IsLocked)
                    {
                        PutDebugMessage(String.Format("Регламентное задание '{0}' монопольно захвачено", (Int64)ID));
                        // Загружаем изменившиеся данные
                        Load(provider);

                        // Only Ready can be paused. Other states are reported in debug output and
                        // left as they are.
                        if (State == ReglamentTaskState.Ready)
                        {
                            State = ReglamentTaskState.Pause;
                            // Сохраняем измененное регламентное задание
                            Save(provider);
                        }
                        else
                        {
                            PutDebugMessage(String.Format("Состояние {0} регламентного задания '{1}' не соответствует требуемому для паузы", State, ID));
                        }
                    }
                        
                    // Если задание было захвачено, то больше не нужно делать попытки
                    if (lockService.IsLocked)
                        block = false;

                #region HARD Code
                }
                catch (Exception ex)
                {
                    REnvironment.Current.Protocol.PutExceptionMessage(ex);
                    PutDebugMessage(String.Format("Ошибка при установке паузы регламентного задания '{0}': {1}", ID, ex.Message));
                    // Rethrowing ends the retry loop and leaves rollback to the caller, which the
                    // parameterless Pause does.
                    throw;
                }
                #endregion

                lockAttempts--;
            } // while

            // Окончание запуска
            PutDebugMessage(String.Format("Завершение установки 'Паузы' для регламентного задания '{0}'", ID));
        }

        /// <summary>
        /// Runs UnPause(provider) in its own transaction. Errors are rolled back and logged but not
        /// thrown to the caller.
        /// </summary>
        public void UnPause()
        {
            // Захватываем регламентное задание
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            #region HARD Code
            lock (provider)
            #endregion
            {
                provider.BeginTransaction();
                #region HARD Code
                try
                {
                #endregion
                    UnPause(provider);
                        
                    provider.Commit();

                #region HARD Code
                } 
                catch(Exception ex)
                {
                    provider.Rollback();
                    REnvironment.Current.Protocol.PutExceptionMessage(ex);
                    PutDebugMessage(String.Format("Ошибка при снятии паузы с регламентного задания '{0}': {1}", ID, ex.Message));
                }
                #endregion
            } // lock
        }

        /// <summary>
        /// Mirrors Pause(provider): it runs in the caller's transaction, makes up to 100 lock
        /// attempts, and rethrows any error after logging it.
        /// </summary>
        public void UnPause(IRSaveProvider provider)
        {
            // Признак монопольной блокировки
            const int LockMaxAttempts = 100;
            int lockAttempts = LockMaxAttempts;    
            bool block = true;

            PutDebugMessage(String.Format("Снятие 'Паузы' для регламентного задания '{0}'", ID));

            while (lockAttempts > 0 && block != false)
            {
                #region HARD Code
                try
                {
                #endregion
                    // Захватываем регламентное задание
                    RReglamentLockService lockService = new RReglamentLockService(ID);
                    lockService.Execute(provider);

                    if (lockService.IsLocked)
                    {
                        PutDebugMessage(String.Format("Регламентное задание '{0}' монопольно захвачено",  ID));
                        // Загружаем изменившиеся данные
                        Load(provider);

                        // Only a paused task returns to Ready. Any other state is left unchanged.
                        if (State == ReglamentTaskState.Pause)
                        {
                            State = ReglamentTaskState.Ready;
                            // Сохраняем измененное регламентное задание
                            Save(provider);
                        }
                        else
                        {
                            PutDebugMessage(String.Format("Состояние {0} регламентного задания '{1}' не соответствует требуемому для снятия паузы", State, ID));
                        }
                    }
                        
                    // Если задание было захвачено, то больше не нужно делать попытки
                    if (lockService.IsLocked)
                        block = false;

                #region HARD Code
                }
                catch (Exception ex)
                {
                    REnvironment.Current.Protocol.PutExceptionMessage(ex);
                    PutDebugMessage(String.Format("Ошибка при снятии паузы регламентного задания '{0}': {1}", ID, ex.Message));
                    throw;
                }
                #endregion

                lockAttempts--;
            } // while

            // Окончание запуска
            PutDebugMessage(String.Format("Завершение снятия 'Паузы' для регламентного задания '{0}'", ID));
        }
    }
}
