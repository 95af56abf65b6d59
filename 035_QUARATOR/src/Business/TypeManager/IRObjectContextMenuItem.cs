/*
 * Describes one entry of an object context menu as a business object that pairs a displayable menu
 * item with a transition.
 */
namespace QUARATOR.Business.TypeManager
{
    using System;
    using System.ComponentModel;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;

    public interface IRObjectContextMenuItem : IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        IMenuItem MenuItem { get; set; }

        ITransition Transition { get; set; }
    }
}
