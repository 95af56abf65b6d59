/*
 * A profit record for a client's taxable income. Setting ProfitDate refreshes the resident status
 * through ClientTaxStatusAdapter. Setting ProfitDate or ProfitCode reruns Gettaxrate, which
 * fetches the rate into Ptxr and then calls CalculateTaxPay to derive Pctt from the
 * after-deduction base Ptsa. Changing the before-deduction amount moves Ptsa by the same
 * difference. The ISum properties are views over stored columns; some are cached at first read and
 * others are refreshed on each read.
 */
namespace QUARATOR.Financial.TaxAccounting
{
    using System;
    using System.Linq;
    using QUARATOR.Budgetary.BudgetaryForm;
    using QUARATOR.Business.Agree;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Money;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.Metadata.Reflection;
    using QUARATOR.Financial.FinTopology;
    using QUARATOR.Financial.TaxAccounting.Services;
    using QUARATOR.Unity.Core;

    public class RTaxProfitRecord : RTaxBaseRecordBase
    {
        private IBaseAgree _agreement;
        /// <summary>
        /// Read-only, so every constructor has to create it before ProfitDate or ProfitCode is set.
        /// </summary>
        private readonly ProfitTaxRateAdapter _ptra;
        private ISum _taxableProfitSumBeforeDeduction;
        private ISum _payedTaxSum;
        private ISum _totalProfitSum;
        private ISum _taxableProfitSumAfterDeduction;
        private ISum _calculatedTaxSumEnd;
        private ISum _calculatedTaxSum;

        public RTaxProfitRecord()
        {
            this._ptra = new ProfitTaxRateAdapter();
            this.Ctsa = new ClientTaxStatusAdapter();
        }

        public RTaxProfitRecord(decimal ClientId, decimal OpidId, DateTime OperDate, decimal OperOwid, decimal Jpid)
            : base(true, ClientId, OpidId, OperDate, OperOwid, Jpid)
        {
            this.Ctsa = new ClientTaxStatusAdapter();
            this._ptra = new ProfitTaxRateAdapter();
            // Runs the status lookup and then Gettaxrate. With the code still empty, Ptxr and Pctt
            // become null.
            this.ProfitDate = this.Apdt;
        }

        [RValidateProperty]
        public DateTime? ProfitDate
        {
            get
            {
                return this.Apdt;
            }
            set
            {
                this.Apdt = value;
                this.RaisePropertyChanged<DateTime?>(() => this.ProfitDate);
                // A null date throws here, as does a record without Clid.
                this.Ctsa.DateProfit = value.Value;
                this.Ctsa.ClidId = this.Clid.Value;
                this.Ctsa.Execute();
                this.Clst = new int?((int)this.Ctsa.Result);
                this.Gettaxrate();
            }
        }

        public IBaseAgree Agreement
        {
            get
            {
                // An Agid of zero is treated the same as none.
                if ((this._agreement == null) && this.Agid.HasValue && (this.Agid.GetValueOrDefault() != decimal.Zero))
                {
                    this._agreement = RBusinessObjectFactory.Current.GetObject<IBaseAgree>(this.Agid.Value);
                }
                return this._agreement;
            }
        }

        public RTaxProfitCode ProfitCode
        {
            get
            {
                return TaxReference.TaxProfitCodes.FirstOrDefault(code => code.Name == base.Code);
            }
            set
            {
                base.Code = (value != null) ? value.Name : string.Empty;
                base.RaisePropertyChanged<RTaxProfitCode>(() => this.ProfitCode);
                this.Gettaxrate();
            }
        }

        [RValidateProperty]
        public ISum TaxableProfitSumBeforeDeduction
        {
            get
            {
                if (this._taxableProfitSumBeforeDeduction == null)
                {
                    this._taxableProfitSumBeforeDeduction = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
                    this._taxableProfitSumBeforeDeduction.Currency = base.MCurrencyManager.ResidentCurrency;
                    this._taxableProfitSumBeforeDeduction.AmountInMinimalUnit = new decimal?(base.Ptsb);
                }
                return this._taxableProfitSumBeforeDeduction;
            }
            set
            {
                // The deduction already applied is kept constant. For example, Ptsb 1000 and Ptsa
                // 700 give 300, so a new value of 1500 sets Ptsb to 1500 and Ptsa to 1200. A null
                // Ptsa counts as zero, so 1000 becoming 1500 then gives Ptsa 500. A null value
                // throws.
                decimal appliedDeduction = base.Ptsb - (base.Ptsa ?? 0M);
                this._taxableProfitSumBeforeDeduction = value;
                base.Ptsb = value.AmountInMinimalUnit ?? 0M;
                base.Ptsa = new decimal?(base.Ptsb - appliedDeduction);
                this.CalculateTaxPay();
            }
        }

