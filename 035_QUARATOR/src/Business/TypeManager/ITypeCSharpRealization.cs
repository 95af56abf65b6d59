/*
 * Describes a type realization implemented by a .NET class, identified by assembly and class names
 * and exposing the matching System.Type.
 */
namespace QUARATOR.Business.TypeManager
{
    using System;
    using System.ComponentModel;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;

    public interface ITypeCSharpRealization : ITypeRealization, IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        string Assembly { get; }

        string ClassName { get; }

        Type Type { get; }
    }
}
