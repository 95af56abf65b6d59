/*
 * Provides plain references made of an ID and a type ID. It also provides a report reference that
 * can be built from a numeric ID or a short name and fills in a missing ID on demand.
 */
using System.Collections.Generic;
using QUARATOR.Business.Core;
namespace QUARATOR.Core
{
    public class RLightWeightObjectRefernce : IBDObjectReference
    {
        public RLightWeightObjectRefernce(decimal id, long typeID)
        {
            ID = id;
            TypeID = typeID;
        }

        public virtual decimal ID { get; set; }

        public long TypeID { get; set; }
    }
    public class RLightRepotRefernce : RLightWeightObjectRefernce, IReportReference
    {
        /// <summary>
        /// When the stored ID is null or 0 and ShortName is not blank, looks the ID up with
        /// ReportNameIdCollection.GetId and caches it. A lookup that throws is ignored, 0 is
        /// returned, and the lookup runs again on the next read. For example, new
        /// RLightRepotRefernce("X") resolves on its first ID read.
        /// </summary>
        public override decimal ID
        {
            get
            {
                decimal? result = _id;
                if ((!result.HasValue || (result == 0)) && !string.IsNullOrWhiteSpace(ShortName))
                {
                    try
                    {
                        _id = Common.ReportNameIdCollection.GetId(ShortName);
                    }
                    catch { }
                }
                return _id.GetValueOrDefault();
            }
            set
            {
                _id = value;
            }
        }
        decimal? _id;
        /// <summary>
        /// The base constructor's ID assignment already goes through the overridden setter, so _id
        /// is set before GetShortName runs.
        /// </summary>
        public RLightRepotRefernce(decimal id)
            : base(id, 616L)
        {
            ID = id;
            ShortName = Common.ReportNameIdCollection.GetShortName(id);
        }
        public RLightRepotRefernce(string shortName)
            : base(0, 616L)
        {
            ShortName = shortName;
        }

        public string ShortName { get; set; }
    }
}