        public ISum PayedTaxSum
        {
            get
            {
                if (this._payedTaxSum == null)
                {
                    this._payedTaxSum = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
                    this._payedTaxSum.Currency = base.MCurrencyManager.ResidentCurrency;
                    this._payedTaxSum.AmountInMinimalUnit = base.Pftx;
                }
                return this._payedTaxSum;
            }
            set
            {
                this._payedTaxSum = value;
                if (value != null)
                {
                    base.Pftx = value.AmountInMinimalUnit ?? 0M;
                }
                base.RaisePropertyChanged<ISum>(() => this.PayedTaxSum);
            }
        }

        public ISum TotalProfitSum
        {
            get
            {
                // The currency comes from Curc only when the sum is first created, and stays unset
                // if Curc is null. The amount is re-read from Summ on every access.
                if (this._totalProfitSum == null)
                {
                    this._totalProfitSum = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
                    if (base.Curc.HasValue)
                    {
                        this._totalProfitSum.Currency = base.MCurrencyManager.GetCurrency(base.Curc.Value);
                    }
                }
                this._totalProfitSum.AmountInMinimalUnit = base.Summ;
                return this._totalProfitSum;
            }
        }

        /// <summary>
        /// A missing rate reads as 1, so amounts convert unchanged.
        /// </summary>
        public decimal CursConvertion
        {
            get
            {
                decimal? curs = base.Curs;
                if (!curs.HasValue)
                {
                    return new decimal(1);
                }
                return curs.GetValueOrDefault();
            }
        }

        public ISum TaxableProfitSumAfterDeduction
        {
            get
            {
                // The amount is refreshed from Ptsa on every read, so it follows changes to the
                // before-deduction amount.
                if (this._taxableProfitSumAfterDeduction == null)
                {
                    this._taxableProfitSumAfterDeduction = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
                    this._taxableProfitSumAfterDeduction.Currency = base.MCurrencyManager.ResidentCurrency;
                }
                this._taxableProfitSumAfterDeduction.AmountInMinimalUnit = base.Ptsa;
                return this._taxableProfitSumAfterDeduction;
            }
        }

        public decimal? TaxEnd
        {
            get
            {
                return base.Ptrt;
            }
        }

        public decimal? TaxTemp
        {
            get
            {
                return base.Ptxr;
            }
        }

        public ISum CalculatedTaxSumEnd
        {
            get
            {
                // Cached with Pctx from its first read, whereas CalculatedTaxSum below is
                // refreshed from Pctt on each read.
                if (this._calculatedTaxSumEnd == null)
                {
                    this._calculatedTaxSumEnd = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
                    this._calculatedTaxSumEnd.AmountInMinimalUnit = base.Pctx;
                    this._calculatedTaxSumEnd.Currency = base.MCurrencyManager.ResidentCurrency;
                }
                return this._calculatedTaxSumEnd;
            }
        }

        public ISum CalculatedTaxSum
        {
            get
            {
                if (this._calculatedTaxSum == null)
                {
                    this._calculatedTaxSum = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
                    this._calculatedTaxSum.Currency = base.MCurrencyManager.ResidentCurrency;
                }
                this._calculatedTaxSum.AmountInMinimalUnit = base.Pctt;
                return this._calculatedTaxSum;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            base.SetTypeID(RObjectStandardTypes.TaxProfitRecord);
        }

        /// <summary>
        /// A rate is fetched only when the date, a non-empty code and the status are all present;
        /// otherwise Ptxr becomes null. In both cases the tax is recalculated and the TaxTemp
        /// change is raised.
        /// </summary>
        private void Gettaxrate()
        {
            if (this.ProfitDate.HasValue && !string.IsNullOrEmpty(this.Code) && this.Clst.HasValue)
            {
                this._ptra.PDATE = this.ProfitDate.Value;
                this._ptra.PROFIT_CODE = this.Code;
                this._ptra.RESIDENT = this.Clst.Value;
                this._ptra.Execute();
                this.Ptxr = new decimal?(this._ptra.Result);
            }
            else
            {
                this.Ptxr = null;
            }
            this.CalculateTaxPay();
            base.RaisePropertyChanged<decimal?>(() => this.TaxTemp);
        }

        private void CalculateTaxPay()
        {
            decimal? ptsa = this.Ptsa;
            decimal? ptxr = this.Ptxr;
            if (ptsa.HasValue && ptxr.HasValue)
            {
                // The result is Ptsa times the percent rate, rounded to a whole minimal unit.
                // Math.Round on a decimal rounds halves to even. For example, 120000 at 13 gives
                // 15600, and 250 at 1 gives 2.5, which rounds to 2.
                this.Pctt = new decimal?(Math.Round((ptsa.GetValueOrDefault() * ptxr.GetValueOrDefault()) / 100M));
            }
            else
            {
                this.Pctt = null;
            }
            base.RaisePropertyChanged<ISum>(() => this.CalculatedTaxSum);
        }
    }
}
