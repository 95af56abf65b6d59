/*
 * Models a credit agreement whose fields are loaded by a database procedure keyed on the agreement
 * ID and written through create and modify adapters. Stored scalar properties share one pattern:
 * the getter calls CheckLoad before returning its field, and the setter stores the value and
 * raises both its own notification and "Changed". Risk group and payment scheme objects are
 * derived from stored codes and cached until the code no longer matches them. Collections and sums
 * are fetched lazily, and an unsaved agreement (ID 0) gets an empty, null or zero result instead.
 * SetProduct presets amounts for new agreements from the bank product, VirtSave writes the
 * agreement before its accounts and child collections, and each arrear or debt method runs one
 * service call with the agreement ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Money;
using QUARATOR.Legal;
using QUARATOR.Legal.Services;
using QUARATOR.BankProduct.Services;
using QUARATOR.Financial.Services;
using QUARATOR.Collection;
using QUARATOR.BankProduct.Product;

using QUARATOR.Agree.Services;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Loading runs the named procedure with the agreement ID bound to the input parameter p_nAGID.
    /// Each RSavedProperty below pairs a property with its column, for example n69rzpr with
    /// RezProcent.
    /// </summary>
    [RLoadProcedure("Agreend.getCreditAgreeCRS", AutoAddErrorParam = false, ThisOnly = true)]
    [RSavedClassProperty("p_nAGID", "ID", LoadOraType = DbParameterType.NUMBER, LoadDirection = System.Data.ParameterDirection.Input)]
    public class RCreditAgreeBase : RBaseAgree
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="isNew">Признак того, что договор новый</param>
        public RCreditAgreeBase(bool isNew = true)
            : base(isNew)
        {
        }

        /// <summary>
        /// Конструктор класса договора по его уникальному идентификатору в БД
        /// </summary>
        /// <param name="ID">Уникальный идентификатор договора в БД</param>
        public RCreditAgreeBase(decimal ID) : base(ID) { }

        #region -   Свойства  -

        private decimal? rezProcent;
        /// <summary>
        /// резервированный процент
        /// </summary>
        [RSavedProperty("n69rzpr", "RezProcent")]
        public decimal? RezProcent
        {
            get
            {
                CheckLoad();
                return rezProcent;
            }
            set
            {
                // Truncates the value's text form to its first seven characters before storing it.
                // For 12.3456789 the text has ten characters, becomes "12.3456" and is stored as
                // 12.3456. A null value gives an empty string and is stored unchanged.
                String strTemp = value.ToString();

                if (strTemp.Length > 7)
                {
                    String s = strTemp.Remove(7);
                    value = Convert.ToDecimal(s);
                }

                rezProcent = value;
                NotifyPropertyChanged(() => RezProcent);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal clientFinancingRating;
        /// <summary>
        /// рейтинг клиента по операциям с финансированием
        /// </summary>
        [RSavedProperty("n69finr", "ClientFinancingRating")]
        public decimal ClientFinancingRating
        {
            get
            {
                CheckLoad();
                return clientFinancingRating;
            }
            set
            {
                clientFinancingRating = value;
                NotifyPropertyChanged(() => ClientFinancingRating);
                NotifyPropertyChanged("Changed");
            }
        }
        private decimal debitService;
        /// <summary>
        /// Идентификатор расчетно-кассового сервиса
        /// </summary>
        [RSavedProperty("n69dsrv", "DebitService")]
        public decimal DebitService
        {
            get
            {
                CheckLoad();
                return debitService;
            }
            set
            {
                debitService = value;
                NotifyPropertyChanged(() => DebitService);
                NotifyPropertyChanged("Changed");
            }
        }
        private decimal качество;
        /// <summary>
        /// Признак качества обеспечения
        /// </summary>
        [RSavedProperty("n69qgar", "CollateralQuality")]
        public decimal CollateralQuality
        {
            get
            {
                CheckLoad();
                return качество;
            }
            set
            {
                качество = value;
                NotifyPropertyChanged(() => CollateralQuality);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal riskGroupCode;
        /// <summary>
        /// Категория качества, входящая в класс активных операций
        /// </summary>
        [RSavedProperty("n69rgrc", "RiskGroupCode")]
        public decimal RiskGroupCode
        {
            get
            {
                CheckLoad();
                return riskGroupCode;
            }
            set
            {
                riskGroupCode = value;
                NotifyPropertyChanged(() => RiskGroupCode);
                NotifyPropertyChanged("Changed");

                // Also raises RiskGroup so that bindings read it again, and its getter then sees
                // the new code and replaces the cached item.
                RaisePropertyChanged(() => RiskGroup);
            }
        }

        /// <summary>
        /// Cached lookup result for riskGroupCode. The RiskGroup getter keeps it consistent with
        /// the code; the RiskGroupCode setter does not update it.
        /// </summary>
        private IStandardCollectionItem u_riskGroup;
        /// <summary>
        /// Категория качества, входящая в класс активных операций
        /// </summary>
        public IStandardCollectionItem RiskGroup
        {
            get
            {
                CheckLoad();
                // With nothing cached, a lookup runs only for a nonzero code, because code 0 means
                // no risk group and the result stays null. If the lookup finds nothing, the field
                // stays null and the lookup repeats on the next read.
                if (u_riskGroup == null)
                {
                    if (this.RiskGroupCode != 0)
                    {
                        u_riskGroup = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RiskGroupCode).FindByID(Convert.ToInt32(this.RiskGroupCode));
                    }
                }
                else
                {
                    // With an item cached, a code reset to 0 drops it, and a code that differs
                    // from the item's ID triggers a fresh lookup. For example, a cached item with
                    // ID 3 and a code of 5 loads item 5.
                    if (this.RiskGroupCode == 0)
                    {
                        u_riskGroup = null;
                    }
                    else if (u_riskGroup.ID != this.RiskGroupCode)
                    {
                        u_riskGroup = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RiskGroupCode).FindByID(Convert.ToInt32(this.RiskGroupCode));
                    }

                    return u_riskGroup;
                }

                return u_riskGroup;
            }
            set
            {
                // Writes the backing field directly rather than going through the RiskGroupCode
                // setter, so only the two RaisePropertyChanged calls below are sent. Assigning
                // null stores code 0.
                if (value == null)
                {
                    this.riskGroupCode = 0;
                }
                else
                {
                    this.riskGroupCode = value.ID;
                }
                RaisePropertyChanged(() => RiskGroupCode);
                RaisePropertyChanged(() => RiskGroup);
            }
        }

        private decimal? portfolioID;
        /// <summary>
        /// Идентификатор ссудного портфеля
        /// </summary>
        [RSavedProperty("n69port", "PortfolioID")]
        public decimal? PortfolioID
        {
            get
            {
                CheckLoad();
                return portfolioID;
            }
            set
            {
                portfolioID = value;
                NotifyPropertyChanged(() => PortfolioID);
                NotifyPropertyChanged("Changed");
            }
        }
        private decimal? destinationCredit;
        /// <summary>
        /// Идентификатор целевого назначения кредита
        /// </summary>
        [RSavedProperty("n69dest", "DestinationCredit")]
        public decimal? DestinationCredit
        {
            get
            {
                CheckLoad();
                return destinationCredit;
            }
            set
            {
                destinationCredit = value;
                NotifyPropertyChanged(() => DestinationCredit);
                NotifyPropertyChanged("Changed");
            }
        }
        private decimal priznakBalance;
        /// <summary>
        /// признак включения в баланс для расчета ЦБ показателей и коэффициентов
        /// </summary>
        [RSavedProperty("n69pbal", "PriznakBalance")]
        public decimal PriznakBalance
        {
            get
            {
                CheckLoad();
                return priznakBalance;
            }
            set
            {
                priznakBalance = value;
                NotifyPropertyChanged(() => PriznakBalance);
                NotifyPropertyChanged("Changed");
            }
        }
        private decimal compulsoryPaymentSchemeID;
        /// <summary>
        /// Идентификатор схемы обязательных платежей
        /// </summary>
        [RSavedProperty("n69cpsi", "CompulsoryPaymentSchemeID")]
        public decimal CompulsoryPaymentSchemeID
        {
            get
            {
                CheckLoad();
                return compulsoryPaymentSchemeID;
            }
            set
            {
                compulsoryPaymentSchemeID = value;
                NotifyPropertyChanged(() => CompulsoryPaymentSchemeID);

                // Raising MopSchema makes bindings read the schema again, and its getter then
                // builds an object for the new ID.
                RaisePropertyChanged(() => MopSchema);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Cached schema object for CompulsoryPaymentSchemeID. No setter exists, so it changes only
        /// through the ID.
        /// </summary>
        private RMOPSchema u_mopSchema;
        /// <summary>
        /// Схема обязательных платежей
        /// </summary>
        public RMOPSchema MopSchema
        {
            get
            {
                CheckLoad();
                // A new RMOPSchema is built from the ID only when none is cached or the cached
                // schema's ID differs. ID 0 means no schema and yields null. Reads with an
                // unchanged ID reuse the same object.
                if (u_mopSchema == null)
                {
                    if (CompulsoryPaymentSchemeID == 0)
                    {
                        u_mopSchema = null;
                    }
                    else
                    {
                        u_mopSchema = new RMOPSchema(CompulsoryPaymentSchemeID);
                    }
                }
                else
                {
                    if (u_mopSchema.ID != CompulsoryPaymentSchemeID)
                    {
                        if (CompulsoryPaymentSchemeID == 0)
                        {
                            u_mopSchema = null;
                        }
                        else
                        {
                            u_mopSchema = new RMOPSchema(CompulsoryPaymentSchemeID);
                        }
                    }
                }

                return u_mopSchema;
            }
        }

        private decimal gracePeriodSchemeID;
        /// <summary>
        /// Идентификатор схемы льготного периода
        /// </summary>
        [RSavedProperty("n69gpsi", "GracePeriodSchemeID")]
        public decimal GracePeriodSchemeID
        {
            get
            {
                CheckLoad();
                return gracePeriodSchemeID;
            }
            set
            {
                gracePeriodSchemeID = value;
                NotifyPropertyChanged(() => GracePeriodSchemeID);
                NotifyPropertyChanged("Changed");
            }
        }

        private String _flag;
        [RSavedProperty("n69flag", "FLAG")]
        public String FLAG
        {
            get { CheckLoad(); return _flag; }
            set 
            {
                _flag = value;
                NotifyPropertyChanged(() => FLAG);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Created on first read only when BankProduct is set; before that the getter returns null
        /// and tries again on the next read. The collection starts from the stored RepaymentOrder
        /// text and the product's repayment settings.
        /// </summary>
        private RRepaymentCollection repaymentCollection;
        public RRepaymentCollection RepaymentCollection
        {
            get
            {
                if (repaymentCollection == null && BankProduct != null)
                {
                    CheckLoad();
                    repaymentCollection = new RRepaymentCollection(RepaymentOrder, this.BankProduct.CreditProductPart.SettignUpRepaymentOnCreditCollection);
                    // The handler copies the collection's order back into RepaymentOrder, so the
                    // stored property follows any edit made in the collection.
                    repaymentCollection.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(repaymentCollection_PropertyChanged);
                }
                return repaymentCollection;
            }
        }

        /// <summary>
        /// Only the "RepaymentOrder" notification is acted on; every other property name is
        /// ignored.
        /// </summary>
        void repaymentCollection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RepaymentOrder")
            {
                RepaymentOrder = RepaymentCollection.RepaymentOrder;
            }
        }

        private String s_ordr;
        [RSavedProperty("n69rord", "RepaymentOrder")]
        public String RepaymentOrder
        {
            get
            {
                CheckLoad();

                // A null value from loading is replaced by an empty string, so this getter never
                // returns null.
                if (String.IsNullOrEmpty(s_ordr))
                {
                    s_ordr = String.Empty;
                }
                return s_ordr;
            }
            // Private, so within this class only the collection handler above sets it. It raises
            // only the RepaymentOrder notification.
            private set { s_ordr = value; RaisePropertyChanged(() => RepaymentOrder); }
        }

        private RAgreeLiabilityCollection _agreeLiabilities;
        public RAgreeLiabilityCollection AgreeLiabilities
        {
            get
            {
                // An unsaved agreement (ID 0) has no liabilities to load, so this returns null.
                // VirtSave uses it without a null check.
                if (_agreeLiabilities == null && ID != 0)
                {
                    // Built once for this agreement and reused on every later read.
                    _agreeLiabilities = new RAgreeLiabilityCollection(this);
                }

                return _agreeLiabilities;
            }
        }

        private RAgreeCreditProvisionCollection _agreeCreditProvisios;
        public RAgreeCreditProvisionCollection AgreeCreditProvisions
        {
            get
            {
                // The getter never returns null. An unsaved agreement (ID 0) gets an empty
                // collection, and a saved one gets a collection built for this agreement. The
                // first instance is kept, so one created while the ID was 0 is still the one used
                // after saving.
                if (_agreeCreditProvisios == null )
                {
                    if (ID == 0)
                    {
                        _agreeCreditProvisios = new RAgreeCreditProvisionCollection();
                    }
                    else
                    {
                        _agreeCreditProvisios = new RAgreeCreditProvisionCollection(this);
                    }
                }


                return _agreeCreditProvisios;
            }
        }


        private decimal? curentNotPaiedSumm = null;
        public virtual decimal CurentNotPaidSumm
        {
            get
            {
                // The adapter is queried only when the agreement has a nonzero ID. The first
                // fetched value is then kept in the private field and reused. An unsaved agreement
                // returns 0 without a query.
                if (!curentNotPaiedSumm.HasValue && this.ID != 0)
                {
                    RCurentNotPaiedSumAdapter adapter = new RCurentNotPaiedSumAdapter(this.ID);
                    adapter.Execute();

                    curentNotPaiedSumm = adapter.SUMM;
                }

                return curentNotPaiedSumm ?? 0;
            }
        }

        private decimal? givenSumm = null;
        public virtual decimal GivenSumm
        {
            get
            {
                if (!givenSumm.HasValue && this.ID != 0)
                {
                    RCurentGiventSumAdapter adapter = new RCurentGiventSumAdapter(this.ID);
                    adapter.Execute();

                    // The adapter's SUMM is multiplied by the agreement currency's CRCF before it
                    // is cached. For example, SUMM 250 with CRCF 100 caches 25000.
                    // CurentNotPaidSumm applies no such factor.
                    givenSumm = adapter.SUMM * AgreeCurrency.CRCF;
                }

                return givenSumm ?? 0;
            }
        }
        #endregion
        #region -   Методы -
        internal override void SetProduct()
        {
            base.SetProduct();
            // Runs after the base handling, and only for new agreements whose product has a credit
            // part. For a plain credit, Summ takes the product's minimum sum, its maximum sum, or
            // 0, depending on CreditSumForNewlyAgree.
            if (_bankProdict != null && _bankProdict.CreditProductPart != null && New)
            {
                if (_bankProdict.CreditProductPart.IsCredit)
                {
                    if (_bankProdict.CreditProductPart.CreditSumForNewlyAgree == RCreditSumForNewlyAgreePeriod.MinCreditSum)
                    {
                        Summ.Amount = _bankProdict.CreditProductPart.CreditMinSum;
                    }
                    else if (_bankProdict.CreditProductPart.CreditSumForNewlyAgree == RCreditSumForNewlyAgreePeriod.MaxCreditSum)
                    {
                        Summ.Amount = _bankProdict.CreditProductPart.CreditMaxSum;
                    }
                    else
                        Summ.Amount = 0;
                }

                // For credit lines and overdrafts with an issuing limit, the chosen minimum or
                // maximum sum goes to CreditLineSum instead. It is divided by the product
                // currency's CRCF and rounded to a whole number, and a null sum counts as 0. For
                // example, CreditMaxSum 500000 with CRCF 100 gives 5000. Summ is then reset to 0
                // even if the credit branch above set it. Any other CreditSumForNewlyAgree setting
                // leaves CreditLineSum as it was.
                if (_bankProdict.CreditProductPart.IsIssuingCreditLimitSet)
                {
                    if (_bankProdict.CreditProductPart.IsCreditLine || _bankProdict.CreditProductPart.IsOverdraft)
                    {
                        if (_bankProdict.CreditProductPart.CreditSumForNewlyAgree == RCreditSumForNewlyAgreePeriod.MinCreditSum)
                        {
                            CreditLineSum = Math.Round((_bankProdict.CreditProductPart.CreditMinSum ?? 0) / _bankProdict.Currency.CRCF, 0);
                        }
                        else if (_bankProdict.CreditProductPart.CreditSumForNewlyAgree == RCreditSumForNewlyAgreePeriod.MaxCreditSum)
                        {
                            CreditLineSum = Math.Round((_bankProdict.CreditProductPart.CreditMaxSum ?? 0) / _bankProdict.Currency.CRCF, 0);
                        }

                        Summ.Amount = 0;
                    }
                }

                // When the product has a loan quality category, it presets the risk group code,
                // and that setter also refreshes RiskGroup.
                if (this.BankProduct.CreditProductPart.LoanQualityCategory != null)
                {
                    RiskGroupCode = this.BankProduct.CreditProductPart.LoanQualityCategory.ID;
                }
            }
        }

        /// <summary>
        /// Lets outside code announce that the product changed, so that bindings on BankProduct
        /// read it again.
        /// </summary>
        public virtual void NotifyProductPropertyChanged()
        {
            RaisePropertyChanged(() => this.BankProduct);
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Order matters here: a new agreement is created first, so it has an ID before its
            // accounts and child collections are saved.
            if (this.New)
            {
                // Create is called with CreateSubObj false. Afterwards every account, and each
                // tariff of that account, is flagged New before the account save below. Accounts
                // whose Tariffs is null are skipped.
                this.Create(pConnection, false);
                foreach (RAgreeAccount account in АgreeAccountCollection)
                {
                    account.New = true;
                    if (account.Tariffs == null) continue;
                    foreach (RTarif tarif in account.Tariffs)
                    {
                        tarif.New = true;
                    }
                }
            }
            else
            {
                // An existing agreement is rewritten only when Changed is set, but its accounts
                // and child collections are saved below in either case.
                if (this.Changed)
                {
                    this.Modify(pConnection);
                }
            }

            АgreeAccountCollection.Save(pConnection);
            baseVirtSave(pConnection);

            // Liabilities and provisions are saved only when their collections report changes.
            if (AgreeLiabilities.Changed)
            {
                AgreeLiabilities.Save(pConnection);
            }
            if (AgreeCreditProvisions.Changed)
            {
                AgreeCreditProvisions.Save(pConnection);
            }
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            // Adds two checks to the base errors: every provision not marked Deleted is validated,
            // and then non-deleted liabilities are checked for duplicates.
            IErrorCollection errorCollection = base.VirtValidateBeforeSaving(provider);

            if (AgreeCreditProvisions != null)
            {
                foreach (RAgreeProvision item in AgreeCreditProvisions.Where(i => !i.Deleted))
                {
                    errorCollection.AddRange(item.Validate(provider));
                }
            }

            // Each pair is compared with Equals, and the inner loop stops at the first match, so
            // one error is added per liability that has a duplicate. Two equal items A and B give
            // two identical errors: the pass for A finds B, and the pass for B finds A. A null
            // collection, as for an unsaved agreement, skips the check.
            for (int i = 0; AgreeLiabilities != null && i < AgreeLiabilities.Count; i++)
            {
                for (int j = 0; j < AgreeLiabilities.Count; j++)
                {
                    if (i != j && !AgreeLiabilities[i].Deleted && !AgreeLiabilities[j].Deleted && AgreeLiabilities[i].Equals(AgreeLiabilities[j]))
                    {
                        errorCollection.Add(new RError("TEXT", "Неверно заданы параметры погашения задолженности"));
                        break;
                    }
                }
            }

            return errorCollection;
        }

        protected override void Modify(IRSaveProvider pConnection)
        {
            var modifyCreditAgreeAdapter = new ModifyCreditAgreeAdapter(this, pConnection);

            modifyCreditAgreeAdapter.Execute(pConnection);

            // After the update, the agreement takes the ID that the adapter reports.
            this.ID = modifyCreditAgreeAdapter.ID;
        }

        public override void Create(IRSaveProvider pConnection, bool CreateSubObj)
        {
            // Stamps the current user as operator before the insert. CreateSubObj reaches the
            // adapter as 1 or 0.
            this.OperatorID = QUARATOR.Common.REnvironment.Current.User.ID;

            var createCreditAgreeAdapter = new CreateCreditAgreeAdapter<QUARATOR.Business.Client.INatural>(
                    this,
                    pConnection
                )
            {
                CreateSubObj = CreateSubObj ? 1 : 0
            };

            try
            {
                createCreditAgreeAdapter.Execute(pConnection);
                // ID is assigned only after Execute succeeds, converted through int to decimal.
                // Any exception from Execute reaches the caller and leaves ID unchanged.
                this.ID = (Decimal)(int)createCreditAgreeAdapter.ID;
            }
            catch (RDBSavedException ex)
            {
                throw ex;
            }
            catch (RGeneralException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Any (-1) is never sent to the service; the other values are passed as their numeric
        /// codes 0, 1 and 2.
        /// </summary>
        public enum TypeArrear
        {
            [global::QUARATOR.ViewModel.Core.DisplayStringAttribute("Любая задолженность")]
            Any = -1,
            [global::QUARATOR.ViewModel.Core.DisplayStringAttribute("Ссудная задолженность")]
            Liability = 0,
            [global::QUARATOR.ViewModel.Core.DisplayStringAttribute("Проценты по ссудной задолженности")]
            Percent = 1,
            [global::QUARATOR.ViewModel.Core.DisplayStringAttribute("Комиссия")]
            Commission = 2,
        }

        public DateTime? GetDateAnyArrear(DateTime? dateOper, TypeArrear typeArrear = TypeArrear.Any, bool isCancelPayment = true)
        {
            // Any becomes a null type filter, and the other values become their codes; for
            // example, Percent becomes 1. isCancelPayment true sends 1, while false sends null
            // rather than 0. The service's DateArrear is returned as given.
            decimal? typeArrearID = null;
            if (typeArrear != TypeArrear.Any)
            {
                typeArrearID = (int?)typeArrear;
            }

            decimal? cancelPayment = null;
            if (isCancelPayment)
            {
                cancelPayment = 1;
            }


            CreditAgreeDateAnyArrearService adapter = new CreditAgreeDateAnyArrearService(this.ID, dateOper, typeArrearID, cancelPayment);
            adapter.Execute();

            return adapter.DateArrear;
        }

        /// <summary>
        /// Runs a single service call like GetDateAnyArrear, but with no type or cancellation
        /// filter.
        /// </summary>
        public DateTime? GetDatePercentArrear(DateTime? dateOper)
        {
            CreditAgreeDatePercentArrearService adapter = new CreditAgreeDatePercentArrearService(this.ID, dateOper);
            adapter.Execute();

            return adapter.DateArrear;
        }

        public DateTime? GetDateArrear(DateTime? dateOper, bool? isHistory)
        {
            // isHistory is forwarded exactly as given, including null.
            CreditAgreeDateArrearService adapter = new CreditAgreeDateArrearService(this.ID, dateOper, isHistory);
            adapter.Execute();

            return adapter.DateArrear;
        }

        public QUARATOR.Business.Money.RSum GetDebtFromDate(DateTime dateDebt, String codesDebt)
        {
            // codesDebt is forwarded untouched, and the service's debt figure is wrapped in an
            // RSum in the agreement currency.
            CreditAgreeDebtFromDateService service = new CreditAgreeDebtFromDateService(this.ID, dateDebt, codesDebt);
            service.Execute();
            decimal debt = service.Debt;
            return new QUARATOR.Business.Money.RSum(AgreeCurrency, debt);
        }

        public QUARATOR.Business.Money.RSum GetFullDebtFromDate(DateTime date)
        {
            // Returns the full debt at the date as an RSum in the agreement currency.
            CreditAgreeFullDebtFromDateService service = new CreditAgreeFullDebtFromDateService(this.ID, date);
            service.Execute();

            decimal debt = service.Debt;

            return new QUARATOR.Business.Money.RSum(AgreeCurrency, debt);
        }
        #endregion
    }
}
