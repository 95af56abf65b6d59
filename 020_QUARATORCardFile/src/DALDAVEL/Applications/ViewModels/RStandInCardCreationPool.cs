using System;
using System.Collections.Generic;
namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    using QUARATOR.Business.Card;
    using QUARATOR.Business.Money;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Card.Model;
    using QUARATOR.Card.Model.Implementation;

    public class RStandInCardCreationPool : RBaseObject
    {
        #region Fields

        private decimal? cardCount;
        private RCardRange selectedBinRange;
        private ICurrency currency;
        private RCardDising selectedDesign;
        private string embossingCompanyName;
        private DateTime? startingDate;
        private DateTime? dateOfExpiry;
        private RCardGroup selectedCardGroup;
        private RCardOnlineParameters onlineParameters;
        private IList<ICardLimitActivityBase> limitActivitiesList;
        private ISum amount;
        private RCardValidationErrorCollection validationErrors;

        #endregion

        #region Constructors

        /// <summary>
        /// Starts from the database system date, which the StartingDate setter moves to the first
        /// of its month, and asks the bin range for an expiry from that start. The DateOfExpiry
        /// setter then moves that expiry to the last day of its month. With a null bin range or no
        /// system date, the expiry stays null.
        /// </summary>
        public RStandInCardCreationPool(RCardRange binRange)
        {
            this.SelectedBinRange = binRange;
            this.StartingDate = REnvironment.Current.SystemPreferences.DBSysdate;
            if (this.StartingDate.HasValue && this.SelectedBinRange != null)
            {
                this.DateOfExpiry = this.SelectedBinRange.GetCardDateOfExpiry(null, this.StartingDate.Value);
            }
        }
        #endregion
        #region Properties

        public decimal? CardCount
        {
            get
            {
                return this.cardCount;
            }
            set
            {
                this.cardCount = value;
                this.RaisePropertyChanged(() => this.CardCount);
                this.RaisePropertyChanged(() => this.IsSetCount);
            }
        }

        public bool IsSetCount
        {
            get
            {
                decimal? count = this.CardCount;
                // A null count already makes count > 0 false, so the null test does not change the
                // result; zero and negative counts also give false.
                return count > 0 && count != null;
            }
        }

        public RCardRange SelectedBinRange
        {
            get
            {
                return this.selectedBinRange;
            }
            set
            {
                this.selectedBinRange = value;
                this.RaisePropertyChanged(() => this.SelectedBinRange);
            }
        }

        public ICurrency SelectedCurrency
        {
            get
            {
                return this.currency;
            }
            set
            {
                this.currency = value;
                this.RaisePropertyChanged(() => this.SelectedCurrency);
                // Reading Amount creates the sum if needed, so the sum's currency is updated on
                // every call to this setter.
                this.Amount.Currency = this.currency;
                this.RaisePropertyChanged(() => this.Amount.Amount );
            }
        }

        public RCardDising SelectedDesign
        {
            get
            {
                return this.selectedDesign;
            }
            set
            {
                this.selectedDesign = value;
                this.RaisePropertyChanged(() => this.SelectedDesign);
            }
        }

        public string EmbossingCompanyName
        {
            get
            {
                // Turns null into an empty string, so readers, including the service adapter,
                // never receive null.
                if (string.IsNullOrEmpty(this.embossingCompanyName))
                {
                    this.embossingCompanyName = string.Empty;
                }
                return this.embossingCompanyName;
            }
            set
            {
                this.embossingCompanyName = value;
                this.RaisePropertyChanged(() => this.EmbossingCompanyName);
            }
        }

        public DateTime? DateOfExpiry
        {
            get
            {
                return this.dateOfExpiry;
            }
            set
            {
                if (value.HasValue)
                {
                    // Moves the date to the last day of its month, with leap years handled by
                    // DaysInMonth, and drops the time of day. For example, the 10th of February in
                    // a leap year becomes the 29th.
                    this.dateOfExpiry = new DateTime(value.Value.Year, value.Value.Month
                        , DateTime.DaysInMonth(value.Value.Year, value.Value.Month));
                }
                else
                {
                    this.dateOfExpiry = null;
                }
                this.RaisePropertyChanged(() => this.DateOfExpiry);
            }
        }

        public DateTime? StartingDate
        {
            get
            {
                return this.startingDate;
            }
            set
            {
                if (value.HasValue)
                {
                    // Moves the date to midnight on the first of its month, whatever day was
                    // given.
                    this.startingDate = new DateTime(value.Value.Year, value.Value.Month, 1);
                }
                else
                {
                    this.startingDate = null;
                }
                this.RaisePropertyChanged(() => this.StartingDate);
            }
        }

        public RCardGroup SelectedCardGroup
        {
            get
            {
                return this.selectedCardGroup;
            }

           set
            {
                this.selectedCardGroup = value;
                this.RaisePropertyChanged(() => this.SelectedCardGroup);
            }
        }

        public ISum Amount
        {
            get 
            {

                if (this.amount == null)
                {
                    // Created with whatever currency is selected at first read, which may still be
                    // null; the SelectedCurrency setter updates it later.
                    this.amount = new RSum(this.SelectedCurrency);
                }
                
                return this.amount;
            }
            set 
            { 
                this.amount = value;
                this.RaisePropertyChanged(() => this.Amount);
            }
        }

        public void SetNullOnlineParameters()
        {
            // Clearing both makes the next OnlineParameters read build new defaults with the
            // current currency and a fresh limit-activity list.
            this.onlineParameters = null;
            this.limitActivitiesList = null;
        }

        public RCardOnlineParameters OnlineParameters
        {
            get 
            {
                if (this.onlineParameters == null)
                {
                    // Builds default parameters when none exist yet, using the resident currency
                    // if no currency is selected. It is given this object's LimitActivitiesList,
                    // the same list that Validate walks.
                    this.onlineParameters = new RCardOnlineParameters(
                        255.0m
                        , 0.0m
                        , this.SelectedCurrency ?? QUARATOR.Business.Money.RCurrency.ResidentCurrency
                        , 0.0m
                        , 0.0m
                        , 15m
                        , 1911m
                        , this.LimitActivitiesList
                        );
                }

                return this.onlineParameters;
            }
        }

        internal IList<ICardLimitActivityBase> LimitActivitiesList
        {
            get
            {
                if (this.limitActivitiesList == null)
                {
                    // This is a new list filled from the empty activity collection, so adding to
                    // or removing from it leaves that source collection unchanged.
                    this.limitActivitiesList = new List<ICardLimitActivityBase>(
                        new RCardLimitActivityCollection().EmptyLimitActivityCollection);
                }
                return this.limitActivitiesList;
            }
        }

        public RCardValidationErrorCollection ValidationErrors
        {
            get
            {
                if (this.validationErrors == null)
                {
                    this.validationErrors = new RCardValidationErrorCollection();
                }

                return this.validationErrors;
            }
        }

        public bool IsOk
        {
            get
            {
                // Counts only the errors recorded in ValidationErrors by the last Validate call.
                // Errors from limit activities go into Validate's result but not into this
                // collection.
                return this.ValidationErrors.Count == 0;
            }
        }

        public IErrorCollection Validate()
        {
            RErrorCollection result = new RErrorCollection();
            // Cleared first so errors from an earlier run do not linger. Every check below runs,
            // so several errors can be reported at once.
            this.ValidationErrors.Clear();
            if (!(this.CardCount > 0 && this.CardCount != null))
            {
                result.Add((IError)this.ValidationErrors.SetError("Не задано количество карт", "CardCount"));
            }

            if (this.SelectedBinRange == null)
            {
                result.Add((IError)this.ValidationErrors.SetError("Не задан диапазон номеров", "SelectedBinRange"));
            }

            if (this.StartingDate == null)
            {
                result.Add((IError)this.ValidationErrors.SetError("Не указана дата начала действия", "StartingDate"));
            }

            if (this.DateOfExpiry == null)
            {
                result.Add((IError)this.ValidationErrors.SetError("Не указана дата окончания действия", "DateOfExpiry"));
            }
            else if (this.StartingDate != null)
            {
                // Both dates are compared by month only, so an expiry in the same month as the
                // start passes. For example, a start in May with an expiry in April fails.
                DateTime startingDate = this.StartingDate.Value;
                startingDate = new DateTime(startingDate.Year, startingDate.Month, 1);
                DateTime endingDate = this.DateOfExpiry.Value;
                endingDate = new DateTime(endingDate.Year, endingDate.Month, 1);
                if (endingDate < startingDate)
                {
                    result.Add((IError)this.ValidationErrors.SetError(
                            "Дата начала больше даты окончания действия", "DateOfExpiry"));
                }
            }

            // The Empty currency sentinel counts as no currency, matching the adapter, which sends
            // it as null.
            if (this.SelectedCurrency == null || this.SelectedCurrency == QUARATOR.Business.Money.RCurrency.Empty)
            {
                result.Add((IError)this.ValidationErrors.SetError("Не задана валюта карт", "SelectedCurrency"));
            }

            // Amount is created on read, so it is null only if it was set to null. A null or
            // non-positive minimal-unit amount is rejected.
            if (this.Amount == null || !(this.Amount.AmountInMinimalUnit > 0 && this.Amount.AmountInMinimalUnit != null))
            {
                result.Add((IError)this.ValidationErrors.SetError("Не задана сумма лимита карты", "Amount"));
            }

            // Errors held by each limit activity's own validation collection are added to the
            // returned result only.
            foreach (ICardLimitActivityBase item in this.LimitActivitiesList)
            {
                foreach (IError err in item.ValidationErrors.AllErrors)
                {
                    result.AddRange(item.ValidationErrors.AllErrors);
                }
            }

            // Notifies bindings that IsOk may have changed, since IsOk is computed from
            // ValidationErrors.
            this.RaisePropertyChanged(() => this.IsOk);
            return result;
        }

        #endregion
    }
}
