/*
 * A deduction record that links an operation's tax deduction to a profit record. Setting
 * DeductionDate asks ClientTaxStatusAdapter for the client's resident status on that date. It
 * clears the deduction code unless a known status stays the same. SourceSum and UsingSum wrap the
 * stored amounts as ISum values in the resident currency. LinkProfit and LinkProfitCode tie the
 * record to an RTaxProfitRecord by its ID.
 */
namespace QUARATOR.Financial.TaxAccounting
{
    using System;
    using System.Linq;
    using QUARATOR.Budgetary.BudgetaryForm;
    using QUARATOR.Business.Money;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Core;
    using QUARATOR.Financial.FinTopology;
    using QUARATOR.Financial.TaxAccounting.Services;

    public class RTaxDeductionRecord : RTaxBaseRecordBase
    {
        private ISum _sourceSum;
        private ISum _usingSum;
        private RTaxProfitRecord _linkProfit;

        public RTaxDeductionRecord()
        {
            this.Ctsa = new ClientTaxStatusAdapter();
        }

        /// <summary>
        /// The base constructor sets Apdt. Assigning it back through DeductionDate runs the status
        /// lookup, which needs Clid to be set, as it is here. Since the code is still empty,
        /// clearing it costs nothing.
        /// </summary>
        public RTaxDeductionRecord(decimal ClientId, decimal OpidId, DateTime OperDate, decimal OperOwid, decimal Jpid)
            : base(true, ClientId, OpidId, OperDate, OperOwid, Jpid)
        {
            this.Ctsa = new ClientTaxStatusAdapter();
            this.DeductionDate = this.Apdt;
            this.LinkProfitCode = null;
        }

        public DateTime? DeductionDate
        {
            get
            {
                return base.Apdt;
            }
            set
            {
                base.Apdt = value;
                base.RaisePropertyChanged<DateTime?>(() => this.DeductionDate);
                // A null date throws here, as does a record without Clid. The date is written to
                // Apdt and announced before the lookup runs.
                this.Ctsa.DateProfit = value.Value;
                this.Ctsa.ClidId = base.Clid.Value;
                this.Ctsa.Execute();
                int? clst = base.Clst;
                base.Clst = new int?((int)this.Ctsa.Result);
                // The code is kept only when the old status was known and is unchanged. For
                // example, 1 to 1 keeps it, while null to 1 or 1 to 0 clears it.
                if (clst.HasValue && (base.Clst == clst))
                {
                    return;
                }
                this.DeductionCode = null;
            }
        }

        public RTaxDeductionCode DeductionCode
        {
            get
            {
                // The code is matched by name in the reference list. An empty Code or an unknown
                // name gives null.
                return TaxReference.TaxDeductionCodes.FirstOrDefault(code => code.Name == this.Code);
            }
            set
            {
                base.Code = (value != null) ? value.Name : string.Empty;
                base.RaisePropertyChanged<RTaxDeductionCode>(() => this.DeductionCode);
            }
        }

        public ISum SourceSum
        {
            get
            {
                // Built once from Summ. The setter writes into Ptsb instead, storing zero for a
                // null amount. Assigning null clears the cache, so the next read rebuilds the sum
                // from Summ.
                if (this._sourceSum == null)
                {
                    this._sourceSum = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
                    this._sourceSum.AmountInMinimalUnit = base.Summ;
                    this._sourceSum.Currency = base.MCurrencyManager.ResidentCurrency;
                }
                return this._sourceSum;
            }
            set
            {
                this._sourceSum = value;
                if (value != null)
                {
                    base.Ptsb = value.AmountInMinimalUnit ?? 0M;
                }
                base.RaisePropertyChanged<ISum>(() => this.SourceSum);
            }
        }

        public ISum UsingSum
        {
            get
            {
                if (this._usingSum == null)
                {
                    // On first read the stored values are shifted, and the order matters: Ptsb is
                    // read before it is overwritten. For example, Ptsb 500 and Summ 800 give
                    // UsingSum 500, Pftx 500 and Ptsb 800. Later reads use the cache and do not
                    // repeat the shift.
                    this._usingSum = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
                    this._usingSum.AmountInMinimalUnit = new decimal?(base.Ptsb);
                    base.Pftx = new decimal?(base.Ptsb);
                    base.Ptsb = base.Summ ?? 0M;
                    this._usingSum.Currency = base.MCurrencyManager.ResidentCurrency;
                }
                return this._usingSum;
            }
            set
            {
                this._usingSum = value;
                if (value != null)
                {
                    base.Pftx = value.AmountInMinimalUnit ?? 0M;
                }
                base.RaisePropertyChanged<ISum>(() => this.UsingSum);
            }
        }

        public RTaxProfitRecord LinkProfit
        {
            get
            {
                // Without a LinkProfitCode, a new unsaved profit record is created and cached.
                // Reading it does not set LinkProfitCode. Assigning null clears the code.
                return (this._linkProfit ?? (this._linkProfit = (base.LinkProfitCode.HasValue ? 
                    RBusinessObjectFactory.Current.GetObject<RTaxProfitRecord>(base.LinkProfitCode.Value) :
                    new RTaxProfitRecord())));
            }
            set
            {
                this._linkProfit = value;
                base.LinkProfitCode = (this._linkProfit != null) ? new decimal?(this._linkProfit.ID) : null;
                base.RaisePropertyChanged<RTaxProfitRecord>(() => this.LinkProfit);
            }
        }

        public RTaxProfitCode LinkTaxProfitCode
        {
            get
            {
                return this.LinkProfit.ProfitCode;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            base.SetTypeID(RObjectStandardTypes.TaxDeduction);
        }
    }
}
