/*
 * Models a tranche agreement drawn under a credit line agreement, backed by one
 * RTranshGraphForCreditLineAgree entry in the line's tranche graph. A new tranche is built from
 * its base agreement. The agreend.GET_CURRENT_TRUNSH service looks up the current tranche, and if
 * there is none a fresh graph entry is appended. Settings, product and sum are then copied in from
 * the base. An existing tranche is loaded by ID together with its graph entry. Product,
 * accommodation type and base agreement are all read through that entry, and saving clears and
 * then rewrites the N58 link row.
 */
using System;
using System.Linq;
using QUARATOR.BankProduct.Product;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Money;
namespace QUARATOR.Business.Agree
{
    public class RCreditTranshLineAgreeBase: RCreditAgreeBase, IDependentAgree
    {
        /// <summary>
        /// Product supplied by the caller for a tranche outside the plan; it supplies the product
        /// and sum when no current tranche is found.
        /// </summary>
        protected RProductBase u_productForNotPlanedTransh;
        protected RBaseAgree u_baseAgree;
        /// <summary>
        /// True when the tranche comes from the line's plan or carries planned period data, false
        /// for an ad hoc tranche; it decides where the product and sum are taken from.
        /// </summary>
        public bool b_transhIsPlaned { get; private set;}
        private RTranshGraphForCreditLineAgree u_trunshForCreditLine;
        private RProductBase u_bankProduct;
        /// <summary>
        /// The tranche lookup must run before the settings copy, because pr_copeBaseAgreeSettings
        /// reads b_transhIsPlaned and TrushForCreditLine.
        /// </summary>
        public RCreditTranshLineAgreeBase(RBaseAgree baseAgree,RProductBase product=null):base(true)
        {
            if (baseAgree == null) { throw new RGeneralException("Для подчиненного договора не задан базовый договор"); }
            u_productForNotPlanedTransh = product;
            u_baseAgree = baseAgree;
            pr_tryGetTranshForCreditLineAgree(baseAgree);
            pr_copeBaseAgreeSettings(baseAgree);
        }
        public RCreditTranshLineAgreeBase(decimal id):base(id)
        {
            SetID(id);
            try
            {
                // If no graph entry is found, the tranche is not attached to a credit line, so the
                // not-found error is turned into a general exception.
                TrushForCreditLine = new RTranshGraphForCreditLineAgree(id);
                TrushForCreditLine.Load();
            }
            catch (RDBNotFoundException )
            {
                throw new RGeneralException("Для договора транша не определен код договора кредитной линии");
            }

            // The tranche counts as unplanned only when the period type is empty and both the
            // additional day count and the number of periods are unset; any one of them makes it
            // planned.
            if (String.IsNullOrEmpty(TrushForCreditLine.PeriodsTypeOfActionDaterange) &&
                !TrushForCreditLine.AdditionalDaysCount.HasValue && !TrushForCreditLine.PeriodsNumberOfActionDaterange.HasValue)
            { 
                b_transhIsPlaned = false; 
            }
            else { b_transhIsPlaned = true; }
        }

        #region RCreditAgreeBase

        public RTranshGraphForCreditLineAgree TrushForCreditLine
        {
            get{ return u_trunshForCreditLine;}
            protected set { u_trunshForCreditLine = value; }
        }
        public virtual QUARATOR.Business.Agree.RBaseAgree BaseAgree
        {
            get {
                // The line agreement is derived from the graph entry on every read, and it is null
                // when the entry's base is not an RCreditLineAgree.
                if (TrushForCreditLine != null)
                {
                    return TrushForCreditLine.BaseAgree as RCreditLineAgree;
                }
                return null;
            }
            private set { u_baseAgree = value; }
        }

        public decimal BankingAccomodationType
        {
            get
            {
                // The value lives on the graph entry, so TrushForCreditLine must be set before
                // this is read or written.
                return TrushForCreditLine.BankingAccomodationType;
            }
            set
            {
                TrushForCreditLine.BankingAccomodationType = value;
                NotifyPropertyChanged(() => BankingAccomodationType);
                NotifyPropertyChanged("Changed");
            }
        }

