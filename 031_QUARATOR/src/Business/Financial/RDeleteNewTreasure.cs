/*
 * Wraps the TREASUREREG.DeleteNewN08N09 service, called with one internal document ID (SEID), with
 * AutoAddErrorParam set to true so the base adapter is asked to add the error parameter.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    [RServiceName("TREASUREREG.DeleteNewN08N09", AutoAddErrorParam = true)]
	public class RDeleteNewTreasure : RExecServiceAdapter
    {
        public RDeleteNewTreasure(decimal seid)
        {
            SEID = seid;
        }
        /// <summary>
        /// Внутренний ID  документа
        /// </summary>
        [RServiceProperty("SEID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.orInteger)]
        public decimal SEID
        {
            get;
            set;
        }
	}
}
