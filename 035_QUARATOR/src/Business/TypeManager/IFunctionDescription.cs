/*
 * Describes a function usable in expressions as a named value with a domain, adding its
 * presentation form, its parameter list, an IsParams flag and usage tags.
 */
namespace QUARATOR.Business.TypeManager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;

    public interface IFunctionDescription : IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IVariableDescription, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, INamedValueDescription, INamedValueDescriptionBase, IName, IHavePossibleValues
    {
        FunctionPresentationType FunctionType { get; }
        bool IsParams { get; }
        IList<INamedValueDescription> Parameters { get; }
        /// <summary>
        /// FunctionTags is a flags enum, so one function can be marked for several uses at once.
        /// </summary>
        FunctionTags Tags { get; }
    }
}
