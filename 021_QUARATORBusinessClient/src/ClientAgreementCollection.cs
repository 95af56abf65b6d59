/*
 * Holds the agreements that belong to one client as an RObjectCollection of IBaseAgree, read
 * according to its RReadCollection attribute with n30agid as the column ID. Constructing it with a
 * client, or assigning Client later, copies that client's ID and type into two private properties
 * marked as service properties.
 */
using QUARATOR.Utility;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces;
using QUARATOR.Core.DataResolver;
using QUARATOR.Core.Expressions;
using QUARATOR.Core.RParameters;
using QUARATOR.Core.DataResolver.Managed;

using QUARATOR.Business.Core;

using QUARATOR.Business.Agree;
using QUARATOR.Business.Core.ObjectReference;
using QUARATOR.Business.Document;
using QUARATOR.Business.Address;

namespace QUARATOR.Business.Client
{
	#region ClientBusiness
	//=========================== COLLECTIONS ===========================
	[RReadCollection("AGREE.ClientAgree_GetCRS", AutoAddErrorParam = false, Method = RReadMethod.Property, ColID = "n30agid")]
	public class ClientAgreementCollection : RObjectCollection<IBaseAgree>
	{
		private IClient m_Client;
		
		public ClientAgreementCollection(IClient client)
		{
			Client = client;
		}
		
		public IClient Client
		{
			get {return m_Client;}
			set
			{
				m_Client = value;
				// A null client clears only the reference, and ClientID and ClientType keep their
				// earlier values.
				if(value != null)
				{
					ClientID = value.ID;
					ClientType = (decimal)value.TypeID;
				}
			}
		}
		
		[RServiceProperty("p_nCLID")]
		private decimal ClientID { get; set; }
		[RServiceProperty("p_nCLTP")]
		private decimal ClientType { get; set; }
	}
	#endregion ClientBusiness
}
