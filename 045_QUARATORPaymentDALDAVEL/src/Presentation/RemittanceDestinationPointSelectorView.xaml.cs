/*
 * Backs a WPF control in which the user picks a remittance destination: a country, then region,
 * area, city and point from provider lists, a currency, and finally a point of service. Input
 * arrives through the InputData dependency property, whose change runs Init to load the country
 * lists and apply any preset selection. Each Selected* setter writes its choice into
 * DestinationPopulationAggregate, reloads the lower address lists through
 * ReloadAllPopulationAggregates and clears the chosen point in addressed modes, so a change at any
 * level invalidates what lies below it. Addressed and unaddressed modes swap the country list and
 * the adapters used for loading, while a dual-currency mode replaces the single currency with send
 * and pay currencies and mirrors choices into the remittance context held by InputData. Commands
 * open a chooser popup of points of service, filter it by name and copy the picked point into
 * DestinationPointOfService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using QUARATOR.Activity.Service;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.External_System;
using QUARATOR.Business.External_System.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Address;
using QUARATOR.Business.Money;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Business.Document;
using QUARATOR.Operation.Service;
using QUARATOR.Transition.Common;
using QUARATOR.Business.Molti.Transition.External_System;
using QUARATOR.Business.Bank_Operation.Molti;
using QUARATOR.Business.Molti.Transition.Bank_Operation.Molti;
using QUARATOR.Business.Bank_Operation;
using QUARATOR.Business.Client;
using QUARATOR.Business.Client.BankTopology;
using QUARATOR.View.Core;


namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    using QUARATOR.External_System;
    using QUARATOR.Common;
    using RCurrency = QUARATOR.Business.Money.RCurrency;
    using ICurrency = QUARATOR.Business.Money.ICurrency;
    using Business.Core.AdditionalInfo;
    using QUARATOR.Limit.DALDAVEL.Service;
    using Financial;
    using Business.Core;
    using Transition.Core;
    using Transition.Controls;
    using QUARATOR.Business.CSS.Transition.External_System;
    using QUARATOR.Business.BankTopology;
    using Business.Transition.Core.SignalController;
    using QUARATOR.Business.Core.Contracts;
    using Business.Transition.Core;
    using System.Windows.Input;
    using QUARATOR.Activity.OperationEngine;
    using Transition.External_System;

    /// <summary>
    /// Логика взаимодействия для RemittanceDestinationPointSelectorView.xaml
    /// </summary>
    public partial class RemittanceDestinationPointSelectorView : RObservableContentControl
    {
        /// <summary>
        /// Three read-only flags share IsReadOnlyUpdated, which re-announces the derived Internal
        /// properties; those are plain getters with no dependency property of their own, so
        /// bindings to them would not refresh without these notices.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
            typeof(bool), typeof(RemittanceDestinationPointSelectorView), new PropertyMetadata(new PropertyChangedCallback(IsReadOnlyUpdated)));

        public static readonly DependencyProperty IsReadOnlyRegionAndCurrencyProperty = DependencyProperty.Register("IsReadOnlyRegionAndCurrency",
            typeof(bool), typeof(RemittanceDestinationPointSelectorView), new PropertyMetadata(new PropertyChangedCallback(IsReadOnlyUpdated)));
        
        public static readonly DependencyProperty IsReadOnlyUnAddressModeProperty = DependencyProperty.Register("IsReadOnlyUnAddressMode",
            typeof(bool), typeof(RemittanceDestinationPointSelectorView), new PropertyMetadata(new PropertyChangedCallback(IsReadOnlyUpdated)));

        /// <summary>
        /// Setting InputData, including replacing it with another instance, reruns Init through
        /// InitialParameterUpdated; WPF invokes the callback only when the new value differs from
        /// the old one.
        /// </summary>
        public static readonly DependencyProperty InputDataProperty = DependencyProperty.Register("InputData",
            typeof(RDestinationPointSelectorInputData), typeof(RemittanceDestinationPointSelectorView), new PropertyMetadata(new PropertyChangedCallback(InitialParameterUpdated)));

        public RemittanceDestinationPointSelectorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast has no null check because the callback is registered with this class as owner,
        /// so WPF calls it for instances of this view.
        /// </summary>
        private static void IsReadOnlyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RemittanceDestinationPointSelectorView destinationPointSelectorView = d as RemittanceDestinationPointSelectorView;

            destinationPointSelectorView.RaisePropertyChanged("IsReadOnlyRegionAndCurrencyInternal");
            destinationPointSelectorView.RaisePropertyChanged("IsReadOnlyPointSelectorInternal");
            destinationPointSelectorView.RaisePropertyChanged("IsReadOnlyUnAddressModeInternal");
        }

        #region public RPopulationAggregateStructure DestinationPopulationAggregate

        public static readonly DependencyProperty DestinationPopulationAggregateProperty = DependencyProperty.Register("DestinationPopulationAggregate",
            typeof(RPopulationAggregateStructure), typeof(RemittanceDestinationPointSelectorView), new PropertyMetadata(new PropertyChangedCallback(DestinationPopulationAggregatePropertyUpdated)));

        /// <summary>
        /// Mirrors the address structure into the dual-currency remittance context; in
        /// single-currency mode the structure stays local to the view.
        /// </summary>
        private static void DestinationPopulationAggregatePropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RemittanceDestinationPointSelectorView destinationPointSelectorView = d as RemittanceDestinationPointSelectorView;

            if (destinationPointSelectorView != null && destinationPointSelectorView.IsDualCurrencyRemittance)
            {
                destinationPointSelectorView.InputData.DualCurrencyRemittance.RemittanceContext.DestinationPopulationAggregate = destinationPointSelectorView.DestinationPopulationAggregate;
            }
        }

        #endregion

        #region public RProviderAnaliticalIndicationValueCollection Currencies

        public static readonly DependencyProperty CurrenciesProperty = DependencyProperty.Register("Currencies",
            typeof(RProviderAnaliticalIndicationValueCollection), typeof(RemittanceDestinationPointSelectorView));

        #endregion

        #region public RProviderAnaliticalIndicationValue SelectedCurrency

        /// <summary>
        /// The currency chosen in single-currency mode; a change reloads the destination points
        /// through SelectedCurrencyUpdated.
        /// </summary>
        public static readonly DependencyProperty SelectedCurrencyProperty = DependencyProperty.Register("SelectedCurrency",
            typeof(RProviderAnaliticalIndicationValue), typeof(RemittanceDestinationPointSelectorView), new PropertyMetadata(new PropertyChangedCallback(SelectedCurrencyUpdated)));

        /// <summary>
        /// Reloads the destination points for the new currency while trying to keep the point
        /// already chosen. The code of the current point is saved first because
        /// LoadDestinationPoints clears the collection, and the point is looked up again by that
        /// code afterwards. Nothing happens when no point is chosen, or in single-country topology,
        /// where the point comes from the country instead. A null new currency also skips the
        /// reload.
        /// </summary>
        private static void SelectedCurrencyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RemittanceDestinationPointSelectorView destinationPointSelectorView = d as RemittanceDestinationPointSelectorView;

            if (destinationPointSelectorView.DestinationPointOfService != null && !destinationPointSelectorView.IsSingleCountryTopology)
            {
                string destinationPointOfServiceCode = destinationPointSelectorView.DestinationPointOfService.Code;

                if (destinationPointSelectorView.SelectedCountry != null && destinationPointSelectorView.SelectedCurrency != null)
                {
                    // In unaddressed mode a point with an empty code cannot be matched again, so
                    // the list is only refreshed and the current point is left as it is.
                    if (destinationPointSelectorView.AddressedWorkingMode == RDestinationPointSelectorInputData.AddressedWorkingModeTypes.UnAddressed &&
                        string.IsNullOrEmpty(destinationPointOfServiceCode))
                    {
                        destinationPointSelectorView.LoadDestinationPoints();
                    }
                    else
                    {
                        destinationPointSelectorView.LoadDestinationPoints();
                        // The lookup runs against the list just loaded for the new currency, and
                        // its result replaces the previous point.
                        destinationPointSelectorView.DestinationPointOfService = destinationPointSelectorView.DestinationPointsOfService.FindPointByCode(
                            destinationPointOfServiceCode);
                    }
                }
            }
        }

        #endregion

        #region public RProviderAnaliticalIndicationValue SendCurrency

        /// <summary>
        /// Used in dual-currency mode and, for single-country topology, by the preset path in Init.
        /// </summary>
        public static readonly DependencyProperty SendCurrencyProperty =
           DependencyProperty.Register("SendCurrency",
                typeof(RProviderAnaliticalIndicationValue), typeof(RemittanceDestinationPointSelectorView), new PropertyMetadata(new PropertyChangedCallback(SendCurrencyUpdated)));

        /// <summary>
        /// In dual-currency mode, turns the chosen send currency into an ICurrency through its
        /// RefValue and stores it in the remittance context; a null SendCurrency or RefValue stores
        /// null. The cached pay currency list is then dropped and PayCurrencies is re-announced, so
        /// the next read builds and loads a new collection after the context has changed.
        /// </summary>
        private static void SendCurrencyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RemittanceDestinationPointSelectorView destinationPointSelectorView = d as RemittanceDestinationPointSelectorView;

            if (destinationPointSelectorView != null && destinationPointSelectorView.IsDualCurrencyRemittance)
            {
                ICurrency sendCurrency = null;

                if (destinationPointSelectorView.SendCurrency != null)
                {
                    if (destinationPointSelectorView.SendCurrency.RefValue != null)
                    {
                        sendCurrency = RCurrencyCollection.CurrencyCollection.Find(destinationPointSelectorView.SendCurrency.RefValue.Value);
                    }
                }

                destinationPointSelectorView.InputData.DualCurrencyRemittance.RemittanceContext.SendCurrency = sendCurrency;
                destinationPointSelectorView.payCurrencies = null;
                destinationPointSelectorView.RaisePropertyChanged(() => destinationPointSelectorView.PayCurrencies);
            }
        }

        #endregion

        #region public RProviderAnaliticalIndicationValue PayCurrency

        public static readonly DependencyProperty PayCurrencyProperty =
           DependencyProperty.Register("PayCurrency",
                typeof(RProviderAnaliticalIndicationValue), typeof(RemittanceDestinationPointSelectorView), new PropertyMetadata(new PropertyChangedCallback(PayCurrencyUpdated)));

        private static void PayCurrencyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RemittanceDestinationPointSelectorView destinationPointSelectorView = d as RemittanceDestinationPointSelectorView;
        }

        #endregion

        #region public RPointOfService DestinationPointOfService

        /// <summary>
        /// The point finally chosen; written by SetDestinationPoints, by automatic picks and by the
        /// single-country lookup, and nulled by address changes in addressed modes.
        /// </summary>
        public static readonly DependencyProperty DestinationPointOfServiceProperty =
            DependencyProperty.Register("DestinationPointOfService",
                typeof(RPointOfService), typeof(RemittanceDestinationPointSelectorView), new PropertyMetadata(new PropertyChangedCallback(DestinationPointOfServiceUpdated)));

        /// <summary>
        /// Only a non-null point reacts; clearing the point changes nothing else. In dual-currency
        /// mode the point goes into the remittance context and the send currency list is dropped so
        /// it reloads on the next read. Otherwise both availability flags return to null, the
        /// unknown state, until a new lookup fills them.
        /// </summary>
        private static void DestinationPointOfServiceUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RemittanceDestinationPointSelectorView destinationPointSelectorView = d as RemittanceDestinationPointSelectorView;

            if (destinationPointSelectorView.DestinationPointOfService != null)
            {

                if (destinationPointSelectorView.IsDualCurrencyRemittance)
                {
                    destinationPointSelectorView.sendCurrencies = null;

                    destinationPointSelectorView.InputData.DualCurrencyRemittance.RemittanceContext.DestinationPoint =
                        destinationPointSelectorView.DestinationPointOfService;

                    destinationPointSelectorView.RaisePropertyChanged(() => destinationPointSelectorView.SendCurrencies);
                }
                else
                {
                    destinationPointSelectorView.HasDestinationPointOfService = null;
                    destinationPointSelectorView.HasAvailableUnAddressedDestinationPointsOfService = null;
                }
            }


        }

        #endregion

        #region public RPointOfService PresetAgentForDestinationPointOfService

        /// <summary>
        /// Passed to the addressed points adapter as an extra parameter in LoadDestinationPoints;
        /// the view itself never assigns it.
        /// </summary>
        public static readonly DependencyProperty PresetAgentForDestinationPointOfServiceProperty =
           DependencyProperty.Register("PresetAgentForDestinationPointOfService",
               typeof(RPointOfService), typeof(RemittanceDestinationPointSelectorView));

        #endregion

        #region public bool? HasDestinationPointOfService

        /// <summary>
        /// Tri-state: null until LoadDestinationPoints runs, then true or false according to
        /// whether any point was found.
        /// </summary>
        public static readonly DependencyProperty HasDestinationPointOfServiceProperty =
           DependencyProperty.Register("HasDestinationPointOfService",
               typeof(bool?), typeof(RemittanceDestinationPointSelectorView));

        #endregion

        #region public bool? HasAvailableUnAddressedDestinationPointsOfService

        /// <summary>
        /// Tri-state like HasDestinationPointOfService, filled by
        /// LoadAvailableUnAddressedDestinationPointsOfService.
        /// </summary>
        public static readonly DependencyProperty HasAvailableUnAddressedDestinationPointsOfServiceProperty =
           DependencyProperty.Register("HasAvailableUnAddressedDestinationPointsOfService",
               typeof(bool?), typeof(RemittanceDestinationPointSelectorView));

        #endregion

        #region public bool GetHasDestinationPointOfService

        /// <summary>
        /// Works as a trigger rather than a stored flag. Setting it to true loads the points and,
        /// in unaddressed mode, the available unaddressed points too; the callback first resets it
        /// to false so that the next true is again a change and fires the callback. The nested
        /// false assignment reenters the callback, which ignores it.
        /// </summary>
        public static readonly DependencyProperty GetHasDestinationPointOfServiceProperty =
            DependencyProperty.Register("GetHasDestinationPointOfService",
                typeof(bool), typeof(RemittanceDestinationPointSelectorView), new PropertyMetadata(new PropertyChangedCallback(GetHasDestinationPointOfServiceUpdated)));

        private static void GetHasDestinationPointOfServiceUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RemittanceDestinationPointSelectorView destinationPointSelectorView = d as RemittanceDestinationPointSelectorView;

            if (destinationPointSelectorView.GetHasDestinationPointOfService == true)
            {
                destinationPointSelectorView.GetHasDestinationPointOfService = false;
                destinationPointSelectorView.LoadDestinationPoints();

                if (destinationPointSelectorView.IsUnAddressesMode == true)
                {
                    destinationPointSelectorView.LoadAvailableUnAddressedDestinationPointsOfService();
                }
            }
        }

        #endregion

        #region public bool ShowCurrency

        public static readonly DependencyProperty ShowCurrencyProperty = DependencyProperty.Register("ShowCurrency",
            typeof(bool), typeof(RemittanceDestinationPointSelectorView));

        #endregion

        #region public RDestinationPointSelectorInputData.AddressedWorkingModeTypes AddressedWorkingMode

        /// <summary>
        /// Falls back to UnAddressed while no InputData is set, which also makes
        /// NullDestinationPointOfService keep the current point in that state.
        /// </summary>
        public RDestinationPointSelectorInputData.AddressedWorkingModeTypes AddressedWorkingMode
        {
            get
            {
                if (InputData == null)
                {
                    return RDestinationPointSelectorInputData.AddressedWorkingModeTypes.UnAddressed;
                }
                else
                {
                    return InputData.AddressedWorkingMode;
                }
            }
        }

        #endregion

        #region public RDestinationPointSelectorInputData.AddressStructureTypes AddressStructure

        /// <summary>
        /// Defaults to PartOfAddress without InputData; only FullAddress makes
        /// ReloadPopulationAggregate add the blank first entry.
        /// </summary>
        public RDestinationPointSelectorInputData.AddressStructureTypes AddressStructure
        {
            get
            {
                if (InputData == null)
                {
                    return RDestinationPointSelectorInputData.AddressStructureTypes.PartOfAddress;
                }
                else
                {
                    return InputData.AddressStructure;
                }
            }
        }

        #endregion

        #region public bool IsReadOnlyRegionAndCurrency

        public bool IsReadOnlyRegionAndCurrency
        {
            get { return (bool)GetValue(IsReadOnlyRegionAndCurrencyProperty); }
            set { SetValue(IsReadOnlyRegionAndCurrencyProperty, value); }
        }

        #endregion

        #region public bool IsReadOnlyUnAddressMode

        public bool IsReadOnlyUnAddressMode
        {
            get { return (bool)GetValue(IsReadOnlyUnAddressModeProperty); }
            set { SetValue(IsReadOnlyUnAddressModeProperty, value); }
        }

        #endregion

        #region public bool IsReadOnly

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        #endregion

        #region public bool IsReadOnlyRegionAndCurrencyInternal

        /// <summary>
        /// Region and currency are locked when the whole control is read-only or when they are
        /// locked on their own; for example IsReadOnly false with IsReadOnlyRegionAndCurrency true
        /// gives true.
        /// </summary>
        public bool IsReadOnlyRegionAndCurrencyInternal
        {
            get { return IsReadOnly || IsReadOnlyRegionAndCurrency; }
        }

        #endregion

        #region public bool IsReadOnlyUnAddressModeInternal

        /// <summary>
        /// Builds on the previous flag, so the address mode switch is locked in every case that
        /// locks region and currency, and also when IsReadOnlyUnAddressMode alone is set.
        /// </summary>
        public bool IsReadOnlyUnAddressModeInternal
        {
            get { return IsReadOnlyRegionAndCurrencyInternal || IsReadOnlyUnAddressMode; }
        }

        #endregion

        #region public RDestinationPointSelectorInputData InputData

        public RDestinationPointSelectorInputData InputData
        {
            get { return (RDestinationPointSelectorInputData)GetValue(InputDataProperty); }
            set { SetValue(InputDataProperty, value); }
        }

        #endregion

        #region public RPopulationAggregateStructure DestinationPopulationAggregate

        public RPopulationAggregateStructure DestinationPopulationAggregate
        {
            get { return (RPopulationAggregateStructure)GetValue(DestinationPopulationAggregateProperty); }
            set { SetValue(DestinationPopulationAggregateProperty, value); }
        }

        #endregion

        #region public RProviderAnaliticalIndicationValueCollection Currencies

        public RProviderAnaliticalIndicationValueCollection Currencies
        {
            get { return (RProviderAnaliticalIndicationValueCollection)GetValue(CurrenciesProperty); }
            set { SetValue(CurrenciesProperty, value); }
        }

        #endregion

        #region public RProviderAnaliticalIndicationValue SelectedCurrency

        public RProviderAnaliticalIndicationValue SelectedCurrency
        {
            get
            {
                return (RProviderAnaliticalIndicationValue)GetValue(SelectedCurrencyProperty);
            }

            set
            {
                SetValue(SelectedCurrencyProperty, value);
            }
        }

        #endregion

        #region public RProviderAnaliticalIndicationValue SendCurrency
        public RProviderAnaliticalIndicationValue SendCurrency
        {
            get
            {
                return (RProviderAnaliticalIndicationValue)GetValue(SendCurrencyProperty);
            }

            set
            {
                SetValue(SendCurrencyProperty, value);
            }
        }
        #endregion

        #region public RProviderAnaliticalIndicationValue PayCurrency
        public RProviderAnaliticalIndicationValue PayCurrency
        {
            get
            {
                return (RProviderAnaliticalIndicationValue)GetValue(PayCurrencyProperty);
            }

            set
            {
                SetValue(PayCurrencyProperty, value);
            }
        }
        #endregion

        #region public RPointOfService DestinationPointOfService

        public RPointOfService DestinationPointOfService
        {
            get { return (RPointOfService)GetValue(DestinationPointOfServiceProperty); }
            set { SetValue(DestinationPointOfServiceProperty, value); }
        }

        #endregion

        #region public RPointOfService PresetAgentForDestinationPointOfService

        public RPointOfService PresetAgentForDestinationPointOfService
        {
            get { return (RPointOfService)GetValue(PresetAgentForDestinationPointOfServiceProperty); }
            set { SetValue(PresetAgentForDestinationPointOfServiceProperty, value); }
        }

        #endregion

        #region public bool? HasDestinationPointOfService

        public bool? HasDestinationPointOfService
        {
            get { return (bool?)GetValue(HasDestinationPointOfServiceProperty); }
            set { SetValue(HasDestinationPointOfServiceProperty, value); }
        }

        #endregion

        #region public bool? HasAvailableUnAddressedDestinationPointsOfService

        public bool? HasAvailableUnAddressedDestinationPointsOfService
        {
            get { return (bool?)GetValue(HasAvailableUnAddressedDestinationPointsOfServiceProperty); }
            set { SetValue(HasAvailableUnAddressedDestinationPointsOfServiceProperty, value); }
        }

        #endregion

        #region public bool GetHasDestinationPointOfService

        public bool GetHasDestinationPointOfService
        {
            get { return (bool)GetValue(GetHasDestinationPointOfServiceProperty); }
            set { SetValue(GetHasDestinationPointOfServiceProperty, value); }
        }

        #endregion

        #region public bool ShowCurrency

        public bool ShowCurrency
        {
            get { return (bool)GetValue(ShowCurrencyProperty); }
            set { SetValue(ShowCurrencyProperty, value); }
        }

        #endregion

        #region public bool IsUnAddressesMode

        /// <summary>
        /// Switches between the addressed and unaddressed country lists. Assigning Countries resets
        /// SelectedCountry and every lower selection, which also writes nulls into
        /// DestinationPopulationAggregate, so the current structure is cloned first and then
        /// replayed against the new lists. The replay goes through Find on those lists, so how much
        /// is restored depends on the same country value and level names being present there.
        /// </summary>
        private bool isUnAddressesMode = false;
        public bool IsUnAddressesMode
        {
            get
            {
                return isUnAddressesMode;
            }
            set
            {
                isUnAddressesMode = value;
                RaisePropertyChanged("IsUnAddressesMode");

                if (SelectedCountry != null)
                {
                    // The clone is taken only when a country is chosen; without one there is
                    // nothing to restore.
                    prevAddressStructure = new RPopulationAggregateStructure();
                    prevAddressStructure.CloneFrom(DestinationPopulationAggregate);
                }

                Countries = isUnAddressesMode ? unAddressCountries : addressCountries;

                // The snapshot is reset to null right after use, so a later switch made without a
                // chosen country does not replay an old structure.
                if (prevAddressStructure != null)
                {
                    SetDestinationPopulationAggregate(prevAddressStructure);
                    prevAddressStructure = null;
                }

                if (DestinationPopulationAggregate != null)
                {
                    // Set after the replay, since the replay goes through the Selected* setters,
                    // which rewrite the structure's levels but not this flag.
                    DestinationPopulationAggregate.IsUnAddressed = IsUnAddressesMode;
                }
            }
        }

        #endregion

        #region public RPointOfServiceCollection DestinationPointsOfService

        private RPointOfServiceCollection destinationPointsOfService = null;
        /// <summary>
        /// Created on first read so callers can Clear and Load without null checks;
        /// LoadDestinationPoints reuses and reconfigures the same instance each time.
        /// </summary>
        public RPointOfServiceCollection DestinationPointsOfService
        {
            get
            {
                if (destinationPointsOfService == null)
                {
                    destinationPointsOfService = new RPointOfServiceCollection();
                }
                return destinationPointsOfService;
            }
            set
            {
                destinationPointsOfService = value;
                RaisePropertyChanged("DestinationPointsOfService");
            }
        }

        #endregion

        #region public RPointOfServiceCollection AvailableUnAddressedDestinationPointsOfService

        private RPointOfServiceCollection availableUnAddressedDestinationPointsOfService = null;
        /// <summary>
        /// Created lazily like DestinationPointsOfService and refilled in place by
        /// LoadAvailableUnAddressedDestinationPointsOfService.
        /// </summary>
        public RPointOfServiceCollection AvailableUnAddressedDestinationPointsOfService
        {
            get
            {
                if (availableUnAddressedDestinationPointsOfService == null)
                {
                    availableUnAddressedDestinationPointsOfService = new RPointOfServiceCollection();
                }
                return availableUnAddressedDestinationPointsOfService;
            }
            set
            {
                availableUnAddressedDestinationPointsOfService = value;
                RaisePropertyChanged("AvailableUnAddressedDestinationPointsOfService");
            }
        }

        #endregion

        #region public bool ShowAvailableUnAddressedDestinationPointsOfService

        private bool showAvailableUnAddressedDestinationPointsOfService = false;
        /// <summary>
        /// Chooses which list CurrentPointsOfServiceView shows, so that property is announced as
        /// well.
        /// </summary>
        public bool ShowAvailableUnAddressedDestinationPointsOfService
        {
            get
            {
                return showAvailableUnAddressedDestinationPointsOfService;
            }
            set
            {
                showAvailableUnAddressedDestinationPointsOfService = value;
                RaisePropertyChanged("ShowAvailableUnAddressedDestinationPointsOfService");
                RaisePropertyChanged("CurrentPointsOfServiceView");
            }
        }

        #endregion

        #region public RPointOfServiceCollection CurrentPointsOfServiceView

        /// <summary>
        /// Picks the available unaddressed list or the regular list, then applies the filter text
        /// as a case-insensitive substring match on Name. For example, filter "sta" becomes "STA"
        /// and keeps a point named "North Station" because "NORTH STATION" contains it. With an
        /// empty filter the source collection itself is returned; otherwise a new collection is
        /// built from the matches.
        /// </summary>
        public RPointOfServiceCollection CurrentPointsOfServiceView
        {
            get
            {
                RPointOfServiceCollection pointsOfServiceView;

                if (ShowAvailableUnAddressedDestinationPointsOfService == true)
                {
                    pointsOfServiceView = this.AvailableUnAddressedDestinationPointsOfService;
                }
                else
                {
                    pointsOfServiceView = this.DestinationPointsOfService;
                }

                RPointOfServiceCollection pointsOfServiceByFilterString;

                // The filter getter never yields null, so comparing with an empty string is enough
                // to tell whether filtering is needed.
                if (DestinationPointsOfServiceFilterString != string.Empty)
                {
                    string search = DestinationPointsOfServiceFilterString.ToUpper();
                    // Each entry must have a non-null Name, since ToUpper is called on it for
                    // every comparison.
                    IEnumerable<RPointOfService> pointsOfServices = pointsOfServiceView.Where(
                        entry => entry.Name.ToUpper().IndexOf(search) != -1);
                    pointsOfServiceByFilterString = new RPointOfServiceCollection(pointsOfServices);
                }
                else
                {
                    pointsOfServiceByFilterString = pointsOfServiceView;
                }

                return pointsOfServiceByFilterString;
            }
        }

        #endregion

        #region public string DestinationPointsOfServiceFilterString

        private string destinationPointsOfServiceFilterString = null;
        /// <summary>
        /// Null is normalised to an empty string on read, so assigning null clears the filter.
        /// Every change also re-announces CurrentPointsOfServiceView, which recomputes the filtered
        /// list.
        /// </summary>
        public string DestinationPointsOfServiceFilterString
        {
            get
            {
                if (destinationPointsOfServiceFilterString == null)
                {
                    destinationPointsOfServiceFilterString = string.Empty;
                }
                return destinationPointsOfServiceFilterString;
            }
            set
            {
                destinationPointsOfServiceFilterString = value;
                RaisePropertyChanged("DestinationPointsOfServiceFilterString");
                RaisePropertyChanged("CurrentPointsOfServiceView");
            }
        }

        #endregion

        #region public RPointOfService SelectedPointOfService

        private RPointOfService selectedPointOfService = null;
        /// <summary>
        /// The row highlighted in the chooser popup; it becomes DestinationPointOfService only
        /// through SetDestinationPointsCommand.
        /// </summary>
        public RPointOfService SelectedPointOfService
        {
            get
            {
                return selectedPointOfService;
            }
            set
            {
                selectedPointOfService = value;
                RaisePropertyChanged("SelectedPointOfService");
            }
        }

        #endregion

        #region public RProviderAnaliticalIndicationValueCollection Countries

        /// <summary>
        /// The two candidate country lists; IsUnAddressesMode picks which one is exposed through
        /// Countries, and Init fills them.
        /// </summary>
        private RProviderAnaliticalIndicationValueCollection unAddressCountries;
        private RProviderAnaliticalIndicationValueCollection addressCountries;

        private RProviderAnaliticalIndicationValueCollection countries;
        /// <summary>
        /// Replacing the list always clears SelectedCountry, which cascades into clearing regions,
        /// areas, cities, points and the currency state.
        /// </summary>
        public RProviderAnaliticalIndicationValueCollection Countries
        {
            get
            {
                return countries;
            }
            set
            {
                countries = value;
                RaisePropertyChanged("Countries");

                SelectedCountry = null;
            }
        }

        #endregion

        #region public RProviderAnaliticalIndicationValue SelectedCountry

        private RProviderAnaliticalIndicationValue selectedCountry = null;
        /// <summary>
        /// The top of the address cascade. It resolves the matching country object, reloads every
        /// lower list starting at regions or empties them all when cleared, refreshes currencies in
        /// single-currency mode or drops the send currency list in dual mode, clears the chosen
        /// point and finally stores the country in DestinationPopulationAggregate.
        /// </summary>
        public RProviderAnaliticalIndicationValue SelectedCountry
        {
            get
            {
                return selectedCountry;
            }
            set
            {
                selectedCountry = value;
                RaisePropertyChanged("SelectedCountry");

                if (selectedCountry != null)
                {
                    // The country's RefValue holds the key looked up in the global country
                    // collection; the result drives CountryFeature and the single-country point
                    // lookup.
                    SelectedRCountry = RCountryCollection.CountryCollection.Find(selectedCountry.RefValue.Value);
                }
                else
                {
                    SelectedRCountry = null;
                }

                if (SelectedCountry != null)
                {
                    ReloadAllPopulationAggregates(RPopulationAggregateCollection.ResultAddressTypes.Region);
                }
                else
                {
                    // Each list is cleared in place and its selection nulled; the IsEmpty flags
                    // are computed getters, so they are announced explicitly.
                    this.Regions.Clear();
                    SelectedRegion = null;
                    RaisePropertyChanged("IsEmptyRegions");

                    this.Areas.Clear();
                    SelectedArea = null;
                    RaisePropertyChanged("IsEmptyAreas");

                    this.Cities.Clear();
                    SelectedCity = null;
                    RaisePropertyChanged("IsEmptyCities");

                    this.Points.Clear();
                    SelectedPoint = null;
                    RaisePropertyChanged("IsEmptyPoints");
                }

                // Single-currency mode reloads currencies for the new country; dual mode relies on
                // SendCurrencies reloading lazily on its next read.
                if (!IsDualCurrencyRemittance)
                {
                    LoadCurriencies();
                }
                else
                {
                    sendCurrencies = null;
                    RaisePropertyChanged(() => this.SendCurrencies);
                }

                NullDestinationPointOfService();

                if (DestinationPopulationAggregate != null)
                {
                    DestinationPopulationAggregate.Country = SelectedCountry;
                }
            }
        }

        #endregion

        #region public ICountry SelectedRCountry

        private ICountry selectedRCountry;

        /// <summary>
        /// Setting the resolved country drops the cached CountryFeature text so its getter reads it
        /// again for the new country. In single-country topology the destination point follows
        /// directly from the country, and a null country clears it.
        /// </summary>
        public ICountry SelectedRCountry
        {
            get { return selectedRCountry; }
            set
            {
                selectedRCountry = value;

                RaisePropertyChanged("SelectedRCountry");

                CountryFeature = null;

                if (IsSingleCountryTopology)
                {
                    DestinationPointOfService = selectedRCountry != null ? InputData.SingleCountryPointTopology.GetDestinationCountryPoint(selectedRCountry) : null;
                }
            }
        }

        #endregion

        #region public RPopulationAggregateCollection Regions

        private RPopulationAggregateCollection regions = null;
        /// <summary>
        /// Regions, Areas, Cities and Points are each created on first read and reused;
        /// ReloadPopulationAggregate clears and refills the same instance rather than replacing it.
        /// </summary>
        public RPopulationAggregateCollection Regions
        {
            get
            {
                if (regions == null)
                {
                    regions = new RPopulationAggregateCollection();
                }
                return regions;
            }
            set
            {
                regions = value;
                RaisePropertyChanged("Regions");
                RaisePropertyChanged("IsEmptyRegions");
            }
        }

        #endregion

        #region public RPopulationAggregate SelectedRegion

        private RPopulationAggregate selectedRegion = null;
        /// <summary>
        /// Choosing a region reloads areas, cities and points below it; clearing it leaves the
        /// lower lists as they are but still clears the destination point and the region in the
        /// structure.
        /// </summary>
        public RPopulationAggregate SelectedRegion
        {
            get
            {
                return selectedRegion;
            }
            set
            {
                selectedRegion = value;
                RaisePropertyChanged("SelectedRegion");

                if (SelectedRegion != null)
                {
                    ReloadAllPopulationAggregates(RPopulationAggregateCollection.ResultAddressTypes.Area);
                }

                NullDestinationPointOfService();

                if (DestinationPopulationAggregate != null)
                {
                    DestinationPopulationAggregate.Region = SelectedRegion;
                }
            }
        }

        #endregion

        #region public RPopulationAggregateCollection Areas

        private RPopulationAggregateCollection areas = null;
        public RPopulationAggregateCollection Areas
        {
            get
            {
                if (areas == null)
                {
                    areas = new RPopulationAggregateCollection();
                }
                return areas;
            }
            set
            {
                areas = value;
                RaisePropertyChanged("Areas");
                RaisePropertyChanged("IsEmptyAreas");
            }
        }

        #endregion

        #region public RPopulationAggregate SelectedArea

        private RPopulationAggregate selectedArea = null;
        /// <summary>
        /// Same pattern one level down: a non-null area reloads cities and points.
        /// </summary>
        public RPopulationAggregate SelectedArea
        {
            get
            {
                return selectedArea;
            }
            set
            {
                selectedArea = value;
                RaisePropertyChanged("SelectedArea");

                if (SelectedArea != null)
                {
                    ReloadAllPopulationAggregates(RPopulationAggregateCollection.ResultAddressTypes.City);
                }

                NullDestinationPointOfService();

                if (DestinationPopulationAggregate != null)
                {
                    DestinationPopulationAggregate.Area = SelectedArea;
                }
            }
        }

        #endregion

        #region public RPopulationAggregateCollection Cities

        private RPopulationAggregateCollection cities = null;
        public RPopulationAggregateCollection Cities
        {
            get
            {
                if (cities == null)
                {
                    cities = new RPopulationAggregateCollection();
                }
                return cities;
            }
            set
            {
                cities = value;
                RaisePropertyChanged("Cities");
                RaisePropertyChanged("IsEmptyCities");
            }
        }

        #endregion

        #region public RPopulationAggregate SelectedCity

        private RPopulationAggregate selectedCity = null;
        /// <summary>
        /// A non-null city reloads only the Points list.
        /// </summary>
        public RPopulationAggregate SelectedCity
        {
            get
            {
                return selectedCity;
            }
            set
            {
                selectedCity = value;
                RaisePropertyChanged("SelectedCity");

                if (SelectedCity != null)
                {
                    ReloadAllPopulationAggregates(RPopulationAggregateCollection.ResultAddressTypes.Point);
                }

                NullDestinationPointOfService();

                if (DestinationPopulationAggregate != null)
                {
                    DestinationPopulationAggregate.City = SelectedCity;
                }
            }
        }

        #endregion

        #region public RPopulationAggregateCollection Points

        private RPopulationAggregateCollection points = null;
        public RPopulationAggregateCollection Points
        {
            get
            {
                if (points == null)
                {
                    points = new RPopulationAggregateCollection();
                }
                return points;
            }
            set
            {
                points = value;
                RaisePropertyChanged("Points");
                RaisePropertyChanged("IsEmptyPoints");
            }
        }

        #endregion

        #region public RPopulationAggregate SelectedPoint

        private RPopulationAggregate selectedPoint = null;
        /// <summary>
        /// The lowest level: no list depends on it, so it only clears the destination point and
        /// stores itself in the structure.
        /// </summary>
        public RPopulationAggregate SelectedPoint
        {
            get
            {
                return selectedPoint;
            }
            set
            {
                selectedPoint = value;
                RaisePropertyChanged("SelectedPoint");
                NullDestinationPointOfService();

                if (DestinationPopulationAggregate != null)
                {
                    DestinationPopulationAggregate.Point = SelectedPoint;
                }
            }
        }

        #endregion

        #region private RPopulationAggregate EmptyPopulationAggregate

        private RPopulationAggregate emptyPopulationAggregate = null;
        /// <summary>
        /// One shared blank entry with an empty Name, inserted at the top of region, area and city
        /// lists in FullAddress structure so a level can be left unset.
        /// IsEqualsPopulationAggregates treats it the same as null.
        /// </summary>
        private RPopulationAggregate EmptyPopulationAggregate
        {
            get
            {
                if (emptyPopulationAggregate == null)
                {
                    emptyPopulationAggregate = new RPopulationAggregate();
                    emptyPopulationAggregate.Name = "";
                }
                return emptyPopulationAggregate;
            }
        }

        #endregion

        #region public bool IsEmptyRegions

        /// <summary>
        /// Computed from the current list count, so every change to Regions has to announce this
        /// name as well; the other IsEmpty flags follow the same rule.
        /// </summary>
        public bool IsEmptyRegions
        {
            get
            {
                return this.Regions.Count == 0;
            }
        }

        #endregion

        #region public bool IsEmptyAreas

        public bool IsEmptyAreas
        {
            get
            {
                return this.Areas.Count == 0;
            }
        }

        #endregion

        #region public bool IsEmptyCities

        public bool IsEmptyCities
        {
            get
            {
                return this.Cities.Count == 0;
            }
        }

        #endregion

        #region public bool IsEmptyPoints

        public bool IsEmptyPoints
        {
            get
            {
                return this.Points.Count == 0;
            }
        }

        #endregion

        #region private RGetProviderCurreniesListByDestinationCountryService СurcListAdapter

        /// <summary>
        /// Created on first use from InputData's provider name, service and point of service, and
        /// kept afterwards even if InputData changes. LoadCurriencies sets its destination country
        /// before each load.
        /// </summary>
        private RGetProviderCurreniesListByDestinationCountryService curcListAdapter;
        private RGetProviderCurreniesListByDestinationCountryService СurcListAdapter
        {
            get
            {
                if (curcListAdapter == null)
                {
                    curcListAdapter = new RGetProviderCurreniesListByDestinationCountryService(InputData.Service.ProviderSysName,
                        InputData.Service, InputData.PointOfService);
                }
                return curcListAdapter;
            }
        }

        #endregion

        #region public bool IsOpenDestinationPointsOfServicesChooser

        /// <summary>
        /// Bound to the points-of-service chooser popup; opened by FindDestinationPoints or
        /// FindRegionDestinationPoints and closed by the close or set commands.
        /// </summary>
        private bool isOpenDestinationPointsOfServicesChooser;
        public bool IsOpenDestinationPointsOfServicesChooser
        {
            get
            {
                return isOpenDestinationPointsOfServicesChooser;
            }
            set
            {
                isOpenDestinationPointsOfServicesChooser = value;
                RaisePropertyChanged("IsOpenDestinationPointsOfServicesChooser");
            }
        }

        #endregion

        #region private IOperationEngineActivity PointOfServiceShowActivity

        private IOperationEngineActivity pointOfServiceShowActivity;
        private IOperationEngineActivity PointOfServiceShowActivity
        {
            get
            {
                return pointOfServiceShowActivity;
            }
            set
            {
                pointOfServiceShowActivity = value;
            }
        }

        #endregion

        #region private RTypicalOperation PointOfServiceShowTypicalOperation

        private RTypicalOperation pointOfServiceShowTypicalOperation;
        private RTypicalOperation PointOfServiceShowTypicalOperation
        {
            get
            {
                return pointOfServiceShowTypicalOperation;
            }
            set
            {
                pointOfServiceShowTypicalOperation = value;
            }
        }

        #endregion

        private RPointOfService presetAgent;
        private bool presetAgentInit;

        #region public string CountryFeature

        private string countryFeature;
        /// <summary>
        /// Read lazily from an attribute of the selected country. The attribute name is built from
        /// the provider system name: a provider named "Ab(c)" gives "AB(C)_CNTR_FEATURE" and, with
        /// parentheses removed, "ABC_CNTR_FEATURE". If that name parses as an AttributeSystemName
        /// and the country holds a byte-array value for it, the bytes are decoded to text. Any
        /// other case yields an empty string, which is cached too, so the lookup runs once per
        /// country until SelectedRCountry resets the field to null.
        /// </summary>
        public string CountryFeature
        {
            get
            {
                if (countryFeature == null)
                {
                    countryFeature = string.Empty;

                    if (SelectedRCountry != null)
                    {
                        #region Получение системного имени атрибута, содержащего особенности страны назначения

                        string countryFeatureSystemName = string.Format("{0}_CNTR_FEATURE", InputData.Service.ProviderSysName).ToUpper();
                        countryFeatureSystemName = countryFeatureSystemName.Replace("(", "");
                        countryFeatureSystemName = countryFeatureSystemName.Replace(")", "");

                        #endregion

                        AttributeSystemName systemName;
                        IAttributeValue attrValue;

                        // Enum.TryParse without the ignoreCase argument is case-sensitive, so the
                        // uppercased name must match an enum member exactly.
                        if (Enum.TryParse(countryFeatureSystemName, out systemName))
                        {
                            if (SelectedRCountry.TryGetValue(systemName, out attrValue))
                            {
                                if (attrValue != null)
                                {
                                    object value = attrValue.Value;
                                    if (value != null)
                                    {
                                        byte[] byteValue = value as byte[];

                                        if (byteValue != null)
                                        {
                                            // Encoding.Default is platform-dependent, so the same
                                            // bytes can decode differently under different system
                                            // settings.
                                            Encoding enc = Encoding.Default;
                                            countryFeature = enc.GetString(byteValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return countryFeature;
            }
            set
            {
                countryFeature = value;
                RaisePropertyChanged("CountryFeature");
            }
        }

        #endregion

        #region public bool IsOpenCountryFeature

        private bool isOpenCountryFeature;
        /// <summary>
        /// Bound to the popup that shows CountryFeature; CountryFeatureCommand opens it only when
        /// that text is non-empty.
        /// </summary>
        public bool IsOpenCountryFeature
        {
            get
            {
                return isOpenCountryFeature;
            }
            set
            {
                isOpenCountryFeature = value;
                RaisePropertyChanged("IsOpenCountryFeature");
            }
        }

        #endregion

        /// <summary>
        /// Dual-currency mode is on whenever InputData carries a DualCurrencyRemittance; handlers
        /// check this before touching InputData.DualCurrencyRemittance, which is null otherwise.
        /// </summary>
        public bool IsDualCurrencyRemittance
        {
            get
            {
                return InputData != null && InputData.DualCurrencyRemittance != null;
            }
        }

        /// <summary>
        /// Single-country topology makes the destination point depend only on the country; Init
        /// also forces the unaddressed preset in that case.
        /// </summary>
        public bool IsSingleCountryTopology
        {
            get
            {
                return InputData != null && InputData.SingleCountryPointTopology != null;
            }
        }


        /// <summary>
        /// Built and loaded on first read in dual mode and then cached; setting the field to null
        /// elsewhere forces a reload on the next read. Returns null outside dual mode.
        /// </summary>
        public RProviderAnaliticalIndicationValueCollection SendCurrencies
        {
            get
            {
                if (sendCurrencies == null && IsDualCurrencyRemittance)
                {
                    sendCurrencies = new RProviderAnaliticalIndicationValueCollection();
                    sendCurrencies.Adapter = InputData.DualCurrencyRemittance.SendCurrenciesServiceAdapter;
                    sendCurrencies.Load();
                }

                return sendCurrencies;
            }
        }

        /// <summary>
        /// Same lazy pattern; SendCurrencyUpdated drops it after the send currency in the context
        /// changes.
        /// </summary>
        public RProviderAnaliticalIndicationValueCollection PayCurrencies
        {
            get
            {
                if (payCurrencies == null && IsDualCurrencyRemittance)
                {
                    payCurrencies = new RProviderAnaliticalIndicationValueCollection();
                    payCurrencies.Adapter = InputData.DualCurrencyRemittance.PayCurrenciesServiceAdapter;
                    payCurrencies.Load();
                }

                return payCurrencies;
            }
        }

        private RProviderAnaliticalIndicationValueCollection sendCurrencies;
        private RProviderAnaliticalIndicationValueCollection payCurrencies;

        private RProviderAnaliticalIndicationCollection analiticalIndicationCollection;

        /// <summary>
        /// Any InputData change reinitialises the view.
        /// </summary>
        private static void InitialParameterUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as RemittanceDestinationPointSelectorView;
            view.Init();
        }

        /// <summary>
        /// Runs only when InputData has both Service and PointOfService; otherwise nothing is
        /// loaded. Country lists load first, then either the preset address, currency and point are
        /// applied in that order, or the country list for the current topology is simply exposed.
        /// The order matters: currencies and points can only be found after the country, whose
        /// setter loads the lower address lists.
        /// </summary>
        private void Init()
        {
            if (InputData != null && InputData.Service != null && InputData.PointOfService != null)
            {
                RaisePropertyChanged(() => IsDualCurrencyRemittance);
                RaisePropertyChanged(() => IsSingleCountryTopology);

                // Single-country topology always starts unaddressed when a preset address is
                // given, which makes IsUnAddressesMode expose unAddressCountries.
                if (IsSingleCountryTopology)
                {
                    InputData.PresetIsUnAddressed = true;
                }

                #region analiticalIndicationCollection

                if (analiticalIndicationCollection == null)
                {
                    analiticalIndicationCollection = new RProviderAnaliticalIndicationCollection();
                    analiticalIndicationCollection.SystemName = InputData.Service.ProviderSysName;
                    analiticalIndicationCollection.Load();
                }

                #endregion

                #region addressCountries

                // The addressed country list is created once per view but reloaded on every Init;
                // its adapter keeps the linked service and OnlyActual flag of the InputData
                // present at creation.
                if (addressCountries == null)
                {
                    addressCountries = new RProviderAnaliticalIndicationValueCollection();
                    addressCountries.Adapter = new RGetProviderCountriesService(InputData.Service.LinkedService,
                        InputData.OnlyActual);
                }
                addressCountries.Load();

                #endregion

                #region unAddressCountries

                // The unaddressed list is rebuilt only when an adapter is supplied; otherwise
                // unAddressCountries keeps its earlier value, which may be null.
                if (InputData.UnAddressedCountriesAdapter != null)
                {
                    unAddressCountries = new RProviderAnaliticalIndicationValueCollection();
                    unAddressCountries.Adapter = InputData.UnAddressedCountriesAdapter;
                    unAddressCountries.Load();
                }

                #endregion

                RaisePropertyChanged("AddressedWorkingMode");
                RaisePropertyChanged("AddressStructure");

                #region DestinationPopulationAggregate

                // An existing structure, for instance one bound from outside, is kept; a new one
                // is made only when none is set.
                if (DestinationPopulationAggregate == null)
                {
                    DestinationPopulationAggregate = new RPopulationAggregateStructure();
                }

                #endregion

                #region Currencies

                // Preset currencies replace the list; LoadCurriencies later clears and reloads
                // this same collection when a country is picked.
                if (InputData.PresetCurrencies != null)
                {
                    Currencies = InputData.PresetCurrencies;
                }

                #endregion

                if (InputData.PresetDestinationPopulationAggregate != null)
                {
                    #region IsUnAddressed

                    // The preset flag goes into the structure first because
                    // PresetDestinationPopulationAggregate reads it to set IsUnAddressesMode,
                    // which in turn picks the country list the preset country is looked up in.
                    if (InputData.PresetIsUnAddressed != null)
                    {
                        DestinationPopulationAggregate.IsUnAddressed = InputData.PresetIsUnAddressed.Value;
                    }

                    #endregion

                    PresetDestinationPopulationAggregate();

                    #region Currency

                    // Looked up by ID in Currencies after the country is set, since choosing the
                    // country reloads currencies in single-currency mode. Single-country topology
                    // stores the preset in SendCurrency instead of SelectedCurrency.
                    if (InputData.PresetCurrency != null)
                    {
                        if (!IsSingleCountryTopology)
                        {
                            SelectedCurrency = Currencies.FindByID(InputData.PresetCurrency.ID);
                        }
                        else
                        {
                            SendCurrency = Currencies.FindByID(InputData.PresetCurrency.ID);
                        }
                    }

                    #endregion

                    #region DestinationPointOfService

                    // Set last, because the Selected* setters above clear the point in addressed
                    // modes, and an earlier assignment would be undone.
                    if (InputData.PresetDestinationPointOfService != null)
                    {
                        DestinationPointOfService = InputData.PresetDestinationPointOfService;
                    }

                    #endregion

                    bool flag;

                    #region IsReadOnlyRegionAndCurrency

                    // Region and currency are locked only when the caller asks for it and a
                    // country or currency came out of the preset. The lock also needs every
                    // address level to match the preset by name and the point lookup to succeed.
                    if (InputData.PresetDefineIsReadOnlyRegionAndCurrency && (SelectedCurrency != null || SelectedCountry != null))
                    {
                        flag = false;
                        // Compares the view's selections after presetting with the preset
                        // structure; a selection that came out null matches only a null or blank
                        // preset level.
                        if (IsEqualsPopulationAggregates(SelectedRegion, InputData.PresetDestinationPopulationAggregate.Region) &&
                             IsEqualsPopulationAggregates(SelectedArea, InputData.PresetDestinationPopulationAggregate.Area) &&
                             IsEqualsPopulationAggregates(SelectedCity, InputData.PresetDestinationPopulationAggregate.City) &&
                             IsEqualsPopulationAggregates(SelectedPoint, InputData.PresetDestinationPopulationAggregate.Point))
                        {
                            flag = true;
                        }

                        if (flag)
                        {
                            // Triggers the point lookup through the
                            // GetHasDestinationPointOfService callback, which also sets
                            // HasDestinationPointOfService, so the cast below always has a value.
                            GetHasDestinationPointOfService = true;

                            // In unaddressed mode with an addressed working mode, a single found
                            // point is chosen automatically and no point at all prevents the lock;
                            // with two or more points the lock still applies without choosing one.
                            if ((InputData.AddressedWorkingMode == RDestinationPointSelectorInputData.AddressedWorkingModeTypes.Addressed ||
                                InputData.AddressedWorkingMode == RDestinationPointSelectorInputData.AddressedWorkingModeTypes.AddressedAndUnAddressed) &&
                                IsUnAddressesMode)
                            {
                                if (this.DestinationPointsOfService.Count == 1)
                                {
                                    // Assigning the only point runs
                                    // DestinationPointOfServiceUpdated, which forwards it to the
                                    // context or resets the availability flags.
                                    DestinationPointOfService = this.DestinationPointsOfService[0];
                                }
                                else if (this.DestinationPointsOfService.Count == 0)
                                {
                                    flag = false;
                                }
                            }
                            else
                            {
                                // Every other combination locks only if the lookup found at least
                                // one point.
                                if (!(bool)HasDestinationPointOfService)
                                {
                                    flag = false;
                                }
                            }
                        }

                        if (flag)
                        {
                            // Setting the lock also raises the derived read-only notices through
                            // IsReadOnlyUpdated.
                            IsReadOnlyRegionAndCurrency = true;
                        }
                    }

                    #endregion
                }
                else
                {
                    // Without a preset only the country list is exposed; assigning it also clears
                    // any old selection through the Countries setter.
                    if (!IsSingleCountryTopology)
                    {
                        Countries = addressCountries;
                    }
                    else
                    {
                        Countries = unAddressCountries;
                    }
                }
            }
        }

        /// <summary>
        /// Treats null and an empty Name as the same blank value, then compares names exactly.
        /// Examples: null against the blank entry gives true; "North" against "North" gives true;
        /// "North" against null or against "north" gives false.
        /// </summary>
        private bool IsEqualsPopulationAggregates(RPopulationAggregate first, RPopulationAggregate second)
        {
            bool result = false;
            bool firstIsNullOrEmpty = (first == null || (first != null && first.Name == string.Empty));
            bool secondIsNullOrEmpty = (second == null || (second != null && second.Name == string.Empty));

            if (firstIsNullOrEmpty && secondIsNullOrEmpty == true)
            {
                result = true;
            }
            else if (!firstIsNullOrEmpty && !secondIsNullOrEmpty && first.Name == second.Name)
            {
                result = true;
            }

            return result;
        }

        private RPopulationAggregateStructure prevAddressStructure;

        /// <summary>
        /// Replays a stored structure level by level: the country is found by Value in the current
        /// list, and each lower level by Name in the list the previous setter has just reloaded.
        /// Lower levels are skipped entirely when no country results.
        /// </summary>
        private void SetDestinationPopulationAggregate(RPopulationAggregateStructure pa)
        {
            if (pa.Country != null)
            {
                // The lookup uses the stored Value, not a name, so that value must exist in the
                // list Countries currently exposes.
                SelectedCountry = Countries.Find(pa.Country.Value);
            }

            if (SelectedCountry != null)
            {
                if (pa.Region != null)
                {
                    // Each Find runs on a list the previous setter has just reloaded, so the order
                    // country, region, area, city, point is required.
                    SelectedRegion = Regions.Find(pa.Region.Name);
                }

                if (pa.Area != null)
                {
                    SelectedArea = Areas.Find(pa.Area.Name);
                }

                if (pa.City != null)
                {
                    SelectedCity = Cities.Find(pa.City.Name);
                }

                if (pa.Point != null)
                {
                    SelectedPoint = Points.Find(pa.Point.Name);
                }
            }
        }

        /// <summary>
        /// The mode is set before the replay because it chooses the country list and the adapters
        /// the preset names are resolved against.
        /// </summary>
        private void PresetDestinationPopulationAggregate()
        {
            IsUnAddressesMode = DestinationPopulationAggregate.IsUnAddressed;
            SetDestinationPopulationAggregate(InputData.PresetDestinationPopulationAggregate);
        }

        /// <summary>
        /// Reloads the list for startRefreshAddressType and every level below it, announcing each
        /// list and its IsEmpty flag. The thresholds use the enum's numeric order: Region passes
        /// all three checks and reloads regions, areas, cities and points, City passes only the
        /// last check and reloads cities and points, and Points are reloaded for every start type.
        /// </summary>
        private void ReloadAllPopulationAggregates(RPopulationAggregateCollection.ResultAddressTypes startRefreshAddressType)
        {
            if (startRefreshAddressType < RPopulationAggregateCollection.ResultAddressTypes.Area)
            {
                ReloadPopulationAggregate(Regions, RPopulationAggregateCollection.ResultAddressTypes.Region);
                RaisePropertyChanged("Regions");
                RaisePropertyChanged("IsEmptyRegions");
            }

            if (startRefreshAddressType < RPopulationAggregateCollection.ResultAddressTypes.City)
            {
                ReloadPopulationAggregate(Areas, RPopulationAggregateCollection.ResultAddressTypes.Area);
                RaisePropertyChanged("Areas");
                RaisePropertyChanged("IsEmptyAreas");
            }

            if (startRefreshAddressType < RPopulationAggregateCollection.ResultAddressTypes.Point)
            {
                ReloadPopulationAggregate(Cities, RPopulationAggregateCollection.ResultAddressTypes.City);
                RaisePropertyChanged("Cities");
                RaisePropertyChanged("IsEmptyCities");
            }

            ReloadPopulationAggregate(Points, RPopulationAggregateCollection.ResultAddressTypes.Point);
            RaisePropertyChanged("Points");
            RaisePropertyChanged("IsEmptyPoints");
        }

        /// <summary>
        /// Refills one level using the current selections above it. Addressed mode configures the
        /// collection's own filters and clears its adapter, so Load works from those filters;
        /// unaddressed mode hands the selections to the shared unaddressed adapter. In unaddressed
        /// mode without that adapter the list stays empty.
        /// </summary>
        private void ReloadPopulationAggregate(RPopulationAggregateCollection aggregate, RPopulationAggregateCollection.ResultAddressTypes addressType)
        {
            aggregate.Clear();

            if (!IsUnAddressesMode)
            {
                aggregate.Country = SelectedCountry;
                aggregate.Region = SelectedRegion;
                aggregate.Area = SelectedArea;
                aggregate.City = SelectedCity;
                aggregate.SystemName = InputData.Service.ProviderSysName;
                aggregate.ResultType = addressType;
                aggregate.Adapter = null;
                aggregate.Load();
            }
            else if (InputData.UnAddressedCountryPointsAdapter != null)
            {
                // The using block holds a provider from the pool for the duration of the load and
                // disposes it afterwards, even when Load throws.
                using (REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // The shared adapter receives the current selections and the level to return
                    // before the collection loads through it.
                    InputData.UnAddressedCountryPointsAdapter.SetParameters(SelectedCountry, SelectedRegion, SelectedArea, SelectedCity, addressType);
                    aggregate.Adapter = InputData.UnAddressedCountryPointsAdapter;
                    aggregate.Load();
                }
            }

            // The blank entry is added only to non-empty lists above the Point level in
            // FullAddress structure, so three loaded cities become four with the blank one first.
            if (aggregate.Count > 0 && InputData.AddressStructure == RDestinationPointSelectorInputData.AddressStructureTypes.FullAddress &&
                addressType != RPopulationAggregateCollection.ResultAddressTypes.Point)
            {
                aggregate.Insert(0, EmptyPopulationAggregate);
            }
        }

        /// <summary>
        /// Reloads the single-currency list for the selected country while keeping the chosen
        /// currency when possible. The old currency's Value is saved, the selection cleared, the
        /// list reloaded through the currency list adapter, and the same Value looked up again. If
        /// that Value is still offered for the new country it is selected again; with no previous
        /// currency the selection stays null.
        /// </summary>
        private void LoadCurriencies()
        {
            if (Currencies == null)
            {
                Currencies = new RProviderAnaliticalIndicationValueCollection();
            }
            string baseId = string.Empty;
            if (SelectedCurrency != null)
            {
                baseId = SelectedCurrency.Value;
            }
            if (Currencies != null)
            {
                // Clearing first means SelectedCurrencyUpdated sees a null currency during the
                // reload and skips reloading points.
                SelectedCurrency = null;
                if (SelectedCountry != null)
                {
                    using (REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        Currencies.Clear();
                        Currencies.Adapter = СurcListAdapter;
                        // The adapter takes the concrete country object, so the global
                        // collection's entry must be an RCountry for this cast.
                        СurcListAdapter.DestCountry = (RCountry)RCountryCollection.CountryCollection.Find(SelectedCountry.RefValue.Value);
                        Currencies.Load();
                    }
                }
                else
                {
                    Currencies.Clear();
                }
                RaisePropertyChanged("Currencies");
                if (baseId != string.Empty)
                {
                    SelectedCurrency = Currencies.Find(baseId);
                }
                else
                {
                    SelectedCurrency = null;
                }
            }
        }

        /// <summary>
        /// Finding points needs a country and the currency that filters points: SelectedCurrency
        /// normally, PayCurrency in dual mode. Both find commands use this check.
        /// </summary>
        private bool CanFindDestinationPoints()
        {
            bool result = false;

            if (!IsDualCurrencyRemittance)
            {
                if (SelectedCountry != null && SelectedCurrency != null)
                {
                    result = true;
                }
            }
            else
            {
                if (SelectedCountry != null && PayCurrency != null)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Clears and refills DestinationPointsOfService for the current selections, then records
        /// in HasDestinationPointOfService whether anything was found. Addressed mode sets
        /// provider-network filters and, when present, passes the same values plus the preset agent
        /// to the addressed adapter; unaddressed mode loads through the unaddressed region adapter
        /// or leaves the list empty when none is given.
        /// </summary>
        private void LoadDestinationPoints()
        {
            DestinationPointsOfService.Clear();

            if (!IsUnAddressesMode)
            {
                DestinationPointsOfService.SystemName = InputData.Service.ProviderSysName;
                DestinationPointsOfService.NetworkType = EnumTopologyType.ProviderNetwork;
                DestinationPointsOfService.ProviderService = InputData.Service.LinkedService;
                DestinationPointsOfService.Country = SelectedCountry;
                // Dual mode filters by PayCurrency instead of SelectedCurrency; the same choice is
                // repeated in the adapter calls below.
                DestinationPointsOfService.Currency = !IsDualCurrencyRemittance ? SelectedCurrency : PayCurrency;

                DestinationPointsOfService.Region = SelectedRegion;
                DestinationPointsOfService.Area = SelectedArea;
                DestinationPointsOfService.City = SelectedCity;
                DestinationPointsOfService.PopulationAggregate = SelectedPoint;

                if (InputData.AddressedAvailablePointsOfServiceAdapter != null)
                {
                    InputData.AddressedAvailablePointsOfServiceAdapter.SetParameters(
                        InputData.Service.LinkedService,
                        !IsDualCurrencyRemittance ? SelectedCurrency : PayCurrency,
                        SelectedCountry,
                        SelectedRegion,
                        SelectedArea,
                        SelectedCity,
                        SelectedPoint,
                        PresetAgentForDestinationPointOfService);
                }

                DestinationPointsOfService.Adapter = InputData.AddressedAvailablePointsOfServiceAdapter;

                DestinationPointsOfService.Load();
            }
            else if (InputData.UnAddressedRegionPointsOfServiceAdapter != null)
            {
                using (REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    InputData.UnAddressedRegionPointsOfServiceAdapter.SetParameters(
                        InputData.Service.LinkedService,
                        !IsDualCurrencyRemittance ? SelectedCurrency : PayCurrency,
                        SelectedCountry,
                        SelectedRegion,
                        SelectedArea,
                        SelectedCity,
                        SelectedPoint);

                    DestinationPointsOfService.Adapter = InputData.UnAddressedRegionPointsOfServiceAdapter;
                    DestinationPointsOfService.Load();
                }
            }

            // Always sets the flag, false when nothing loaded, so callers such as Init can cast it
            // after a lookup.
            HasDestinationPointOfService = (DestinationPointsOfService.Count > 0);
        }

        /// <summary>
        /// Same flow for the unaddressed list used by the region search; the currency is
        /// PayCurrency in dual mode and SelectedCurrency otherwise.
        /// </summary>
        private void LoadAvailableUnAddressedDestinationPointsOfService()
        {
            AvailableUnAddressedDestinationPointsOfService.Clear();

            if (InputData.UnAddressedAvailablePointsOfServiceAdapter != null)
            {
                using (REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    InputData.UnAddressedAvailablePointsOfServiceAdapter.SetParameters(
                        InputData.Service.LinkedService,
                        IsDualCurrencyRemittance ? PayCurrency : SelectedCurrency,
                        SelectedCountry,
                        SelectedRegion,
                        SelectedArea,
                        SelectedCity,
                        SelectedPoint);

                    AvailableUnAddressedDestinationPointsOfService.Adapter = InputData.UnAddressedAvailablePointsOfServiceAdapter;
                    AvailableUnAddressedDestinationPointsOfService.Load();
                }
            }

            HasAvailableUnAddressedDestinationPointsOfService = (AvailableUnAddressedDestinationPointsOfService.Count > 0);
        }

        /// <summary>
        /// Runs the search behind FindDestinationPointsCommand. In unaddressed mode a single result
        /// is taken at once and the chooser never opens, unless the control is read-only. Otherwise
        /// the chooser opens on the regular list with the current point highlighted by code and the
        /// filter cleared.
        /// </summary>
        private void FindDestinationPoints()
        {
            LoadDestinationPoints();
            // Read-only controls never pick automatically, so the point already set is not
            // overwritten.
            if (IsUnAddressesMode && this.DestinationPointsOfService.Count == 1 && !IsReadOnly)
            {
                DestinationPointOfService = DestinationPointsOfService[0];
                return;
            }

            if (DestinationPointOfService != null)
            {
                // The highlight follows the code of the current point in the newly loaded list.
                SelectedPointOfService = DestinationPointsOfService.FindPointByCode(DestinationPointOfService.Code);
            }
            else
            {
                SelectedPointOfService = null;
            }

            ShowAvailableUnAddressedDestinationPointsOfService = false;
            IsOpenDestinationPointsOfServicesChooser = true;
            // Clearing the filter also re-announces CurrentPointsOfServiceView, so the popup shows
            // the full list.
            DestinationPointsOfServiceFilterString = string.Empty;
        }

        /// <summary>
        /// Opens the chooser on the available unaddressed list; while that list is shown
        /// CanSetDestinationPoints returns false, so its entries can be viewed but not chosen here.
        /// </summary>
        private void FindRegionDestinationPoints()
        {
            LoadAvailableUnAddressedDestinationPointsOfService();
            SelectedPointOfService = null;
            ShowAvailableUnAddressedDestinationPointsOfService = true;
            IsOpenDestinationPointsOfServicesChooser = true;
            DestinationPointsOfServiceFilterString = string.Empty;
        }

        private void CloseFindDestinationPoints()
        {
            IsOpenDestinationPointsOfServicesChooser = false;
        }

        /// <summary>
        /// A point can be applied only when one is highlighted, the control is editable and the
        /// regular list is shown.
        /// </summary>
        private bool CanSetDestinationPoints()
        {
            return SelectedPointOfService != null && !this.IsReadOnly && !ShowAvailableUnAddressedDestinationPointsOfService;
        }

        private void SetDestinationPoints()
        {
            // Assigning the point runs DestinationPointOfServiceUpdated before the popup closes.
            DestinationPointOfService = SelectedPointOfService;
            IsOpenDestinationPointsOfServicesChooser = false;
        }

        /// <summary>
        /// Called by each address setter so a point chosen for an old address does not survive an
        /// address change; in pure UnAddressed mode the point is kept.
        /// </summary>
        private void NullDestinationPointOfService()
        {
            if (AddressedWorkingMode != RDestinationPointSelectorInputData.AddressedWorkingModeTypes.UnAddressed)
            {
                DestinationPointOfService = null;
            }
        }

        private void ShowCountryFeature()
        {
            IsOpenCountryFeature = true;
        }

        /// <summary>
        /// The feature command is available only when the country has non-empty feature text;
        /// reading CountryFeature here may run its lazy lookup.
        /// </summary>
        private bool CanShowCountryFeature()
        {
            return !string.IsNullOrEmpty(CountryFeature);
        }

        private void CloseCountryFeature()
        {
            IsOpenCountryFeature = false;
        }

        /// <summary>
        /// Each read creates a new command object; its can-execute part rechecks country and
        /// currency whenever it is queried.
        /// </summary>
        public ICommand FindDestinationPointsCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                    {
                        FindDestinationPoints();
                    },
                    () =>
                    {
                        return CanFindDestinationPoints();
                    }
                );
            }
        }

        public ICommand CloseFindDestinationPointsCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                    {
                        CloseFindDestinationPoints();
                    }
                );
            }
        }

        /// <summary>
        /// Applies the highlighted chooser row, guarded by CanSetDestinationPoints.
        /// </summary>
        public ICommand SetDestinationPointsCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                    {
                        SetDestinationPoints();
                    },
                    () =>
                    {
                        return CanSetDestinationPoints();
                    }
                );
            }
        }


        /// <summary>
        /// Shares the find precondition with FindDestinationPointsCommand but opens the available
        /// unaddressed list instead.
        /// </summary>
        public ICommand FindRegionDestinationPointsCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    FindRegionDestinationPoints();
                },
                    () =>
                    {
                        return CanFindDestinationPoints();
                    }
                );
            }
        }

        /// <summary>
        /// Opens the country feature popup only while there is feature text to show.
        /// </summary>
        public ICommand CountryFeatureCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    ShowCountryFeature();
                },
                () =>
                {
                    return CanShowCountryFeature();
                }
                );
            }
        }

        /// <summary>
        /// Closes the country feature popup with no precondition.
        /// </summary>
        public ICommand CloseCountryFeatureCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    CloseCountryFeature();
                }
                );
            }
        }
    }
}