        public decimal ProductCode
        {
            get
            {
                // A product code of null or 0 on the graph entry falls back to AGTP.
                if (TrushForCreditLine.ProductCode.HasValue&&TrushForCreditLine.ProductCode.Value != 0)
                {
                    return TrushForCreditLine.ProductCode.Value;
                }
                else { return AGTP; }
            }
            set
            {
                TrushForCreditLine.ProductCode = value;
                NotifyPropertyChanged(()=>ProductCode);
                // BankProduct depends on ProductCode, so its change is raised as well.
                RaisePropertyChanged(() => BankProduct);
                NotifyPropertyChanged("Changed");
            }
        }

        public override RProductBase BankProduct
        {
            get {
                // The cached product is rebuilt whenever its ID differs from ProductCode and is
                // dropped when the code is 0. A cached ID of 5 with code 7 loads product 7, and
                // with code 0 the result is null.
                if (u_bankProduct == null)
                {
                    if (ProductCode > 0) { u_bankProduct = new RProductBase((int)ProductCode); }
                }
                else
                {
                    if (ProductCode == 0) { u_bankProduct = null; }
                    else if (u_bankProduct.ID != ProductCode) { u_bankProduct = new RProductBase((int)ProductCode); }
                }
                return u_bankProduct; 
            }
        }

        public override void SaveVirtualTables(IScriptState scriptState)
        {
            // The N58 link data are cleared first. The save service then writes this tranche's
            // row: line ID, tranche number, this agreement's ID, date, sum, product, document,
            // accommodation type and period settings.
            base.SaveVirtualTables(scriptState);
            //сохранение данных в N58
            QUARATOR.Agree.Services.N58ClearVirtualService clear = new QUARATOR.Agree.Services.N58ClearVirtualService();
            clear.Execute();
            QUARATOR.Agree.Services.N58SaveVirtualService save = new QUARATOR.Agree.Services.N58SaveVirtualService(BaseAgree.ID, TrushForCreditLine.TranshCount, ID, TrushForCreditLine.DateEffective,
                TrushForCreditLine.TranshSumm, TrushForCreditLine.ProductCode, TrushForCreditLine.OperationDocumentID, TrushForCreditLine.BankingAccomodationType,
                TrushForCreditLine.AdditionalDaysCount, TrushForCreditLine.PeriodsTypeOfActionDaterange, TrushForCreditLine.PeriodsNumberOfActionDaterange);
            save.Execute();
        }
        #endregion RCreditAgreeBase

        #region private methods
        /// <summary>
        /// Runs from the constructor before any settings are copied, and sets both
        /// TrushForCreditLine and b_transhIsPlaned.
        /// </summary>
        public virtual void pr_tryGetTranshForCreditLineAgree(RBaseAgree agree)
        {
            b_transhIsPlaned = false;
            _GetCurentTranshServiceAdapter ___getTransh = new _GetCurentTranshServiceAdapter(agree);
            ___getTransh.Execute();
            if (___getTransh.CurrentTrunsh != null)
            {
                RCreditLineAgree creditLine =  u_baseAgree as RCreditLineAgree;
                // If no graph entry is equal to the service result, the tranche loaded by the
                // service is used as the planned tranche.
                foreach (RTranshGraphForCreditLineAgree transh in creditLine.TranshGraphics)
                {
                    // A match reuses the instance held in the line's own graph, so changes to this
                    // tranche are seen through the line's TranshGraphics.
                    if (transh.Equals(___getTransh.CurrentTrunsh))
                    {
                        TrushForCreditLine = transh;
                        b_transhIsPlaned = true;
                        break;
                    }
                }
                if (TrushForCreditLine == null)
                {
                    TrushForCreditLine = ___getTransh.CurrentTrunsh;
                    b_transhIsPlaned = true;
                }

            }
            else
            {
                // With no current tranche, a new unplanned graph entry is created. It is assigned
                // before the loop because BaseAgree is read through TrushForCreditLine.
                TrushForCreditLine = new RTranshGraphForCreditLineAgree();
                TrushForCreditLine.New = true;
                b_transhIsPlaned = false;
                TrushForCreditLine.BaseAgreeID = u_baseAgree.ID;
                decimal curentTranshNumber = 0;
                // The next tranche number is one above the highest TranshCount in the graph.
                // Counts 1, 3 and 2 give 4, entries without a count are skipped, and an empty
                // graph gives 1.
                for (int i = 0; i < (BaseAgree as RCreditLineAgree).TranshGraphics.Count; i++)
                {
                    if ((BaseAgree as RCreditLineAgree).TranshGraphics[i].TranshCount >= curentTranshNumber && (BaseAgree as RCreditLineAgree).TranshGraphics[i].TranshCount.HasValue)
                    { curentTranshNumber = (BaseAgree as RCreditLineAgree).TranshGraphics[i].TranshCount.Value; }
                }
                TrushForCreditLine.TranshCount = ++curentTranshNumber;
                // u_productForNotPlanedTransh must be set on this path; a missing
                // TypicalAgreeCategoryID gives accommodation type 0.
                TrushForCreditLine.BankingAccomodationType = u_productForNotPlanedTransh.TypicalAgreeCategoryID.HasValue? u_productForNotPlanedTransh.TypicalAgreeCategoryID.Value: 0;
                (BaseAgree as RCreditLineAgree).TranshGraphics.Add(TrushForCreditLine);
            }
        }

