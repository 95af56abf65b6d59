/*
 * Declares holdings as a stateful business object with read-write registration and sale dates, a
 * description, a category key, a type code and an XML info string. It also has the nullable ids
 * OperId, SourceID, SourceTypeID and CLID, with CLTP as a nullable long.
 */
using System;
using System.ComponentModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Under [Flags], UserDefined at -1 has every bit set, so a HasFlag test on it is true for
    /// every other member.
    /// </summary>
    [Flags]
    public enum HavingsState
    {
        UserDefined = -1,
        AvailableForPledge = 1,
        Sold = 2,
        Составление = -26007,
    }

    public interface IHavings : IBusinessObject<HavingsState>, IBusinessObject, IObject, IObjectReference,
        IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable,
        INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze,
        IName, IStateableObject<HavingsState>
    {
        DateTime? DateReg { get; set; }

        DateTime? DateSale { get; set; }

        string Description { get; set; }

        decimal? OperId { get; set; }

        string CategoryKey { get; set; }

        decimal? CodeType { get; set; }

        string XMLInfo { get; set; }

        decimal? SourceID { get; set; }

        decimal? SourceTypeID { get; set; }

        decimal? CLID { get; set; }

        long? CLTP { get; set; }
    }
}
