/*
 * Wraps the TREASUREREG.GetSeqFDID service call, which declares no input properties and returns a
 * single integer through the SeqID output parameter.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    [RServiceName("TREASUREREG.GetSeqFDID", AutoAddErrorParam = false)]
    public class GetTreasureComplexTurnoverSeqID : RExecServiceAdapter
    {
        /// <summary>
        /// Выходной параметр - номер документа
        /// </summary>
        [RServiceProperty("SeqID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.orInteger)]
        public decimal SeqID { get; set; }

    }
}
