/*
 * Serves as one access point to system-wide services and settings: managers for cards,
 * departments, metadata, payments and other areas, currency collections, typical restrictions and
 * links, the database date, bank lookup by BIK and grid activity limits.
 */
namespace QUARATOR.Business.TypeManager
{
    using System;
    using QUARATOR.Business.PaymentTemplate;
    using QUARATOR.Business.Address;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Card;
    using QUARATOR.Business.Document;
    using QUARATOR.Business.ExternalSystem;
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.TypeManager.Report;
    using QUARATOR.Core;
    using QUARATOR.Core.Metadata;
    using QUARATOR.TypeManager.Common;

    public interface ISystemPreferences
    {
        ITypicalRestrictionCollection TypicalRestrictionCollection { get; }
        IAddressHelper AddressManager { get; }
        IBank GetBankByBIK(string bik);

        ICardManager CardManager { get; }

        DateTime DBSysdate { get; }

        IDepartmentManager DepartmentManager { get; }
        IExternalSystemManager ExternalSystemManager { get; }

        ICurrencyCollection CurrencyCollection { get; }

        /// <summary>
        /// Kept apart from CurrencyCollection, with the same collection type; which currencies each
        /// holds is decided by the implementation.
        /// </summary>
        ICurrencyCollection CurrencyServicingCollection { get; }

        IMetadataManager MetadataManager { get; }

        ITypicalObjectsManager TypicalOperationManager { get; }

        ITypicalErrorManager TypicalErrorManager { get; }

        ISystemPasswordManager SystemPasswordManager { get; }

        /// <summary>
        /// Менеджер новых типизированных связей
        /// </summary>
        ITypicalLinkCollection TypicalLinkCollection { get; }

        ITypicalOperationDocumentManager TypicalOperationDocumentManager { get; }

        IAgreeDocumentManager AgreeDocumentManager { get; }

        IReportHelper ReportManager { get; }
        IPaymentManager PaymentManager { get; }
        /// <summary>
        /// Both grid limits are nullable, so callers must handle a null result before using either
        /// one as a number.
        /// </summary>
        int? GetGridActivityLimit();
        long? GetGridActivityRowsLimit();
    }
}
