using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Business.Card;
using QUARATOR.Card.Model;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    public class StandInCardCreatePoolViewModel : RBaseEditablePhaseViewModel
    {
        private StandInCardCreatePoolActivity activity;

        public StandInCardCreatePoolViewModel(IActivity activity)
            : base(activity)
        {
            // The cast yields null if a different activity type is passed, and OnInitialize reads
            // this field without a null check.
            this.activity = activity as StandInCardCreatePoolActivity;
        }

        protected override void OnInitialize()
        {
            if (!activity.CurrencyID.IsNull)
            {
                this.PresetCurrency = RCurrency.GetCurrency(activity.CurrencyID.Value.Value);
            }

            // Each parameter string is a list of "key=value" pairs, where the key is a bin range
            // ID, so every preset dictionary is looked up by SelectedBinRange.ID further down.
            Dictionary<decimal, decimal> pairs = this.ParsePairParameter(activity.CardCount.Value);
            foreach (KeyValuePair<decimal, decimal> pair in pairs)
            {
                this.PresetCardCount.Add(pair.Key, (int)pair.Value);
            }

            pairs = this.ParsePairParameter(activity.BinRangeAmounts.Value);
            foreach (KeyValuePair<decimal, decimal> pair in pairs)
            {
                this.PresetAmounts.Add(pair.Key, (int)pair.Value);
            }

            pairs = this.ParsePairParameter(activity.BinRangeCardGroups.Value);
            foreach (KeyValuePair<decimal, decimal> pair in pairs)
            {
                // A group value of zero or less maps to the empty card group. A positive value is
                // looked up by ID, and the entry is dropped if no group with that ID is found.
                ICardGroup cg = RCardGroupCollectionPull.EmptyCardGroup;
                if (pair.Value > 0)
                {
                    cg = RCardGroupCollectionPull.AllCardGroups.getByID(pair.Value);
                }
                if (cg != null)
                {
                    this.PresetGroups.Add(pair.Key, cg as RCardGroup);
                }
            }

            // Presets are applied only when at least one bin range passed the filter; otherwise no
            // pool is selected and the bound properties read from EmptyCardPool.
            if (this.CardsPool.Count > 0)
            {
                RCardGroup cg;
                int cardCount;
                foreach (RStandInCardCreationPool sccp in this.CardsPool)
                {
                    cg = null;
                    // A bin range with no preset group gets the empty group, and SetCardGroup then
                    // only clears that pool's online parameters.
                    if (!this.PresetGroups.TryGetValue(sccp.SelectedBinRange.ID, out cg))
                    {
                        cg = RCardGroupCollectionPull.EmptyCardGroup;
                    }
                    sccp.SelectedCardGroup = cg;
                    this.SetCardGroup(sccp.SelectedCardGroup, sccp);

                    sccp.SelectedDesign = RCardDesignCollectionPull.EmptyCardDesign as RCardDising;
                    sccp.SelectedCurrency = this.PresetCurrency != null ? this.PresetCurrency : RCurrency.Empty;

                    // cardCount is reused as the out variable for both preset dictionaries. Each
                    // value is applied only when its dictionary holds the range ID, so a pool
                    // without presets keeps its constructor defaults.
                    if (this.PresetCardCount.TryGetValue(sccp.SelectedBinRange.ID, out cardCount))
                    {
                        sccp.CardCount = (decimal)cardCount;
                    }
                    if (this.PresetAmounts.TryGetValue(sccp.SelectedBinRange.ID, out cardCount))
                    {
                        // A new sum is built only after SelectedCurrency is assigned, so it
                        // carries the preset currency. The preset is in minimal units: an entry
                        // "7=500" gives the range with ID 7 an AmountInMinimalUnit of 500.
                        sccp.Amount = new RSum(sccp.SelectedCurrency);
                        sccp.Amount.AmountInMinimalUnit = (decimal)cardCount;
                    }
                    sccp.Validate();
                }
                // Assigning through the property, not the field, runs the SelectedBinRange setter
                // for this pool, which rebuilds the lookup lists and raises every forwarded
                // notification before base.OnInitialize runs.
                this.SelectedCardPool = this.CardsPool[0];
            }
            base.OnInitialize();
        }

        /// <summary>
        /// Turns "12=5;34=0" into {12:5, 34:0}. Items without '=', or with an empty side, are
        /// skipped, and text after a second '=' is ignored. Non-integer text makes Int32.Parse
        /// throw, and a key that repeats makes Dictionary.Add throw. Null or empty input returns an
        /// empty dictionary.
        /// </summary>
        private Dictionary<decimal, decimal> ParsePairParameter(string paramValue)
        {
            Dictionary<decimal, decimal> result = new Dictionary<decimal, decimal>();
            if (!String.IsNullOrEmpty(paramValue))
            {
                string value = paramValue;
                string[] pairs = value.Split(';');
                string[] pair;
                foreach (string item in pairs)
                {
                    pair = item.Split('=');
                    if (pair.Length > 1 && !String.IsNullOrEmpty(pair[0]) && !String.IsNullOrEmpty(pair[1]))
                    {
                        result.Add((decimal)Int32.Parse(pair[0]), (decimal)Int32.Parse(pair[1]));
                    }
                }
            }

            return result;
        }

        private void ShowDatePeriod()
        {
            this.IsShowDatePeriod = true;
        }

        private void HideDatePeriod()
        {
            this.IsShowDatePeriod = false;
        }

        /// <summary>
        /// The period popup is offered only after a starting date exists, because SetDatePeriod
        /// counts from it.
        /// </summary>
        private bool CanShowDatePeriod()
        {
            return this.StartingDate != null;
        }

        private void SetDatePeriod()
        {
            if (this.CanSetDatePeriod())
            {
                try
                {
                    // The expiry is the day before the period's finish date: a finish date D gives
                    // D minus one day. If GetFinishPeriodDate returns null, the expiry becomes
                    // null.
                    this.DateOfExpiry = this.DatePeriod.GetFinishPeriodDate(this.StartingDate.Value)?.AddDays(-1d);
                }
                catch (RGeneralException)
                {
                    MessageBox.Show("Ошибка вычисления даты окончания действия карт", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // The popup closes whether or not the calculation succeeded. When CanSetDatePeriod
                // fails, nothing changes and the popup stays open.
                this.IsShowDatePeriod = false;
            }
        }

        private bool CanSetDatePeriod()
        {
            // NumberOfPeriods starts as null, and null > 0 is false, so the command stays disabled
            // until the user picks a type and a positive count.
            return this.DatePeriod.PeriodTypeCode != RPeriodCode.None
                && this.DatePeriod.NumberOfPeriods > 0
                && this.StartingDate != null;
        }

        /// <summary>
        /// Builds per-property errors for the selected pool only. All messages for one property are
        /// joined on separate lines and stored under that property name. With no selection, it
        /// validates EmptyCardPool.
        /// </summary>
        private void ValidateParameters()
        {
            this.ClearErrors();
            this.SelectedCardPool.Validate();
            StringBuilder sb;
            bool first;
            foreach (ICardValidationError error in this.SelectedCardPool.ValidationErrors)
            {
                sb = new StringBuilder();
                first = true;
                foreach (IError err in error.Errors)
                {
                    if (!first)
                    {
                        sb.AppendLine();
                    }
                    sb.Append(err.Parameters);
                    first = false;
                }
                this.AddError(error.PropertyName, sb.ToString());
            }
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            // Both error stores are cleared after base.OnValidate, so the result reflects only the
            // checks below.
            this.ErrorCollection.Clear();
            this.ClearErrors();

            // CardCount is nullable and null > 0 is false, so pools with no count are treated as
            // not being issued, both here and in Save.
            if (this.CardsPool.Where(p => p.CardCount > 0).Count() == 0)
            {
                this.SetError("TEXT", "Не задано ни одного диапазона для выпуска карт");
            }

            IErrorCollection errors;
            string message;
            foreach (RStandInCardCreationPool sccp in this.CardsPool.Where(p => p.CardCount > 0))
            {
                errors = sccp.Validate();
                foreach (IError error in errors)
                {
                    // Each message is prefixed with the bin range name so errors from different
                    // pools can be told apart. The IsError flag decides whether it is wrapped as a
                    // warning or an error.
                    message = "Диапазон " + sccp.SelectedBinRange.Name + ": " + error.Text;
                    IError res;
                    if (!error.IsError)
                    {
                        res = new RWarning(error.Code, message);
                    }
                    else
                    {
                        res = new RError(error.Code, message);
                    }
                    this.SetErrorOrWarning(res);
                }
            }
        }

        protected override void OnOkCommand()
        {
            // base.OnOkCommand runs only after a successful save, so a failed save keeps the
            // screen open with the errors shown.
            bool saved = this.Save();

            if (saved)
            {
                base.OnOkCommand();
            }
        }

        protected override void OnCloseCommand()
        {
            /// Перехватить ошибки (Очистить и добавить отмену) и вызвать обработчик базового класса
            this.ScriptState.ErrorCollection.Clear();
            this.ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }

        /// <summary>
        /// All pools with a positive card count go through one provider and one transaction: either
        /// every request commits, or the transaction rolls back and nothing is saved. Returns true
        /// only after Commit succeeds.
        /// </summary>
        private bool Save()
        {
            bool result = false;

            using (IRSaveProvider saver = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    saver.BeginTransaction(this.ScriptState);
                    RCreateStandInCardPoolAdapter request;
                    foreach (RStandInCardCreationPool sccp in this.CardsPool.Where(p => p.CardCount > 0))
                    {
                        request = new RCreateStandInCardPoolAdapter(sccp, this.ScriptState);
                        request.Execute(saver);
                    }

                    saver.Commit();
                    result = true;
                }
                catch (RGeneralException exc)
                {
                    // The IsTransactionActive check covers a failure inside BeginTransaction,
                    // where there is nothing to roll back. Both catch blocks handle the error the
                    // same way; they differ only in the exception type they show.
                    if (saver.IsTransactionActive)
                    {
                        saver.Rollback();
                    }
                    this.ShowErrors(exc);
                }
                catch (Exception exc)
                {
                    if (saver.IsTransactionActive)
                    {
                        saver.Rollback();
                    }
                    this.ShowErrors(exc);
                }
            }

            return result;
        }

        /// <summary>
        /// The group is compared by reference with the empty-group singleton. A real group replaces
        /// the pool's design with the group's design, or with the empty design if the group has
        /// none, and replaces all online parameters with a copy of the group's. For the empty
        /// group, the online parameters are only cleared and the design stays as it is.
        /// </summary>
        private void SetCardGroup(RCardGroup cardGroup, RStandInCardCreationPool sccp)
        {
            if (cardGroup != RCardGroupCollectionPull.EmptyCardGroup)
            {
                sccp.SelectedDesign = (cardGroup.CardDesign != null ? cardGroup.CardDesign : RCardDesignCollectionPull.EmptyCardDesign) as RCardDising;
                sccp.SetNullOnlineParameters();
                cardGroup.OnlineParameters.CopyAllOnlineParametersTo(sccp.OnlineParameters, true);
            }
            else
            {
                sccp.SetNullOnlineParameters();
            }
        }

        #region Свойства

        private RStandInCardCreationPoolCollection cardsPool;
        /// <summary>
        /// Built once, on first read, with one pool per entry of CardBinRanges, in the same name
        /// order. Later changes to the ranges do not rebuild it.
        /// </summary>
        public RStandInCardCreationPoolCollection CardsPool
        {
            get
            {
                if (this.cardsPool == null)
                {
                    this.cardsPool = new RStandInCardCreationPoolCollection();
                    RStandInCardCreationPool ccp;
                    foreach (RCardRange binRange in this.CardBinRanges)
                    {
                        ccp = new RStandInCardCreationPool(binRange);
                        this.cardsPool.Add(ccp);
                    }
                }
                return this.cardsPool;
            }
        }

        private RStandInCardCreationPool emptyCardPool;
        /// <summary>
        /// A placeholder pool with no bin range. It lets the forwarding properties read through
        /// SelectedCardPool without null checks when nothing is selected.
        /// </summary>
        private RStandInCardCreationPool EmptyCardPool
        {
            get
            {
                if (this.emptyCardPool == null)
                {
                    this.emptyCardPool = new RStandInCardCreationPool(null);
                }
                return emptyCardPool;
            }
        }

        private RStandInCardCreationPool selectedCardPool;
        /// <summary>
        /// Setting null makes the getter fall back to EmptyCardPool, and the bin-range logic is
        /// skipped. A non-null value runs the SelectedBinRange setter and its list rebuilds. The
        /// notifications below are raised because those properties all read from the selected pool.
        /// </summary>
        public RStandInCardCreationPool SelectedCardPool
        {
            get
            {
                if (this.selectedCardPool == null)
                {
                    return this.EmptyCardPool;
                }
                return this.selectedCardPool;
            }
            set
            {
                this.selectedCardPool = value;
                this.RaisePropertyChanged(() => this.SelectedCardPool);
                if (this.selectedCardPool != null)
                {
                    this.SelectedBinRange = this.selectedCardPool.SelectedBinRange;
                }

                /// Группа карт
                this.RaisePropertyChanged(() => this.SelectedCardGroup);
                /// Card Count
                this.RaisePropertyChanged(() => this.CardCount);
                /// Embossing Comany
                this.RaisePropertyChanged(() => this.EmbossingCompanyName);
                /// StartDate
                this.RaisePropertyChanged(() => this.StartingDate);
                /// FinishDate
                this.RaisePropertyChanged(() => this.DateOfExpiry);
                /// Starting Ammount
                this.RaisePropertyChanged(() => this.Amount);
                /// OnlineParams
                this.RaisePropertyChanged(() => this.OnlineParameters);
            }
        }

        public decimal? CardCount
        {
            get
            {
                return this.SelectedCardPool.CardCount;
            }
            set
            {
                // Every editing setter that ends in ValidateParameters refreshes the field errors
                // of the selected pool right after the change.
                this.SelectedCardPool.CardCount = value;
                this.RaisePropertyChanged(() => this.CardCount);
                this.ValidateParameters();
            }
        }

        private RCardDataRangeCollection cardBinRanges;
        public RCardDataRangeCollection CardBinRanges
        {
            get
            {
                if (this.cardBinRanges == null)
                {
                    RCardDataRangeCollection cbrs = RCardDataRangeCollectionPull.GetCardRangesForDepartmentID(this.ScriptState.OWID);
                    // Keeps only ranges that are not block ranges, not prepared-card ranges and
                    // are for emergency cards, sorted by name. The result is cached and feeds
                    // CardsPool.
                    this.cardBinRanges = new RCardDataRangeCollection(cbrs.Where(p => !p.IsBlockRange && !p.IsPreparedCardRange && p.IsForEmergencyCard).OrderBy(p => p.Name));
                }
                return this.cardBinRanges;
            }
        }

        public RCardRange SelectedBinRange
        {
            get
            {
                return this.SelectedCardPool.SelectedBinRange;
            }
            set
            {
                // The current design and group, and the currency (or PresetCurrency when one is
                // set), are read before the range changes. After the range changes they are
                // written back, with null replaced by the matching empty placeholder.
                RCardDising design = this.SelectedDesign;
                RCardGroup cg = this.SelectedCardGroup;
                RCurrency currency = this.SelectedCurrency as RCurrency;
                if (this.PresetCurrency != null)
                {
                    currency = this.PresetCurrency as RCurrency;
                }

                this.SelectedCardPool.SelectedBinRange = value;
                this.RaisePropertyChanged(() => this.SelectedBinRange);

                // Clearing the cached lists makes Currencies, Designs and CardGroups rebuild for
                // the new range on their next read.
                this.currencies = null;
                this.RaisePropertyChanged(() => this.Currencies);
                this.SelectedCardPool.SelectedCurrency = currency != null ? currency : RCurrency.Empty;

                this.designs = null;
                this.RaisePropertyChanged(() => this.Designs);
                this.SelectedCardPool.SelectedDesign = design != null ? design : RCardDesignCollectionPull.EmptyCardDesign as RCardDising;

                this.cardGroups = null;
                this.RaisePropertyChanged(() => this.CardGroups);
                this.SelectedCardPool.SelectedCardGroup = cg != null ? cg : RCardGroupCollectionPull.EmptyCardGroup;

                this.RaisePropertyChanged(() => this.SelectedCurrency);
                this.RaisePropertyChanged(() => this.SelectedDesign);
                this.RaisePropertyChanged(() => this.SelectedCardGroup);

                this.ValidateParameters();
            }
        }

        private List<ICurrency> currencies;
        /// <summary>
        /// A cached list with the selected range's pool currencies sorted by name and
        /// RCurrency.Empty at index 0. With no range, it holds only the empty entry.
        /// </summary>
        public List<ICurrency> Currencies
        {
            get
            {
                if (currencies == null)
                {
                    currencies = new List<ICurrency>();
                    if (this.SelectedBinRange != null)
                    {
                        this.currencies.AddRange(this.SelectedBinRange.AvailablePoolCurrencies.OrderBy(p => p.Name).ToList());
                    }
                    this.currencies.Insert(0, RCurrency.Empty);
                }
                return this.currencies;
            }
        }

        public ICurrency SelectedCurrency
        {
            get
            {
                return this.SelectedCardPool.SelectedCurrency;
            }
            set
            {
                this.SelectedCardPool.SelectedCurrency = value;
                this.RaisePropertyChanged(() => this.SelectedCurrency);
                this.ValidateParameters();
            }
        }

        public decimal? Amount
        {
            get
            {
                // Reads through the pool's Amount sum, so both getter and setter need
                // SelectedCardPool.Amount to be non-null.
                return this.SelectedCardPool.Amount.Amount;
            }
            set
            {
                this.SelectedCardPool.Amount.Amount = value;
                this.RaisePropertyChanged(() => this.Amount);
                this.ValidateParameters();
            }
        }

        private List<ICardDising> designs;
        public List<ICardDising> Designs
        {
            get
            {
                if (designs == null)
                {
                    designs = new List<ICardDising>();
                    if (this.SelectedBinRange != null)
                    {
                        // Only designs in the Actual state are offered.
                        designs.AddRange(this.SelectedBinRange.AvailablePoolDesigns.Where(p => p.ApplicationState == CardDesingStates.Actual).OrderBy(o => o.Name).ToList());
                    }
                    // The empty design goes at index 0 so that "no design" can be chosen, matching
                    // the placeholder that SetCardGroup and the SelectedBinRange setter assign.
                    designs.Insert(0, RCardDesignCollectionPull.EmptyCardDesign);
                }
                return this.designs;
            }
        }

        public RCardDising SelectedDesign
        {
            get
            {
                return this.SelectedCardPool.SelectedDesign;
            }
            set
            {
                // Unlike the other editing setters, this one does not run ValidateParameters.
                this.SelectedCardPool.SelectedDesign = value;
                this.RaisePropertyChanged(() => this.SelectedDesign);
            }
        }

        public string EmbossingCompanyName
        {
            get
            {
                return this.SelectedCardPool.EmbossingCompanyName;
            }
            set
            {
                this.SelectedCardPool.EmbossingCompanyName = value;
                this.RaisePropertyChanged(() => this.EmbossingCompanyName);
            }
        }

        public DateTime? DateOfExpiry
        {
            get
            {
                return this.SelectedCardPool.DateOfExpiry;
            }
            set
            {
                this.SelectedCardPool.DateOfExpiry = value;
                this.RaisePropertyChanged(() => this.DateOfExpiry);
                this.ValidateParameters();
            }
        }

        public DateTime? StartingDate
        {
            get
            {
                return this.SelectedCardPool.StartingDate;
            }
            set
            {
                // Besides revalidating, this value decides whether ShowDatePeriodCommand and
                // SetDatePeriodCommand can run.
                this.SelectedCardPool.StartingDate = value;
                this.RaisePropertyChanged(() => this.StartingDate);
                this.ValidateParameters();
            }
        }

        private bool isShowDatePeriod;
        /// <summary>
        /// Opened by ShowDatePeriodCommand; closed by HideDatePeriodCommand and by SetDatePeriod
        /// once a period has been applied.
        /// </summary>
        public bool IsShowDatePeriod 
        {
            get
            {
                return isShowDatePeriod;
            }
            set
            {
                this.isShowDatePeriod = value;
                this.RaisePropertyChanged(() => this.IsShowDatePeriod);
            }
        }

        private RDatePeriodDuration datePeriod;
        /// <summary>
        /// Created on first read with type None and null counts, so CanSetDatePeriod is false until
        /// the user fills it in.
        /// </summary>
        public RDatePeriodDuration DatePeriod
        {
            get
            {
                if (this.datePeriod == null)
                {
                    this.datePeriod = new RDatePeriodDuration();
                    this.datePeriod.PeriodTypeCode = RPeriodCode.None;
                    this.datePeriod.NumberOfPeriods = null;
                    this.datePeriod.AdditionDays = null;
                }
                return this.datePeriod;
            }
        }

        private List<RPeriodCode> availablePeriodTypeDuration;
        /// <summary>
        /// Only Day, Month and Year are offered; None, the initial value, cannot be chosen again
        /// from this list.
        /// </summary>
        public List<RPeriodCode> AvailablePeriodTypeDuration
        {
            get
            {
                if (this.availablePeriodTypeDuration == null)
                {
                    this.availablePeriodTypeDuration = new List<RPeriodCode>();
                    this.availablePeriodTypeDuration.Add(RPeriodCode.Day);
                    this.availablePeriodTypeDuration.Add(RPeriodCode.Month);
                    this.availablePeriodTypeDuration.Add(RPeriodCode.Year);
                }
                return this.availablePeriodTypeDuration;
            }
        }

        private ICurrency presetCurrency;
        /// <summary>
        /// Filled from the activity in OnInitialize. When set, it overrides the pool's own currency
        /// each time the SelectedBinRange setter runs.
        /// </summary>
        public ICurrency PresetCurrency 
        {
            get
            {
                return this.presetCurrency;
            }
            set
            {
                this.presetCurrency = value;
                this.RaisePropertyChanged(() => this.PresetCurrency);
            }
        }

        private Dictionary<decimal, int> presetCardCount;
        /// <summary>
        /// Maps a bin range ID to a preset card count, filled from the activity's card count
        /// parameter.
        /// </summary>
        public Dictionary<decimal, int> PresetCardCount
        {
            get
            {
                if (this.presetCardCount == null)
                {
                    this.presetCardCount = new Dictionary<decimal, int>();
                }
                return this.presetCardCount;
            }
            set
            {
                this.presetCardCount = value;
                this.RaisePropertyChanged(() => this.PresetCardCount);
            }
        }

        private RCardGroupCollection cardGroups;
        public RCardGroupCollection CardGroups
        {
            get
            {
                // Stays null while no range is selected, unlike Currencies and Designs, which then
                // hold only their empty entry.
                if (this.cardGroups == null && this.SelectedBinRange != null)
                {
                    // Keeps the department's groups that are bound to the selected range, pass the
                    // same range checks as CardBinRanges and are not obsolete, sorted by name,
                    // with the empty group at index 0.
                    this.cardGroups = new RCardGroupCollection
                    (
                        RCardGroupCollectionPull.GetCardGroupsForDepartmentID(this.ScriptState.OWID).Where
                        (
                            p =>
                            !p.CardBinRange.IsBlockRange 
                            && !p.CardBinRange.IsPreparedCardRange
                            && p.CardBinRange.IsForEmergencyCard
                            && p.CardBinRange.ID == this.SelectedBinRange.ID
                            && !p.IsObsolete
                        ).OrderBy(p => p.Name)
                    );
                    cardGroups.Insert(0, RCardGroupCollectionPull.EmptyCardGroup);
                }
                return this.cardGroups;
            }
        }

        public RCardGroup SelectedCardGroup
        {
            get
            {
                return this.SelectedCardPool.SelectedCardGroup;
            }
            set
            {
                // Choosing a group applies its design and online parameters to the pool through
                // SetCardGroup, so OnlineParameters and SelectedDesign are re-raised as well.
                this.SelectedCardPool.SelectedCardGroup = value;
                this.RaisePropertyChanged(() => this.SelectedCardGroup);
                if (this.SelectedCardPool.SelectedCardGroup != null)
                {
                    this.SetCardGroup(this.SelectedCardPool.SelectedCardGroup, this.SelectedCardPool);
                    this.RaisePropertyChanged(() => this.OnlineParameters);
                    this.RaisePropertyChanged(() => this.SelectedDesign);
                }
            }
        }

        private Dictionary<decimal, int> presetAmounts;
        /// <summary>
        /// Maps a bin range ID to a preset amount in minimal currency units.
        /// </summary>
        public Dictionary<decimal, int> PresetAmounts
        {
            get
            {
                if (this.presetAmounts == null)
                {
                    this.presetAmounts = new Dictionary<decimal, int>();
                }
                return this.presetAmounts;
            }
            set
            {
                this.presetAmounts = value;
                this.RaisePropertyChanged(() => this.PresetAmounts);
            }
        }

        private Dictionary<decimal, RCardGroup> presetGroups;
        /// <summary>
        /// Maps a bin range ID to a preset card group. IDs whose group was not found are left out.
        /// </summary>
        public Dictionary<decimal, RCardGroup> PresetGroups
        {
            get
            {
                if (this.presetGroups == null)
                {
                    this.presetGroups = new Dictionary<decimal, RCardGroup>();
                }
                return this.presetGroups;
            }
            set
            {
                this.presetGroups = value;
                this.RaisePropertyChanged(() => this.PresetGroups);
            }
        }

        public RCardOnlineParameters OnlineParameters
        {
            get
            {
                return this.SelectedCardPool.OnlineParameters;
            }
        }


        private IList<ICardLimitActivityBase> LimitActivitiesList
        {
            get
            {
                return this.SelectedCardPool.LimitActivitiesList;
            }
        }

        RCardValidationErrorCollection onlineParametersValidationErrors;

        public RCardValidationErrorCollection OnlineParametersValidationErrors
        {
            get { return onlineParametersValidationErrors; }
            // Assigning new online-parameter errors triggers a revalidation of the selected pool.
            set { onlineParametersValidationErrors = value; this.RaisePropertyChanged(() => this.OnlineParametersValidationErrors); this.ValidateParameters(); }
        }


        #endregion

        #region Команды

        public ICommand ShowDatePeriodCommand
        {
            get
            {
                // Each read returns a new command wrapper around the same handler and can-execute
                // method.
                return new RDelegateCommand(this.ShowDatePeriod, this.CanShowDatePeriod);
            }
        }

        public ICommand HideDatePeriodCommand
        {
            get
            {
                return new RDelegateCommand(this.HideDatePeriod);
            }
        }

        public ICommand SetDatePeriodCommand
        {
            get
            {
                return new RDelegateCommand(this.SetDatePeriod, this.CanSetDatePeriod);
            }
        }
        #endregion
    }
}
