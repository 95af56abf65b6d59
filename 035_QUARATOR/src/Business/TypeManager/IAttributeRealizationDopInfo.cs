/*
 * Describes an attribute realization that carries an integer category identifier on top of the
 * shared realization contract.
 */
namespace QUARATOR.Business.TypeManager
{
    using System;
    using System.ComponentModel;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;

    public interface IAttributeRealizationDopInfo : IAttributeRealization, IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        int CategoryID { get; }
    }
}
