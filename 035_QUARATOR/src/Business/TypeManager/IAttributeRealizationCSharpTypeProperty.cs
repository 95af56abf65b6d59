/*
 * Describes an attribute realization backed by a property of a C# type, exposing the reflected
 * property and the C# type realization it is linked to.
 */
namespace QUARATOR.Business.TypeManager
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;

    public interface IAttributeRealizationCSharpTypeProperty : IAttributeRealization, IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        PropertyInfo PropertyInfo { get; }

        /// <summary>
        /// Narrower than the ITypeRealization exposed by table-field realizations.
        /// </summary>
        ITypeCSharpRealization TypeRealization { get; }
    }
}
