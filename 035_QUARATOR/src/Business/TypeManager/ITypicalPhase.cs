using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Core.AdditionalInfo.Attribute;
using System.Windows;
using QUARATOR.Core.Security;
using QUARATOR.Core;
using QUARATOR.Collection;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Описывает типовой этап
    /// </summary>
    public interface ITypicalPhase : IBusinessObject<TypicalPhaseState>, IRightSubject
    {
        /// <summary>
        /// Получить внешнее графическое представление для данного типового этапа
        /// </summary>
        [Obsolete("Для определения визуальных компонент этапа должна использоваться коллекция Forms")]
        ITypicalPhaseVisual Visual { get; }
        /// <summary>
        /// Получить коллекцию типовых параметров этапа
        /// </summary>
        IList<ITypicalPhaseParameter> PhaseParameters { get; }
        /// <summary>
        /// Получить тело процедуры для данного этапа
        /// </summary>
        ITypicalPhaseBodyCollection Realizations { get; }
        /// <summary>
        /// Получить коллекцию форм этапа
        /// </summary>
        ITypicalPhaseFormCollection Forms { get; }

        /// <summary>
        /// Получить дерево условий для данного этапа
        /// </summary>
        IConditionTree ConditionTree { get; }

        /// <summary>
        /// Получить описание типового этапа
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Является стандартным или нет
        /// </summary>
        bool IsStandard { get; }

        /// <summary>
        /// Получить группу, к которой принадлежит этап
        /// </summary>
        string Group { get; }

        /// <summary>
        /// Актуализация регистрационных документов
        /// </summary>
        bool IsActualizationRegDoc { get; }

        /// <summary>
        /// Является техническим целлю
        /// </summary>
        bool IsTechnologicalOperation { get; }

        /// <summary>
        /// Может быть только один опердокумент
        /// </summary>
        bool IsOnlyOneOperationalDoc { get; }

        /// <summary>
        /// Не выполняется проверка прав на объекта
        /// </summary>
        bool IsNotCheckPrivilegesToObjects { get; }

        /// <summary>
        /// Является одноэтапной операцией в режиме только-для-чтения
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Создается опердокумент
        /// </summary>
        bool IsCreateOperationalDoc { get; }

        /// <summary>
        /// Ограничевается выполнение отката операции
        /// </summary>
        bool IsRollbackDenied { get; }

        /// <summary>
        /// A flag for denying operational performance of the phase. Its exact meaning is defined by
        /// the code that reads it.
        /// </summary>
        bool IsOnOperationalPerfDenied { get; }

        /// <summary>
        /// Поддерживается частичный откат
        /// </summary>
        bool IsSupportsPartialRollback { get; }

        /// <summary>
        /// Запрещается повторное выполнение оперщции без отката
        /// </summary>
        bool IsRepeatedPerfWithoutRollbackDenied { get; }

        /// <summary>
        /// Проверяет, есть ли у этапа реализация на PL/SQL
        /// </summary>
        bool IsHasPLSQLRealization { get; }

        /// <summary>
        /// Проверяет, есть ли у этапа только реализация на PL/SQL
        /// </summary>
        bool IsHasOnlyPLSQLRealization { get; }

        /// <summary>
        /// Получить признак универсальности параллельности этапа. Действует только для этапов, в описании которых не указывается флаг IsParallelSupported
        /// </summary>
        bool IsParallelSupported { get; }

        /// <summary>
        /// Получить признак универсальности параллельности автоматического отката этапа. Действует только для этапов, в описании которых не указывается флаг IsRollbackParallelSupported
        /// </summary>
        bool IsRollbackParallelSupported { get; }
    }

    /// <summary>
    /// Описывает тело этапа
    /// </summary>
    public interface ITypicalPhaseBody : IExecutionScript, IBaseObject
    {
        /// <summary>
        /// The phase this body belongs to. IsRollback marks a body that undoes the phase instead of
        /// carrying it out. FindBody picks a body by language and by this flag.
        /// </summary>
        ITypicalPhase TypicalPhase { get; }
        bool IsRollback { get; }
    }

    /// <summary>
    /// Описывает коллекцию тел этапа
    /// </summary>
    public interface ITypicalPhaseBodyCollection : IList<ITypicalPhaseBody>
    {
        /// <summary>
        /// Ищет определенное тело этапа
        /// </summary>
        /// <param name="language">выбранный язык</param>
        /// <param name="rollback">признак необходимости поиска тела отката</param>
        /// <returns>либо null, если не найдено; Also null if appropriate translation not found or invalid metadata structure</returns>
        ITypicalPhaseBody FindBody(LanguagesOfScript language, bool rollback);
    }

    /// <summary>
    /// A form of a phase, given as XAML text. The IsCSharp and IsSilverLight flags mark which
    /// client technology the form is for. IsDefault marks the form used when no other is chosen.
    /// </summary>
    public interface ITypicalPhaseForm : IObject
    {
        ITypicalPhase TypicalPhase { get; }
        bool IsStandard { get; }
        bool IsDefault { get; }
        bool IsCSharp { get; }
        bool IsSilverLight { get; }
        string XAML { get; }
        string Comment { get; }
    }
    /// <summary>
    /// The forms of one phase, searchable by ID or by name.
    /// </summary>
    public interface ITypicalPhaseFormCollection : IRCollection<ITypicalPhaseForm>
    {
        ITypicalPhaseForm FindByID(decimal id);
        ITypicalPhaseForm FindByName(string name);
    }

    /// <summary>
    /// Описывает визуальный компонент типового этапа
    /// </summary>
    public interface ITypicalPhaseVisual
    {
        /// <summary>
        /// The name and windows of the visual component. MainWindow is the window shown first.
        /// </summary>
        string Name { get; }
        ITypicalPhaseWindowCollection Windows { get; }
        ITypicalPhaseWindow MainWindow { get; }
    }
    /// <summary>
    /// Описывает окно типового этапа
    /// </summary>
    public interface ITypicalPhaseWindow
    {
        /// <summary>
        /// The parsed WPF content of the window, given as a DependencyObject rather than as XAML
        /// text.
        /// </summary>
        DependencyObject XAMLContent { get; }
        bool Resizeable { get; }
        string Name { get; }
        string Caption { get; }
    }
    /// <summary>
    /// Описывает коллекцию типовых окон этапа
    /// </summary>
    public interface ITypicalPhaseWindowCollection : IList<ITypicalPhaseWindow>
    {
        /// <summary>
        /// Looks a window up by its name.
        /// </summary>
        ITypicalPhaseWindow Find(string name);
    }

    /// <summary>
    /// Описывает параметры этапа в типовой операции
    /// </summary>
    public interface ITypicalPhaseInOperation : IBaseObject
    {
        /// <summary>
        /// Получить типовую операцию, к которой относится данная запись
        /// </summary>
        ITypicalOperation TypicalOperation { get; }

        /// <summary>
        /// Sets the operation that owns this record. It is separate from the read-only property so
        /// that the owning operation can be attached after the record has been built.
        /// </summary>
        void SetTypicalOperation(ITypicalOperation typicalOperation);


        /// <summary>
        /// Получить ссылку на типовый этап
        /// </summary>
        ITypicalPhase TypicalPhase { get; }
        /// <summary>
        /// Получить номер данного этапа в типовой операции
        /// </summary>
        int IdInOperation { get; }
        /// <summary>
        /// Признак, запрещающий или разрешающий в заданной операции выполнение данного этапа в автоматическом режиме (кроме END-END RB)
        /// </summary>
        bool IsAutomaticalExecuteDenied { get; }
        /// <summary>
        /// Per-operation flags: whether the phase may be rolled back automatically, whether it is
        /// logged, and whether it may be rolled back at all.
        /// </summary>
        bool IsAutomaticalRollbackDenied { get; }
        bool IsLoggingEnabled { get; }
        bool IsRollbackDenied { get; }
        /// <summary>
        /// Отвечает за то, какая из интерпретаций этапа приоритетна для выполнения. true - Выполняется PL/SQL-код, false - выполняется код на Pure C#.
        /// </summary>
        bool IsPLSQLRealizationPriority { get; }
        /// <summary>
        /// The user level needed to roll back this phase.
        /// </summary>
        UserLevelForRollback RollbackUserLevel { get; }
        /// <summary>
        /// Флаг признак необходимости sql-трассировки этапа во время выполнения
        /// </summary>
        bool IsSQLTracing { get; }
        /// <summary>
        /// Параметры, которые планируется в дальнейшем внести в эту же операцию другим этапом (параметры для исполнения данного этапа)
        /// </summary>
        IList<ITypicalPhaseParameterInOperation> ExecutionPhaseParameters { get; }
        /// <summary>
        /// Получить коллекцию мест выполнения, на которых запрещено выполнять этап.
        /// Это шаблон для дерева мест выполнения.
        /// Если дерево пересекается с шаблоном, то выполнение этапа будет в данном месте запрещено.
        /// </summary>
        ICollection<int> ExcludeExecutePlaces { get; }
        /// <summary>
        /// Получить номер места, на котором должен быть выполнен данный этап
        /// </summary>
        int IdPhaseExecutionPlace { get; }
        /// <summary>
        /// Получить описание этапа в данной операции
        /// </summary>
        string DescriptionPhaseInOperation { get; }
        /// <summary>
        /// Этап позволяет долго выполнятся.
        /// </summary>
        bool IsLongProcedureMode { get; }
        /// <summary>
        /// Получить режим закрытия длинной процедуры
        /// </summary>
        LongProcedureCloseMode LongProcedureClosingMode { get; }
        /// <summary>
        /// Получить признак игнорирования ошибок выполнения этапа
        /// При обнаружении ошибок при выполнении данного этапа не учитывать их как ошибки этапа
        /// </summary>
        bool IsIgnoreExecutingErrors { get; }
        /// <summary>
        /// Выполняется ли данный этап в параллельном режиме
        /// </summary>
        bool IsParallelMode { get; }
        /// <summary>
        /// The number of threads used when IsParallelMode is set.
        /// </summary>
        int ThreadsCount { get; }
        /// <summary>
        /// Выполняется ли откат данного этапа в параллельном режиме
        /// </summary>
        bool IsRollbackParallelMode { get; }
        /// <summary>
        /// The number of threads used when IsRollbackParallelMode is set.
        /// </summary>
        int RollbackThreadsCount { get; }
        
        /// <summary>
        /// Получить тип роли бизнес-плана, в котором целесообразно выполнять данный 
        /// этапа (в режиме параллельного выполнения) и при откате.
        /// </summary>
        QUARATOR.Business.BankTopology.RBusinessRole BusinessRole { get; }
        /// <summary>
        /// The numeric ID of the business role. It goes with the BusinessRole enum value.
        /// </summary>
        int BusinessRoleID { get; }
        /// <summary>
        /// Получить источник роутинга операционного документа
        /// </summary>
        RRoutingDocumentSource RoutingDocumentSource { get; }
        /// <summary>
        /// Получить тип объекта
        /// </summary>
        IMetadataType RoutingDocumentType { get; }
        /// <summary>
        /// Получить обработчик
        /// </summary>
        ITypicalOperation RoutingDocumentErrorHandler { get; }
    }

    /// <summary>
    /// Коллекция типовых этапов и их параметров в типовой операции
    /// </summary>
    public interface ITypicalPhaseInOperationCollection : IList<ITypicalPhaseInOperation>
    {
        /// <summary>
        /// Finds a phase by its number in the operation, which is IdInOperation.
        /// </summary>
        ITypicalPhaseInOperation Find(int phaseNumber);
    }

    /// <summary>
    /// Описывает параметры этапа
    /// </summary>
    public interface ITypicalPhaseParameter : IName
    {
        /// <summary>
        /// The direction and type of the phase parameter. A parameter can be input and output at
        /// once.
        /// </summary>
        bool IsOutput { get; }
        bool IsInput { get; }
        QUARATOR.Core.TypeOfParameter Type { get; }
    }
}
