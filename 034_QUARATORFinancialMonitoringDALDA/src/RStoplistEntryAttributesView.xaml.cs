/*
 * Code-behind for a WPF view that shows the attributes of one stop-list entry: names, identity
 * documents, addresses, birth or registration dates, operations and decisions. A
 * StopListMatchViewModel set on StoplistMatch makes OnStoplistMatchChanged load the matching entry
 * through the business object factory and assign it to StoplistEntry. That assignment makes
 * OnStoplistEntryChanged announce the six collection properties, which all read from the entry.
 * StoplistEntryType separately drives whether identity documents are shown and the caption of the
 * date option, which OnStoplistEntryTypeChanged announces.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.BusinessFactory;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.DALDAVEL.UserProfile;
using QUARATOR.Interfaces;
using QUARATOR.View.Core;
using QUARATOR.XamlControls;

namespace QUARATOR.FinancialMonitoring.DALDAVEL
{
    /// <summary>
    /// Interaction logic for RStopListEntryAttributesView.xaml
    /// </summary>
    public partial class RStoplistEntryAttributesView : RObservableContentControl
    {
        public RStoplistEntryAttributesView()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// First link of the chain: its callback replaces StoplistEntry whenever a new match is
        /// set, so setting this property overrides any entry assigned directly.
        /// </summary>
        public static readonly DependencyProperty StoplistMatchProperty =
         DependencyProperty.Register(
            "StoplistMatch",
            typeof(StopListMatchViewModel),
            typeof(RStoplistEntryAttributesView),
            new UIPropertyMetadata(new PropertyChangedCallback(OnStoplistMatchChanged)));
        public StopListMatchViewModel StoplistMatch
        {
            get { return (StopListMatchViewModel)GetValue(StoplistMatchProperty); }
            set { SetValue(StoplistMatchProperty, value); }
        }
        /// <summary>
        /// Chooses the subject kind; its callback refreshes IsIdentDocsVisible and
        /// DateRadioButtonText, which both depend on it.
        /// </summary>
        public static readonly DependencyProperty StoplistEntryTypeProperty =
          DependencyProperty.Register(
            "StoplistEntryType",
            typeof(StoplistSubjectType),
            typeof(RStoplistEntryAttributesView),
            new UIPropertyMetadata(new PropertyChangedCallback(OnStoplistEntryTypeChanged)));
        public StoplistSubjectType StoplistEntryType
        {
            get { return (StoplistSubjectType)GetValue(StoplistEntryTypeProperty); }
            set { SetValue(StoplistEntryTypeProperty, value); }
        }
        /// <summary>
        /// Its callback OnStoplistEntryChanged refreshes the six derived collection properties,
        /// whether the entry is set directly or by OnStoplistMatchChanged.
        /// </summary>
        public static readonly DependencyProperty StoplistEntryProperty =
          DependencyProperty.Register(
            "StoplistEntry",
            typeof(RStoplistEntry),
            typeof(RStoplistEntryAttributesView),
            new UIPropertyMetadata(new PropertyChangedCallback(OnStoplistEntryChanged)));
        public IStoplistEntry StoplistEntry
        {
            get { return (IStoplistEntry)GetValue(StoplistEntryProperty); }
            set { SetValue(StoplistEntryProperty, value); }
        }

        /// <summary>
        /// Each of the six collection properties from here on is a plain CLR property that reads
        /// through StoplistEntry and yields null when no entry is set. Being derived, they send no
        /// notifications of their own, so OnStoplistEntryChanged must raise them after every entry
        /// change.
        /// </summary>
        public IStoplistEntryNames StoplistEntryNames
        {
            get
            {
                IStoplistEntryNames names = null;
                if (StoplistEntry != null)
                {
                    names = StoplistEntry.Names;
                }
                return names;
            }
        }
        public IStoplistEntryIdentDocs StoplistEntryIdentDocs
        {
            get
            {
                IStoplistEntryIdentDocs identDocs = null;
                if (StoplistEntry != null)
                {
                    identDocs = StoplistEntry.IdentDocs;
                }
                return identDocs;
            }
        }
        public IStoplistEntryAddresses StoplistEntryAddresses
        {
            get
            {
                IStoplistEntryAddresses addresses = null;
                if (StoplistEntry != null)
                {
                    addresses = StoplistEntry.Addresses;
                }
                return addresses;
            }
        }
        public IStoplistEntryBirthdates StoplistEntryBirthdates
        {
            get
            {
                IStoplistEntryBirthdates birthdates = null;
                if (StoplistEntry != null)
                {
                    birthdates = StoplistEntry.Birthdates;
                }
                return birthdates;
            }
        }
        public IStopListEntryOperations StoplistEntryOperations
        {
            get
            {
                IStopListEntryOperations operations = null;
                if (StoplistEntry != null)
                {
                    operations = StoplistEntry.Operations;
                }
                return operations;
            }
        }
        public IStopListEntryDecisions StoplistEntryDecisions
        {
            get
            {
                IStopListEntryDecisions decisions = null;
                if (StoplistEntry != null)
                {
                    decisions = StoplistEntry.Decisions;
                }
                return decisions;
            }
        }
        /// <summary>
        /// Only physical persons show identity documents; every other subject type hides them.
        /// </summary>
        public bool IsIdentDocsVisible
        {
            get 
            {
                return StoplistEntryType == StoplistSubjectType.PhysicalPerson; 
            }
        }
        public string DateRadioButtonText
        {
            // Caption for the date option: birth dates for a physical person, registration dates
            // for any other subject type.
            get { return StoplistEntryType == StoplistSubjectType.PhysicalPerson ? "Даты рождения" : "Даты регистрации"; }
        }
        /// <summary>
        /// Both members are computed from StoplistEntryType, so they are announced here; otherwise
        /// the bindings would keep the visibility and caption of the previous type.
        /// </summary>
        private static void OnStoplistEntryTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as RStoplistEntryAttributesView;
            view.RaisePropertyChanged(() => view.IsIdentDocsVisible);
            view.RaisePropertyChanged(() => view.DateRadioButtonText);
        }
        /// <summary>
        /// Announces each collection property by expression so that controls bound to them re-read
        /// from the new entry, or get null once the entry is cleared.
        /// </summary>
        private static void OnStoplistEntryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as RStoplistEntryAttributesView;
            view.RaisePropertyChanged(() => view.StoplistEntryNames);
            view.RaisePropertyChanged(() => view.StoplistEntryAddresses);
            view.RaisePropertyChanged(() => view.StoplistEntryBirthdates);
            view.RaisePropertyChanged(() => view.StoplistEntryIdentDocs);
            view.RaisePropertyChanged(() => view.StoplistEntryOperations);
            view.RaisePropertyChanged(() => view.StoplistEntryDecisions);
        }
        private static void OnStoplistMatchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as RStoplistEntryAttributesView;
            var vm = e.NewValue as StopListMatchViewModel;
            if (vm != null)
                view.StoplistEntry = RBusinessObjectFactory.Current.GetObject<IStoplistEntry>(vm.StoplistEntryID);
            else
                view.StoplistEntry = null;
        }
    }
}
