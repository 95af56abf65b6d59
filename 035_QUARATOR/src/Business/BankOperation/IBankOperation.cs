using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Software.ExchangeConnectivity;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Financial;
using QUARATOR.Exceptions;

namespace QUARATOR.Business.BankOperation
{


    /// <summary>
    /// Lifecycle states of a bank operation. The values are not consecutive (Deleted is -2 and 0 is
    /// unused), so do not iterate or compare them as a range.
    /// </summary>
    public enum BankOperationState
    {
        /// <summary>
        /// удалено
        /// </summary>
        Deleted = -2,
        /// <summary>
        /// выполняется
        /// </summary>
        Works = 1,
        /// <summary>
        /// сформирован
        /// </summary>
        Created = 2,
        /// <summary>
        /// завершён
        /// </summary>
        Finished = 3,

        // The created state under the name the child-operation screens use
        CreatedWaitingForStart = Created,

        // A locked operation; its id is not given in the code
        Lock = 4,

        // An operation being rolled back, as for a phase
        InRollback = -1,

        // A paused operation; its id is not given in the code
        Paused = 5,

        // A finished operation, under the name the child-operation screens use
        Completed = Finished,
        Processed = Finished,
        Canceled = Deleted,

        // An operation that waits for an outside commit; its id is not given in the code
        ExternalNeedCommit = 6,

        // Other names of a working operation, as the monitors read them
        Process = Works, Started = Works, WorkInProgress = Works,

        // An operation whose state could not be read; its id is not given in the code
        Unknown = -26014
    }
    
    /// <summary>
    /// A multi-phase bank operation with its documents, child operations, parameters, result and
    /// protocol.
    /// </summary>
    public interface IBankOperation : IObject, IName
    {
        #region Properties

        /// <summary>
        /// Дата операции
        /// </summary>
        DateTime OperDate
        {
            get;
        }

        /// <summary>
        /// Дата создания объекта
        /// </summary>
        DateTime CreateDate
        {
            get;
        }
        /// <summary>
        /// Список документов к обработке
        /// </summary>
        ReadOnlyCollection<IDraftOperationDocument> OperationDocuments
        {
            get;
        }

        /// <summary>
        /// Подчиненные операции одни(для специфических операций)
        /// </summary>
        IBankOperationCollection ChildOperations
        {
            get;
        }

        /// <summary>
        /// Returns only the child operations produced by the phase with the given number, which is
        /// matched against ParentPhaseNumber of the children.
        /// </summary>
        IBankOperationCollection GetChildOperationsForPhase(Int32 phaseNumber);

       
        /// <summary>
        /// Текущий номер фазы
        /// </summary>
        Int32 CurrentPhaseNumber
        {
            get;
        }
        /// <summary>
        /// Number of documents attached to the operation, available without loading
        /// OperationDocuments.
        /// </summary>
        Int32 OpDocumentCount 
        {
            get;
        }

        /// <summary>
        /// Текущая фаза
        /// </summary>
        IBankPhase CurrentPhase
        {
            get;
        }

       

        /// <summary>
        /// Родительская Операция, если текущая операция является дочерней
        /// </summary>
        IBankOperation ParentBankOperation
        {
            // Null when the operation is not a child; IsChildOperation reports the same fact as a
            // flag.
            get;
        } 

        /// <summary>
        /// Номер фазы в родительской операции, которая породила эту операцию
        /// </summary>
        Int32 ParentPhaseNumber
        {
            // Meaningful only together with ParentBankOperation, as it refers to a phase of the
            // parent.
            get;
        }

        /// <summary>
        /// Рабочее место 
        /// </summary>
        IWorkstation WorkPlace
        {
            get;
        } 

        /// <summary>
        /// Филиал создания (owner_division) - подразделение 
        /// </summary>
        IDepartment OwnerDivision
        {
            get;
        }

        /// <summary>
        /// Пользователь, создавший
        /// </summary>
        IUser User
        {
            get;
        } 


