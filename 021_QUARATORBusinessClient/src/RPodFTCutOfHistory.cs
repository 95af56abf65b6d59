/*
 * Builds an RPodFT pinned to one history cut, either with a given owner or by resolving the owner
 * client and ID from the cut's OwnerID.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Client
{
	public class RPodFTCutOfHistory : RPodFT
	{
		public RPodFTCutOfHistory(Decimal htid, RClient owner)
			:base(owner)
		{
			base.HistoryID = htid;
		}

		public RPodFTCutOfHistory(Decimal htid)
		{
			base.HistoryID = htid;
			var sr = new RCutOfHistory(htid);
			Client = RBusinessObjectFactory.Current.GetObject(sr.OwnerID, typeof(RClient)) as RClient;
			ID = sr.OwnerID;
		}
	}

}
