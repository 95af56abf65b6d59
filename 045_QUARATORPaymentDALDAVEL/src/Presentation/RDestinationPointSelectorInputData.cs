/*
 * Builds the parameter set for the dialog that picks the destination point of a remittance. The
 * main constructor switches on the provider system name. Each case chooses the addressed working
 * mode, the address structure, and the adapters the dialog uses to load unaddressed countries,
 * country points, region points and available points. For two providers it also builds
 * dual-currency and fee-calculation helpers. It then copies the preset selections; the shorter
 * constructor forwards to it with every preset left null, and provider names outside the switch
 * are rejected with an exception.
 */
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankTopology.Service;
using QUARATOR.Business.External_System.Service;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.External_System;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Вспомогательный класс для формирования входных данных диалога выбора точки подчиненности.
    /// </summary>
    public class RDestinationPointSelectorInputData
    {
        /// <summary>
        /// Service must be non-null whenever the provider's case builds adapters, because each
        /// adapter is created from Service.ProviderSysName rather than from providerSystemName; the
        /// four unaddressed-only cases never touch it. Members a case does not assign keep their
        /// defaults, so DualCurrencyRemittance, SingleCountryPointTopology and CalculateFeeSumm
        /// stay null and UnAddressedNoNeedRegionPoint stays false outside the WesternUnion and
        /// Leader cases.
        /// </summary>
        public RDestinationPointSelectorInputData(string providerSystemName, RAnyService service, RPointOfService pointOfService,
            RPopulationAggregateStructure presetDestinationPopulationAggregate, RCurrency presetCurrency, RPointOfService presetDestinationPointOfService,
            bool? presetIsUnAddressed, RProviderAnaliticalIndicationValueCollection presetCurrencies, bool onlyActual)
        {
            PointOfService = pointOfService;
            // Assigned before the switch because the adapter constructors below read
            // Service.ProviderSysName through this property.
            Service = service;

            // Matching is exact and case-sensitive: a null or unlisted name, for example
            // "unistream" in lower case, falls through to the default branch and throws.
            switch (providerSystemName)
            {
                // Unaddressed transfers with a partial address only; all five adapters are null
                // and changing the agent on edit is allowed.
                case "Migom":
                    AddressedWorkingMode = AddressedWorkingModeTypes.UnAddressed;
                    AddressStructure = AddressStructureTypes.PartOfAddress;
                    UnAddressedCountriesAdapter = null;
                    UnAddressedCountryPointsAdapter = null;
                    UnAddressedRegionPointsOfServiceAdapter = null;
                    UnAddressedAvailablePointsOfServiceAdapter = null;
                    AddressedAvailablePointsOfServiceAdapter = null;
                    BanForChangeAgentOnEdit = false;
                    break;

                // Unistream is the only case that fills all five adapters, including the addressed
                // one; it allows both working modes with a full address and bans changing the
                // agent on edit.
                case "Unistream":
                    AddressedWorkingMode = AddressedWorkingModeTypes.AddressedAndUnAddressed;
                    AddressStructure = AddressStructureTypes.FullAddress;
                    UnAddressedCountriesAdapter = new Business.External_System.Service.RGetUnistreamUnAddressedCountriesService(Service.ProviderSysName);
                    UnAddressedCountryPointsAdapter = new Business.External_System.Service.RGetUnistreamUnAddressedCountryPointsService(Service.ProviderSysName);
                    UnAddressedRegionPointsOfServiceAdapter = new Business.BankTopology.Service.RGetUnistreamUnAddressedRegionPointsOfServiceServiceAdapter(Service.ProviderSysName);
                    UnAddressedAvailablePointsOfServiceAdapter = new Business.BankTopology.Service.RGetUnistreamUnAddressedAvailablePointsOfServiceServiceAdapter(Service.ProviderSysName);
                    AddressedAvailablePointsOfServiceAdapter = new Business.BankTopology.Service.RGetUnistreamAddressedAvailablePointsOfServiceServiceAdapter(Service.ProviderSysName);
                    BanForChangeAgentOnEdit = true;
                    break;

                // Both working modes with a partial address; it reuses the Unistream countries and
                // region adapters, takes its own country points adapter and the generic
                // unaddressed available-points adapter, and has no addressed adapter.
                case "Contact":
                    AddressedWorkingMode = AddressedWorkingModeTypes.AddressedAndUnAddressed;
                    AddressStructure = AddressStructureTypes.PartOfAddress;
                    UnAddressedCountriesAdapter = new Business.External_System.Service.RGetUnistreamUnAddressedCountriesService(Service.ProviderSysName);
                    UnAddressedCountryPointsAdapter = new Business.External_System.Service.RGetContactUnAddressedCountryPointsService(Service.ProviderSysName);
                    UnAddressedRegionPointsOfServiceAdapter = new Business.BankTopology.Service.RGetUnistreamUnAddressedRegionPointsOfServiceServiceAdapter(Service.ProviderSysName);
                    UnAddressedAvailablePointsOfServiceAdapter = new Business.BankTopology.Service.RGetUnAddressedAvailablePointsOfServiceServiceAdapter(Service.ProviderSysName);
                    AddressedAvailablePointsOfServiceAdapter = null;
                    BanForChangeAgentOnEdit = false;
                    break;

                // Same settings as Migom.
                case "Begom":
                    AddressedWorkingMode = AddressedWorkingModeTypes.UnAddressed;
                    AddressStructure = AddressStructureTypes.PartOfAddress;
                    UnAddressedCountriesAdapter = null;
                    UnAddressedCountryPointsAdapter = null;
                    UnAddressedRegionPointsOfServiceAdapter = null;
                    UnAddressedAvailablePointsOfServiceAdapter = null;
                    AddressedAvailablePointsOfServiceAdapter = null;
                    BanForChangeAgentOnEdit = false;
                    break;

                // Same settings as Migom.
                case "Migom(PayServer)":
                    AddressedWorkingMode = AddressedWorkingModeTypes.UnAddressed;
                    AddressStructure = AddressStructureTypes.PartOfAddress;
                    UnAddressedCountriesAdapter = null;
                    UnAddressedCountryPointsAdapter = null;
                    UnAddressedRegionPointsOfServiceAdapter = null;
                    UnAddressedAvailablePointsOfServiceAdapter = null;
                    AddressedAvailablePointsOfServiceAdapter = null;
                    BanForChangeAgentOnEdit = false;
                    break;

                // Same settings as Migom.
                case "NormeNo":
                    AddressedWorkingMode = AddressedWorkingModeTypes.UnAddressed;
                    AddressStructure = AddressStructureTypes.PartOfAddress;
                    UnAddressedCountriesAdapter = null;
                    UnAddressedCountryPointsAdapter = null;
                    UnAddressedRegionPointsOfServiceAdapter = null;
                    UnAddressedAvailablePointsOfServiceAdapter = null;
                    AddressedAvailablePointsOfServiceAdapter = null;
                    BanForChangeAgentOnEdit = false;
                    break;

                // Unaddressed only but with a full address; the Unistream countries, country
                // points and region adapters are reused while both available-points adapters stay
                // null.
                case "WesternUnion":
                    AddressedWorkingMode = AddressedWorkingModeTypes.UnAddressed;
                    AddressStructure = AddressStructureTypes.FullAddress;
                    UnAddressedCountriesAdapter = new Business.External_System.Service.RGetUnistreamUnAddressedCountriesService(Service.ProviderSysName);
                    UnAddressedCountryPointsAdapter = new Business.External_System.Service.RGetUnistreamUnAddressedCountryPointsService(Service.ProviderSysName);
                    UnAddressedRegionPointsOfServiceAdapter = new Business.BankTopology.Service.RGetUnistreamUnAddressedRegionPointsOfServiceServiceAdapter(Service.ProviderSysName);
                    UnAddressedAvailablePointsOfServiceAdapter = null;
                    AddressedAvailablePointsOfServiceAdapter = null;
                    BanForChangeAgentOnEdit = true;
                    // The dual-currency data is built from the dialog's source point, and both
                    // currency adapters are handed the same RemittanceContext object, so the
                    // context has to exist before they are created.
                    DualCurrencyRemittance = new RDualCurrencyRemittanceInputData(pointOfService);
                    DualCurrencyRemittance.SendCurrenciesServiceAdapter = new Business.External_System.Service.RGetWesternUnionSendCurrenciesService(DualCurrencyRemittance.RemittanceContext);
                    DualCurrencyRemittance.PayCurrenciesServiceAdapter = new Business.External_System.Service.RGetWesternUnionPayCurrenciesService(DualCurrencyRemittance.RemittanceContext);
                    SingleCountryPointTopology = new Business.External_System.Service.RGetWesternUnionCountryPoint();
                    CalculateFeeSumm = new Business.External_System.Service.WesternUnionGetCalculateFeeSumm(false);
                    break;

                // Both working modes with a partial address, like Contact but with the Unistream
                // country points adapter; it also sets up dual-currency data with its own send and
                // pay currency adapters.
                case "Leader":
                    AddressedWorkingMode = AddressedWorkingModeTypes.AddressedAndUnAddressed;
                    AddressStructure = AddressStructureTypes.PartOfAddress;
                    UnAddressedCountriesAdapter = new Business.External_System.Service.RGetUnistreamUnAddressedCountriesService(Service.ProviderSysName);
                    UnAddressedCountryPointsAdapter = new Business.External_System.Service.RGetUnistreamUnAddressedCountryPointsService(Service.ProviderSysName);
                    UnAddressedRegionPointsOfServiceAdapter = new Business.BankTopology.Service.RGetUnistreamUnAddressedRegionPointsOfServiceServiceAdapter(Service.ProviderSysName);
                    UnAddressedAvailablePointsOfServiceAdapter = new Business.BankTopology.Service.RGetUnAddressedAvailablePointsOfServiceServiceAdapter(Service.ProviderSysName);
                    AddressedAvailablePointsOfServiceAdapter = null;
                    BanForChangeAgentOnEdit = true;
                    DualCurrencyRemittance = new RDualCurrencyRemittanceInputData(pointOfService);
                    DualCurrencyRemittance.SendCurrenciesServiceAdapter = new Business.External_System.Service.RGetLeaderSendCurrenciesService(DualCurrencyRemittance.RemittanceContext);
                    DualCurrencyRemittance.PayCurrenciesServiceAdapter = new Business.External_System.Service.RGetLeaderPayCurrenciesService(DualCurrencyRemittance.RemittanceContext);
                    // PaySummIsBase is true only in this case; WesternUnion leaves it at false.
                    DualCurrencyRemittance.PaySummIsBase = true;
                    SingleCountryPointTopology = null;
                    CalculateFeeSumm = new Business.External_System.Service.LeaderGetCalculateFeeSumm();
                    // Only Leader sets this flag, so every other provider keeps false.
                    UnAddressedNoNeedRegionPoint = true;
                    break;

                default:
                    // Any provider without its own case stops construction here, so a new provider
                    // needs a case before this class can be built for it.
                    throw new RGeneralException(string.Format("Для провайдера '{0}' не настроена логика выбора параметров точки выплаты", providerSystemName));
            }

            // Presets are copied after the switch for every provider; any of the reference presets
            // may be null, and the short constructor always passes null for them.
            PresetDestinationPopulationAggregate = presetDestinationPopulationAggregate;
            PresetCurrency = presetCurrency;
            PresetDestinationPointOfService = presetDestinationPointOfService;
            PresetIsUnAddressed = presetIsUnAddressed;
            PresetCurrencies = presetCurrencies;
            OnlyActual = onlyActual;
        }

        /// <summary>
        /// Convenience form with no presets: the population aggregate, currency, destination point,
        /// unaddressed flag and currency list are all passed as null.
        /// </summary>
        public RDestinationPointSelectorInputData(string providerSystemName, RAnyService service, RPointOfService pointOfService, bool onlyActual) :
            this(providerSystemName, service, pointOfService, null, null, null, null, null, onlyActual)
        {
        }

        /// <summary>
        /// Numbered from 1, so the default value 0 matches no member; Addressed alone is never
        /// chosen by the constructor.
        /// </summary>
        public enum AddressedWorkingModeTypes { UnAddressed = 1, Addressed = 2, AddressedAndUnAddressed = 3 }

        /// <summary>
        /// Settable only inside the class, so the mode chosen per provider is fixed after
        /// construction, unlike every other property here, which has a public setter.
        /// </summary>
        public AddressedWorkingModeTypes AddressedWorkingMode { get; private set; }

        /// <summary>
        /// Also numbered from 1; Unistream and WesternUnion use FullAddress, every other case
        /// PartOfAddress.
        /// </summary>
        public enum AddressStructureTypes { FullAddress = 1, PartOfAddress = 2 }

        public AddressStructureTypes AddressStructure { get; set; }

        public RAnyService Service { get; set; }

        public RPointOfService PointOfService { get; set; }

        public RGetUnAddressedCountriesServiceAdapter UnAddressedCountriesAdapter { get; set; }

        public RGetUnAddressedCountryPointsServiceAdapter UnAddressedCountryPointsAdapter { get; set; }

        public RGetUnAddressedPointsOfServiceServiceAdapter UnAddressedRegionPointsOfServiceAdapter { get; set; }

        public RGetUnAddressedPointsOfServiceServiceAdapter UnAddressedAvailablePointsOfServiceAdapter { get; set; }

        public RGetAddressedPointsOfServiceServiceAdapter AddressedAvailablePointsOfServiceAdapter { get; set; }

        public RPopulationAggregateStructure PresetDestinationPopulationAggregate { get; set; }

        public ICurrency PresetCurrency { get; set; }

        public RPointOfService PresetDestinationPointOfService { get; set; }

        public bool? PresetIsUnAddressed { get; set; }

        /// <summary>
        /// Neither constructor assigns it, so it stays false unless a caller sets it.
        /// </summary>
        public bool PresetDefineIsReadOnlyRegionAndCurrency { get; set; }

        public RProviderAnaliticalIndicationValueCollection PresetCurrencies { get; set; }

        public bool OnlyActual { get; set; }

        public bool BanForChangeAgentOnEdit { get; set; }

        /// <summary>
        /// Null unless the provider is WesternUnion or Leader.
        /// </summary>
        public RDualCurrencyRemittanceInputData DualCurrencyRemittance { get; set; }

        public ISingleCountryPointTopology SingleCountryPointTopology { get; set; }

        public IDualCurrencyRemittanceGetCalculateFeeSumm CalculateFeeSumm { get; set; }

        public bool UnAddressedNoNeedRegionPoint { get; set; }
    }
}