        /// <summary>
        /// Типовая операция, которой была создана данная операция
        /// </summary>
        ITypicalOperation TypicalOperation
        {
            get;
        }

        /// <summary>
        /// Идентификатор документа типовой операции
        /// </summary>
        Nullable<Decimal> TypicalOperationDocumentID
        {
            get;
        }

        /// <summary>
        /// Документ, по которому была создана данная операция
        /// </summary>
        ITypicalOperationDocument TypicalOperationDocument
        {
            get;
        }

        /// <summary>
        /// Состояние операции
        /// </summary>
        BankOperationState State
        {
            get;
        }

        /// <summary>
        /// Указание в TYPIC_OPERATION
        /// формировать новую операцию только после создания родительской операции
        /// </summary>
        Boolean IsCreatedWaitingEndOfParentOperation
        {
            get;
        }

        /// <summary>
        /// Является операцией-обработчиком ошибок
        /// </summary>
        Boolean IsErrorHandler
        {
            get;
        }

        /// <summary>
        /// Обрабатывает документы без завершения 
        /// </summary>
        Boolean IsProcessOperationDocumentsWithoutTerminating
        {
            get;
        }

        /// <summary>
        /// Выполняется в отсутствии оператора
        /// </summary>
        Boolean IsExecutedWithoutOperator
        {
            get;
        }

        /// <summary>
        /// Выполняется в эксклюзивном режиме
        /// </summary>
        Boolean IsExecutedInExclusiveMode
        {
            get;
        }

        /// <summary>
        /// Порождается из другой операции
        /// </summary>
        Boolean IsChildOperation
        {
            get;
        }

        /// <summary>
        /// Запрещена отмена операции
        /// </summary>
        Boolean IsDeniedUnlink
        {
            get;
        }

        /// <summary>
        /// Запрещено исключение из операции документов, 
        /// перенесенных процессом в другую операцию
        /// </summary>
        Boolean IsExcludingOperationDocumentsToOtherOperationDenied
        {
            get;
        }

        /// <summary>
        /// Обрабатываются запросы внешних систем
        /// </summary>
        Boolean IsProcessingQueriesExternalSystem
        {
            get;
        }

        /// <summary>
        /// Результат операции. Операция не может быть переведена в состояние
        /// BankOperationState.Finished, если результат не установлен.
        /// </summary>
        IBankOperationResult Result
        {
            // Must be set before State can become BankOperationState.Finished.
            get;
        }

        /// <summary>
        /// Подчиненная операция для указанной типовой операции
        /// </summary>
        /// <param name="typicalOperation">Типовая операция, под которую формировалась данная операция</param> 
        IBankOperation FindChildOperation(ITypicalOperation typicalOperation);

        /// <summary>
        /// Фазы банковской операции
        /// </summary>
        IBankOperationPhasesCollection BankPhases
        {
            get;
        }

        /// <summary>
        /// Параметры банковской операции
        /// </summary>
        IBankOperationParametersCollection Parameters
        {
            get;
        }


        /// <summary>
        /// Создает параметр операции
        /// </summary>
        IBankOperationParameter CreateOperationParameter(String name, QUARATOR.Core.TypeOfParameter type, String value);


        IOperationProtocol Protocol
        {
            get;
        }

        /// <summary>
        /// Returns the protocol limited to a range of record numbers; a null bound leaves that end
        /// of the range open.
        /// </summary>
        IOperationProtocol GetOperationProtocol(Int64? startRecordNumber, Int64? finishRecordNumber);
        #endregion

    }



    /// <summary>
    /// Operation result stored per operation; OperationID ties the stored value to its operation.
    /// </summary>
    public interface IBankOperationResult : QUARATOR.Core.IDataWrapper
    {
         /// <summary>
        /// Нужен для того, чтобы каждый класс сам себя отмечал как в таблице BOPER_RESULT_STORE
        /// </summary>
        Decimal OperationID
        {
            get;
        }
        
