/*
 * The common payment-template contract: currency, owner and department, classifier items for
 * direction, recipient type, payment kind and destination type, and the recipient's account, name,
 * country, address and tax identifiers. Every member is settable except Description, which callers
 * can read but not assign. IExternalPaymentTemplate builds on this contract and adds a name and a
 * recipient bank.
 */
namespace QUARATOR.Business.PaymentTemplate
{
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Address;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Money;

    public interface IBasePaymentTemplate : QUARATOR.Business.Core.IBusinessObject, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
        ICurrency Currency { get; set; }

        /// <summary>
        /// Typed as the general IObject, so any business object can own a template.
        /// </summary>
        QUARATOR.Business.Core.IObject Owner { get; set; }

        /// <summary>
        /// Direction, RecipientType, KindOfPaymentItem and DestinationTypeItem are all
        /// IStandardCollectionItem, so each is an item from a standard collection rather than free
        /// text.
        /// </summary>
        QUARATOR.Collection.IStandardCollectionItem Direction{ get; set; }

        QUARATOR.Collection.IStandardCollectionItem RecipientType { get; set; }

        QUARATOR.Collection.IStandardCollectionItem KindOfPaymentItem { get; set; }

        IDepartment Department { get; set; }

        /// <summary>
        /// The recipient account is a plain string, while the recipient bank on the external
        /// template is a full IBank.
        /// </summary>
        string RecipientAccount { get; set; }

        string RecipientName { get; set; }

        ICountry RecipientCountry { get; set; }

        string RecipientAddress { get; set; }

        /// <summary>
        /// KPP and INN are strings, so codes with leading zeros keep them.
        /// </summary>
        string RecipientKPP { get; set; }

        string RecipientINN { get; set; }

        string Description { get; }

        QUARATOR.Collection.IStandardCollectionItem DestinationTypeItem { get; set; }

        string DESP { get; set; }
    }
}
