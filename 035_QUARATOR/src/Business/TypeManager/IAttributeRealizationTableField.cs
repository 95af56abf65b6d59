/*
 * Describes an attribute realization backed by a database column, giving its Oracle data type and
 * the type realization it is linked to.
 */
namespace QUARATOR.Business.TypeManager
{
    using System;
    using System.ComponentModel;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;

    public interface IAttributeRealizationTableField : IAttributeRealization, IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        OracleDataType OracleDataType { get; }

        ITypeRealization TypeRealization { get; }
    }
}
