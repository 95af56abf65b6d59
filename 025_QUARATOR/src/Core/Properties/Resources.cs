/*
 * Holds two static members of the QUARATOR.Core.Properties resources: a ResourceManager that is
 * created on first use and cached for later reads, and Interfaces, which returns fixed XML text
 * listing shared components. Each component entry pairs an interface name with the name of an
 * implementing type and marks whether it is single-instance. The two members share no state.
 * Interfaces is built only from string literals and never reads through ResourceManager, so
 * editing the resource files leaves its text unchanged, and editing the literal leaves the
 * resource files untouched.
 */
using System.Resources;

namespace QUARATOR.Core.Properties
{
	/// <summary>
	/// Ресурсы сборки. Interfaces - таблица разделяемых компонентов: интерфейс, класс, который его
	/// реализует, и признак единственного экземпляра; по ней ServiceLocator создаёт реализации
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// Backing store for the ResourceManager property. It stays null until that property is
		/// first read, and afterwards holds the one instance that every later read returns. Because
		/// it is static, one instance serves every caller in the application domain.
		/// </summary>
		private static ResourceManager g_ResourceManager;

		/// <summary>
		/// Gives access to localized strings and objects embedded in this assembly under the
		/// Resources type's name. After the first read, every caller gets the same cached instance.
		/// That means whatever a ResourceManager keeps between lookups, such as resource sets it
		/// has already loaded for a culture, is also kept across all callers.
		/// </summary>
		internal static ResourceManager ResourceManager
		{
			// The manager is built on first request rather than when the class is initialized, so
			// callers that only read Interfaces never cause one to be created.
			get
			{
				// The first read finds null and creates the manager. Every later read skips to the
				// return, so the constructor call below normally runs once.
				if (g_ResourceManager == null)
				{
					// Passing typeof(Resources) makes the ResourceManager take the type's full
					// name, QUARATOR.Core.Properties.Resources, as the base name of the resources
					// it looks up. It searches the assembly that declares this class. Renaming the
					// class or moving it to another namespace therefore changes that base name,
					// and lookups will no longer match resources embedded under the old one.
					g_ResourceManager = new ResourceManager(typeof(Resources));
				}

				// Returns the cached field; once an instance exists, no new one is made.
				return g_ResourceManager;
			}
		}