        private void pr_copeBaseAgreeSettings(RBaseAgree baseAgree)
        {
            // Marks this agreement as new and copies departments, legal unit, juridical agreement,
            // currency and ownership from the base.
            New = true;
            CreateDepartmentID = baseAgree.CreateDepartmentID;
            ServiceDepartmentID = baseAgree.ServiceDepartmentID;
            LegalUnitCode = baseAgree.LegalUnitCode;

            JuridicalAgreementID = baseAgree.JuridicalAgreementID;
            
            AgreeCurrency = baseAgree.AgreeCurrency;

            Owner=baseAgree.Owner;
            AccessGroup=baseAgree.AccessGroup;
            // The product is set before the sum because the unplanned branch reads
            // BankProduct.CreditProductPart.
            pr_setAgreeProduct();
 
            RCreditAgreeBase ___creditAgree = baseAgree as RCreditAgreeBase;
            if (___creditAgree != null)
            {
                DestinationCredit = ___creditAgree.DestinationCredit;
                PortfolioID = ___creditAgree.PortfolioID;
            }
            if (b_transhIsPlaned) { pr_setAgreeSummDefault(); }
            else
            {
                RCreditAgreeBase creditAgree = baseAgree as RCreditAgreeBase;
                if (creditAgree != null)
                {
                    decimal transhSumm = 0;
                    // The product's rule for new agreements picks its minimum or maximum credit
                    // sum as the starting value, and a missing sum counts as 0.
                    if (BankProduct.CreditProductPart.CreditSumForNewlyAgree == RCreditSumForNewlyAgreePeriod.MinCreditSum)
                    { transhSumm = BankProduct.CreditProductPart.CreditMinSum ?? 0; }
                    else if (BankProduct.CreditProductPart.CreditSumForNewlyAgree == RCreditSumForNewlyAgreePeriod.MaxCreditSum)
                    { transhSumm = BankProduct.CreditProductPart.CreditMaxSum ?? 0; }
                    // The starting value is capped by what is left on the line, CreditLineSUM
                    // minus GivenSumm, floored at 0. If the product gives no sum, the whole
                    // remainder is used. With a line of 1000, 300 given and a product maximum of
                    // 500, the result is min(500, 700) = 500.
                    if (transhSumm > 0) { transhSumm = Math.Min(transhSumm, Math.Max(0, (creditAgree.CreditLineSUM.Amount ?? 0) - creditAgree.GivenSumm)); }
                    else { transhSumm = Math.Max(0, (creditAgree.CreditLineSUM.Amount ?? 0) - creditAgree.GivenSumm); }

                    // A positive overdraft caps the sum again by the overdraft left after
                    // CurentNotPaidSumm: with an overdraft of 400 and 100 unpaid, 500 becomes 300.
                    if (creditAgree.Ovverdraft.Amount > 0) { transhSumm = Math.Min(transhSumm, Math.Max(0, (creditAgree.Ovverdraft.Amount ?? 0) - creditAgree.CurentNotPaidSumm)); }
                    Summ.Amount = transhSumm;
                    // The graph entry keeps the sum in minimal currency units, read back from Summ
                    // after the amount is set.
                    TrushForCreditLine.TranshSumm = Summ.AmountInMinimalUnit;
                }
            }
        }

