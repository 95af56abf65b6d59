/*
 * A typed collection of IAccountType items, read through the service call named in its attribute;
 * both constructors only pass through to RObjectCollection.
 */
using System.Collections;
using System.Collections.Generic;

using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
	[RReadCollection(@"AC.AccountTypeTreasure_GetListCRS", Method = RReadMethod.Services, ColID = "N66ACGN")]
	public class RAccountTypeGroupeNamesCodeCollection : RObjectCollection<IAccountType>
	{
		public RAccountTypeGroupeNamesCodeCollection() : base() {}
		public RAccountTypeGroupeNamesCodeCollection(IEnumerable<IAccountType> coll) : base(coll) {}
	}
}
