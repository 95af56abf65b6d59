/*
 * Holds an owner object for the exec service named in the attribute and passes the owner's ID and
 * type ID as p_nAGID and p_nMBST.
 */
using System.Dynamic;
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Payment.Service
{
	[RServiceNameAttribute("LEGAL_PAYMENT.Templates_DeleteForOwner", AutoAddErrorParam = true)]
	internal class RDeleteKindOfLegalPaymentCollection : RExecServiceAdapter
	{
		public RDeleteKindOfLegalPaymentCollection(IObject owner)
		{
			Owner = owner;
		}

		[RServicePropertyAttribute("p_nAGID")]
		private decimal? OwnerID
		{
			get 
			{
				// Both getters read Owner on each access, so a null owner gives null and a
				// replaced owner gives its own values.
				if (Owner == null)
				{
					return null;
				}

				return Owner.ID;
			}
		}

		[RServicePropertyAttribute("p_nMBST")]
		private decimal? OwnerTypeID
		{
			get 
			{
				if (Owner == null)
				{
					return null;
				}

				return (decimal)Owner.TypeID;
			}
		}

		[RNonServicePropertyAttribute()]
		public IObject Owner
		{
			get;
			set;
		}
	}
}
