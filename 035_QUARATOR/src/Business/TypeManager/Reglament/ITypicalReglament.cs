/*
 * Declares the contract for a typical reglament, which combines object, reference, descriptor,
 * comparison, cloning, change-notification, validation, XML serialization, naming and rights
 * interfaces and adds a single method of its own.
 */
using System;
using System.ComponentModel;

using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Core.Security;

namespace QUARATOR.Business.TypeManager.Reglament
{
    public interface ITypicalReglament :
        IObject,
        IObjectReference,
        IBDObjectReference,
        IDynamicTypeDescriptor,
        IBaseObject,
        IComparableObject,
        ICloneable,
        INotifyPropertyChanged,
        IValidateableObject,
        ICustomTypeDescriptor,
        IDataErrorInfo,
        IXmlSerialaze,
        IName,
        IRightSubject
    {
        void CreateOrMoveNextGroup();
    }
}
