/*
 * Queries REGISTR.GET_INFO_INCD with two constant inputs, P_MBST fixed to 15 and P_CSTN fixed to
 * the string "NO_AUTORECOUNT_GRAF". It turns the nullable numeric result into a boolean through
 * NoAutoRecount.
 */
using System.Data;
using QUARATOR.Common;
using QUARATOR.Agree.Agree;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    [RServiceName("REGISTR.GET_INFO_INCD",
    ThisOnly = true, AutoAddErrorParam = false)]
    public class GetNoAutoRecountInfo : RExecServiceAdapter
    {
        [RServiceProperty("P_MBST")]
        public decimal Mbst { get { return 15; } }
        
        [RServiceProperty("P_CSTN")]
        public string Cstn { get { return "NO_AUTORECOUNT_GRAF"; } }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue,
        OutDbType = DbParameterType.Number)]
        public decimal? RetValue { get; set; }

        /// <summary>
        /// This property is excluded from the parameter mapping. It is true only when the function
        /// returned exactly 1, so null, 0 or 2 all give false.
        /// </summary>
        [RNonServiceProperty]
        public bool NoAutoRecount
        {
            get
            {
                if (RetValue != null)
                {
                    return RetValue == 1;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