        private void pr_setAgreeDatesDefault()
        {
            // The end date is copied only when an effective date exists.
            AgreeActivateDate = TrushForCreditLine.DateEffective;
            if (TrushForCreditLine.DateEffective != null) { AgreeDeActivateDate = TrushForCreditLine.EndDate; }
        }

        private void pr_setAgreeSummDefault()
        {
            // Summ keeps its current amount when the graph entry has no tranche sum.
            if (TrushForCreditLine.TranshSum != null) { Summ.Amount = TrushForCreditLine.TranshSum.Amount; }
        }

        private void pr_setAgreeProduct()
        {
            // Both branches throw when no product is found, so a tranche agreement cannot be
            // opened without one.
            if (b_transhIsPlaned)
            {
                BankProduct = TrushForCreditLine.SubProduct;
                if (BankProduct == null) { throw new RGeneralException("Ошибка открытия договора транша: не задан продукт транша"); }
            }
            else
            {
                BankProduct = u_productForNotPlanedTransh;
                if (BankProduct == null) { throw new RGeneralException("Ошибка открытия договора транша: не задан продукт транша"); }
            }
        }

        #endregion private methods

        #region OverridedMethods

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection errors = base.VirtValidateBeforeSaving(provider);
            if (New)
            {
                // For a new tranche, it counts as too many once the line's graph holds more than
                // ScheduleMaxRepayPeriods entries; the new entry was appended in the constructor.
                // A limit of zero means no limit.
                if ((BaseAgree as RCreditLineAgree).BankProduct.CreditProductPart.ScheduleMaxRepayPeriods > 0 && (BaseAgree as RCreditLineAgree).BankProduct.CreditProductPart.ScheduleMaxRepayPeriods < (BaseAgree as RCreditLineAgree).TranshGraphics.Count)
                {
                    errors.Add(new RError("TEXT", "Число траншей превышает максимально допустимое по продукту"));
                }
            }
            return errors;
        }
        #endregion OverridedMethods

        #region RGetCurentTranshServiceAdapter
        [RServiceName("agreend.GET_CURRENT_TRUNSH", AutoAddErrorParam = false)]
        class _GetCurentTranshServiceAdapter : RExecServiceAdapter
        {
            private RTranshGraphForCreditLineAgree u_curentTransh;
            /// <summary>
            /// The line agreement is kept for building the tranche later; only its ID is sent to
            /// the service, as AGID.
            /// </summary>
            public _GetCurentTranshServiceAdapter(RBaseAgree creditLineAgree)
            {
                AGID = creditLineAgree.ID;
                pr_baseAgree = creditLineAgree;
            }

            [RServiceProperty("AGID")]
            public decimal AGID { get; set; }

            [RNonServiceProperty()]
            RBaseAgree pr_baseAgree { get; set; }

            /// <summary>
            /// TCNT and BACP are filled by the service and passed to the
            /// RTranshGraphForCreditLineAgree constructor.
            /// </summary>
            [RServiceProperty("TCNT", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
            public decimal TCNT { get; set; }

            [RServiceProperty("BACP", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
            public decimal BACP { get; set; }

            [RNonServiceProperty()]
            public RTranshGraphForCreditLineAgree CurrentTrunsh
            {
                get 
                {
                    // The tranche object is built and loaded only once, on first read. A TCNT of 0
                    // leaves it null, which the caller treats as no current tranche.
                    if (u_curentTransh == null && TCNT > 0) { u_curentTransh = new RTranshGraphForCreditLineAgree(pr_baseAgree, TCNT, BACP); u_curentTransh.Load(); }
                    return u_curentTransh; }
            }
        }
        #endregion RGetCurentTranshServiceAdapter
    }
}
