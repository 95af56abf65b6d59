/*
 * Declares a debt restructuring arrangement with read-write properties for its number and its
 * registration, effective, expiry and cancellation dates. It also holds decimal ids of the credit
 * agreement, the users, the typical variant and the cancellation reason. Two enums with the same
 * members and ids give the states of the arrangement and of its typical parameter variants.
 */
using System;
using System.ComponentModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Business.Document
{
    public enum DebtRestructArrangeParamsTypalVariantState
    {
        UserDefined = -1,
        Created = 0,
        InUse = 1,
        Closed = 2,
    }

    public enum DebtRestructArrangeState
    {
        UserDefined = -1,
        Created = 0,
        InUse = 1,
        Closed = 2,
    }

    public interface IDebtRestructArrangement : IBusinessObject<DebtRestructArrangeState>, IBusinessObject, IObject,
        IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable,
        INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze,
        IName, IStateableObject<DebtRestructArrangeState>
    {
        string Number { get; set; }

        DateTime? RegDate { get; set; }

        DateTime? EffDate { get; set; }

        DateTime? ExpDate { get; set; }

        DateTime? CancelDate { get; set; }

        /// <summary>
        /// Unlike the other ids here, CreditAgreementId is a non-nullable decimal, so it always
        /// holds a value.
        /// </summary>
        decimal CreditAgreementId { get; set; }

        decimal? RegUserId { get; set; }

        decimal? ActUserId { get; set; }

        decimal? CanUserId { get; set; }

        decimal? ParamsTypicalVariantId { get; set; }

        decimal? CancelationReasonCode { get; set; }

        string CBRFTypeCodesString { get; set; }
    }
}
