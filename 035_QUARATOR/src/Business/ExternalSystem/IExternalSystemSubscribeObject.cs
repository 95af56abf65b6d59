/*
 * Declares subscriptions that link a member object to an external system, a collection of them for
 * one subscribed object, and a plain subscriber contract. A subscription holds the system, the
 * member with its id and type, a default agreement, the first login data and an auth error count.
 * The collection finds a subscription by member id, by object and system, or by system alone, and
 * creates new ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.Business.Agree;

using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Collection;

namespace QUARATOR.Business.ExternalSystem
{
    public interface IExternalSystemSubscribeObject : IBusinessObject, IObject, IObjectReference, IBDObjectReference,
        IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged,
        IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        IExternalSystem ExternalSystem { get; set; }

        IObject Member { get; set; }

        decimal MemberID { get; }

        IStandardCollectionItem MemberType { get; }

        string Description { get; }

        DateTime? RegisterDate { get; }

        IBaseAgree DefaultAgree { get; set; }

        /// <summary>
        /// Both arguments are passed by ref, so the method can read the caller's values and write
        /// generated ones back. The same data is also exposed through the FirstLogin and
        /// FirstCodePhrase properties.
        /// </summary>
        void GenerateFirstLoginAndPhrase(ref string p_sFirstLogin, ref string p_sFirstCodePhrase);

        string FirstLogin { get; set; }

        string FirstCodePhrase { get; set; }

        /// <summary>
        /// The count is nullable, so a subscription can hold no count at all, which is distinct
        /// from a count of 0.
        /// </summary>
        decimal? AuthErrorCount { get; set; }

        void SetExternalID(string externalID);
    }

    public interface IExternalSystemSubscribeObjectCollection : IRCollection<IExternalSystemSubscribeObject>,
        IRCollection, IList<IExternalSystemSubscribeObject>, ICollection<IExternalSystemSubscribeObject>,
        IEnumerable<IExternalSystemSubscribeObject>, IEnumerable, IXmlSerialaze
    {
        IObject SubscribedObject { get; set; }

        IExternalSystemSubscribeObject FindByMemberId(decimal id);

        IExternalSystemSubscribeObject FindByParams(IObject p_objSubscribedObject, IExternalSystem p_objExternalSystem);

        IExternalSystemSubscribeObject FindBy(IExternalSystem externalSystem);

        IExternalSystemSubscribeObject Create(IExternalSystem externalSystem, IObject subscribedObject);
    }

    public interface ISubscribeObject : IObject, IObjectReference, IBDObjectReference,
        IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged,
        IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        string Annotation { get; }

        string ExternalSystemDefaultCode { get; }
    }
}
