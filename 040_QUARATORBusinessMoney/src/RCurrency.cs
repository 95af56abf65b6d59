/*
 * Represents one currency as a lazily loaded business object whose saved properties map to
 * parameters of the load, save and delete procedures named in the attributes. Most getters call
 * CheckLoad before returning their field, so data is fetched on first read. ShortName skips that
 * step for IDs of zero or below, and the sentinel currencies built by RCurrencyManager depend on
 * this. The static Empty, Any, ResidentCurrency and GetCurrency members each create a throwaway
 * RCurrencyManager and return its result, so every caller shares the manager's cached instances
 * and its factory lookup.
 */
using System.Data;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Money
{
    /// <summary>
    /// Класс, представляющий валюту
    /// </summary>
    [RSavedClassProperty("B74CRDS", "p_sCRDS", "Name")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Integer, SavedDirection = System.Data.ParameterDirection.Input)]
    [RBusinessFactoryCacheable()]
    [RLoadProcedure("COURSE.Currency_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedure("COURSE.Currency_SaveCRS")]
    [RSavedClassProperty("p_nCURC", "p_nCURC", "ID", LoadOraType = DbParameterType.Integer, LoadDirection = System.Data.ParameterDirection.InputOutput)]
    [RDeleteProcedure("COURSE.Currency_Delete")]
    public class RCurrency : RObject, ICurrency
    {
        /// <summary>
        /// Признак авансового курса в валюте
        /// </summary>
        [RSavedProperty("B74_ARH", "p_nArh")]
        public decimal B74_ARH
        {
            get;
            set;
        }

        /// <summary>
        /// "Пустая" валюта
        /// </summary>
        public static ICurrency Empty
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                // RCurrencyManager keeps the sentinel in a static field, so the new manager is
                // only a way in, and each call returns the same instance.
                return new RCurrencyManager().Empty;
            }
        }

        /// <summary>
        /// "Любая" валюта
        /// </summary>
        public static ICurrency Any
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return new RCurrencyManager().Any;
            }
        }

        /// <summary>
        /// Резидентская валюта
        /// </summary>
        public static ICurrency ResidentCurrency
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                // The manager resolves this from the bank configuration on first use and reuses
                // the cached object after that.
                return new RCurrencyManager().ResidentCurrency;
            }
        }

        /// <summary>
        /// Код валюты
        /// </summary>
        [RSavedProperty("B74CURN", "p_sCURN")]
        public string ShortName
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                // Only positive IDs trigger loading, so the Empty (ID 0) and Any (ID -1) sentinels
                // return the short name the manager assigned without calling CheckLoad.
                if (ID > 0)
                {
                    CheckLoad();
                }
                return m_ShortName;
            }
            set
            {
                m_ShortName = value;
                // Only ShortName raises a change notification; the other setters below just assign
                // their fields.
                RaisePropertyChanged(() => this.ShortName);
            }
        }
        /// <summary>
        /// Дополнительное обозначение валюты для вывода в блоке суммам платежей
        /// </summary>
        public string Symbol
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                string sRetVal = this.ShortName;

                // Maps three codes to currency signs, and any other code, including an empty one,
                // comes back unchanged: "EUR" gives "€", but "GBP" stays "GBP". Reading ShortName
                // first may load the object.
                switch (sRetVal)
                {
                    case "RUR":
                        {
                            sRetVal = "₽";
                            break;
                        }
                    case "EUR":
                        {
                            sRetVal = "€";
                            break;
                        }
                    case "USD":
                        {
                            sRetVal = "$";
                            break;
                        }
                }

                return sRetVal;
            }
        }

        /// <summary>
        /// Сервисная ли валюта
        /// </summary>
        [RSavedProperty("B74SRVF", "p_nSRVF")]
        public bool IsService
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                // Unlike ShortName, this getter and the ones below call CheckLoad whatever the ID.
                CheckLoad();
                return m_bIsService;
            }
            set
            {
                m_bIsService = value;
            }
        }
        /// <summary>
        /// Разрядность в мире
        /// </summary>
        [RSavedProperty("B74CRRM", "p_nCRRM")]
        public int CRRM
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                CheckLoad();
                return m_nCRRM;
            }
            set
            {
                m_nCRRM = value;
            }
        }
        /// <summary>
        /// Множитель из котировки в пунктах
        /// </summary>
        [RSavedProperty("B74CRCF", "p_nCRCF")]
        public decimal CRCF
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                CheckLoad();
                return m_nCRCF;
            }
            set
            {
                m_nCRCF = value;
            }
        }
        /// <summary>
        /// Наименование валюты
        /// </summary>
        [RSavedProperty("B74FCNA", "p_sFCNA")]
        public string FCNA
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                CheckLoad();
                return m_nFCNA;
            }
            set
            {
                m_nFCNA = value;
            }
        }
        /// <summary>
        /// Любое описание валюты
        /// </summary>
        [RSavedProperty("B74SCNA", "p_sSCNA")]
        public string SCNA
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                CheckLoad();
                return m_nSCNA;
            }
            set
            {
                m_nSCNA = value;
            }
        }

        public bool IsPreciousMetal
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                // True when the short name contains at least one digit: "A98" gives a successful
                // match with one capture, while "USD" gives a failed match with none. ShortName is
                // read through its getter, so this may load the object.
                return Regex.Match(ShortName, @"\d+").Captures.Count > 0;
            }
        }

        /// <summary>
        /// RCurrencyManager uses this constructor for the sentinels. Passing loaded as true marks
        /// the object as already loaded, so ToString shows its short name.
        /// </summary>
        internal RCurrency(decimal id, string name, bool loaded)
            : base(id, name)
        {
            _IsLoad = loaded;
        }

        internal RCurrency(decimal id)
            : base(id)
        { }

        private string m_ShortName;
        private bool m_bIsService;
        private int m_nCRRM;
        private decimal m_nCRCF;
        private string m_nFCNA;
        private string m_nSCNA;

        public RCurrency()
            : base(false)
        { }

        protected override void Initialize()
        {
            base.Initialize();
            // The reset goes through the property setter, so it also raises a change notification
            // for ShortName.
            ShortName = string.Empty;
            m_bIsService = false;
            m_nCRRM = 0;
            // CRCF defaults to a multiplier of 1 and CRRM to 0 until they are loaded or set, and
            // the object is tagged with the standard currency type.
            m_nCRCF = 1;
            SetTypeID(RObjectStandardTypes.Currency);
        }

        /// <summary>
        /// Возвращает указанную валюту
        /// </summary>
        /// <param name="nCURC"></param>
        /// <returns></returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static ICurrency GetCurrency(decimal nCURC)
        {
            // Looks the currency up through the business object factory by way of
            // RCurrencyManager.GetCurrency.
            return new RCurrencyManager().GetCurrency(nCURC);
        }

        public override string ToString()
        {
            // Returns the raw field without calling CheckLoad, so an object that is not yet loaded
            // prints as an empty string instead of causing a load.
            if (_IsLoad)
            {
                return m_ShortName;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
