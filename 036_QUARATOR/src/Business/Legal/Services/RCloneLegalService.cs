/*
 * Calls the H_LEGAL.CloneLegal service for one record, sending its ID and the fixed value 900, and
 * reads an ID back through p_nHTID.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Legal;

namespace QUARATOR.Business.Legal.Services
{
	/// <summary>
	/// Служба для вызова копирования исторической записи в текущую (для отката).
	/// </summary>
	[RServiceName("H_LEGAL.CloneLegal", AutoAddErrorParam = false)]
	internal class RCloneLegalService : RExecServiceAdapter
	{
		private decimal nJPID;
		private decimal nHTID;

		public RCloneLegalService(decimal p_nJPID)
		{
			nJPID = p_nJPID;
		}

		[RServiceProperty("p_nJPID")]
		private decimal PJID
		{
			get { return nJPID; }
		}

		[RServiceProperty("p_NewMBST")]
		private decimal NewMBST
		{
			get { return 900; }
		}

		[RServiceProperty("p_nHTID", Direction = ParameterDirection.InputOutput,
  OutDbType = DbParameterType.Decimal)]
		private decimal HTID
		{
			get { return nHTID; }
			set { nHTID = value; }
		}

		[RNonServiceProperty]
		public RHistoricalLegal HistoricalLegal
		{
			get
			{
				// Zero means the service has not run or returned no ID. Otherwise a historical
				// record is built from that ID and 900.
				if (nHTID == 0)
				{
					return null;
				}

				return new RHistoricalLegal(nHTID, 900);
			}
		}
	}
}
