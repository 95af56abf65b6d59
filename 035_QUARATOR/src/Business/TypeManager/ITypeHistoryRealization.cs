/*
 * Describes a type realization that names a save procedure and a restore procedure, both as plain
 * strings.
 */
namespace QUARATOR.Business.TypeManager
{
    using System;
    using System.ComponentModel;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;

    public interface ITypeHistoryRealization : ITypeRealization, IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        string RestoreProcedureName { get; }
        string SaveProcedureName { get; }
    }
}