		/// <summary>
		/// Shared-component table as one XML string. A SharedComponentsConfiguration root holds a
		/// single SharedComponents element whose interfacesAssemblyName is QUARATOR.Core. That
		/// element holds one assembly element with assemblyFile QUARATOR.Core.dll, and every entry
		/// inside it is a component element with three attributes: interfaceName, realizationType
		/// and isSingleton. Both names are full, namespace-qualified type names written as plain
		/// text, so a misspelled or removed type still builds without error.
		/// </summary>
		internal static string Interfaces
		{
			// The getter has no cache and no branches: every read returns the same text, which
			// cannot vary with culture or with the resource files. One realizationType may serve
			// several interfaces: RClient is listed for both IClient and INatural, and RAccount
			// for both IAccount and IBaseAccount. Although all entries sit under the single
			// QUARATOR.Core.dll assembly element, their realization types span many namespaces,
			// for example QUARATOR.View.Core.Services.MessageBoxService and
			// QUARATOR.Card.Model.Implementation.RCardManger.
			get
			{
				// When editing, write attribute quotes as \" inside the C# strings and end each
				// component element with /> because it has no closing tag. Keep the final
				// assembly, SharedComponents and SharedComponentsConfiguration closing tags in
				// that order, or the text stops being well-formed XML. Example:
				// QUARATOR.Core.Event.IEventManager maps to QUARATOR.Core.Event.RBaseEventManager
				// with isSingleton true, while QUARATOR.Business.Money.ISum maps to
				// QUARATOR.Business.Money.RSum with false. Managers, helpers and most services are
				// marked true; every activity and the business objects such as RClient, RAccount
				// and RCard types are marked false.
				return
					"<SharedComponentsConfiguration>" +
					"<SharedComponents interfacesAssemblyName=\"QUARATOR.Core\">" +
					"<assembly assemblyFile=\"QUARATOR.Core.dll\">" +
						"<component interfaceName=\"QUARATOR.Core.Event.IEventManager\" realizationType=\"QUARATOR.Core.Event.RBaseEventManager\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Protocol.Core.IProtocol\" realizationType=\"QUARATOR.Protocol.Core.RBaseProtocol\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Core.OperationEngine.IOperationEngineHelper\" realizationType=\"QUARATOR.Core.OperationEngine.ROperationEngineHelper\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.View.Core.IMessageBoxService\" realizationType=\"QUARATOR.View.Core.Services.MessageBoxService\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Core.IShowErrorProvider\" realizationType=\"QUARATOR.View.Core.RShowErrorProvider\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.View.Core.IImages\" realizationType=\"QUARATOR.Controls.RImages\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.View.Core.IResourceDictionary\" realizationType=\"QUARATOR.PresentationCore.ResourceDictionaryServ\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.BankTopology.IRoleBinder\" realizationType=\"QUARATOR.Business.BankTopology.RRoleBinder\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.ABS.Interfaces.IAccountingPlanAccountHelper\" realizationType=\"QUARATOR.AccountPlan.Models.RAccountingPlanAccountHelper\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Serialization.IObjectSerializer\" realizationType=\"QUARATOR.Serialization.ObjectSerializer\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Serialization.IXmlSaveMediator\" realizationType=\"QUARATOR.Serialization.RXmlSaveMediator\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Core.IGuidService\" realizationType=\"QUARATOR.TypeManager.GuidService\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Core.IMetaDataObjectService\" realizationType=\"QUARATOR.TypeManager.RCutObjectService\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Core.IPredicateChecker\" realizationType=\"QUARATOR.Business.TypeManager.RTransionChecker\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Core.ITreeProvider\" realizationType=\"QUARATOR.TypeManager.ConditionTree.RTreeProvider\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.IObjectContextMenues\" realizationType=\"QUARATOR.Business.TypeManager.RObjectContextMenues\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.IRObjectContextMenu\" realizationType=\"QUARATOR.Business.TypeManager.RObjectContextMenu\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.Report.IReportHelper\" realizationType=\"QUARATOR.Business.TypeManager.Report.RReportHelper\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.Report.IXAMLParsingService\" realizationType=\"QUARATOR.Business.TypeManager.Report.RXAMLParsingService\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.Report.IUserSettingAdapter\" realizationType=\"QUARATOR.Controls.Xaml.RUserSettingAdapter\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.Report.IReportTransitionService\" realizationType=\"QUARATOR.CoreActivities.DataGrid.RReportTransitionService\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.ISystemPreferences\" realizationType=\"QUARATOR.Business.TypeManager.RSystemPreferences\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Activity.Event.IQueueActivity\" realizationType=\"QUARATOR.Activity.Event.QueueActivity\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Activity.Core.IWaitTransactionActivity\" realizationType=\"QUARATOR.Activity.Core.RWaitTransactionActivity\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Activity.OperationEngine.IOperationEngineActivity\" realizationType=\"QUARATOR.Activity.OperationEngine.ROperationEngineActivity\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.Report.IDataGridActivity\" realizationType=\"QUARATOR.CoreActivities.DataGrid.DataGridActivity\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Activity.ReportGeneration.IFilterActivity\" realizationType=\"QUARATOR.Activity.ReportGeneration.RFilterActivity\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Documents.DALDAVEL.Applications.Activities.ILegalTrustEditServiceActivity\" realizationType=\"QUARATOR.Documents.DALDAVEL.Applications.Activities.LegalTrustServiceActivity\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Client.DALDAVEL.Applications.Activities.INaturalClientSimpleViewActivity\" realizationType=\"QUARATOR.Client.DALDAVEL.Applications.Activities.ClientDetailsActivity\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Interfaces.IMetricViewActivity\" realizationType=\"QUARATOR.TypeManager.DALDAVEL.Applications.Activities.MetricViewActivity\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.DALDAVEL.IClientStoplistChangesActivity\" realizationType=\"QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.ClientStoplistChangesActivity\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.PaymentTemplate.IShowPaymentTemplateActivity\" realizationType=\"QUARATOR.Payment.DALDAVEL.Applications.Activities.RCommunalPaymentTemplateViewActivity\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Money.ICurrencyManager\" realizationType=\"QUARATOR.Business.Money.RCurrencyManager\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Financial.ITypicalOperationDocumentManager\" realizationType=\"QUARATOR.Business.Financial.RTypicalOperationDocumentManager\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Financial.IAccountManager\" realizationType=\"QUARATOR.Business.Financial.RAccountManager\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Client.IClientIdentDocTypeManager\" realizationType=\"QUARATOR.Business.Client.RClientIdentDocTypeManager\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.ExternalSystem.IExternalClientIdentDocTypesManager\" realizationType=\"QUARATOR.External_System.RExternalClientIdentDocTypesManager\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.ICardManager\" realizationType=\"QUARATOR.Card.Model.Implementation.RCardManger\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.ISmartcardReader\" realizationType=\"QUARATOR.Business.SmartCard.RSmartCardReader\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistManager\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistManager\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IClientStoplistInfoManager\" realizationType=\"QUARATOR.FinancialMonitoring.RClientStoplistInfoManager\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.Oes.ISuspectOperationController\" realizationType=\"QUARATOR.FinancialMonitoring.Oes.RSuspectOperationController\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.Oes.ISuspectOperationCodesManager\" realizationType=\"QUARATOR.FinancialMonitoring.Oes.RSuspectOperationCodesManager\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.Oes.IFreezeAssetsStoplistSubjectCodeHelper\" realizationType=\"QUARATOR.FinancialMonitoring.Oes.Services.RFreezeAssetsStoplistSubjectCodeHelper\" isSingleton=\"true\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Money.ISum\" realizationType=\"QUARATOR.Business.Money.RSum\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.BankOperation.IDraftOperationDocument\" realizationType=\"QUARATOR.BankOperation.RDraftOperationDocument\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.BankTopology.IDepartment\" realizationType=\"QUARATOR.Business.BankTopology.RDepartment\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.BankTopology.IUser\" realizationType=\"QUARATOR.Business.BankTopology.RUser\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.BankTopology.IBank\" realizationType=\"QUARATOR.Business.BankTopology.RBank\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.BankTopology.IUserRole\" realizationType=\"QUARATOR.Business.BankTopology.RUserRole\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.ICard\" realizationType=\"QUARATOR.Card.Model.Implementation.RCardBase\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.ICardGroup\" realizationType=\"QUARATOR.Card.Model.Implementation.RCardGroup\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.ICardGroupSeparateParameters\" realizationType=\"QUARATOR.Card.Model.Implementation.RCardGroupSeparateParameters\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Client.IClient\" realizationType=\"QUARATOR.Business.Client.RClient\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Agree.IBaseAgree\" realizationType=\"QUARATOR.Business.Agree.RBaseAgree\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Agree.IShema\" realizationType=\"QUARATOR.Agree.Agree.RShema\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Financial.IAccount\" realizationType=\"QUARATOR.Business.Financial.RAccount\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Financial.IAccountCollection\" realizationType=\"QUARATOR.Business.Financial.RAccountCollection\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Financial.IAccountType\" realizationType=\"QUARATOR.Business.Financial.RAccountType\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Core.IObjectLink\" realizationType=\"QUARATOR.Business.Core.RObjectLink\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.PaymentTemplate.IRetailPaymentTemplate\" realizationType=\"QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.PaymentTemplate.IPaymentTemplateCollection\" realizationType=\"QUARATOR.Business.PaymentTemplate.RPaymentTemplateCollection\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.PaymentTemplate.IExternalPaymentTemplate\" realizationType=\"QUARATOR.Business.PaymentTemplate.RExternalPaymentTemplate\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.PaymentTemplate.IExternalPaymentTemplateCollection\" realizationType=\"QUARATOR.Business.PaymentTemplate.RExternalPaymentTemplateCollection\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.ExternalSystem.IExternalSystem\" realizationType=\"QUARATOR.Business.ExternalSystem.RExternalSystem\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.ExternalSystem.IExternalSystemSubscribeObjectCollection\" realizationType=\"QUARATOR.Business.ExternalSystem.RExternalSystemSubscribeObjectList\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistEntry\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntry\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.BankTopology.IWorkstation\" realizationType=\"QUARATOR.Business.BankTopology.RWorkstation\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.BankTopology.IFirm\" realizationType=\"QUARATOR.Business.BankTopology.RFirm\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Money.ICurrency\" realizationType=\"QUARATOR.Business.Money.RCurrency\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Address.ICountry\" realizationType=\"QUARATOR.Business.Address.RCountry\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Address.IContactInfo\" realizationType=\"QUARATOR.Business.Address.RContactInfo\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Client.INatural\" realizationType=\"QUARATOR.Business.Client.RClient\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Client.IHistoricalRegisteredClient\" realizationType=\"QUARATOR.Business.Client.RHistoricalRegisteredClient\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Legal.ILegal\" realizationType=\"QUARATOR.Business.Legal.RLegal\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Legal.IHistoricalRegisteredLegal\" realizationType=\"QUARATOR.Business.Legal.RHistoricalRegisteredLegal\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Legal.ILegalUnit\" realizationType=\"QUARATOR.Legal.RLegalUnit\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Agree.IClientOrganizationAgree\" realizationType=\"QUARATOR.Business.Agree.LegalAgree.RServiceIndividualAgree\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Agree.IRatePercent\" realizationType=\"QUARATOR.Agree.Agree.RRatePercent\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Agree.ITariffSchema\" realizationType=\"QUARATOR.Agree.Agree.RTariffSchema\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.BankProduct.Product.IProductBase\" realizationType=\"QUARATOR.BankProduct.Product.RProductBase\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.BankOperation.IBankOperation\" realizationType=\"QUARATOR.BankOperation.RBankOperation\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.BankPromoAction.ITypicalBankPromoAction\" realizationType=\"QUARATOR.Business.BankPromoAction.RTypicalBankPromoAction\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.ITypicalOperation\" realizationType=\"QUARATOR.Business.TypeManager.RTypicalOperation\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.ITypicalPhaseParameter\" realizationType=\"QUARATOR.Business.TypeManager.RTypicalPhaseParameter\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.ITypicalRestriction\" realizationType=\"QUARATOR.Business.Core.RTypicalRestrict\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.ITypicalLink\" realizationType=\"QUARATOR.Business.TypeManager.RTypicalLink\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.ITypicalLinkMember\" realizationType=\"QUARATOR.Business.TypeManager.RTypicalLinkMember\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.TypeManager.ITypicalLinkRole\" realizationType=\"QUARATOR.Business.TypeManager.RTypicalLinkRole\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Core.IConditionTree\" realizationType=\"QUARATOR.TypeManager.ConditionTree.RConditionTree\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Schedule.IObjectSchedule\" realizationType=\"QUARATOR.Business.Schedule.RObjectSchedule\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Schedule.IScheduleRange\" realizationType=\"QUARATOR.Business.Schedule.RScheduleRange\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Document.ITrust\" realizationType=\"QUARATOR.Business.Document.RTrust\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Document.IRDebtRestructArrangeParamsTypalVariant\" realizationType=\"QUARATOR.Business.Document.RDebtRestructArrangeParamsTypalVariant\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Financial.ITypicalOperationDocument\" realizationType=\"QUARATOR.Business.Financial.RTypicalOperationDocument\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Financial.ITemplate\" realizationType=\"QUARATOR.Business.Financial.RTemplate\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Financial.IBaseAccount\" realizationType=\"QUARATOR.Business.Financial.RAccount\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Financial.IConsolidatedAccount\" realizationType=\"QUARATOR.Business.Financial.RConsolidatedAccount\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Financial.IConsolidatedAccountType\" realizationType=\"QUARATOR.Business.Financial.RConsolidatedAccountType\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Financial.ICashSymbol\" realizationType=\"QUARATOR.Business.Financial.RCashSymbol\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Interfaces.IMetric\" realizationType=\"QUARATOR.TypeManager.Common.RMetric\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Interfaces.ITypicalAnaliticalFeature\" realizationType=\"QUARATOR.Financial.TypicalAnaliticalFeatures.RTypicalAnaliticalFeature\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.ICardRange\" realizationType=\"QUARATOR.Card.Model.Implementation.RCardRange\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.ICardDising\" realizationType=\"QUARATOR.Card.Model.Implementation.RCardDising\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.ICardStatusCode\" realizationType=\"QUARATOR.Card.Model.Implementation.RCardStatusCode\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.ICardLimitActivity\" realizationType=\"QUARATOR.Card.Model.Implementation.RCardLimitActivity\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.ICardGroupLimitActivity\" realizationType=\"QUARATOR.Card.Model.Implementation.RCardGroupLimitActivity\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.ICardTransaction\" realizationType=\"QUARATOR.Business.Card.RCardTransaction\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.ICardTransactionRegister\" realizationType=\"QUARATOR.Card.Model.Transactions.RCardTransactionRegister\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.IAuthorizeMessage\" realizationType=\"QUARATOR.Card.Model.Transactions.RAuthorizeMessage\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.IFirmAndFilialGeneralInfo\" realizationType=\"QUARATOR.Card.Model.Transactions.RFirmAndFilialGeneralInfo\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.Card.IFirmUnAuthOperationsSpecialLimits\" realizationType=\"QUARATOR.Card.Model.Transactions.RFirmUnAuthOperationsSpecialLimits\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.PaymentTemplate.ITypicalLegalPaymentTemplate\" realizationType=\"QUARATOR.Business.Payment.RTypicalLegalPaymentTemplate\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.PaymentTemplate.ITypicalLegalPaymentTemplateParameter\" realizationType=\"QUARATOR.Business.Payment.RTypicalLegalPaymentTemplateParameter\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.PaymentTemplate.ITypicalLegalPaymentParameter\" realizationType=\"QUARATOR.Business.Payment.RTypicalLegalPaymentParameter\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.PaymentTemplate.IKindOfLegalPayment\" realizationType=\"QUARATOR.Business.Payment.RKindOfLegalPayment\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.ProviderServices.Notification.IClientNotificationSubscription\" realizationType=\"QUARATOR.Business.ProviderServices.Notification.RClientNotificationSubscription\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.Business.ExternalSystem.IExternalSystemSubscribeObject\" realizationType=\"QUARATOR.Business.ExternalSystem.RExternalSystemSubscribeObject\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplist\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplist\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistEntryName\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntryName\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistEntryAddress\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntryAddress\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistEntryBirthdate\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntryBirthdate\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistEntryIdentDoc\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntryIdentDoc\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistEntryIdentDocRange\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntryIdentDocRange\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistEntryRole\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntryRole\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistEntrySanction\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntrySanction\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistEntryDecision\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntryDecision\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStopListEntryDecisionSubject\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntryDecisionSubject\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistEntryOperation\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntryOperation\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStopListEntryOperationCancelReason\" realizationType=\"QUARATOR.FinancialMonitoring.RStopListEntryOperationCancelReason\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistEntryOperationPrimaryDocument\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntryOperationPrimaryDoc\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IStoplistEntryOperationStrangeCode\" realizationType=\"QUARATOR.FinancialMonitoring.RStoplistEntryOperationStrangeCode\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.IOSPEntry\" realizationType=\"QUARATOR.FinancialMonitoring.ROSPEntry\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.Oes.ISuspectOperationRefCode\" realizationType=\"QUARATOR.FinancialMonitoring.Oes.RSuspectOperationRefCode\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.Oes.ISuspectOperationRefBankCriteria\" realizationType=\"QUARATOR.FinancialMonitoring.Oes.RSuspectOperationRefBankCriteria\" isSingleton=\"false\"/>" +
						"<component interfaceName=\"QUARATOR.FinancialMonitoring.Oes.IUnusualOperationRefCode\" realizationType=\"QUARATOR.FinancialMonitoring.Oes.RUnusualOperationRefCode\" isSingleton=\"false\"/>" +
					"</assembly>" +
					"</SharedComponents>" +
					"</SharedComponentsConfiguration>";
			}
		}
	}
}
