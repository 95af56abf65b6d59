using System;
using System.Data;
using System.Globalization;
using QUARATOR.Business.BankPromoAction;
using QUARATOR.Common;

namespace QUARATOR.Business.Errand
{
    /// <summary>
    /// Характеристика поручения: the value of one typical parameter in an errand, kept as the text
    /// of Expression. A number or a date is written there in the invariant form and read back
    /// from it; a text that is not one reads as null. Setting a number or a date that the text
    /// already reads as (null included) leaves the text as it is, so copying all three views of a
    /// value keeps it.
    /// </summary>
    [RLoadProcedure("IQ_BASE.T51_GetCRS", AutoAddErrorParam = false, ThisOnly = true)]
    [RSavedProcedure("IQ_BASE.T51_Save", CallLoad = false, ThisOnly = true)]
    [RDeleteProcedure("IQ_BASE.T51_Delete", AutoAddErrorParam = true)]
    [RSavedClassProperty("", "p_nNew", "New")]
    public class RErrandParameter : RBaseObject, IRErrandParameter
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        private decimal m_RDID;
        private string m_Code;
        private string m_Expression;
        private RTypicalErrandParameter m_TypicalParameter;

        public RErrandParameter()
        {
        }

        public RErrandParameter(RTypicalErrandParameter typicalParameter)
        {
            m_TypicalParameter = typicalParameter;
            m_Code = typicalParameter.Code;
        }

        /// <summary>
        /// Поручение, к которому относится значение
        /// </summary>
        [RSavedProperty("T51RDID", "p_nRDID", DeleteName = "p_nRDID")]
        public decimal RDID
        {
            get { return m_RDID; }
            set { m_RDID = value; }
        }

        [RSavedProperty("T51CODE", "p_sCODE", DeleteName = "p_sCODE")]
        public string Code
        {
            get { return m_Code; }
            set { m_Code = value; }
        }

        [RSavedProperty("T51EXPR", "p_sEXPR")]
        public string Expression
        {
            get { return m_Expression; }
            set
            {
                m_Expression = value;
                RaisePropertyChanged(() => Expression);
            }
        }

        public bool IsEmptyExpression
        {
            get { return String.IsNullOrEmpty(Expression); }
        }

        /// <summary>
        /// Очистить значение параметра
        /// </summary>
        public void SetEmpty()
        {
            Expression = null;
        }

        public decimal? ExpressionNumber
        {
            get
            {
                decimal value;
                if (decimal.TryParse(Expression, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                    return value;
                return null;
            }
            set
            {
                if (value != ExpressionNumber)
                    Expression = value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : null;
                RaisePropertyChanged(() => ExpressionNumber);
            }
        }

        public DateTime? ExpressionDate
        {
            get
            {
                DateTime value;
                if (DateTime.TryParseExact(Expression, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                    return value;
                return null;
            }
            set
            {
                if (value != ExpressionDate)
                    Expression = value.HasValue ? value.Value.ToString(DateFormat, CultureInfo.InvariantCulture) : null;
                RaisePropertyChanged(() => ExpressionDate);
            }
        }

        /// <summary>
        /// Типовая характеристика; null for a code that the errand's kind no longer has
        /// </summary>
        public RTypicalErrandParameter TypicalParameter
        {
            get { return m_TypicalParameter; }
            set { m_TypicalParameter = value; }
        }
    }
}
