/*
 * Holds interest charge schemes read from the database, lists of them for selection, and helpers
 * for a category bit flag. ChargeShema is one persisted scheme whose properties map to stored
 * columns and raise change notifications. ListChargeShema reads these schemes and sends its IsAll
 * and AgreeCategory values as service parameters. ListChargeShemaStatic keeps shared lists:
 * callers set its public static fields and call Load to refill ListChargeShemaAll or All, and
 * Reload then filters ListChargeShemaAll by tariff type. The category check list on ChargeShema
 * merges two standard collections, drops duplicate IDs with BankingAccomodationCategoryComparer
 * and tests each ID's bit through FlagFromDecimal.
 */
using QUARATOR.BankProduct.Product;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Business.PartiesAndContracts;
using QUARATOR.Business.AccountPlan;
using QUARATOR.Business.Money;
using QUARATOR.Financial.Operation;
using QUARATOR.Framework.CommonToolbarCommands;
using QUARATOR.Util.GarbageCollector;
using QUARATOR.Util.Globalization;
using QUARATOR.AccountPlan;
using QUARATOR.Financial.Account;
using QUARATOR.Business.ProductRate;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Properties marked with RSavedProperty are mapped to stored columns. Getters that call
    /// CheckLoad run it before returning their field. ID, Name, CurrencyID, TariffType and
    /// ProductID return their fields directly.
    /// </summary>
    public class ChargeShema : RBaseObject
    {
        public ChargeShema()
            : base()
        {
        }
        /// <summary>
        /// Marks the instance New; the parameterless constructor and the object initializers used
        /// in Reload do not set New.
        /// </summary>
        public ChargeShema(string name, decimal id)
        {
            Name = name;
            ID = id;
            New = true;
        }
        private decimal _ID;

        [RSavedProperty("T40INSC")]
        public decimal ID
        {
            get { return _ID; }
            set { _ID = value; NotifyPropertyChanged(() => ID); }
        }
        private string _Name;

        [RSavedProperty("T40INSD")]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged(() => Name); }
        }

        private decimal _CurrencyID;
        [RSavedProperty("T40ISCC")]
        public decimal CurrencyID
        {
            get { return _CurrencyID; }
            set { _CurrencyID = value; NotifyPropertyChanged(() => CurrencyID); }
        }
        ICurrency _Currency = null;
        public ICurrency Currency
        {

            get
            {
                // Resolved once from CurrencyID when it is positive and then cached. A zero or
                // negative CurrencyID gives null, and setting CurrencyID afterwards does not clear
                // a currency that is already cached.
                if (_Currency == null && CurrencyID > 0)
                    _Currency = RCurrency.GetCurrency(CurrencyID);
                return _Currency;
            }

        }
        private decimal _interestMetodCode;
        [RSavedProperty("T40INMC", "InterestMetodCode")]
        public decimal InterestMetodCode
        {
            get { CheckLoad(); return _interestMetodCode; }
            set { _interestMetodCode = value; NotifyPropertyChanged(() => InterestMetodCode); }
        }
        private RInterestMethod _interestMethod;
        public RInterestMethod InterestMethod
        {
            get
            {
                // Built on first read when the code is nonzero and then kept; reading
                // InterestMetodCode here runs CheckLoad first.
                if (_interestMethod == null && InterestMetodCode != 0)
                    _interestMethod = new RInterestMethod(InterestMetodCode, false);
                return _interestMethod;
            }
            // Writes the backing code directly, so CheckLoad does not run, and the notification is
            // raised for InterestMetodCode rather than InterestMethod; value must not be null
            // because its ID is read.
            set
            {
                _interestMethod = value;
                _interestMetodCode = value.ID;
                NotifyPropertyChanged(() => InterestMetodCode);
            }
        }
        private string balanceTermUnitOfTimeMeasure;
        [RSavedProperty("T40BTUM", "BalanceTermUnitOfTimeMeasure")]
        public string BalanceTermUnitOfTimeMeasure
        {
            get { CheckLoad(); return balanceTermUnitOfTimeMeasure; }
            set { balanceTermUnitOfTimeMeasure = value; NotifyPropertyChanged(() => BalanceTermUnitOfTimeMeasure); }
        }
        private decimal baseRateType;
        [RSavedProperty("T40BRTP", "BaseRateType")]
        public decimal BaseRateType
        {
            get { CheckLoad(); return baseRateType; }
            set { baseRateType = value; NotifyPropertyChanged(() => BaseRateType); }
        }
        private decimal agreementID;
        [RSavedProperty("T40AGID", "AgreementID")]
        public decimal AgreementID
        {
            get { CheckLoad(); return agreementID; }
            set { agreementID = value; NotifyPropertyChanged(() => AgreementID); }
        }
        private decimal balanceTermDefinitionMethod;
        [RSavedProperty("T40BTDM", "BalanceTermDefinitionMethod")]
        public decimal BalanceTermDefinitionMethod
        {
            get { CheckLoad(); return balanceTermDefinitionMethod; }
            set { balanceTermDefinitionMethod = value; NotifyPropertyChanged(() => BalanceTermDefinitionMethod); }
        }
        private string interestPeriodUnitOfTimeMeasure;
        [RSavedProperty("T40IPUM", "InterestPeriodUnitOfTimeMeasure")]
        public string InterestPeriodUnitOfTimeMeasure
        {
            get { CheckLoad(); return interestPeriodUnitOfTimeMeasure; }
            set { interestPeriodUnitOfTimeMeasure = value; NotifyPropertyChanged(() => InterestPeriodUnitOfTimeMeasure); }
        }
        private string shortInterestPeriodUnitOfTimeMeasure;
        [RSavedProperty("T40SPUM", "ShortInterestPeriodUnitOfTimeMeasure")]
        public string ShortInterestPeriodUnitOfTimeMeasure
        {
            get { CheckLoad(); return shortInterestPeriodUnitOfTimeMeasure; }
            set { shortInterestPeriodUnitOfTimeMeasure = value; NotifyPropertyChanged(() => ShortInterestPeriodUnitOfTimeMeasure); }
        }
        private decimal fileID;
        [RSavedProperty("T40FRID", "FileID")]
        public decimal FileID
        {
            get { CheckLoad(); return fileID; }
            set { fileID = value; NotifyPropertyChanged(() => FileID); }
        }
        private decimal sourceID;
        [RSavedProperty("T40SOID", "SourceID")]
        public decimal SourceID
        {
            get { CheckLoad(); return sourceID; }
            set { sourceID = value; NotifyPropertyChanged(() => SourceID); }
        }
        private decimal baseRateUsingType;
        [RSavedProperty("T40BRUT", "BaseRateUsingType")]
        public decimal BaseRateUsingType
        {
            get { CheckLoad(); return baseRateUsingType; }
            set { baseRateUsingType = value; NotifyPropertyChanged(() => BaseRateUsingType); }
        }
        private string interestPeriodShortBenchmark;
        [RSavedProperty("T40IPSB", "InterestPeriodShortBenchmark")]
        public string InterestPeriodShortBenchmark
        {
            get { CheckLoad(); return interestPeriodShortBenchmark; }
            set { interestPeriodShortBenchmark = value; NotifyPropertyChanged(() => InterestPeriodShortBenchmark); }
        }
        private decimal bankingAccomodationCategory;
        [RSavedProperty("T40BACT", "BankingAccomodationCategory")]
        public decimal BankingAccomodationCategory
        {
            get { CheckLoad(); return bankingAccomodationCategory; }
            set { bankingAccomodationCategory = value; NotifyPropertyChanged(() => BankingAccomodationCategory); }
        }

        /// <summary>
        /// Built once on first read and then kept, so later changes to BankingAccomodationCategory
        /// do not update IsChecked on the cached entries.
        /// </summary>
        List<BankingAccomodationCategoryList> _BankingAccomodationCategoryListObj;
        public List<BankingAccomodationCategoryList> BankingAccomodationCategoryListObj
        {
            get
            {
                if (_BankingAccomodationCategoryListObj == null)
                {
                    // AddRange appends the temporary categories into the copy returned by the
                    // pool; the pool's cached collection is not changed.
                    RStandardCollection collection = ((RStandardCollection)RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BankingAccomodationCategory));
                    var StCInTempCategory = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BankingAccomodationCategoryTemp);
                    collection.AddRange(((RStandardCollection)StCInTempCategory));

                    BankingAccomodationCategoryComparer comp = new BankingAccomodationCategoryComparer();
                    // Distinct keeps the first item for each ID, so an entry from the standard
                    // collection wins over a temporary one with the same ID; the result is then
                    // sorted by ID. For example, standard IDs 2 and 5 with temporary IDs 5 and 1
                    // give entries 1, 2 and 5.
                    var orderedItems = collection.ToList().Distinct(comp).OrderBy(o => o.ID);
                    _BankingAccomodationCategoryListObj = new List<BankingAccomodationCategoryList>();
                    foreach (RStandardCollectionItem item in orderedItems)
                    {
                        // IsChecked tests the flag for the item's ID against
                        // BankingAccomodationCategory, truncated to int and cast to
                        // RUniversalFlag; an ID outside 1 to 23 is tested with whatever flag
                        // FlagFromDecimal returned last.
                        _BankingAccomodationCategoryListObj.Add(new BankingAccomodationCategoryList(item.ID, item.Name, BitUtility.BitGet((RUniversalFlag)(int)BankingAccomodationCategory, FlagFromDecimal.GetFlag(item.ID))));
                    }
                }

                return _BankingAccomodationCategoryListObj;
            }
        }
        private decimal annualSwitchInterestRate;
        [RSavedProperty("T40ASRT", "AnnualSwitchInterestRate")]
        public decimal AnnualSwitchInterestRate
        {
            get { CheckLoad(); return annualSwitchInterestRate; }
            set { annualSwitchInterestRate = value; NotifyPropertyChanged(() => AnnualSwitchInterestRate); }
        }
        private decimal mSInterestRate;
        [RSavedProperty("T40MSRT", "MSInterestRate")]
        public decimal MSInterestRate
        {
            get { CheckLoad(); return mSInterestRate; }
            set { mSInterestRate = value; NotifyPropertyChanged(() => MSInterestRate); }
        }
        private string interestRateSelectionSum;
        [RSavedProperty("T40IRSS", "InterestRateSelectionSum")]
        public string InterestRateSelectionSum
        {
            get { CheckLoad(); return interestRateSelectionSum; }
            set { interestRateSelectionSum = value; NotifyPropertyChanged(() => InterestRateSelectionSum); }
        }
        private decimal _TariffType;
        [RSavedProperty("T52TSPC")]
        public decimal TariffType
        {
            get { return _TariffType; }
            set { _TariffType = value; NotifyPropertyChanged(() => TariffType); }
        }
        private decimal _ProductID;
        [RSavedProperty("T44AGRC")]
        public decimal ProductID
        {
            get { return _ProductID; }
            set { _ProductID = value; NotifyPropertyChanged(() => ProductID); }
        }
    }
    /// <summary>
    /// Read collection whose IsAll and AgreeCategory values are sent as the service parameters
    /// named in their attributes.
    /// </summary>
    [RReadCollection("PRODUCT.INTEREST_SHEMAS_TARIFF", ThisOnly = true)]
    public class ListChargeShema : RBaseObjectCollection<ChargeShema>
    {
        public ListChargeShema(decimal isall = 0)
        {
            _IsAll = isall;
        }
        private decimal _IsAll;

        [RServicePropertyAttribute("p_nIsAll")]
        public decimal IsAll
        {
            get { return _IsAll; }
            set { _IsAll = value; }
        }
        private decimal _AgreeCategory;

        [RServicePropertyAttribute("p_nBACP")]
        public decimal AgreeCategory
        {
            get { return _AgreeCategory; }
            set { _AgreeCategory = value; }
        }

    }

    /// <summary>
    /// Shared scheme lists created once by the static constructor; every caller sees and refills
    /// the same instances.
    /// </summary>
    public static class ListChargeShemaStatic
    {
        static ChargeShema TempNull;
        static ListChargeShemaStatic()
        {
            // ListChargeShemaAll is read with IsAll 0 and All with IsAll 1. TempNull is the
            // placeholder with ID -1 that Load puts at the head of All. TempCollection is created
            // with IsAll 0 but is not filled here.
            ListChargeShemaAll = new ListChargeShema(0);
            All = new ListChargeShema(1);
            TempNull = new ChargeShema("<начисление процентов по счету не производится>", -1);
            TempCollection = new ListChargeShema(0);
        }

        /// <summary>
        /// Returns a new list without reading the database: it filters whatever ListChargeShemaAll
        /// holds, so Load must have filled that list first. The matching schemes are added as the
        /// same instances, not copies.
        /// </summary>
        public static ListChargeShema Reload(decimal typeTarrif)
        {
            ListChargeShema listShema = new ListChargeShema();
            listShema.Add(new ChargeShema { Name = "<значение не задано>" });
            foreach (ChargeShema some in ListChargeShemaAll)
            {
                if (some.TariffType == typeTarrif)
                    listShema.Add(some);
            }
            // The blank scheme goes in front of the text placeholder. If ListChargeShemaAll holds
            // tariff types 1, 2 and 1, Reload(1) returns the blank scheme, the placeholder, the
            // first scheme and the third scheme.
            listShema.Insert(0, new ChargeShema());
            return listShema;
        }

        public static ListChargeShema ListChargeShemaAll;
        public static ListChargeShema All;

        public static ListChargeShema TempCollection;

        /// <summary>
        /// Chooses one list from the static fields. If _IsNotAll is true and _AgreeCategory is
        /// above 0, it refills ListChargeShemaAll. If _IsNotAll is false and _AgreeCategoryAll is
        /// above 0, it refills All. When _IsNotAll is null or the matching category is 0 or less,
        /// nothing is read.
        /// </summary>
        public static void Load()
        {
            if (_IsNotAll.GetValueOrDefault() && _IsNotAll.HasValue && _AgreeCategory > 0)
            {
                ListChargeShemaAll.Clear();
                ListChargeShemaAll.AgreeCategory = _AgreeCategory;
                ListChargeShemaAll.Load();
            }
            else
            {
                // HasValue keeps a null _IsNotAll out of this branch, since GetValueOrDefault
                // would turn null into false.
                if (!_IsNotAll.GetValueOrDefault() && _IsNotAll.HasValue && _AgreeCategoryAll > 0)
                {
                    All.Clear();
                    All.AgreeCategory = _AgreeCategoryAll;
                    All.Load();
                    // Inserted after the read so the placeholder comes first. For example,
                    // _IsNotAll false and _AgreeCategoryAll 7 give All read for category 7, with
                    // TempNull at index 0.
                    All.Insert(0, TempNull);
                }
            }
        }

        /// <summary>
        /// Inputs for Load; they must be set before it is called, and they keep their values
        /// between calls.
        /// </summary>
        public static decimal _AgreeCategory = 0;
        public static decimal _AgreeCategoryAll = 0;
        public static bool? _IsNotAll = null;
        public static decimal _TypeTariff = 0;
    }

    /// <summary>
    /// One row of the category check list: an ID, its name, and whether its bit is set in the
    /// scheme's category flags.
    /// </summary>
    public class BankingAccomodationCategoryList
    {
        public BankingAccomodationCategoryList(decimal _ID, string _Name, bool _IsChecked)
        {
            ID = _ID;
            Name = _Name;
            IsChecked = _IsChecked;
        }
        public decimal ID { get; set; }
        public string Name { get; set; }
        public bool IsChecked { get; set; }
    }
    public static class FlagFromDecimal
    {
        /// <summary>
        /// Shared by every call, so a number with no case returns the previous call's flag, or the
        /// default RUniversalFlag value if none was set yet.
        /// </summary>
        static RUniversalFlag OutFlag;

        /// <summary>
        /// Maps 1 through 23 to fl1 through fl23 after truncating num to int; for example, 4.9 maps
        /// to fl4.
        /// </summary>
        public static RUniversalFlag GetFlag(decimal num)
        {
            switch ((int)num)
            {
                case 1:
                    OutFlag = RUniversalFlag.fl1;
                    break;
                case 2:
                    OutFlag = RUniversalFlag.fl2;
                    break;
                case 3:
                    OutFlag = RUniversalFlag.fl3;
                    break;
                case 4:
                    OutFlag = RUniversalFlag.fl4;
                    break;
                case 5:
                    OutFlag = RUniversalFlag.fl5;
                    break;
                case 6:
                    OutFlag = RUniversalFlag.fl6;
                    break;
                case 7:
                    OutFlag = RUniversalFlag.fl7;
                    break;
                case 8:
                    OutFlag = RUniversalFlag.fl8;
                    break;
                case 9:
                    OutFlag = RUniversalFlag.fl9;
                    break;
                case 10:
                    OutFlag = RUniversalFlag.fl10;
                    break;
                case 11:
                    OutFlag = RUniversalFlag.fl11;
                    break;
                case 12:
                    OutFlag = RUniversalFlag.fl12;
                    break;
                case 13:
                    OutFlag = RUniversalFlag.fl13;
                    break;
                case 14:
                    OutFlag = RUniversalFlag.fl14;
                    break;
                case 15:
                    OutFlag = RUniversalFlag.fl15;
                    break;
                case 16:
                    OutFlag = RUniversalFlag.fl16;
                    break;
                case 17:
                    OutFlag = RUniversalFlag.fl17;
                    break;
                case 18:
                    OutFlag = RUniversalFlag.fl18;
                    break;
                case 19:
                    OutFlag = RUniversalFlag.fl19;
                    break;
                case 20:
                    OutFlag = RUniversalFlag.fl20;
                    break;
                case 21:
                    OutFlag = RUniversalFlag.fl21;
                    break;
                case 22:
                    OutFlag = RUniversalFlag.fl22;
                    break;
                case 23:
                    OutFlag = RUniversalFlag.fl23;
                    break;

            }
            return OutFlag;
        }
    }
    /// <summary>
    /// Treats items as equal when their IDs match and ignores names; neither argument may be null
    /// because ID is read from both.
    /// </summary>
    public class BankingAccomodationCategoryComparer : EqualityComparer<IStandardCollectionItem>
    {

        public override bool Equals(IStandardCollectionItem x, IStandardCollectionItem y)
        {
            return (x.ID == y.ID);
        }

        public override int GetHashCode(IStandardCollectionItem obj)
        {
            return obj.ID.GetHashCode();
        }
    }
}
