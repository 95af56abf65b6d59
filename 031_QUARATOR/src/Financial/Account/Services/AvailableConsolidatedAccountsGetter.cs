/*
 * Reads a collection of consolidated accounts through the read procedure named in its attribute.
 * The filter parameters are a currency code, an SBCD code, a binding type, a subaccount index and
 * a priority. These come from an RAccountService, with the priority taken from the service or
 * given explicitly, or they are passed in directly. PSANM, PAMBST and PASANM are always sent as
 * null. When built from a service, Load hands the provider to that service's SetTempParam before
 * the base load runs. IsNeedRefresh reports whether any of four filter values differ from those
 * held.
 */
namespace QUARATOR.Financial.Account.Services
{
    using System;
    using System.Collections.Generic;
    using QUARATOR.Business.Financial;
    using QUARATOR.Common;
    
    [QUARATOR.Common.RReadCollectionAttribute("AC.GET_SVOD_ACCOUNTS_CRS", Method=QUARATOR.Common.RReadMethod.Default, AutoAddErrorParam=false, ColID="n67acnc")]
    public class AvailableConsolidatedAccountsGetter : QUARATOR.Common.RObjectCollection<QUARATOR.Business.Financial.IConsolidatedAccount>
    {
        
        /// <summary>
        /// Set only by the two service-based constructors and by the private AccountService setter.
        /// Load checks it for null, so getters built with the default, collection or explicit-value
        /// constructors skip the SetTempParam step.
        /// </summary>
        private QUARATOR.Business.Financial.RAccountService m_AcountService;
        
        /// <summary>
        /// Backing field for ACPR, whose setter is private, so the priority can only be fixed
        /// through a constructor.
        /// </summary>
        private System.Nullable<decimal> _acpr;
        
        /// <summary>
        /// Конструктор AvailableConsolidatedAccountsGetter
        /// </summary>
        public AvailableConsolidatedAccountsGetter()
        {
        }
        
        /// <summary>
        /// Конструктор AvailableConsolidatedAccountsGetter
        /// </summary>
        public AvailableConsolidatedAccountsGetter(System.Collections.Generic.IEnumerable<QUARATOR.Business.Financial.IConsolidatedAccount> coll) : 
                base(coll)
        {
        }
        
        /// <summary>
        /// Конструктор AvailableConsolidatedAccountsGetter
        /// </summary>
        public AvailableConsolidatedAccountsGetter(QUARATOR.Business.Financial.RAccountService accountService)
        {
            this.m_AcountService = accountService;
            this.ACRC = accountService.nACRC;
            this.SBCD = accountService.nSBCD;
            this.MBST = accountService.nMBST;
            // The explicit decimal cast means ACCINDEX always gets a value on this path, while the
            // five-argument constructor may leave it null.
            this.ACCINDEX = ((decimal)(accountService.nIndex));
            this.ACPR = accountService.nACPR;
        }
        
        /// <summary>
        /// Конструктор AvailableConsolidatedAccountsGetter
        /// </summary>
        public AvailableConsolidatedAccountsGetter(QUARATOR.Business.Financial.RAccountService accountService, decimal acpr)
        {
            this.m_AcountService = accountService;
            this.ACRC = accountService.nACRC;
            this.SBCD = accountService.nSBCD;
            this.MBST = accountService.nMBST;
            this.ACCINDEX = ((decimal)(accountService.nIndex));
            // Priority comes from the acpr argument instead of accountService.nACPR. Every other
            // parameter is taken from the service exactly as in the single-argument service
            // constructor.
            this.ACPR = acpr;
        }
        
        /// <summary>
        /// Конструктор AvailableConsolidatedAccountsGetter
        /// </summary>
        public AvailableConsolidatedAccountsGetter(System.Nullable<decimal> ACRC, System.Nullable<decimal> SBCD, System.Nullable<decimal> MBST, System.Nullable<decimal> accIndex, System.Nullable<decimal> ACPR)
        {
            this.ACRC = ACRC;
            this.SBCD = SBCD;
            this.MBST = MBST;
            this.ACCINDEX = accIndex;
            this.ACPR = ACPR;
        }
        
