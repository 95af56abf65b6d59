/*
 * Declares a received post file as a business object whose only member of its own is a read-only
 * link to a bank operation.
 */
using QUARATOR.Business.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.FundTransaction;
using QUARATOR.Business.BankOperation;
using System;
using System.ComponentModel;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Business.ExternalSystem
{
    public interface IPostReceiveFile : IBusinessObject, IObject, IObjectReference, IBDObjectReference,
        IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged,
        IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        IBankOperation BankOperation { get; }
    }
}
