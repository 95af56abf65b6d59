/*
 * Holds the inputs of the collection read named in the attribute. AGRC is fixed at construction by
 * a private setter, while the input-only options string, up to 32000 characters, can still be
 * replaced by callers.
 */
using QUARATOR.Common;

namespace QUARATOR.Agree.Services
{
    [RReadCollection("product.GET_T32_OPT_CRS")]
    public class RLoadProductWithOptionsAdater : RCollectionServiceAdapter
    {
        public RLoadProductWithOptionsAdater(decimal agrc, string xmlOptionString)
        {
            AGRC = agrc;
            XMLOptionString = xmlOptionString;
        }

        [RServiceProperty("p_AGRC")]
        public decimal AGRC { get; private set; }

        [RServiceProperty("P_OPTIONS", Direction = System.Data.ParameterDirection.Input, Size = 32000)]
        public string XMLOptionString { get; set; }
    }
}