        /// <summary>
        /// Ссылка на сервис для подготовки данных для запроса
        /// </summary>
        [QUARATOR.Common.RNonServicePropertyAttribute()]
        private QUARATOR.Business.Financial.RAccountService AccountService
        {
            get
            {
                return this.m_AcountService;
            }
            set
            {
                this.m_AcountService = value;
            }
        }
        
        /// <summary>
        /// PACRC - вал.кол. счета
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("PACRC")]
        private System.Nullable<decimal> ACRC
        {
            get;
            set;
        }
        
        /// <summary>
        /// PSBCD - код ФПСБС
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("PSBCD")]
        private System.Nullable<decimal> SBCD
        {
            get;
            set;
        }
        
        /// <summary>
        /// PMBST - тип привязки счета(константы основных типов - в  QUARATOR.Common.MetabaseTypes)
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("PMBST")]
        private System.Nullable<decimal> MBST
        {
            get;
            set;
        }
        
        /// <summary>
        /// PSANM - номер счета
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("PSANM")]
        private System.Nullable<decimal> SANM
        {
            get
            {
                // Always null and has no setter, so PSANM is sent without a value whichever
                // constructor is used.
                return null;
            }
        }
        
        /// <summary>
        /// PACCINDEX - субсчет
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("PACCINDEX")]
        private System.Nullable<decimal> ACCINDEX
        {
            get;
            set;
        }
        
        /// <summary>
        /// PACPR - приоритет счета
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("PACPR")]
        public System.Nullable<decimal> ACPR
        {
            get
            {
                return this._acpr;
            }
            private set
            {
                this._acpr = value;
            }
        }
        
        /// <summary>
        /// PAMBST - Массив INPUT параметров с  mbst_. Если запрос следует выполнить и для
        ///  субсчетов, то в этой коллекции необходимо перечислить список субсчетов для 
        /// каждого типа
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("PAMBST")]
        private string AMBST
        {
            get
            {
                // Always null with no setter, so no subaccount list for PAMBST is ever passed from
                // this class.
                return null;
            }
        }
        
        /// <summary>
        /// PASANM - Массив INPUT параметров с  sanm_. Если запрос следует выполнить и для
        ///  субсчетов, то в этой коллекции необходимо перечислить список субсчетов для 
        /// каждого типа
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("PASANM")]
        private string ASANM
        {
            get
            {
                // Always null with no setter, so PASANM is likewise never filled.
                return null;
            }
        }
        
        /// <summary>
        /// Загрузка счета консолидации
        /// </summary>
        public override void Load(QUARATOR.Common.IRSaveProvider provider)
        {
            // SetTempParam is called before base.Load so that whatever it places on the provider
            // is in place when the read runs on that same provider.
            if ((this.m_AcountService != null))
            {
                this.m_AcountService.SetTempParam(provider);
            }
            base.Load(provider);
        }
        
        /// <summary>
        /// Returns true as soon as ACRC, SBCD, MBST or ACPR differs from the stored value. ACCINDEX
        /// is not compared. With a stored null and a new value of 5, the lifted != alone is already
        /// true. With both values null, both parts are false, so each check comes down to whether
        /// the two nullable values are equal.
        /// </summary>
        public bool IsNeedRefresh(System.Nullable<decimal> ACRC, System.Nullable<decimal> SBCD, System.Nullable<decimal> MBST, System.Nullable<decimal> ACPR)
        {
            if (((this.ACRC != ACRC) 
                        || ((this.ACRC.HasValue == false) 
                        && (ACRC.HasValue == true))))
            {
                return true;
            }
            if (((this.SBCD != SBCD) 
                        || ((this.SBCD.HasValue == false) 
                        && (SBCD.HasValue == true))))
            {
                return true;
            }
            if (((this.MBST != MBST) 
                        || ((this.MBST.HasValue == false) 
                        && (MBST.HasValue == true))))
            {
                return true;
            }
            return ((this.ACPR != ACPR) 
                        || ((this.ACPR.HasValue == false) 
                        && (ACPR.HasValue == true)));
        }
    }
}
