/*
 * Loads the stored analytical sign queries through ANALYTICAL_SIGN.GetAnalyticalSignQuerys, using
 * F93LQID as the row identifier.
 */
using QUARATOR.Common;
using QUARATOR.Core.Collections;

namespace QUARATOR.AnalyticalSign.Models
{
    [RReadCollection("ANALYTICAL_SIGN.GetAnalyticalSignQuerys", ThisOnly = true, ColID = "F93LQID")]
    public class RAnalyticalSignQueryCollection : RObjectCollection<RAnalyticalSignQuery>
    {
        public RAnalyticalSignQueryCollection() : base()
        {
            
        }
    }
}