        /// <summary>
        /// Вывод результата
        /// </summary>
        Object Value
        {
            get;
        }

    }


    /// <summary>
    /// A document being processed inside an operation, adding completion, saving, errors and named
    /// values to the draft form.
    /// </summary>
    public interface IOperationDocument : IDraftOperationDocument
    {
        /// <summary>
        /// Документ обработан
        /// </summary>
        Boolean IsCompleted
        {
            get;
        }


        /// <summary>
        /// Банковская операция
        /// </summary>
        IBankOperation BankOperation
        {
            get;
        }

        /// <summary>
        /// Завершает элемент
        /// </summary>
        void CompleteElement(QUARATOR.Common.IRSaveProvider provider, QUARATOR.Core.IErrorCollection errors);

        /// <summary>
        /// Завершает элемент
        /// </summary>
        void CompleteElement(QUARATOR.Common.IRSaveProvider provider);

        /// <summary>
        /// Writes the document through the given provider; completing it is a separate call.
        /// </summary>
        void Save(QUARATOR.Common.IRSaveProvider provider);

        /// <summary>
        /// Залогированные операцией ошибки
        /// </summary>
        QUARATOR.Core.IErrorCollection Errors
        {
            get;
            set;
        }

        /// <summary>
        /// Пара "КЛЮЧ ЗНАЧЕНИЕ"
        /// </summary>
        QUARATOR.Core.IDataWrapper this[String name]
        {
            get;
            set;
        }

        Int64 PrimaryObjectTypeID
        {
            get;
        }

        Int64 SecondaryObjectTypeID
        {
            get;
        }

        /// <summary>
        /// Takes type before name, the reverse of IBankOperation.CreateOperationParameter; keep the
        /// argument order in mind when calling both.
        /// </summary>
        IBankOperationParameter CreateOperationParameter(QUARATOR.Core.TypeOfParameter type, String name, String value);

        /// <summary>
        /// Основной бизнес-объект
        /// </summary>
        IObject PrimaryObject
        {
            get;
        }
        
        /// <summary>
        /// Дополнительный бизнес-объект
        /// </summary>
        IObject SecondaryObject
        {
            get;
        }
    }

    /// <summary>
    /// One protocol entry; RecordNumber gives the order used by GetOperationProtocol ranges.
    /// </summary>
    public interface IOperationProtocolRecord
    {
        DateTime RecordDate
        {
            get;
        }

        String Text
        {
            get;
        }

        Boolean IsRollback
        {
            get;
        }

        Boolean IsSystem
        {
            get;
        }

        Int32 PhaseNumber
        {
            get;
        }

        Int64 RecordNumber
        {
            get;
        }

    }

    /// <summary>
    /// Document data before it is bound to an operation; IDs and base types for primary and
    /// secondary objects are stored separately from the objects.
    /// </summary>
    public interface IDraftOperationDocument
    {
        Decimal ID
        {
            get;
        }

        /// <summary>
        /// Null when the document has no parent document.
        /// </summary>
        Nullable<Decimal> ParentDocumentID
        {
            get;
        }

        Decimal SourceDocumentID
        {
            get;
            set;
        }

        Decimal PrimaryObjectID
        {
            get;
            set;
        }


        Decimal SecondaryObjectID
        {
            get;
            set;
        }

        Int64 PrimaryObjectBaseTypeID
        {
            get;
            set;
        }


        Int64 SecondaryObjectBaseTypeID
        {
            get;
            set;
        }

        Decimal PrimaryObjectDivisionID
        {
            get;
            set;
        }

        Decimal SecondaryObjectDivisionID
        {
            get;
            set;
        }

        /// <summary>
        /// Получает типовую операцию документа
        /// </summary>
        ITypicalOperationDocument TypicalOperationDocument
        {
            get;
        }

        /// <summary>
        /// Указывает ID типовой операции документа, который создал его
        /// </summary>
        Decimal TypicalOperationDocumentID
        {
            get;
            set;
        }

