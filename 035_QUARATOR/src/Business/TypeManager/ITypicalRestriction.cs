using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Core.AdditionalInfo.Attribute;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Описывает типовое ограничение
    /// </summary>
    public interface ITypicalRestriction : IObject
    {
        /// <summary>
        /// Получить категорию ограничения
        /// </summary>
        TypicalRestricitonCategory LimitCategory { get; }
        /// <summary>
        /// Получить назначение ограничения
        /// </summary>
        RRestrictUsedFor UsedFor { get; }
        /// <summary>
        /// Указывает, разрешено ли использовать счетчики
        /// </summary>
        bool Periodical { get; }

        /// <summary>
        /// указывает счетчики по операциям
        /// </summary>
        bool OperationCountersEnabled { get; }

        /// <summary>
        /// указывает, ведутся ли счетчики в сумме
        /// </summary>
        bool SummaCountersEnabled { get; }
        /// <summary>
        /// Получить признак, указывающий, учитывает ли инициатор или всех ли клиентов суммарно рассматривать
        /// </summary>
        bool InitiatorEnabled { get; }
        /// <summary>
        /// Tells whether a breach raises a warning rather than only being checked.
        /// </summary>
        bool WarningRaising { get; }
        /// <summary>
        /// Получить поле арестов
        /// </summary>
        string Flag { get; }
        /// <summary>
        /// Коллекция ограничиваемых и ограничивающих объектов
        /// </summary>
        IList<ITypicalRestrictMember> Members { get; }
        /// <summary>
        /// Получить состояние типового ограничения
        /// </summary>
        TypicalRestrictionState State { get; }
        /// <summary>
        /// Является стандартным ограничением или нет
        /// </summary>
        bool IsStandard { get; }
        /// <summary>
        /// Получить минимальный приоритет ограничений
        /// </summary>
        int MinPriority { get; }
        /// <summary>
        /// Получить максимальный приоритет ограничений
        /// </summary>
        int MaxPriority { get; }
    }
    /// <summary>
    /// One type of object that a restriction works with, together with the selector that supplies
    /// its parameters.
    /// </summary>
    public interface ITypicalRestrictMember
    {
        /// <summary>
        /// Типы объектов, с которыми работает данный тип ограничения. Все типы объектов должны указывать на различные классы BP_OBJECTTYPES.
        /// </summary>
        long MemberTypeID { get; }
        /// <summary>
        /// Параметры, которые должны быть вытащены из внешних источников и вставлены в ограничения
        /// </summary>
        ITypicalRestrictObjectSelector TypicalRestrictObjectSelector { get; }
        /// <summary>
        /// Сам объект точка, по которому по параметрам мы что-либо ограничиваем
        /// </summary>
        IObject MemberTypeObject { get; }
    }
    /// <summary>
    /// The description of a variable. Structured variables list their parts in StructureElements,
    /// and each part is again an IVariableDescription.
    /// </summary>
    public interface IVariableDescription : IBaseObject, INamedValueDescription, IHavePossibleValues
    {
        /// <summary>
        /// The parts of a structured variable.
        /// </summary>
        ICollection<IVariableDescription> StructureElements { get; }
    }
}
