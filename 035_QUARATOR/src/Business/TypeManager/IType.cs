namespace QUARATOR.Business.TypeManager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.Metadata;
    using QUARATOR.Core.Metadata.Audit;

    /// <summary>
    /// Тип объекта в методанных.
    /// </summary>
    public interface IType : IMetadataType, IDomain, IHavePossibleValues, IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        /// <summary>
        /// Шаблон для строки, соответствующей переходу.
        /// Обычно выводится в контекстном меню объекта.
        /// </summary>
        DataTemplate GetLinkDataTemplate(IObject obj);

        /// <summary>
        /// Полное имя сборки (без расширения), в которой реализован тип.
        /// </summary>
        string Assembly
        { get; }

        /// <summary>
        /// Audit rules of the type.
        /// </summary>
        IAuditRuleCollection AuditRules { get; }

        /// <summary>
        /// Имя класса, который реализует тип в .net7 виде.
        /// </summary>
        string ClassName
        { get; }

        /// <summary>
        /// Перечень групп атрибутов для отображения в Производтеле.
        /// </summary>
        ICollection<string> AttributeGroupNames { get; }

        /// <summary>
        /// Проверяет корректность заполнения объекта.
        /// </summary>
        /// <param name="provider"></param>
        IErrorCollection CheckObject(IObjectReference obj, IRSaveProvider provider);

        /// <summary>
        /// Отдельные наборы методов, состояний, переходов...
        /// </summary>
        IMethodCollection Methods
        { get; }

        /// <summary>
        /// Typed links of this type. ISystemPreferences exposes a system-wide collection of the
        /// same kind.
        /// </summary>
        ITypicalLinkCollection TypicalLinkCollection { get; }

        IStateCollection States
        { get; }

        IValidationRuleCollection ValidationRules { get; }

        ITransitionCollection Transitions
        { get; }

        /// <summary>
        /// Attributes that hold the object name and state.
        /// </summary>
        IAttribute ObjectNameAttribute { get; }
        IAttribute ObjectStateAttribute { get; }

        /// <summary>
        /// States with an application code, as opposed to States.
        /// </summary>
        IStateCollection ApplicationStates
        { get; }
    }
}