        Int32 CreatedPhase
        {
            get;
        }


        /// <summary>
        /// Параметр, Ключ,Значение. Содержит значения BOper_Params_Store
        /// </summary>
        QUARATOR.Core.INamedNullableValueList Parameters
        {
            get;
        }

    }

    /// <summary>
    ///  Представление, описывающее поведение фаз банковской операции
    /// </summary>
    public enum BankPhaseState
    {
        /// <summary>
        /// Удалено
        /// </summary>
        Deleted = -2,
        /// <summary>
        /// Откат
        /// </summary>
        InRollback = -1,
        /// <summary>
        /// Готова к выполнению
        /// </summary>
        ReadyForExecute = 0,
        /// <summary>
        /// Выполняется
        /// </summary>
        Executes = 1,
        /// <summary>
        /// Ошибка
        /// </summary>
        Error = 2,
        /// <summary>
        /// Завершилась
        /// </summary>
        Finished = 3,
        /// <summary>
        /// Завершена. Отказ в откате
        /// </summary>
        FinishedAndRollbackDenied = 4,
        /// <summary>
        /// Запрос на останов
        /// </summary>
        Break = 5,

        // Other names of the same states, as the operation engine uses them
        Ready = ReadyForExecute,
        Processing = Executes,
        NotExecuted = ReadyForExecute,

        // A phase whose error was fixed; its id is not given in the code
        ErrorFixed = 6,

        // A phase that waits for its start; its id is not given in the code
        Awaiting = -3,

        // An error not yet fixed, under the name the operation monitor uses
        ErrorNotFixed = Error,

        // A locked phase and a phase that failed in rollback; their ids are not given in the code
        Locked = -26012, Blocked = Locked,
        ErrorInRollback = -26013,

        // The same states under the names the operation engine activity reads; a rolled back phase's id is not given in the code
        WorkInProgress = Executes, RollbackInProgress = InRollback, NotStarted = ReadyForExecute, Complete = Finished,
        Canceled = Deleted,
        Rollbacked = -27211,

        // A committed phase, which the operations monitor offers no commands for; its id is not given in the code
        Commit = -27215,

        // A dead phase, which the operations monitor sets on the selected phases; its id is not given in the code
        Died = -27303,

        // A phase not started yet, and the prospective states of a phase that passed or failed, under the names the monitors use
        None = ReadyForExecute, PsPassed = Finished, PsFailed = Error
    }

    /// <summary>
    /// One phase of a bank operation, ordered by OrderNumber and linked to the phase before it
    /// through PreviousOrderNumber.
    /// </summary>
    public interface IBankPhase : IBaseObject, IName
    {
        #region Properties

        /// <summary>
        /// Номер фазы
        /// </summary>
        Int32 OrderNumber
        {
            get;
        }

        /// <summary>
        /// Номер фазы, которая выполняется до нее
        /// </summary>
        Int32 PreviousOrderNumber
        {
            get;
        }

        /// <summary>
        /// Текущая фаза
        /// </summary>
        IBankPhase PreviousPhase
        {
            get;
        }

        /// <summary>
        /// Пользователь
        /// </summary>
        BankTopology.IUser User
        {
            get;
        }

        /// <summary>
        /// Рабочее место
        /// </summary>
        IWorkstation WorkPlace
        {
            get;
        }

        /// <summary>
        /// Филиал, создавший фазу
        /// </summary>
        IDepartment OwnerDivision
        {
            get;
        }

        /// <summary>
        /// Комментарий
        /// </summary>
        String Comment
        {
            get;
        }

        /// <summary>
        /// Автоматически продолжать выполнение операции
        /// </summary>
        Boolean IsAutoStart
        {
            get;
        }

        /// <summary>
        /// Включен режим трассировки обращений к хранилищу данных(SQL)
        /// </summary>
        Boolean IsSQLTrace
        {
            get;
        }

