/*
 * A kind of external payment: a sort order, agreement and template identifiers, an owner, an
 * external code, a settable destination template, a classifier item, and a collection of typical
 * payment templates with a settable last template.
 */
namespace QUARATOR.Business.PaymentTemplate
{
	using System;

	using QUARATOR.Core;
	using QUARATOR.Business.Core;
	using QUARATOR.Collection;

	/// <summary>
    /// Вид внешнего платежа
    /// </summary>
    public interface IKindOfLegalPayment : QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
        decimal? SortOrder { get; }

        /// <summary>
        /// Nullable decimals, so a kind can have no agreement or template id.
        /// </summary>
        decimal? ExternalAgreeID { get; }

        decimal? TemplateID { get; }

        QUARATOR.Business.Core.IObject Owner { get; }

        string ExternalCode { get; }

        string DestinationTemplate { get; set; }

        QUARATOR.Collection.IStandardCollectionItem TypicalKindOfPayment { get; }

        ITypicalLegalPaymentTemplateCollection Templates { get; }

        /// <summary>
        /// Settable alongside the read-only Templates collection; the interface does not require
        /// the value to be one of its items.
        /// </summary>
        ITypicalLegalPaymentTemplate LastTemplate { get; set; }

        string PTYP { get; }
    }
}
