/*
 * Reads register types for a checklist through TREASUREREG.RegistersTypes_GetCRS as a list read.
 * Callers may filter by department and status and by lists of treasure and state codes, which are
 * sent as comma-separated strings. Every filter is optional.
 */
using System.Linq;
using QUARATOR.Common;
using System.Collections.Generic;

namespace QUARATOR.Business.Financial.Services
{
    /// <summary>
    /// Список типов регистров ценностей для построение чек-листа
    /// </summary>
    [RReadCollection("TREASUREREG.RegistersTypes_GetCRS", AutoAddErrorParam = false, Method = RReadMethod.List)]
    public class RTypesRegistersListByFilter : RCollectionServiceAdapter
    {
        /// <summary>
        /// The register ID and type become the p_nMBID and p_nMBST filters, and either may be null.
        /// The other constructor leaves both null.
        /// </summary>
        public RTypesRegistersListByFilter(decimal? registerId, decimal? registerType, List<string> pTRIDList, List<string> pTRSTList)
        {
            MemberId = registerId;
            MemberStatusCode = registerType;
            // Codes are de-duplicated and joined with commas, so "17", "20", "17" gives a string
            // naming 17 and 20 once each. A null list leaves the parameter null, and an empty list
            // gives an empty string. The state list below follows the same rule.
            if (pTRIDList != null)
                TRIDList = string.Join(",", pTRIDList.Distinct());
            if (pTRSTList != null)
                TRSTList = string.Join(",", pTRSTList.Distinct());
        }

        /// <param name="pTRIDList">Список кодов ценностей для  которых нужно выбрать данные. 17,20,22 формат - через запятую</param>
        /// <param name="pTRSTList">Список кодов статусов  для  которых нужно выбрать данные. 17,20,22 формат - через запятую</param>
        public RTypesRegistersListByFilter(List<string> pTRIDList, List<string> pTRSTList)
        {
            if (pTRIDList != null)
                TRIDList = string.Join(",", pTRIDList.Distinct());
            if (pTRSTList != null)
                TRSTList = string.Join(",", pTRSTList.Distinct());
        }

        private string sTRSTList;
        private string sTRIDList;

        [RServiceProperty("p_nMBID")]
        private decimal? MemberId { get; set; }

        [RServiceProperty("p_nMBST")]
        private decimal? MemberStatusCode { get; set; }

        [RServiceProperty("p_TRSTList")]
        private string TRSTList //Через запятую
        {
            get
            {
                return sTRSTList;
            }
            set
            {
                sTRSTList = value;
            }
        }

        [RServiceProperty("p_TRIDList")]
        private string TRIDList //Через запятую
        {
            get
            {
                return sTRIDList;
            }
            set
            {
                sTRIDList = value;
            }
        }
    }
}
