/*
 * Describes a context menu attached to an owning object, holding its items and a main menu, with
 * methods to save, delete and produce XML.
 */
namespace QUARATOR.Business.TypeManager
{
    using System;
    using System.ComponentModel;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;
    using QUARATOR.Common;

    public interface IRObjectContextMenu : IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        IObject OwnerObject { get; set; }

        IObjectContextMenuItems ListObjectContextMenuItems { get; set; }

        ITypicalMenu MainMenu { get; set; }

        void DeleteByObject(IRSaveProvider provider);

        string GetXML();

        /// <summary>
        /// Saving needs the object's type as well as the provider, while deletion takes only the
        /// provider.
        /// </summary>
        void SaveByObject(IRSaveProvider provider, IType typeObject);
    }
}
