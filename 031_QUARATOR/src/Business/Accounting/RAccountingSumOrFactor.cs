using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.Accounting
{
    /// <summary>
    /// Сумма или коэффициент, рассчитанные для операционного документа по его типовой схеме: a sum
    /// has an amount in a currency (Sum), a factor a plain value (Factor). TypicalSummName is the
    /// name of the sum in the typical scheme, StandardSumType its standard meaning.
    /// </summary>
    [RLoadProcedure("FF.GetUchDocSum")]
    [RSavedClassProperty("p_nID", "p_nID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = System.Data.ParameterDirection.Input)]
    public class RAccountingSumOrFactor : RBaseObject
    {
        private string m_Name;
        private string m_TypicalSummName;
        private bool m_IsSum;
        private bool m_IsForCalculation;
        private RAccountingSumOrFactorStandardTypes m_StandardSumType;
        private decimal? m_Amount;
        private decimal? m_CurrencyID;
        private decimal? m_Factor;
        private RSum m_Sum;

        /// <summary>
        /// Наименование
        /// </summary>
        [RSavedProperty("Name")]
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; NotifyPropertyChanged(() => Name); }
        }

        /// <summary>
        /// Имя суммы в типовой схеме
        /// </summary>
        [RSavedProperty("TypicalSummName")]
        public string TypicalSummName
        {
            get { return m_TypicalSummName; }
            set { m_TypicalSummName = value; NotifyPropertyChanged(() => TypicalSummName); }
        }

        /// <summary>
        /// Сумма (иначе коэффициент)
        /// </summary>
        [RSavedProperty("IsSum")]
        public bool IsSum
        {
            get { return m_IsSum; }
            set { m_IsSum = value; NotifyPropertyChanged(() => IsSum); }
        }

        /// <summary>
        /// Участвует в расчете
        /// </summary>
        [RSavedProperty("IsForCalculation")]
        public bool IsForCalculation
        {
            get { return m_IsForCalculation; }
            set { m_IsForCalculation = value; NotifyPropertyChanged(() => IsForCalculation); }
        }

        /// <summary>
        /// Стандартный тип суммы или коэффициента
        /// </summary>
        [RSavedProperty("StandardSumType")]
        public RAccountingSumOrFactorStandardTypes StandardSumType
        {
            get { return m_StandardSumType; }
            set { m_StandardSumType = value; NotifyPropertyChanged(() => StandardSumType); }
        }

        [RSavedProperty("Amount")]
        private decimal? Amount
        {
            get { return m_Sum != null ? m_Sum.Amount : m_Amount; }
            set { m_Amount = value; m_Sum = null; }
        }

        [RSavedProperty("CurrencyID")]
        private decimal? CurrencyID
        {
            get { return m_Sum != null && m_Sum.Currency != null ? m_Sum.Currency.ID : m_CurrencyID; }
            set { m_CurrencyID = value; m_Sum = null; }
        }

        /// <summary>
        /// Сумма; null for a factor.
        /// </summary>
        public RSum Sum
        {
            get
            {
                if (m_Sum == null && IsSum)
                {
                    ICurrency currency = m_CurrencyID.HasValue
                        ? RBusinessObjectFactory.Current.GetObject(m_CurrencyID.Value, typeof(ICurrency)) as ICurrency
                        : null;
                    m_Sum = currency != null ? new RSum(currency) : new RSum();
                    m_Sum.Amount = m_Amount;
                }
                return m_Sum;
            }
            set { m_Sum = value; NotifyPropertyChanged(() => Sum); }
        }

        /// <summary>
        /// Значение коэффициента
        /// </summary>
        [RSavedProperty("Factor")]
        public decimal? Factor
        {
            get { return m_Factor; }
            set { m_Factor = value; NotifyPropertyChanged(() => Factor); }
        }

        /// <summary>
        /// Whether this sum or factor has the given standard type.
        /// </summary>
        public bool IsStandartTypeSumOrFactor(RAccountingSumOrFactorStandardTypes standardType)
        {
            return StandardSumType == standardType;
        }
    }
}
