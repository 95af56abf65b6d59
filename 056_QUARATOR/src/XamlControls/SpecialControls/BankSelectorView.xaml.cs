/*
 * Code-behind for a bank picker control. A bank can be set directly through Bank, or through
 * BankID, which loads the IBank from the business object factory and so goes through the same Bank
 * change callback. That callback raises notifications for Country and BankName and recomputes the
 * cached address string. The three filter properties share one callback that drops the cached
 * parameter list, so the next read of GetBankTypicalOperationParameters rebuilds it from the
 * current filter values.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Address;
using QUARATOR.Business.Organization;
using QUARATOR.Business.Party;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Common.Loggers;
using QUARATOR.Core;

using QUARATOR.PresentationCore;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

using QUARATOR.ORM;

namespace QUARATOR.XamlControls.SpecialControls
{
    /// <summary>
    /// Interaction logic for BankSelectorView.xaml
    /// </summary>
    public partial class BankSelectorView : RObservableContentControl
    {
        /// <summary>
        /// Registered without metadata, so the default is false and no change callback runs;
        /// IsParentFormEnabled below is the same.
        /// </summary>
        public static readonly DependencyProperty BankIsEnabledProperty =
            DependencyProperty.Register("BankIsEnabled", typeof(bool), typeof(BankSelectorView));

        public static readonly DependencyProperty BankProperty =
            DependencyProperty.Register("Bank", typeof(IBank), typeof(BankSelectorView),
            new PropertyMetadata(BankUpdated));

        /// <summary>
        /// Typed decimal with a default of 0. Every change loads the matching bank through
        /// BankIDUpdated.
        /// </summary>
        public static readonly DependencyProperty BankIDProperty =
            DependencyProperty.Register("BankID", typeof(decimal), typeof(BankSelectorView),
            new PropertyMetadata(BankIDUpdated));

        /// <summary>
        /// BankFilterID, BankFilterActiveOnly and BankFilterBankType all use BankFilterUpdated, so
        /// changing any one of them invalidates the cached parameter list.
        /// </summary>
        public static readonly DependencyProperty BankFilterIDProperty =
            DependencyProperty.Register("BankFilterID", typeof(decimal?), typeof(BankSelectorView),
            new PropertyMetadata(BankFilterUpdated));

        public static readonly DependencyProperty BankFilterActiveOnlyProperty =
            DependencyProperty.Register("BankFilterActiveOnly", typeof(bool), typeof(BankSelectorView),
            new PropertyMetadata(BankFilterUpdated));

        public static readonly DependencyProperty BankFilterBankTypeProperty =
            DependencyProperty.Register("BankFilterBankType", typeof(BankSelectorFilterType?), typeof(BankSelectorView),
            new PropertyMetadata(BankFilterUpdated));

        public static readonly DependencyProperty IsParentFormEnabledProperty =
            DependencyProperty.Register("IsParentFormEnabled", typeof(bool), typeof(BankSelectorView));
        
        public BankSelectorView()
        {
            InitializeComponent();
        }

        #region Dependency properties

        public IBank Bank
        {
            get { return (IBank)GetValue(BankProperty); }
            set { SetValue(BankProperty, value); }
        }

        public decimal BankID
        {
            get { return (decimal)GetValue(BankIDProperty); }
            set { SetValue(BankIDProperty, value); }
        }

        public bool BankIsEnabled
        {
            get { return (bool)GetValue(BankIsEnabledProperty); }
            set { SetValue(BankIsEnabledProperty, value); }
        }

        public decimal? BankFilterID
        {
            get { return (decimal?)GetValue(BankFilterIDProperty); }
            set { SetValue(BankFilterIDProperty, value); }
        }

        public bool BankFilterActiveOnly
        {
            get { return (bool)GetValue(BankFilterActiveOnlyProperty); }
            set { SetValue(BankFilterActiveOnlyProperty, value); }
        }

        public BankSelectorFilterType? BankFilterBankType
        {
            get { return (BankSelectorFilterType?)GetValue(BankFilterBankTypeProperty); }
            set { SetValue(BankFilterBankTypeProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool IsParentFormEnabled
        {
            get { return (bool)GetValue(IsParentFormEnabledProperty); }
            set { SetValue(IsParentFormEnabledProperty, value); }
        }

        #endregion

        #region Properties

        public ICollection<ICountry> Countries
        {
            get { return REnvironment.Current.SystemPreferences.AddressManager.CountryCollection; }
        }

        /// <summary>
        /// Reads and writes through to the current Bank. With no bank the getter returns null and
        /// the setter does nothing, not even raising a notification.
        /// </summary>
        public ICountry Country
        {
            get
            {
                if (Bank == null)
                {
                    return null;
                }

                return Bank.Country;
            }
            set
            {
                if (Bank != null)
                {
                    Bank.Country = value;
                    RaisePropertyChanged("Country");
                }
            }
        }

        private string bankAddress;
        public string BankAddress
        {
            get
            {
                // A null backing field is replaced by an empty string, so bindings never receive
                // null.
                if (string.IsNullOrEmpty(bankAddress))
                {
                    bankAddress = string.Empty;
                }

                return bankAddress;
            }
            set
            {
                bankAddress = value;

                RaisePropertyChanged("BankAddress");
            }
        }

        private ITypicalOperation getBankTypicalOperation;
        private bool findBankTypicalOperation;
        public ITypicalOperation GetBankTypicalOperation
        {
            get
            {
                // The flag records that the lookup has run, so a null result is cached as well and
                // the lookup is not repeated.
                if (!findBankTypicalOperation)
                {
                    findBankTypicalOperation = true;
                    getBankTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.TO_GetDefaultBSelectorList);
                }
                return getBankTypicalOperation;
            }
        }

        private RNamedNullableValueListBase getBankTypicalOperationParameters;
        public RNamedNullableValueListBase GetBankTypicalOperationParameters
        {
            get
            {
                // Built on first read from the filter values at that moment and kept until
                // BankFilterUpdated resets it. Example: BankFilterActiveOnly true, BankFilterID 5
                // and no bank type give three entries: ВыбиратьОбъект, T70SCDA and T70BNCD.
                if (getBankTypicalOperationParameters == null)
                {
                    getBankTypicalOperationParameters = new RNamedNullableValueList();

                    var currParam = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
                    getBankTypicalOperationParameters.Add(currParam);
                    if (BankFilterActiveOnly)
                    {
                        currParam = new RNamedNullableValue("T70SCDA", new StringWrapper("1"));
                        getBankTypicalOperationParameters.Add(currParam);
                    }
                    // An ID of zero or less is treated like no filter.
                    if ((BankFilterID != null) && (BankFilterID > 0))
                    {
                        currParam = new RNamedNullableValue("T70BNCD", new NumberWrapper(BankFilterID));
                        getBankTypicalOperationParameters.Add(currParam);
                    }
                    if (BankFilterBankType != null)
                    {
                        // The filter carries the numeric value of the enum member.
                        currParam = new RNamedNullableValue("BANK_TYPE", new NumberWrapper((decimal)BankFilterBankType.Value));
                        getBankTypicalOperationParameters.Add(currParam);
                    }
                }

                return getBankTypicalOperationParameters;
            }
        }

        public string BankName
        {
            get
            {
                // Uses Bank.Name, except when the bank's country is set and its ID is not 643;
                // then EnglishName is used if it is non-empty. Example: country ID 100 with an
                // empty EnglishName falls back to Name, and no bank gives an empty string.
                string res = string.Empty;
                if (Bank != null)
                {
                    res = Bank.Name;
                    if ((Country != null) && (Country.ID != 643))
                    {
                        res = !string.IsNullOrEmpty(Bank.EnglishName) ? Bank.EnglishName : Bank.Name;
                    }
                }
                return res;
            }
        }
        #endregion

        private static void BankIDUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as BankSelectorView;

            // Assigning Bank runs BankUpdated when the loaded object differs from the current one,
            // so a BankID change flows into the name and address refresh.
            c.Bank = RBusinessObjectFactory.Current.GetObject<IBank>(c.BankID);
        }

        private static void BankUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as BankSelectorView;
            if (c != null)
            {

                c.RaisePropertyChanged("Country");
                c.RaisePropertyChanged("BankName");
                // The address is reset first, so a null bank ends up with an empty address.
                c.bankAddress = string.Empty;
                if (c.Bank != null)
                {
                    // A new bank, or one with ID 0, takes the name of its legal address object
                    // directly. A saved bank is formatted by the address manager with template 3
                    // when its country ID is 643, and with template 4 otherwise, including when
                    // the country is null.
                    if (c.Bank.New || c.Bank.ID == 0)
                    {
                        c.bankAddress = c.Bank.BankJurAddress.Name;
                    }
                    else
                    {
                        if ((c.Country != null) && (c.Country.ID == 643))
                        {
                            c.bankAddress = REnvironment.Current.SystemPreferences.AddressManager.GetObjectFullAddressByTemplate(3, c.Bank);
                        }
                        else
                        {
                            c.bankAddress = REnvironment.Current.SystemPreferences.AddressManager.GetObjectFullAddressByTemplate(4, c.Bank);
                        }
                    }
                }

                // The field is written directly instead of through the BankAddress setter, so the
                // notification is raised once here after all branches.
                c.RaisePropertyChanged("BankAddress");
            }
        }

        private static void BankFilterUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as BankSelectorView;

            // Dropping the cache and raising the notification makes bindings read the property
            // again, which rebuilds the list from the new filter values.
            c.getBankTypicalOperationParameters = null;
            c.RaisePropertyChanged("GetBankTypicalOperationParameters");
        }
    }
}
