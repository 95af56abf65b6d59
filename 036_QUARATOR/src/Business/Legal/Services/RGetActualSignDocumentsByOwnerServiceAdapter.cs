/*
 * Describes a collection read from sourcedoc.GetActualCardsByOwner, with the owner's ID, its type
 * ID and a date passed as parameters.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Legal.Services
{
	/// <summary>
	/// Сервис для загрузки документов клиента.
	/// </summary>
	[RReadCollection("sourcedoc.GetActualCardsByOwner")]
	public class RGetActualSignDocumentsByOwnerServiceAdapter : RCollectionServiceAdapter
	{
		#region Constructors.

		public RGetActualSignDocumentsByOwnerServiceAdapter()
		{ }

		public RGetActualSignDocumentsByOwnerServiceAdapter(RObject owner)
			: this()
		{
			Owner = owner;
			// When no date is given, this constructor uses the environment's operational date. The
			// parameterless constructor leaves Date null.
			Date = REnvironment.Current.OperDate;
		}

		public RGetActualSignDocumentsByOwnerServiceAdapter(RObject owner, DateTime date)
			: this()
		{
			Owner = owner;
			Date = date;
		}

		#endregion
		#region Parameters.

		[RNonServiceProperty]
		public RObject Owner
		{
			get;
			set;
		}

		[RServiceProperty("OwnerID")]
		private decimal OwnerID
		{
			get
			{
				// With no owner, both ID parameters are sent as zero.
				if (Owner != null)
				{
					return Owner.ID;
				}
				else
				{
					return 0;
				}
			}
		}

		[RServiceProperty("OwnerTypeID")]
		private decimal OwnerTypeID
		{
			get
			{
				if (Owner != null)
				{
					// TypeID is converted so that both ID parameters go out as decimals.
					return Convert.ToDecimal(Owner.TypeID);
				}
				else
				{
					return 0;
				}
			}
		}

		[RServiceProperty("OnTheDate")]
		public DateTime? Date
		{
			get;
			set;
		}

		#endregion
	}
}
