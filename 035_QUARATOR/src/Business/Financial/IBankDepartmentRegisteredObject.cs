/*
 * Exposes the department in which a business object is registered. The single member is read-only,
 * so callers can read the department but never set it through this interface.
 */
namespace QUARATOR.Business.Financial
{
    using System;

    using BankTopology;

    public interface IBankDepartmentRegisteredObject : QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
        /// <summary>
        /// Typed as the bank topology IDepartment.
        /// </summary>
        IDepartment RegistrationDepartment { get; }
    }
}