        /// <summary>
        /// Запрет на вызов сценария, выполняющего откат фазы
        /// </summary>
        Boolean IsRollbackDenied
        {
            get;
        }

        /// <summary>
        /// Запрет на исключение из операции документов перенесенных 
        /// выполняемой фазой в следующую фазу
        /// </summary>
        Boolean IsExcludingOperationDocumentsToOtherOperationDenied
        {
            get;
        }

        /// <summary>
        /// Время начала выполнения фазы
        /// </summary>
        Nullable<DateTime> TimeBegin
        {
            // Null until the phase starts; TimeEnd stays null until it ends.
            get;
        }

        /// <summary>
        /// Время окончания выполнения фазы
        /// </summary>
        Nullable<DateTime> TimeEnd
        {
            get;
        }

        /// <summary>
        /// Родительская операция
        /// </summary>
        IBankOperation BankOperation
        {
            get;
        }

        /// <summary>
        /// Ведется регистрационный журнал выполнения этой фазы
        /// </summary>
        Boolean IsLogging
        {
            get;
        } 

        /// <summary>
        /// Начало новой группы
        /// </summary>
        Boolean IsNewGroup
        {
            get;
        }

        /// <summary>
        /// Выполняемая типовая фаза
        /// </summary>
        ITypicalPhase TypicalPhase
        {
            get;
        }

        /// <summary>
        /// Состояние фазы
        /// </summary>
        BankPhaseState State
        {
            get;
        }

        /// <summary>
        /// Типовая фаза внутри типовой операции
        /// </summary>
        ITypicalPhaseInOperation TypicalPhaseInOperation
        {
            get;
        }

        /// <summary>
        /// История процесса изменений
        /// </summary>
        Core.ICutOfHistoryCollection HistoryProcessedObjectsCollection
        {
            get;
        }


        IOperationProtocol Protocol
        {
            get;
        }
        /// <summary>
        /// Информация об ошибках
        /// </summary>
        String Errors
        {
            get;
        }

        /// <summary>
        /// Информация об ошибках в формате XML
        /// </summary>
        String ErrorParams
        {
            get;
        }

        #endregion

    }

    /// <summary>
    /// Коллекция фаз банковской операции
    /// </summary>
    public interface IBankOperationPhasesCollection : IList<IBankPhase>
    {
        /// <summary>
        /// Looks up a phase by its OrderNumber, not by its position in the list.
        /// </summary>
        IBankPhase FindByOrderNumber(Int32 phid);
    }


    public interface IBankOperationParameter : IBaseObject, IName
    {
        /// <summary>
        /// Родительская операция
        /// </summary>
        IBankOperation BankOperation
        {
            get;
        }

        /// <summary>
        /// Номер фазы, в которой была присвоено текущее значение
        /// </summary>
        Int32 PhaseNumberAssignedValue
        {
            get;
        }

        /// <summary>
        /// Значение
        /// </summary>
        String Value
        {
            get;
        }

        /// <summary>
        /// Тип
        /// </summary>
        QUARATOR.Core.TypeOfParameter Type
        {
            get;
        }

    }

    /// <summary>
    /// Variant of the operation parameter whose value is a typed nullable value instead of a
    /// string.
    /// </summary>
    public interface IBankOperationParameterNew : IObject, IName
    {
        /// <summary>
        /// Родительская операция
        /// </summary>
        IBankOperation BankOperation
        {
            get;
        }

        /// <summary>
        /// Номер фазы, в которой была присвоено текущее значение
        /// </summary>
        Int32 PhaseNumberAssignedValue
        {
            get;
        }

        /// <summary>
        /// Значение
        /// </summary>
        QUARATOR.Core.INamedNullableValue Value
        {
            get;
        }

    }

    public interface IBankOperationParametersCollection : QUARATOR.Collection.IRCollection<IBankOperationParameter>
    {
        /// <summary>
        /// Finds a parameter by name.
        /// </summary>
        IBankOperationParameter Find(String name);
    }
}
