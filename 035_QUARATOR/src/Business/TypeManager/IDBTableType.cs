/*
 * Describes a database table as both a metadata type and a domain, exposing its DDL text and its
 * column collection.
 */
namespace QUARATOR.Business.TypeManager
{
    using System;
    using System.ComponentModel;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;

    public interface IDBTableType : IMetadataType, IDomain, IHavePossibleValues, IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        string DDL { get; }

        /// <summary>
        /// Each column exposes its table through IDBTableColumn.Table.
        /// </summary>
        IDBTableColumnCollection Columns { get; }
    }
}
