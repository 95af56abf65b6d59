/*
 * Gives one place to reach shared managers and lookups. Some members create their object on first
 * read and keep it in a field, some ask ServiceLocator each time, and some forward to static
 * collections. DBSysdate and the REPORTS limits are read fresh from the database or the
 * configuration file on every call.
 */
using System;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.TypeManager.Reglament.Service;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.TypeManager.Common;
using QUARATOR.Unity.Core;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Системные настройки: менеджеры и справочники, общие для всей программы. Разделяемые менеджеры
    /// берутся у ServiceLocator, остальные создаются при первом обращении и хранятся здесь
    /// </summary>
    public class RSystemPreferences : ISystemPreferences
    {
        /// <summary>
        /// Fields stay null until their property is first read. Nothing here resets them, so an
        /// instance keeps the first object it creates.
        /// </summary>
        private ITypicalRestrictionCollection m_TypicalRestrictionCollection;
        private IAddressHelper m_AddressManager;
        private IDepartmentManager m_DepartmentManager;
        private IExternalSystemManager m_ExternalSystemManager;
        private IMetadataManager m_MetadataManager;
        private ITypicalObjectsManager m_TypicalOperationManager;
        private ITypicalErrorManager m_TypicalErrorManager;
        private ISystemPasswordManager m_SystemPasswordManager;
        private IAgreeDocumentManager m_AgreeDocumentManager;
        private IPaymentManager m_PaymentManager;

        /// <summary>
        /// Все типовые ограничения, прочитанные процедурой коллекции
        /// </summary>
        public ITypicalRestrictionCollection TypicalRestrictionCollection
        {
            get
            {
                if (m_TypicalRestrictionCollection == null)
                {
                    // The field is set only after Load returns, so if Load throws the field stays
                    // null and the next read tries again.
                    RTypicalRestrictCollection collection = new RTypicalRestrictCollection();
                    collection.Load();
                    m_TypicalRestrictionCollection = collection;
                }
                return m_TypicalRestrictionCollection;
            }
        }

        public IAddressHelper AddressManager
        {
            // The ?? pattern creates the helper on the first read and returns the stored one
            // afterwards.
            get { return m_AddressManager ?? (m_AddressManager = new RAddressHelper()); }
        }

        public IBank GetBankByBIK(string bik)
        {
            // Forwarded unchanged to RBank.GetBankByBIK; nothing is cached here.
            return RBank.GetBankByBIK(bik);
        }

        public ICardManager CardManager
        {
            // Resolved from ServiceLocator on every read and not stored, so whatever registration
            // the locator holds at that moment is used.
            get { return ServiceLocator.Instance.Resolve<ICardManager>(); }
        }

        /// <summary>
        /// Дата и время сервера базы данных
        /// </summary>
        public DateTime DBSysdate
        {
            get
            {
                // Each read takes a provider from the pool, runs GetSysDateTimeService and
                // disposes the provider, so every access is a separate database request. Read it
                // once into a local variable when the same time is needed twice.
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    GetSysDateTimeService service = new GetSysDateTimeService();
                    service.Execute(provider);
                    return service.ServerDate;
                }
            }
        }

        public IDepartmentManager DepartmentManager
        {
            get { return m_DepartmentManager ?? (m_DepartmentManager = new RDepartmentManager()); }
        }

        public IExternalSystemManager ExternalSystemManager
        {
            get { return m_ExternalSystemManager ?? (m_ExternalSystemManager = new RExternalSystemManager()); }
        }

        public ICurrencyCollection CurrencyCollection
        {
            // Both currency properties forward to static members of RCurrencyCollection and keep
            // nothing here.
            get { return RCurrencyCollection.CurrencyCollection; }
        }

        public ICurrencyCollection CurrencyServicingCollection
        {
            get { return RCurrencyCollection.CurrencyServicingCollection; }
        }

        public IMetadataManager MetadataManager
        {
            // This and the other lazily created managers are built once per preferences instance,
            // not once for the whole program.
            get { return m_MetadataManager ?? (m_MetadataManager = new MetadataManager()); }
        }

        public ITypicalObjectsManager TypicalOperationManager
        {
            get { return m_TypicalOperationManager ?? (m_TypicalOperationManager = new TypicalObjectsManager()); }
        }

        public ITypicalErrorManager TypicalErrorManager
        {
            get { return m_TypicalErrorManager ?? (m_TypicalErrorManager = new RTypicalErrorManager()); }
        }

        public ISystemPasswordManager SystemPasswordManager
        {
            get { return m_SystemPasswordManager ?? (m_SystemPasswordManager = new RSystemPasswordManager()); }
        }

        public ITypicalLinkCollection TypicalLinkCollection
        {
            get { return RTypicalLinkCollectionPull.TypicalLinkCollection; }
        }

        public ITypicalOperationDocumentManager TypicalOperationDocumentManager
        {
            // Like CardManager, resolved anew on each read.
            get { return ServiceLocator.Instance.Resolve<ITypicalOperationDocumentManager>(); }
        }

        public IAgreeDocumentManager AgreeDocumentManager
        {
            get { return m_AgreeDocumentManager ?? (m_AgreeDocumentManager = new RAgreeDocumentManager()); }
        }

        public IReportHelper ReportManager
        {
            // Resolved from ServiceLocator on each read, as CardManager is.
            get { return ServiceLocator.Instance.Resolve<IReportHelper>(); }
        }

        public IPaymentManager PaymentManager
        {
            get { return m_PaymentManager ?? (m_PaymentManager = new RPaymentManager()); }
        }

        /// <summary>
        /// Наибольшее число открытых таблиц (GridActivityLimit секции REPORTS конфигурационного файла)
        /// </summary>
        public int? GetGridActivityLimit()
        {
            // The long result is narrowed with an explicit cast. A configured value of 20 returns
            // 20, and an unset or unparsable value returns null.
            return (int?)GetReportsLimit("GridActivityLimit");
        }

        /// <summary>
        /// Наибольшее число строк таблицы (GridActivityRowsLimit секции REPORTS конфигурационного файла)
        /// </summary>
        public long? GetGridActivityRowsLimit()
        {
            return GetReportsLimit("GridActivityRowsLimit");
        }

        /// <summary>
        /// Целое значение параметра секции REPORTS; null, если параметр не задан
        /// </summary>
        private static long? GetReportsLimit(string propName)
        {
            long limit;
            // The value is parsed with long.TryParse, so text such as "abc" or a number beyond the
            // long range gives null instead of throwing; "500" gives 500.
            string value = RConfigurationManager.GetConfigFileProperty("REPORTS", propName);
            return long.TryParse(value, out limit) ? limit : (long?)null;
        }
    }
}
