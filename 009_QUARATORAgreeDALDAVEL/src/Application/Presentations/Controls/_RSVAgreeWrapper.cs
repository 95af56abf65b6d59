/*
 * Presents a credit agreement to a reserve form: it builds cached pick lists, checks per-attribute
 * access rights, keeps the reserve percent inside the range its risk group allows, and computes
 * provision amounts from account balances read through a database function. The agreement and the
 * owning form (_hWnd) are the shared state: setters write straight into the agreement and push an
 * error flag and change notifications back to the form. Amounts flow in two chains, CalculateSum
 * to CalcProvisionSum and FormedSumm for the debt, and CalculateSum2 to CalcProvisionSum2,
 * FormedSumm2 and WeihtedCreditEquivalent for the unused credit line limit. Each computed amount
 * is cached the first time it comes out non-null and is not reset anywhere in this class.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using QUARATOR.Activity.Core;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Client.DALDAVEL.Controls;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
    /// <summary>
    /// Each Visibility/Edit getter caches its answer in one of the nullable b_ fields below, so the
    /// access check runs only until it yields a non-null result.
    /// </summary>
    public class _RSVAgreeWrapper : RBaseObject
    {
        private _reservs _hWnd;
        private ObservableCollection<CutObject> _portfolioList;
        private ObservableCollection<CutObject> _riskGroupList;
        private decimal d_resProcentThikness;

        private ObservableCollection<CutObject> _debetServiceList;

        private ObservableCollection<CutObject> _financialPosition;

         private ObservableCollection<RBaseAgree> _provisionAgreeCollection;

        private RAgreeAccount _reservAccount;
        private RAgreeAccount _rvpsAccount;
        private ISum _calculateSum;
        private ISum _calcProvisionSum;
        private ISum _formedSumm;
        private ISum _calculateSum2;
        private ISum _calcProvisionSum2;
        private ISum _formedSumm2;
        private ObservableCollection<double> _lstRiscCoefficients;
        private bool? b_PortfolioVisibility = null;
        private bool? b_PortfolioEdit = null;
        private bool? b_RiskGroupVisibility = null;
        private bool? b_RiskGroupEdit = null;
        private bool isRezProcentEnabled = true;
        private bool? b_RezProcentVisibility = null;
        private bool? b_RezProcentEdit = null;
        private bool? b_debitServiceVisibility = null;
        private bool? b_debitServiceEdit = null;
        private bool? b_ClientFinancingVisibility = null;
        private bool? b_ClientFinancingEdit = null;

        /// <summary>
        /// -1 marks the debt as not yet read; pr_getDebtSum also returns -1 on any failure, so a
        /// failed read leaves the field at -1 and the next read of debtSumm queries again.
        /// </summary>
        private decimal _debtSumm = -1;
        /// <summary>
        /// Holding -1 makes UnusedCreditLimit compute the limit from the agreement; any other value
        /// set here from outside is returned as is.
        /// </summary>
        public decimal _unusedCreditLimit = -1;
        /// <summary>
        /// Stays -1 until RiscCoefficients is first read, which selects the first coefficient (0).
        /// </summary>
        private double _selectedRiscCoefficient = -1;

        /// <summary>
        /// When the form's ModeOfWork is 1, each list that is not empty supplies its first entry as
        /// the agreement's default. For portfolios that is the fixed entry with ID 0. The risk
        /// group goes through the RiskGroupCode setter so that the reserve percent is revalidated,
        /// while the other defaults are written to the agreement directly.
        /// </summary>
        public _RSVAgreeWrapper(RCreditAgreeBase agree, _reservs hWnd)
        {
            Agree = agree;
            _hWnd = hWnd;
            if (hWnd.ModeOfWork == 1)
            {
                if (Portfolios.Count > 0)
                {
                    Agree.PortfolioID = Portfolios[0].ID;
                }

                if (RiskGroupList.Count > 0)
                {
                    RiskGroupCode = RiskGroupList[0].ID;
                }


                if (DebetServiceList.Count > 0)
                {
                    Agree.DebitService = DebetServiceList[0].ID;
                }

                if (FinancialPositionList.Count > 0)
                {
                    Agree.ClientFinancingRating = FinancialPositionList[0].ID;
                }
            }
        }

        /// <summary>
        /// The cast throws if the form's parent activity is not an RBasePhaseActivity;
        /// pr_getDebtSum takes its balance date (ODDT) from here.
        /// </summary>
        IScriptState ScriptState
        {
            get
            {
                return ((RBasePhaseActivity)this._hWnd.ParentActivity).ScriptState;
            }
        }

        public RCreditAgreeBase Agree { get; private set; }

        public RCreditProductPart CreditProduct
        {
            get
            {
                return this.Agree.BankProduct.CreditProductPart;
            }
        }

        /// <summary>
        /// Built once: IDs 0 and 1 are the two fixed entries with Russian captions, followed by one
        /// entry per portfolio agreement named "Comment/Name". PortfolioID comparisons in the
        /// amount getters rely on these two fixed IDs.
        /// </summary>
        public ObservableCollection<CutObject> Portfolios
        {
            get
            {
                if (_portfolioList == null)
                {
                    _portfolioList = new ObservableCollection<CutObject>();
                    _portfolioList.Add(new CutObject { ID = 0, Name = "Договор пока не входит в портфели" });
                    _portfolioList.Add(new CutObject {ID = 1, Name = "Договор не должен входить в портфели"});
                    foreach (RLegalAgreeBase legalAgree in RPortfolioList.PortfolioList)
                    {
                        _portfolioList.Add(new CutObject
                                           {
                                               ID = legalAgree.ID,
                                               Name = legalAgree.Comment + "/" + legalAgree.Name
                                           });
                    }
                }
                return _portfolioList;
            }
        }

        /// <summary>
        /// Each access check below sets the agreement's TypeID to 816 for the duration of the call
        /// and then restores it. The boolean argument is true for the visibility check and false
        /// for the edit check.
        /// </summary>
        public bool? PortfolioVisibility
        {
            get
            {
                if (b_PortfolioVisibility == null)
                {
                    long oldTID = Agree.TypeID;
                    Agree.TypeID = 816;
                    b_PortfolioVisibility = _agrSrv.CheckAttributeAccessRights(Agree, "Portfolio", true);
                    Agree.TypeID = oldTID;
                }
                return b_PortfolioVisibility;
            }
        }

        public bool? PortfolioEdit
        {
            get
            {
                if (b_PortfolioEdit == null)
                {
                    long oldTID = Agree.TypeID;
                    Agree.TypeID = 816;
                    b_PortfolioEdit = _agrSrv.CheckAttributeAccessRights(Agree, "Portfolio", false);
                    Agree.TypeID = oldTID;
                }
                return b_PortfolioEdit;
            }
        }

        #region Группа риска

        public ObservableCollection<CutObject> RiskGroupList
        {
            get
            {
                if (_riskGroupList == null)
                {
                    _riskGroupList = new ObservableCollection<CutObject>();
                    foreach (IStandardCollectionItem stdItem in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RiskGroup))
                    {
                        _riskGroupList.Add(new CutObject
                        {
                            ID = stdItem.ID,
                            Name = stdItem.Name
                        });
                    }
                }
                return _riskGroupList;
            }
        }

        /// <summary>
        /// Writing the code changes the allowed range, so the current percent is passed back
        /// through the RezProcent setter to revalidate it. If it falls out of range, it is replaced
        /// by the new minimum. For example, 30 under group 2 (range 1..21) sets the thickness flag
        /// to 1, then RezProcent becomes 1 and the flag returns to 0.
        /// </summary>
        public decimal RiskGroupCode
        {
            get
            {
                return Agree.RiskGroupCode;
            }
            set
            {
                Agree.RiskGroupCode = value;
                RaisePropertyChanged(() => MinRezProcent);
                RaisePropertyChanged(() => MaxRezProcent);
                RezProcent = Agree.RezProcent;
                if (d_resProcentThikness != 0)
                {
                    RezProcent = MinRezProcent;
                }
            }
        }

        public bool? RiskGroupVisibility
        {
            get
            {
                if (b_RiskGroupVisibility == null)
                {
                    long oldTID = Agree.TypeID;
                    Agree.TypeID = 816;
                    b_RiskGroupVisibility = _agrSrv.CheckAttributeAccessRights(Agree, "RiskGroup", true);
                    Agree.TypeID = oldTID;
                }
                return b_RiskGroupVisibility;
            }
        }

        public bool? RiskGroupEdit
        {
            get
            {
                if (b_RiskGroupEdit == null)
                {
                    long oldTID = Agree.TypeID;
                    Agree.TypeID = 816;
                    b_RiskGroupEdit = _agrSrv.CheckAttributeAccessRights(Agree, "RiskGroup", false);
                    Agree.TypeID = oldTID;
                }
                return b_RiskGroupEdit;
            }
        }

        #endregion

        #region Резерв(%)

        /// <summary>
        /// ModeOfWork 0 always reports the percent as disabled, whatever was stored. The setter
        /// stores the value and refreshes the form's ErrorsExist from _ErrorFlag.
        /// </summary>
        public bool IsRezProcentEnabled
        {
            get
            {
                if (_hWnd.ModeOfWork == 0)
                {
                    return false;
                }
                return isRezProcentEnabled;
            }
            set
            {
                isRezProcentEnabled = value;
                _hWnd.ErrorsExist = _ErrorFlag;
                RaisePropertyChanged(() => IsRezProcentEnabled);
            }
        }

        /// <summary>
        /// 0 means the stored percent is in range for the risk group and 1 means it is out of
        /// range. Every write also refreshes the form's ErrorsExist.
        /// </summary>
        public decimal RezProcentThiknes
        {
            get
            {
                return d_resProcentThikness;
            }
            set
            {
                d_resProcentThikness = value;
                _hWnd.ErrorsExist = _ErrorFlag;
                RaisePropertyChanged(() => RezProcentThiknes);
            }
        }

        public decimal? RezProcent
        {
            get
            {
                if (Agree != null)
                {
                    return Agree.RezProcent;
                }
                return null;
            }
            // The flag is cleared first and set again only for an out-of-range value. An
            // out-of-range value is still stored, so the form can show it flagged instead of
            // rejecting it. For example, group 3 allows 21..51, so 60 is stored with the flag set
            // to 1. Null is stored as 0.
            set
            {
                if (Agree != null)
                {
                    RezProcentThiknes = 0;
                    if (value == null)
                    {
                        Agree.RezProcent = 0;
                    }
                    else if (value <= MaxRezProcent && value >= MinRezProcent)
                    {
                        Agree.RezProcent = value.Value;
                    }
                    else
                    {
                        Agree.RezProcent = value.Value;
                        RezProcentThiknes = 1;
                    }
                }
                RaisePropertyChanged(() => RezProcent);
            }
        }

        /// <summary>
        /// Lower bound of the allowed percent per risk group code 1 to 5; any other code, or no
        /// agreement, gives 0.
        /// </summary>
        public decimal MinRezProcent
        {
            get
            {
                if (Agree == null)
                {
                    return 0;
                }
                if (Agree.RiskGroupCode == 1)
                {
                    return 0;
                }
                else if (Agree.RiskGroupCode == 2)
                {
                    return 1;
                }
                else if (Agree.RiskGroupCode == 3)
                {
                    return 21;
                }
                else if (Agree.RiskGroupCode == 4)
                {
                    return 51;
                }
                else if (Agree.RiskGroupCode == 5)
                {
                    return 100;
                }
                return 0;
            }
        }

        /// <summary>
        /// Upper bound paired with MinRezProcent. Groups 4 and 5 both allow up to 100, and group 1
        /// allows exactly 0.
        /// </summary>
        public decimal MaxRezProcent
        {
            get
            {
                if (Agree == null)
                {
                    return 0;
                }
                if (Agree.RiskGroupCode == 1)
                {
                    return 0;
                }
                else if (Agree.RiskGroupCode == 2)
                {
                    return 21;
                }
                else if (Agree.RiskGroupCode == 3)
                {
                    return 51;
                }
                else if (Agree.RiskGroupCode == 4)
                {
                    return 100;
                }
                else if (Agree.RiskGroupCode == 5)
                {
                    return 100;
                }
                return 0;
            }
        }

        public bool? RezProcentVisibility
        {
            get
            {
                if (b_RezProcentVisibility == null)
                {
                    long oldTID = Agree.TypeID;
                    Agree.TypeID = 816;
                    b_RezProcentVisibility = _agrSrv.CheckAttributeAccessRights(Agree, "RezPercent", true);
                    Agree.TypeID = oldTID;
                }
                return b_RezProcentVisibility;
            }
        }

        public bool? RezProcentEdit
        {
            get
            {
                if (b_RezProcentEdit == null)
                {
                    long oldTID = Agree.TypeID;
                    Agree.TypeID = 816;
                    b_RezProcentEdit = _agrSrv.CheckAttributeAccessRights(Agree, "RezPercent", false);
                    Agree.TypeID = oldTID;
                }
                return b_RezProcentEdit;
            }
        }

        #endregion

        #region Дебетовое обслуживание

        /// <summary>
        /// Filled once from the DebitService user collection; the constructor uses its first item
        /// as the default.
        /// </summary>
        public ObservableCollection<CutObject> DebetServiceList
        {
            get
            {
                if (_debetServiceList == null)
                {
                    _debetServiceList = new ObservableCollection<CutObject>();
                    foreach (IStandardCollectionItem userListItem in RUserCollectionPull.GetUserCollection(RUserCollectionTypes.DebitService))
                    {
                        _debetServiceList.Add(new CutObject { ID = userListItem.ID, Name = userListItem.Name });
                    }
                }
                return _debetServiceList;
            }
        }

        public bool? DebitServiceVisibility
        {
            get
            {
                if (b_debitServiceVisibility == null)
                {
                    long oldTID = Agree.TypeID;
                    Agree.TypeID = 816;
                    b_debitServiceVisibility = _agrSrv.CheckAttributeAccessRights(Agree, "DebitService", true);
                    Agree.TypeID = oldTID;
                }
                return b_debitServiceVisibility;
            }
        }

        public bool? DebitServiceEdit
        {
            get
            {
                if (b_debitServiceEdit == null)
                {
                    long oldTID = Agree.TypeID;
                    Agree.TypeID = 816;
                    b_debitServiceEdit = _agrSrv.CheckAttributeAccessRights(Agree, "DebitService", false);
                    Agree.TypeID = oldTID;
                }
                return b_debitServiceEdit;
            }
        }

        #endregion

        #region Финансовое положение

        /// <summary>
        /// Filled once from the FinancingRating user collection; the constructor uses its first
        /// item as ClientFinancingRating.
        /// </summary>
        public ObservableCollection<CutObject> FinancialPositionList
        {
            get
            {
                if (_financialPosition == null)
                {
                    _financialPosition = new ObservableCollection<CutObject>();
                    foreach (IStandardCollectionItem userListItem in RUserCollectionPull.GetUserCollection(RUserCollectionTypes.FinancingRating))
                    {
                        _financialPosition.Add(new CutObject { ID = userListItem.ID, Name = userListItem.Name });
                    }
                }
                return _financialPosition;
            }
        }

        public bool? ClientFinancingVisibility
        {
            get
            {
                if (b_ClientFinancingVisibility == null)
                {
                    long oldTID = Agree.TypeID;
                    Agree.TypeID = 816;
                    b_ClientFinancingVisibility = _agrSrv.CheckAttributeAccessRights(Agree, "ClientFinancing", true);
                    Agree.TypeID = oldTID;
                }
                return b_ClientFinancingVisibility;
            }
        }

        public bool? ClientFinancingEdit
        {
            get
            {
                if (b_ClientFinancingEdit == null)
                {
                    long oldTID = Agree.TypeID;
                    Agree.TypeID = 816;
                    b_ClientFinancingEdit = _agrSrv.CheckAttributeAccessRights(Agree, "ClientFinancing", false);
                    Agree.TypeID = oldTID;
                }
                return b_ClientFinancingEdit;
            }
        }

        #endregion
        #region Расчет РВПС

        /// <summary>
        /// Collects, once, the sub-agreements whose bank product has typical category ID 14.
        /// Reading .Value throws if a sub-agreement's category ID is null.
        /// </summary>
        protected ObservableCollection<RBaseAgree> ProvisionAgreeCollection
        {
            get
            {
                if(_provisionAgreeCollection==null)
                {
                    _provisionAgreeCollection= new ObservableCollection<RBaseAgree>();
                    var agreeCollection = this.Agree.SubAgreeCollection;
                    foreach (var agree in agreeCollection)
                    {
                        if(agree.BankProduct.TypicalAgreeCategoryID.Value == 14)
                        {
                            _provisionAgreeCollection.Add(agree);
                        }
                    }
                }
                return _provisionAgreeCollection;
            }
        }

        /// <summary>
        /// Sums, in minimal units and in the agreement's currency, the amounts of the collected
        /// sub-agreements that are credit agreements with CollateralQuality 1. The sum is
        /// recomputed on every read.
        /// </summary>
        public ISum ProvisionAgreeTotalSumCategory1
        {
            get
            {
                if (ProvisionAgreeCollection != null)
                {
                    decimal sum = 0;
                    foreach (var legalAgree in ProvisionAgreeCollection)
                    {
                        RCreditAgreeBase creditAgree = legalAgree as RCreditAgreeBase;
                        if (creditAgree != null && creditAgree.CollateralQuality == 1)
                        {
                            sum += legalAgree.Summ.AmountInMinimalUnit.Value;
                        }
                    }
                    return new RSum(Agree.AgreeCurrency, sum);
                }
                return null;
            }
        }

        /// <summary>
        /// Same sum as category 1, but over the sub-agreements with CollateralQuality 2.
        /// </summary>
        public ISum ProvisionAgreeTotalSumCategory2
        {
            get
            {
                if (ProvisionAgreeCollection != null)
                {
                    decimal sum = 0;
                    foreach (var legalAgree in ProvisionAgreeCollection)
                    {
                        RCreditAgreeBase creditAgree = legalAgree as RCreditAgreeBase;
                        if (creditAgree != null && creditAgree.CollateralQuality == 2)
                        {
                            sum += legalAgree.Summ.AmountInMinimalUnit.Value;
                        }
                    }
                    return new RSum(Agree.AgreeCurrency, sum);
                }
                return null;
            }
        }

        /// <summary>
        /// The first agreement account whose account type has a parent type with ID 8. If none is
        /// found, the scan repeats on every read.
        /// </summary>
        protected RAgreeAccount reservAccount
        {
            get
            {
                if (_reservAccount == null)
                {
                    foreach (var acc in Agree.АgreeAccountCollection)
                    {
                        if (acc.Account != null && acc.Account.AccountType.ParentAccountType != null
                                    && acc.Account.AccountType.ParentAccountType.ID == 8)
                        {
                            _reservAccount = acc;
                            break;
                        }
                    }
                }
                return _reservAccount;
            }
        }

        /// <summary>
        /// The first agreement account whose product account is a loan debt account. Its balance is
        /// the debt that pr_getDebtSum reads by default, and the query runs only when this account
        /// exists.
        /// </summary>
        protected RAgreeAccount rvpsAccount
        {
            get
            {
                if (_rvpsAccount == null)
                {
                    foreach (var acc in Agree.АgreeAccountCollection)
                    {
                        if (acc.ProductAccount.IsLoanDebtAccount)
                        {
                            _rvpsAccount = acc;
                            break;
                        }
                    }
                }
                return _rvpsAccount;
            }
        }

        /// <summary>
        /// Reading this may run the database query; CalculateSum reads the getter and then uses the
        /// backing field.
        /// </summary>
        protected decimal debtSumm
        {
            get
            {
                if (_debtSumm == -1)
                {
                    _debtSumm = this.pr_getDebtSum();
                }
                return _debtSumm;
            }
        }

        /// <summary>
        /// Returns null for an agreement that is not a credit line of either type, and
        /// _unusedTranshSumm then counts 0.
        /// </summary>
        protected RTranshGraphForCreditLineAgreeCollection TranshGraphics
        {
            get
            {
                if (_isCreditLineAgree)
                {
                    RCreditLineAgree creditLineAgree = this.Agree as RCreditLineAgree;
                    if (creditLineAgree != null)
                    {
                        return creditLineAgree.TranshGraphics;
                    }
                    RLegalCreditLineAgree legalCreditLineAgree = this.Agree as RLegalCreditLineAgree;
                    if (legalCreditLineAgree != null)
                    {
                        return legalCreditLineAgree.TranshGraphics;
                    }
                }
                return null;
            }
        }

        public bool _isCreditLineAgree
        {
            get
            {
                return this.Agree is RCreditLineAgree || this.Agree as RLegalCreditLineAgree != null;
            }
        }

        /// <summary>
        /// The credit line calculation is enabled only for an existing (not new) credit line
        /// agreement while the form is in ModeOfWork 2.
        /// </summary>
        public bool RVPS2IsEnabled
        {
            get
            {
                return
                    _isCreditLineAgree 
                    && _hWnd.ModeOfWork == 2
                    && !Agree.New;
            }
        }

        #region РВПС с начала действия

        /// <summary>
        /// Debt times the stored reserve percent, in the agreement's currency. For example, debt
        /// 2000 with RezProcent 0.5 gives 1000. The value stays null while the debt read fails or
        /// the percent is null, and it is retried on the next read.
        /// </summary>
        public ISum CalculateSum
        {
            get
            {
                if (_calculateSum == null && debtSumm != -1)
                {
                    if (Agree.RezProcent != null)
                    {
                        _calculateSum = new RSum(Agree.AgreeCurrency, _debtSumm * Agree.RezProcent.Value);
                    }
                }
                return _calculateSum;
            }
        }

        /// <summary>
        /// Sum of both collateral categories in minimal units, treating a null total or amount as
        /// 0. It is recomputed on every read.
        /// </summary>
        private decimal _provisionTotalSumPerCategories
        {
            get
            {
                decimal summPerCategories = 0;
                if (ProvisionAgreeTotalSumCategory1 != null)
                {
                    if (ProvisionAgreeTotalSumCategory1.AmountInMinimalUnit != null)
                    {
                        summPerCategories += ProvisionAgreeTotalSumCategory1.AmountInMinimalUnit.Value;
                    }
                }
                if (ProvisionAgreeTotalSumCategory2 != null)
                {
                    if (ProvisionAgreeTotalSumCategory2.AmountInMinimalUnit != null)
                    {
                        summPerCategories += ProvisionAgreeTotalSumCategory2.AmountInMinimalUnit.Value;
                    }
                }
                return summPerCategories;
            }
        }

        /// <summary>
        /// A PortfolioID above 1 means neither fixed entry is selected, and the full CalculateSum
        /// is used. Otherwise, coverage at or above the debt gives 0; this includes debt 0 with
        /// coverage 0, so the division below never sees a zero debt. Otherwise coverage reduces the
        /// amount in proportion: debt 1000, coverage 400 and amount 50 give 50 × (1 − 400/1000) =
        /// 30.
        /// </summary>
        public ISum CalcProvisionSum
        {
            get
            {
                if (_calcProvisionSum == null && CalculateSum != null)
                {
                    if (this.Agree.PortfolioID > 1 && this.Agree.PortfolioID != null)
                    {
                        _calcProvisionSum = new RSum(Agree.AgreeCurrency, CalculateSum.AmountInMinimalUnit.Value);
                    }
                    else if (_provisionTotalSumPerCategories >= debtSumm)
                    {
                        _calcProvisionSum = new RSum(Agree.AgreeCurrency, 0);
                    }
                    else
                    {
                        decimal result = CalculateSum.AmountInMinimalUnit.Value * (1 - _provisionTotalSumPerCategories / debtSumm);
                        _calcProvisionSum = new RSum(Agree.AgreeCurrency, result);
                    }
                }
                return _calcProvisionSum;
            }
        }

        /// <summary>
        /// PortfolioID 0 (or lower) takes the balance of the reserve account. If that balance is
        /// not positive, or there is no such account, the value stays null and is retried on the
        /// next read. A null PortfolioID, 1 or any higher ID uses the full CalculateSum instead.
        /// </summary>
        public ISum FormedSumm
        {
            get
            {
                if (_formedSumm == null && CalculateSum != null)
                {
                    if (this.Agree.PortfolioID < 1 && this.Agree.PortfolioID != null)
                    {
                        if (reservAccount != null)
                        {
                            decimal result = this.pr_getDebtSum(reservAccount);

                            if (result > 0)
                            {
                                _formedSumm = new RSum(Agree.AgreeCurrency, result);
                            }
                        }
                    }
                    else
                    {
                        _formedSumm = new RSum(Agree.AgreeCurrency, CalculateSum.AmountInMinimalUnit.Value);

                    }
                }
                return _formedSumm;
            }
        }

        #endregion

        /// <summary>
        /// Adds the amounts of the tranches marked as given by plan; a tranche with a null amount
        /// is skipped.
        /// </summary>
        protected decimal _unusedTranshSumm
        {
            get
            {
                decimal summ = 0;
                if (TranshGraphics != null)
                {

                    foreach (var trunsh in TranshGraphics)
                    {
                        if (trunsh.TrunshIsGivenByPlan)
                        {
                            if (trunsh.TranshSumm != null && trunsh.TranshSum.Amount != null)
                            {
                                summ += trunsh.TranshSum.Amount.Value;
                            }
                        }
                    }
                }
                return summ;
            }
        }

        /// <summary>
        /// Credit line total minus the planned tranches. For example, a limit of 10000 with 3000
        /// planned gives 7000. CreditLineSUM.Amount must be present, since .Value is read without a
        /// check.
        /// </summary>
        protected decimal UnusedCreditLimit
        {
            get
            {
                if (_unusedCreditLimit == -1)
                {
                    return this.Agree.CreditLineSUM.Amount.Value - _unusedTranshSumm;
                }
                else
                {
                    return _unusedCreditLimit;
                }
            }
        }

        #region РВПС с начала действия для кредитной линии

        /// <summary>
        /// Equal to the unused credit limit, cached once the limit is not -1.
        /// </summary>
        public ISum CalculateSum2
        {
            get
            {
                if (_calculateSum2 == null && UnusedCreditLimit != -1)
                {
                    _calculateSum2 = new RSum(Agree.AgreeCurrency, UnusedCreditLimit);
                }
                return _calculateSum2;
            }
        }

        public ISum CalcProvisionSum2
        {
            get
            {
                // The branches are tried in order. A portfolio ID above 1 or coverage below the
                // debt keeps the full amount. An unused limit of 0 gives 0 and keeps the division
                // in the last branch away from zero.
                if (_calcProvisionSum2 == null && CalculateSum2 != null)
                {
                    if (this.Agree.PortfolioID > 1 && this.Agree.PortfolioID != null)
                    {
                        _calcProvisionSum2 = new RSum(Agree.AgreeCurrency, CalculateSum2.AmountInMinimalUnit.Value);
                    }
                    else if (_provisionTotalSumPerCategories < debtSumm)
                    {
                        _calcProvisionSum2 = new RSum(Agree.AgreeCurrency, CalculateSum2.AmountInMinimalUnit.Value);
                    }
                    else if(UnusedCreditLimit == 0)
                    {
                        _calcProvisionSum2 = new RSum(Agree.AgreeCurrency, 0);
                    }
                    else
                    {
                        // Debt 1000, coverage 1800, unused 7000, amount 7000 gives 7000 × (1 − (1800
                        // − 1000)/7000) = 6200. Coverage is at or above debt here, so the excess
                        // reduces the amount. The unused limit is non-zero here. An excess above
                        // the unused limit leaves 0, not a negative amount.
                        decimal result = Math.Max(0, CalculateSum2.AmountInMinimalUnit.Value * (1 - (_provisionTotalSumPerCategories - debtSumm) / (UnusedCreditLimit)));
                        _calcProvisionSum2 = new RSum(Agree.AgreeCurrency, result);
                    }
                }
                return _calcProvisionSum2;
            }
        }

        /// <summary>
        /// Mirrors FormedSumm, with CalculateSum2 as the fallback amount when PortfolioID is null
        /// or 1 and above.
        /// </summary>
        public ISum FormedSumm2
        {
            get
            {
                if (_formedSumm2 == null && CalculateSum2 != null)
                {
                    if (this.Agree.PortfolioID < 1 && this.Agree.PortfolioID != null)
                    {
                        if (reservAccount != null)
                        {
                            decimal result = this.pr_getDebtSum(reservAccount);

                            if (result > 0)
                            {
                                _formedSumm2 = new RSum(Agree.AgreeCurrency, result);
                            }
                        }
                    }
                    else
                    {
                        _formedSumm2 = new RSum(Agree.AgreeCurrency, CalculateSum2.AmountInMinimalUnit.Value);

                    }
                }
                return _formedSumm2;
            }
        }

        /// <summary>
        /// Built once with four coefficients. Assigning the first through the property setter also
        /// notifies WeihtedCreditEquivalent.
        /// </summary>
        public ObservableCollection<double> RiscCoefficients
        {
            get
            {
                if (_lstRiscCoefficients == null)
                {
                    _lstRiscCoefficients = new ObservableCollection<double>();
                    _lstRiscCoefficients.Add(0);
                    _lstRiscCoefficients.Add(0.2);
                    _lstRiscCoefficients.Add(0.5);
                    _lstRiscCoefficients.Add(1);
                    SelectedRiskCoefficient = _lstRiscCoefficients[0];
                }
                return _lstRiscCoefficients;
            }
        }

        /// <summary>
        /// Each change also notifies WeihtedCreditEquivalent, because that value is derived from
        /// this coefficient.
        /// </summary>
        public double SelectedRiskCoefficient
        {
            get
            {
                return _selectedRiscCoefficient;
            }
            set
            {
                _selectedRiscCoefficient = value;
                RaisePropertyChanged(() => SelectedRiskCoefficient);
                RaisePropertyChanged(() => WeihtedCreditEquivalent);
            }
        }

        /// <summary>
        /// Recomputed on each read from FormedSumm2's Amount: 6200 with coefficient 0.5 gives 3100.
        /// It is null while FormedSumm2 is null.
        /// </summary>
        public double? WeihtedCreditEquivalent
        {
            get
            {
                if (FormedSumm2 != null)
                {
                    return Convert.ToDouble(FormedSumm2.Amount.Value) * SelectedRiskCoefficient;
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// True when the percent is disabled, or when it is enabled with the thickness flag at 0.
        /// It is false only when an enabled percent is flagged out of range. The result is copied
        /// into the form's ErrorsExist.
        /// </summary>
        bool _ErrorFlag
        {
            get
            {
                return isRezProcentEnabled && (RezProcentThiknes == 0) || !isRezProcentEnabled;
            }
        }

        /// <summary>
        /// Reads an account balance through the FIN.AccRest database function as of the script's
        /// ODDT date. With no argument, the loan debt account is read, and otherwise the given
        /// account. The query needs rvpsAccount to exist even when another account is passed. It
        /// returns -1 when there is no such account, no row, a database null, text that does not
        /// parse as a decimal, or an RGeneralException.
        /// </summary>
        private decimal pr_getDebtSum(RAgreeAccount account = null)
        {
            try
            {
                if (rvpsAccount != null)
                {
                    string pr_getDebtSumSql =

                        @"select FIN.AccRest( :ANACCID, 
                                                       :ASRESTTYPE,              
                                                       :ADRESTDATE,:ARCH,:NRES,:N67VALD,:CASH,:N67DSCT,:N67CSCT) from dual";
  
                    RBaseCommand cmd = new RBaseCommand(pr_getDebtSumSql);
                    // The remaining arguments are fixed constants passed to the function
                    // unchanged.
                    cmd.Parameters.Add("ANACCID", account == null ? rvpsAccount.Account.ID : account.Account.ID);
                    cmd.Parameters.Add("ASRESTTYPE", "O");
                    cmd.Parameters.Add("ADRESTDATE", ScriptState.ODDT);
                    cmd.Parameters.Add("ARCH", "1");
                    cmd.Parameters.Add("NRES", 0);
                    cmd.Parameters.Add("N67VALD", null);
                    cmd.Parameters.Add("CASH", 0);
                    cmd.Parameters.Add("N67DSCT", null);
                    cmd.Parameters.Add("N67CSCT", null);

                    // The provider is taken from the environment's pool and disposed together with
                    // the reader after the single row is read.
                    using (var cmdProv = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        using (var reader = cmdProv.ExecuteReader(cmd.SQL, cmd.Parameters))
                        {
                            if (reader.Read())
                            {
                                if (reader[0] != DBNull.Value)
                                {
                                    // The value is parsed from its string form, so
                                    // Decimal.TryParse applies the current culture's number
                                    // format.
                                    string sumStr = reader[0].ToString();
                                    decimal sum;
                                    if (Decimal.TryParse(sumStr, out sum))
                                    {
                                        return sum;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (RGeneralException)
            {
            }
            return -1;
        }
    }
}
