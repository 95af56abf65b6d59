/*
 * Holds the schedule screen's working values and its bindable enable and visibility flags. Initial
 * loads the agreement, its postponement data and the schedules through ReadAll. CalcSumSsud totals
 * the debt rows and updates the undistributed debt. GetRates fetches the rate into _epsRate. Each
 * database step takes a provider from the pool and disposes it right after Execute, so the
 * adapters keep their results after the connection is returned.
 */
using System;
using System.Linq;
using QUARATOR.Agree.Agree;
using QUARATOR.Agree.DALDAVEL.Activity;
using QUARATOR.Business.Agree;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// The working values of the schedule calculation and the enabling and visibility flags
    /// that the view binds to.
    /// </summary>
    internal partial class GraphCreditPaysViewModel
    {
        #region Calculation values

        /// <summary>Date the schedule is calculated from.</summary>
        protected DateTime? Ovef;
        /// <summary>Expiration date of the schedule.</summary>
        protected DateTime? Dtex;
        /// <summary>Latest expiration date the product allows.</summary>
        protected DateTime? DtexMax;
        /// <summary>Earliest, previous and last expiration dates of the early-repaid debt rows.</summary>
        protected DateTime? FirstExpd;
        protected DateTime? PrevExpd;
        protected DateTime? LastExpd;
        /// <summary>Latest repayment date of the debt schedule.</summary>
        protected DateTime? MaxLrpd;
        /// <summary>Sum the schedule is built for, in minimal units.</summary>
        protected decimal? Mind;
        /// <summary>Total of the early repaid sums.</summary>
        protected decimal? MaxNros;
        /// <summary>Full sum of the credit over its tranches.</summary>
        protected decimal FullSumCredit;
        /// <summary>Number of tranches of the credit.</summary>
        protected int TranshCount;
        /// <summary>Whether the credit has been given out.</summary>
        protected bool IsCreditRealize;
        /// <summary>Whether the calculation returned errors.</summary>
        protected bool Berror;
        /// <summary>Whether the schedules were changed and are not saved.</summary>
        protected bool bChanges;

        /// <summary>Mode of the last calculation: 1 debt, 2 interest, 3 commission, 4 all.</summary>
        public int? ModeCalc { get; set; }
        /// <summary>Number of periods of repayment.</summary>
        public decimal PerCount { get; set; }
        /// <summary>Sum of a period's payment.</summary>
        public decimal? Part { get; set; }
        /// <summary>Sum of the first period.</summary>
        public decimal? Osum1 { get; set; }
        /// <summary>Postponement of interest, in periods.</summary>
        public decimal? Prpp { get; set; }
        /// <summary>Postponement of debt, in periods.</summary>
        public decimal? Rrpp { get; set; }
        /// <summary>New payment day.</summary>
        public decimal? Day { get; set; }
        /// <summary>Method of distributing the postponed interest.</summary>
        public string Incdpp { get; set; }

        /// <summary>
        /// Postponement data of the agreement.
        /// </summary>
        public GetPostponeAdapter PostponeData
        {
            // Only Initial assigns it here. When _idAgree is 0, Initial returns before assigning
            // it.
            get { return _postponeData; }
        }

        /// <summary>
        /// Activity that shows the history of postponements and payment day changes.
        /// </summary>
        public HistoryPostponeActivity HistPostponeAcitivity
        {
            get
            {
                // Built on the first get with the agreement ID and type at that moment. Later gets
                // return the same instance, so a later change of _idAgree does not reach it.
                return _histPostponeActivity ?? (_histPostponeActivity = new HistoryPostponeActivity
                {
                    AgreementId = new NumberWrapper(_idAgree),
                    TypeAgreement = new NumberWrapper(_typeIdAgree)
                });
            }
        }

        #endregion

        #region Flags

        /// <summary>
        /// Computed on every read and has no setter, so it raises no change notification of its
        /// own.
        /// </summary>
        public bool IsEnabledMethodDistPerc
        {
            get { return IsGeneralPostpone || IsPercPostpone; }
        }

        /// <summary>
        /// Like every flag below, the setter stores the value and notifies the view through the
        /// property lambda. The old value is not compared, so assigning the same value notifies
        /// again.
        /// </summary>
        public bool IsVisiblePostponeGroupBox
        {
            get { return _isVisiblePostponeGroupBox; }
            set
            {
                _isVisiblePostponeGroupBox = value;
                NotifyPropertyChanged(() => IsVisiblePostponeGroupBox);
            }
        }

        public bool IsVisibleMethodDistrPerc
        {
            get { return _isVisibleMethodDistrPerc; }
            set
            {
                _isVisibleMethodDistrPerc = value;
                NotifyPropertyChanged(() => IsVisibleMethodDistrPerc);
            }
        }

        public bool IsVisiblePaymentDayCheckBox
        {
            get { return _isVisiblePaymentDayCheckBox; }
            set
            {
                _isVisiblePaymentDayCheckBox = value;
                NotifyPropertyChanged(() => IsVisiblePaymentDayCheckBox);
            }
        }

        public bool IsVisiblePaymentDayTextBox
        {
            get { return _isVisiblePaymentDayTextBox; }
            set
            {
                _isVisiblePaymentDayTextBox = value;
                NotifyPropertyChanged(() => IsVisiblePaymentDayTextBox);
            }
        }

        public bool IsVisiblePaymentDayTextBlock
        {
            get { return _isVisiblePaymentDayTextBlock; }
            set
            {
                _isVisiblePaymentDayTextBlock = value;
                NotifyPropertyChanged(() => IsVisiblePaymentDayTextBlock);
            }
        }

        public bool IsVisibleEditStatusSsud
        {
            get { return _isVisibleEditStatusSsud; }
            set
            {
                _isVisibleEditStatusSsud = value;
                NotifyPropertyChanged(() => IsVisibleEditStatusSsud);
            }
        }

        public bool IsVisibleCalcBut
        {
            get { return _isVisibleCalcBut; }
            set
            {
                _isVisibleCalcBut = value;
                NotifyPropertyChanged(() => IsVisibleCalcBut);
            }
        }

        public bool IsVisibleHistoryPostpone
        {
            get { return _isVisibleHistoryPostpone; }
            set
            {
                _isVisibleHistoryPostpone = value;
                NotifyPropertyChanged(() => IsVisibleHistoryPostpone);
            }
        }

        public bool IsVisibleRecalcProcCommBut
        {
            get { return _isVisibleRecalcProcCommBut; }
            set
            {
                _isVisibleRecalcProcCommBut = value;
                NotifyPropertyChanged(() => IsVisibleRecalcProcCommBut);
            }
        }

        public bool IsVisibleRecalcSumProcCommBut
        {
            get { return _isVisibleRecalcSumProcCommBut; }
            set
            {
                _isVisibleRecalcSumProcCommBut = value;
                NotifyPropertyChanged(() => IsVisibleRecalcSumProcCommBut);
            }
        }

        public bool IsVisibleForFirstPerGroupBox
        {
            get { return _isVisibleForFirstPerGroupBox; }
            set
            {
                _isVisibleForFirstPerGroupBox = value;
                NotifyPropertyChanged(() => IsVisibleForFirstPerGroupBox);
            }
        }

        public bool IsVisiblePostponementInfo
        {
            get { return _isVisiblePostponementInfo; }
            set
            {
                _isVisiblePostponementInfo = value;
                NotifyPropertyChanged(() => IsVisiblePostponementInfo);
            }
        }

        public bool IsVisibleAnnuityPaymentBut
        {
            get { return _isVisibleAnnuityPaymentBut; }
            set
            {
                _isVisibleAnnuityPaymentBut = value;
                NotifyPropertyChanged(() => IsVisibleAnnuityPaymentBut);
            }
        }

        public bool IsVisibleResultsInfoGroupBox
        {
            get { return _isVisibleResultsInfoGroupBox; }
            set
            {
                _isVisibleResultsInfoGroupBox = value;
                NotifyPropertyChanged(() => IsVisibleResultsInfoGroupBox);
            }
        }

        public bool IsEnabledMaxIter
        {
            get { return _isEnabledMaxIter; }
            set
            {
                _isEnabledMaxIter = value;
                NotifyPropertyChanged(() => IsEnabledMaxIter);
            }
        }

        public bool IsEnabledDateStartCredit
        {
            get { return _isEnabledDateStartCredit; }
            set
            {
                _isEnabledDateStartCredit = value;
                NotifyPropertyChanged(() => IsEnabledDateStartCredit);
            }
        }

        public bool IsEnabledSumCredit
        {
            get { return _isEnabledSumCredit; }
            set
            {
                _isEnabledSumCredit = value;
                NotifyPropertyChanged(() => IsEnabledSumCredit);
            }
        }

        public bool IsEnabledButSchemaPerc
        {
            get { return _isEnabledButSchemaPerc; }
            set
            {
                _isEnabledButSchemaPerc = value;
                NotifyPropertyChanged(() => IsEnabledButSchemaPerc);
            }
        }

        public bool IsEnabledSumFirstPerCheckBox
        {
            get { return _isEnabledSumFirstPerCheckBox; }
            set
            {
                _isEnabledSumFirstPerCheckBox = value;
                NotifyPropertyChanged(() => IsEnabledSumFirstPerCheckBox);
            }
        }

        public bool IsEnabledOkButton
        {
            get { return _isEnabledOkButton; }
            set
            {
                _isEnabledOkButton = value;
                NotifyPropertyChanged(() => IsEnabledOkButton);
            }
        }

        public bool IsEnabledCalcBut
        {
            get { return _isEnabledCalcBut; }
            set
            {
                _isEnabledCalcBut = value;
                NotifyPropertyChanged(() => IsEnabledCalcBut);
            }
        }

        public bool IsEnabledRecalcProcCommBut
        {
            get { return _isEnabledRecalcProcCommBut; }
            set
            {
                _isEnabledRecalcProcCommBut = value;
                NotifyPropertyChanged(() => IsEnabledRecalcProcCommBut);
            }
        }

        public bool IsEnabledRecalcSumProcCommBut
        {
            get { return _isEnabledRecalcSumProcCommBut; }
            set
            {
                _isEnabledRecalcSumProcCommBut = value;
                NotifyPropertyChanged(() => IsEnabledRecalcSumProcCommBut);
            }
        }

        public bool IsEnabledRecalcProcBut
        {
            get { return _isEnabledRecalcProcBut; }
            set
            {
                _isEnabledRecalcProcBut = value;
                NotifyPropertyChanged(() => IsEnabledRecalcProcBut);
            }
        }

        public bool IsEnabledRecalcCommBut
        {
            get { return _isEnabledRecalcCommBut; }
            set
            {
                _isEnabledRecalcCommBut = value;
                NotifyPropertyChanged(() => IsEnabledRecalcCommBut);
            }
        }

        public bool IsEnabledExpirationDate
        {
            get { return _isEnabledExpirationDate; }
            set
            {
                _isEnabledExpirationDate = value;
                NotifyPropertyChanged(() => IsEnabledExpirationDate);
            }
        }

        public bool IsEnabledNumPeriodsRepay
        {
            get { return _isEnabledNumPeriodsRepay; }
            set
            {
                _isEnabledNumPeriodsRepay = value;
                NotifyPropertyChanged(() => IsEnabledNumPeriodsRepay);
            }
        }

        public bool IsEnabledSumPeriodPaying
        {
            get { return _isEnabledSumPeriodPaying; }
            set
            {
                _isEnabledSumPeriodPaying = value;
                NotifyPropertyChanged(() => IsEnabledSumPeriodPaying);
            }
        }

        public bool IsEnabledSsudAddBut
        {
            get { return _isEnabledSsudAddBut; }
            set
            {
                _isEnabledSsudAddBut = value;
                NotifyPropertyChanged(() => IsEnabledSsudAddBut);
            }
        }

        public bool IsEnabledSsudDelBut
        {
            get { return _isEnabledSsudDelBut; }
            set
            {
                _isEnabledSsudDelBut = value;
                NotifyPropertyChanged(() => IsEnabledSsudDelBut);
            }
        }

        public bool IsEnabledSsudDelAllBut
        {
            get { return _isEnabledSsudDelAllBut; }
            set
            {
                _isEnabledSsudDelAllBut = value;
                NotifyPropertyChanged(() => IsEnabledSsudDelAllBut);
            }
        }

        public bool IsEnabledSsudDistrBut
        {
            get { return _isEnabledSsudDistrBut; }
            set
            {
                _isEnabledSsudDistrBut = value;
                NotifyPropertyChanged(() => IsEnabledSsudDistrBut);
            }
        }

        public bool IsEnabledPercDelBut
        {
            get { return _isEnabledPercDelBut; }
            set
            {
                _isEnabledPercDelBut = value;
                NotifyPropertyChanged(() => IsEnabledPercDelBut);
            }
        }

        public bool IsEnabledCommDelBut
        {
            get { return _isEnabledCommDelBut; }
            set
            {
                _isEnabledCommDelBut = value;
                NotifyPropertyChanged(() => IsEnabledCommDelBut);
            }
        }

        #endregion

        /// <summary>
        /// Loads the agreement, its postponement data and its schedules.
        /// </summary>
        private void Initial()
        {
            // With no agreement ID nothing is loaded, and _creditAgree and _postponeData keep
            // whatever they held.
            if (_idAgree == 0)
                return;
            // The explicit cast throws if the loaded agreement is not an RCreditAgreeBase.
            _creditAgree = (RCreditAgreeBase)RBaseAgree.GetAgree(_idAgree);
            // The postponement query uses the script state's ODDT along with the agreement ID.
            _postponeData = new GetPostponeAdapter(_idAgree, ScriptState.ODDT);
            // The provider is disposed when the using block ends, so only the fetch runs on it.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                _postponeData.Execute(provider);
            }
            // Runs only after the postponement data has been fetched.
            ReadAll();
            // Checks CreditProduct for null before reading IsOverdraft.
            if (CreditProduct != null && CreditProduct.IsOverdraft)
                HideSomeContentForOverdraft();
        }

        /// <summary>
        /// Sums the debt schedule and sets the debt left undistributed.
        /// </summary>
        private decimal CalcSumSsud()
        {
            // Rows marked Deleted are skipped, and a null row sum counts as 0.
            decimal sum = RepayDebtTableData.Where(r => !r.Deleted).Sum(r => r.Sum ?? 0);
            // An overdraft is measured against the unpaid debt, any other credit against the
            // credit sum; a null amount counts as 0. This line needs CreditProduct to be set.
            decimal total = CreditProduct.IsOverdraft ? (SumUnpaidDebt.Amount ?? 0) : (SumCredit.Amount ?? 0);
            // Example: credit 100000 with rows 30000, 20000 and a deleted 10000 gives a sum of
            // 50000 and an undistributed 50000. If the rows exceed the total, the result is
            // negative.
            SumUndistrDebt = total - sum;
            return sum;
        }

        /// <summary>
        /// Reads the agreement's effective reward rate (EPS) through CREDIT.GET_EPS, for the agreement and its type
        /// (MBST, as the account number change receives it); the mode is handed on as the function's EXCL.
        /// </summary>
        private void GetRates(int mode)
        {
            // Without a loaded agreement, _epsRate keeps its previous value.
            if (_creditAgree == null)
                return;
            // The adapter takes the agreement's ID, its type ID and the caller's mode.
            var eps = new GetEPSAdapter(_creditAgree.ID, _creditAgree.TypeID, mode);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                eps.Execute(provider);
            }
            // The stored rate is whatever the adapter returned after Execute.
            _epsRate = eps.ReturnValue;
        }
    }
}
