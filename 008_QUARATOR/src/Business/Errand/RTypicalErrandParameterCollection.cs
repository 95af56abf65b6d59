/*
 * Holds the typical parameters of one errand's type, read by the collection procedure with the
 * errand's TypeID passed as p_nOBTP; a parameter is looked up by code.
 */
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.Business.Errand
{
    /// <summary>
    /// Типовые характеристики поручений вида, к которому относится поручение
    /// </summary>
    [RReadCollection("IQ_BASE.T52_GetListCRS", AutoAddErrorParam = false, ThisOnly = true)]
    public class RTypicalErrandParameterCollection : RBaseObjectCollection<RTypicalErrandParameter>
    {
        private readonly RBaseTypicalErrand m_Errand;

        public RTypicalErrandParameterCollection(RBaseTypicalErrand errand)
        {
            m_Errand = errand;
        }

        [RServiceProperty("p_nOBTP")]
        public decimal ErrandTypeID
        {
            // Read on each access, so it follows the errand's current TypeID.
            get { return m_Errand.TypeID; }
        }

        /// <summary>
        /// The parameter with the code, or null
        /// </summary>
        public RTypicalErrandParameter this[string code]
        {
            get { return GetByCode(code); }
        }

        public RTypicalErrandParameter GetByCode(string code)
        {
            // A linear scan: of parameters sharing a code the first wins; an unknown code gives
            // null.
            return this.FirstOrDefault(p => p.Code == code);
        }
    }
}
