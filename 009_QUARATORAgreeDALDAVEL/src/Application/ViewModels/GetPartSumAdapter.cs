/*
 * Describes a call to CREDIT.GET_PART_SUM that sends an agreement type and a sum as P_AGTP and
 * P_SUMM and reads the numeric function result into PartSum.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels 
{
    [RServiceName("CREDIT.GET_PART_SUM",
    ThisOnly = true, AutoAddErrorParam = false)]
    public class GetPartSumAdapter : RExecServiceAdapter
    {
        public GetPartSumAdapter(decimal agtp, decimal sum)
        {
            Agtp = agtp;
            Sum = sum;
        }

        [RServiceProperty("P_AGTP")]
        public decimal Agtp { get; set; }

        [RServiceProperty("P_SUMM")]
        public decimal Sum { get; set; }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue,
        OutDbType = DbParameterType.Number)]
        public decimal PartSum { get; set; }
    }
}
