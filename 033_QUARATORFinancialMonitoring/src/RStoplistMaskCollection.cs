using QUARATOR.Business.Core;
using QUARATOR.Business.Core.DomainObject;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.FinancialMonitoring
{
	/// <summary>
	/// Коллекция масок для поиска в стоп-листах
	/// </summary>
	[RReadCollection("TERROR_PCKG.StoplistMasks_Get", AutoAddErrorParam = false, ColID = "h14msid", ColTypeID = "h14tpid", Method = RReadMethod.Table)]
	public class RStoplistMaskCollection : RObjectCollection<IStoplistSearchMask>
	{
		/// <summary>
		/// Коллекция масок
		/// </summary>
		/// <param name="stoplist"></param>
		public RStoplistMaskCollection(IStoplist stoplist)
		{
			// The stoplist must be an IBDObjectReference; the cast throws InvalidCastException
			// otherwise and a null stoplist throws NullReferenceException.
			StoplistID = ((IBDObjectReference)stoplist).ID;
		}

		/// <summary>
		/// Passed to the read procedure as the p_nSLID parameter, so only masks of this stoplist
		/// are loaded.
		/// </summary>
		[RServiceProperty("p_nSLID")]
		private decimal StoplistID { get; set; }
	}
}
