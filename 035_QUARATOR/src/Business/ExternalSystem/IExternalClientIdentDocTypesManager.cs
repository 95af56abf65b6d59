/*
 * Declares the lookup of external identity document types. A manager holds a collection of
 * references, each reference holds a collection of document types, and each type lists its
 * corresponding client identity document types. A reference can be found by a system name or by a
 * stop list. The enum numbers the external lists from 0 to 4, each with display text given through
 * DisplayString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using QUARATOR.BLToolKit.Data.Linq;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Collection;
using QUARATOR.FinancialMonitoring;
using QUARATOR.Parameters.Core.XmlSerializable;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Business.ExternalSystem
{
    public enum ExternalClientIdentDocTypeSystem
    {
        [DisplayString("Справочник экстремистов от КФМ")]
        EXTDOC_STOPLIST_SYSN_PERMANENT_KFM = 0,
        [DisplayString("Список ИПДЛ")]
        EXTDOC_STOPLIST_SYSN_IPDL_LIST = 1,
        [DisplayString("Список недействительных паспортов ФМС")]
        EXTDOC_STOPLIST_SYSN_FNS_INVALID_DOCUMENT_LIST = 2,
        [DisplayString("Справочник Банкротов ФЛ")]
        EXTDOC_STOPLIST_SYSN_BANKRUPT_LIST = 3,
        [DisplayString("Положение 321-П")]
        EXTDOC_321P = 4,
    }

    public interface IExternalClientIdentDocType : IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged,
        IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze
    {
        /// <summary>
        /// ID and Name are read-write, unlike the members of a reference, which are read-only.
        /// </summary>
        int ID { get; set; }

        string Name { get; set; }

        ICorrespondingIdentDocTypes CorrespondingClientIdentDocTypes { get; }
    }

    public interface IExternalClientIdentDocTypeCollection : IBaseObjectCollection<IExternalClientIdentDocType>,
        INotifyCollectionChanged, IRCollection<IExternalClientIdentDocType>, IRCollection,
        IList<IExternalClientIdentDocType>, ICollection<IExternalClientIdentDocType>,
        IEnumerable<IExternalClientIdentDocType>, IEnumerable
    {
        IExternalIdentDocTypeReference ExternalIdentDocTypeReference { get; }

        /// <summary>
        /// Takes no arguments, so the new type's values come from the implementation or are set on
        /// it after it is added.
        /// </summary>
        void AddNewIdentDocType();
    }

    public interface IExternalClientIdentDocTypesManager
    {
        IExternalIdentDocTypeReferenceCollection ExternalIdentDocTypeReferenceList { get; }
    }

    public interface IProviderAnaliticalIndication : IObject, IObjectReference, IBDObjectReference,
        IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged,
        IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        string Description { get; }

        string Reference { get; }

        string SystemName { get; }
    }

    public interface IExternalIdentDocTypeReference : IProviderAnaliticalIndication
    {
        IExternalClientIdentDocTypeCollection ExternalClientIdentDocTypeCollection { get; }
    }

    public interface IExternalIdentDocTypeReferenceCollection
    {
        /// <summary>
        /// One overload takes a system name string, which can be compared with a reference's
        /// SystemName, and the other takes a stop list object. What each one returns when nothing
        /// matches is left to the implementer.
        /// </summary>
        IExternalIdentDocTypeReference Find(string p_sSystemName);

        IExternalIdentDocTypeReference Find(IStoplist p_StopList);
    }
}
