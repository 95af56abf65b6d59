/*
 * Two exec adapters for the routines named in their attributes. The first sends no parameters. The
 * second copies one historical contact's owner, type, name, value, comment, ID and history cut
 * into its parameters.
 */
using QUARATOR.Business.Address;
using QUARATOR.Common;

namespace QUARATOR.Business.Address.Services
{
	[RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_H_N71", AutoAddErrorParam = false)]
	internal class ClearVirtualH_N71Service : RExecServiceAdapter
	{
		public ClearVirtualH_N71Service()
		{
		}
	}

	[RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_H_N71", AutoAddErrorParam = false)]
	internal class SaveVirtualH_N71Service : RExecServiceAdapter
	{
		public SaveVirtualH_N71Service(RHistoricalContactInfo contact, decimal? tmpHTID)
		{
			Contact = contact;
			TmpHTID = tmpHTID;
		}

		[RNonServiceProperty]
		public RHistoricalContactInfo Contact { get; set; }

		[RNonServiceProperty]
		private decimal? TmpHTID { get; set; }

		/// <summary>
		/// MBST and MBID are sent as null when the contact has no owner, rather than failing.
		/// </summary>
		[RServiceProperty("MBST")]
		private decimal? MBST
		{
			get
			{
				if (Contact.Owner == null)
					return null;
				else
					return (decimal)Contact.Owner.TypeID;
			}
		}

		[RServiceProperty("MBID")]
		private decimal? MBID
		{
			get
			{
				if (Contact.Owner == null)
					return null;
				else
					return Contact.Owner.ID;
			}
		}

		[RServiceProperty("MIDS")]
		private string MIDS
		{
			get
			{
				return Contact.Name;
			}
		}

		/// <summary>
		/// TEID is sent as null when the contact has no type.
		/// </summary>
		[RServiceProperty("TEID")]
		private decimal? TEID
		{
			get
			{
				if (Contact.ContactInfoType == null)
					return null;
				else
					return Contact.ContactInfoType.ID;
			}
		}

		[RServiceProperty("TVAL")]
		private string TVAL
		{
			get
			{
				return Contact.Value;
			}
		}

		[RServiceProperty("TCOM")]
		private string TCOM
		{
			get
			{
				return Contact.Comment;
			}
		}

		[RServiceProperty("OBID")]
		private decimal? OBID
		{
			get
			{
				return Contact.ID;
			}
		}

		/// <summary>
		/// A cut of 0 on the contact counts as unset and falls back to the value given at
		/// construction. For example, CutOfHistory 0 with tmpHTID 42 sends 42, while CutOfHistory 7
		/// sends 7.
		/// </summary>
		[RServiceProperty("HTID")]
		private decimal? HTID
		{
			get
			{
				if (Contact.CutOfHistory != 0)
					return Contact.CutOfHistory;
				else
					return TmpHTID;
			}
		}
	}
}
