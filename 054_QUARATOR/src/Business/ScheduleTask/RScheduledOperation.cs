/*
 * Scheduled job that runs a typical operation instead of a report. The operation is resolved
 * lazily from TypicalOperationId and cached. Validation requires the operation to be present and
 * marked IsTimetable, and, when the job starts on the server, to be a pure PL/SQL operation.
 * Changing the start mode announces TypicalOperation, and setting the operation announces
 * IsStartOnClient, because each property's check depends on the other.
 */
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.ScheduleTask
{
    #region Предопределённые процедуры

    #endregion

    /// <summary>
    /// Запланированная операция
    /// </summary>
    public class RScheduledOperation : RBaseScheduleTask
    {
        #region Поля

        /// <summary>
        /// Cached operation. It is cleared when TypicalOperationId is assigned through the override
        /// below.
        /// </summary>
        private ITypicalOperation objTypicalOperation;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RScheduledOperation()
            :base()
        {

        }

        #endregion

        #region Методы

        /// <summary>
        /// Same preparation as RScheduleTask.Create, but with the ScheduledOperation type: a new
        /// object in editing state with restart prohibited.
        /// </summary>
        public void Create()
        {
            this.New = true;
            this.ApplicationStateID = (int)ApplicationState.OnEditing;
            this.SetTypeID(RObjectStandardTypes.ScheduledOperation);

            this.IsProhibitionOfRestart = true;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Идентификатор запланированной операции
        /// </summary>
        protected override decimal? TypicalOperationId
        {
            get
            {
                return base.TypicalOperationId;
            }
            set
            {
                // The cache is dropped so TypicalOperation looks up the new ID on its next read.
                base.TypicalOperationId = value;
                this.objTypicalOperation = null;
                this.NotifyPropertyChanged(() => this.TypicalOperation);
            }
        }

        /// <summary>
        /// Признак запуска оп клиенту (в противном случае на сервере)
        /// </summary>
        public override bool IsStartOnClient
        {
            get
            {
                return base.IsStartOnClient;
            }
            set
            {
                // The base setter already clears operator, workplace, department and logging, or
                // the confirm bit. The extra notification covers TypicalOperation, whose
                // server-start check depends on this flag.
                base.IsStartOnClient = value;
                this.NotifyPropertyChanged(() => this.TypicalOperation);
            }
        }

        /// <summary>
        /// Объект запланированной операции
        /// </summary>
        [RValidateProperty()]
        public ITypicalOperation TypicalOperation
        {
            get
            {
                if (this.objTypicalOperation == null)
                {
                    // Unlike the lookups in the base class, any ID that has a value is fetched,
                    // including 0 or negatives. No value gives null, and null is not cached.
                    if (TypicalOperationId.HasValue == true)
                        this.objTypicalOperation = RBusinessObjectFactory.Current.GetObject<ITypicalOperation>(TypicalOperationId.Value);
                }

                return this.objTypicalOperation;
            }
            set
            {
                this.objTypicalOperation = value;

                // The setter assigns base.TypicalOperationId so the override does not discard the
                // object just stored. A null operation clears the ID.
                if (this.objTypicalOperation != null)
                    base.TypicalOperationId = this.objTypicalOperation.ID;
                else
                    base.TypicalOperationId = null;

                this.NotifyPropertyChanged(() => this.TypicalOperation);
                this.NotifyPropertyChanged(() => this.IsStartOnClient);
            }
        }


        protected override decimal Flags
        {
            get
            {
                return base.Flags;
            }
            set
            {
                // The base setter announces only IsLogging, and this adds the NotRaiseException
                // bit exposed here.
                base.Flags = value;

                this.NotifyPropertyChanged(() => this.IsNotRaiseException);
            }
        }

        /// <summary>
        /// Признак игнорирования исключений при завершении выполнения регламетных заданий
        /// </summary>
        public bool IsNotRaiseException
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet(FlagsEnumeration, RScheduleTaskFlags.NotRaiseException);
            }
            set
            {
                if (value)
                    FlagsEnumeration = BitUtility.BitSet(FlagsEnumeration, RScheduleTaskFlags.NotRaiseException);
                else
                    FlagsEnumeration = BitUtility.BitClear(FlagsEnumeration, RScheduleTaskFlags.NotRaiseException);

                this.NotifyPropertyChanged(() => this.IsNotRaiseException);
            }
        }

        #endregion

        /// <summary>
        /// Виртуальный метод проверки корректности вводимого значения свойства
        /// </summary>
        /// <param name="propName">Проверяемое свойство</param>
        /// <param name="propValue">Проверяемое значение</param>
        /// <returns>проверка корректности вводимого значения свойства</returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection objErrors = base.VirtCheckValue(propName, propValue);

            // The checks run in order and stop at the first failure. For example, an operation
            // with IsTimetable true and IsPurePLSQLOperation false under server start gives only
            // the server error, and switching to client start removes it.
            if (string.Compare(propName, "TypicalOperation", true) == 0)
            {
                if (TypicalOperation == null)
                {
                    objErrors.Add(new RError("TEXT", "Не выбрана запланорованная операция"));
                }
                // Регламентное задание
                else if (TypicalOperation.IsTimetable == false)
                {
                    objErrors.Add(new RError("TEXT", "Выбранная запланированная операция не является регламентной"));
                }
                // Запуск на сервере
                else if (TypicalOperation.IsPurePLSQLOperation == false && this.IsStartOnClient == false)
                {
                    objErrors.Add(new RError("TEXT", "Выбранная запланированная операция не может быть исполнена на сервере"));
                }
            }
            else if (string.Compare(propName, "IsStartOnClient", true) == 0)
            {
                // The same server-start rule is checked from the flag's side. With no operation
                // chosen this branch adds nothing and leaves that error to the TypicalOperation
                // check.
                if (this.TypicalOperation != null && this.TypicalOperation.IsPurePLSQLOperation == false && this.IsStartOnClient == false)
                {
                    objErrors.Add(new RError("TEXT", "Выбранная запланированная операция не может быть исполнена на сервере"));
                }
            }

            return objErrors;
        }
    }
}
