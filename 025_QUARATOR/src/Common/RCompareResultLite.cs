/*
 * Stores a comparison result whose Preserved flag and difference text are supplied ready-made by
 * the caller, while equality still comes from the base comparison of the two values.
 */
using QUARATOR.Business.Core;
using QUARATOR.ORM;

namespace QUARATOR.Common
{
	public class RCompareResultLite : RCompareResultBase
	{
		public override bool Preserved { get { return _preserved; } }
		public override string Differense { get { return _differense; } }
		
		private bool _preserved;
		private string _differense;


		#region ctr

		public RCompareResultLite(string propName, object baseValue, object otherValue, bool preserved, string name, string differense)
			: base(propName, baseValue, otherValue, name)
		{
			_preserved = preserved;
			_differense = differense;
		}
		#endregion

		#region ToString
		public override string ToString()
		{
			// Values appear through the base class's string forms, cut to 300 characters or shown
			// as "null".
			return string.Format("PropertyName '{0}' base='{1}' file='{2}' (pr={3}) {4}  ", PropertyName, BaseValueStr, OtherValueStr, Preserved, Differense);
		}
		#endregion
	}
}
