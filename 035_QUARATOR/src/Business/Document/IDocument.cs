/*
 * Declares a general document that, unlike the other document contracts here, takes no state enum
 * type parameter. It gives read-only access to the owner, the lists of agreements and third
 * parties, a condition string, a client, and optional start and finish dates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Business.Document
{
    public enum DocumentState
    {
        UserDefined = -1,
        Created = 0,
    }

    public interface IDocument : IBusinessObject, IObject, IObjectReference, IBDObjectReference,
        IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged,
        IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        IObject Owner { get; }

        IList<IBaseAgree> AgreementList { get; }

        IList<INatural> ThirdPartyList { get; }

        string DocCondition { get; }

        INatural Client { get; }

        DateTime? StartDate { get; }

        DateTime? FinishDate { get; }
    }
}
