/*
 * Declares a pledge as an object link whose state is typed by RTypicalLinkMemberState, adding only
 * a read-write int Priority to the members it inherits.
 */
using System;
using System.ComponentModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Business.Document
{
    public interface IPledge : IObjectLink, IBusinessObject<RTypicalLinkMemberState>, IBusinessObject, IObject,
        IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable,
        INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze,
        IName, IStateableObject<RTypicalLinkMemberState>
    {
        int Priority { get; set; }
    }
}
