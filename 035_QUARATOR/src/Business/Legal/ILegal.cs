/*
 * Describes a legal-entity client on top of IClient: registration numbers and names, tax and bill
 * details, classifier items, flags, country, two statutory fund sums, creator and department, and
 * contact and address collections. No property here has a setter. Contacts and Addresses are
 * ICollection, though, so their contents can still be changed through Add and Remove.
 */
namespace QUARATOR.Business.Legal
{
	using System;
    using System.Collections.Generic;

    using QUARATOR.Collection;
    using QUARATOR.Business.Address;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Core;

    public interface ILegal : QUARATOR.Business.Client.IClient, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {

        IBank Bank { get; }

        /// <summary>
        /// Tax and registration codes are strings, so leading zeros are kept.
        /// </summary>
        String INN { get; }

        String CodeOfRegistration { get; }

        String ShortName { get; }

        String InternationalName { get; }

        String RussianGovernmentRegistrationNumber { get; }

        String JuridicalPersonName { get; }

        /// <summary>
        /// Nullable decimals, so an absent number is null rather than zero.
        /// </summary>
        Decimal? TaxInspectorateNumber { get; }
        
        String BillSeries { get; }

        Decimal? BillNumber { get; }

        DateTime? BillDate { get; }

        /// <summary>
        /// These four are IStandardCollectionItem values, each picked from a standard collection
        /// rather than entered as free text.
        /// </summary>
        IStandardCollectionItem AccessTag { get; }

        IStandardCollectionItem ClassifierOfOrganizationalForm { get; }

        IStandardCollectionItem ClassifierPatternOfOwnership { get; }

        IStandardCollectionItem FinancialEconomicActivity { get; }

        bool Shareholder { get; }

        bool Insider { get; }

        bool Resident { get; }

        ICountry Country { get; }

        /// <summary>
        /// Two separate ISum values, each with its own amount and currency, so the declared and the
        /// actual fund can differ in both.
        /// </summary>
        QUARATOR.Business.Money.ISum DeclaredStatutoryFund { get; }

        QUARATOR.Business.Money.ISum StatutoryFund { get; }

        IUser Creator { get; }

        /// <summary>
        /// Nullable, so a record may have no creation date.
        /// </summary>
        DateTime? CreateDate { get; }

        IDepartment Department { get; }

        INatural Client { get; }

        String ClassifierOfEnterpriseAndOrganization { get; }

        ICollection<IContactInfo> Contacts { get; }

        ICollection<IAddress> Addresses { get; }
    }
}
