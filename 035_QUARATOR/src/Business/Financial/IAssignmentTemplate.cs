/*
 * Defines an assignment template as an ITemplate that adds a default marker, a financial document
 * type code and a TemplateType. TemplateType is one of AssignmentTemplate, EconomicContentTemplate
 * or StornoAssignmentTemplate. Interpretation comes from ITemplate, so these objects use the same
 * Interpret overloads as any template. IAssignmentCollection holds them as an IList and finds one
 * by a decimal id.
 */
namespace QUARATOR.Business.Financial
{
    using System;    

    using QUARATOR.Business.Financial;
    using QUARATOR.Collection;
    
    using Collection;
    using QUARATOR.Common;
    using QUARATOR.Core;

    public interface IAssignmentTemplate : QUARATOR.Business.Financial.ITemplate, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
        /// <summary>
        /// Признак - шаблон по умолчанию.
        /// </summary>
        bool IsDefault { get; }

        /// <summary>
        /// Decimal code with no setter, like every member this interface adds.
        /// </summary>
        Decimal FinDocType { get; }

        /// <summary>
        /// Тип шаблона: комментарий к проводке, обоснование проводки, обоснование экономического содержания операции.
        /// </summary>
        TemplateType TypeText { get; }
    }
}
