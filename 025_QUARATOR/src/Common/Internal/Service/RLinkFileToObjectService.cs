/*
 * Describes a call to a service procedure that adds or removes the link between a file and an
 * owner object. The owner's ID and type, the action code and the file's ID are exposed as service
 * parameters, while the Owner and File objects are marked as not sent.
 */
using System.Windows.Controls;
using QUARATOR.Common;
using QUARATOR.Business.Core;


namespace QUARATOR.Common.Internal.Service
{
	#region RLinkFileToObjectService
	[RServiceName("PROVIDER_MESSAGES.ManageLink")]
	internal class RLinkFileToObjectService :  RExecServiceAdapter
	{
		public RLinkFileToObjectService(RObject owner, RFileObject file, RLinkFileActions action) : base()
		{
			this.owner = owner;
			this.file = file;
			this.action = action;
		}

		RObject owner;
		[RNonServiceProperty]
		public RObject Owner
		{
			get { return owner; }
		}

		RFileObject file;
		[RNonServiceProperty]
		public RFileObject File
		{
			get { return file; }
		}

		[RServiceProperty("p_ObjectID")]
		public decimal ObjectID
		{
			get { return owner.ID; }
		}

		[RServiceProperty("p_ObjectTypeID")]
		public decimal ObjectTypeID
		{
			get { return owner.TypeID; }
		}

		RLinkFileActions action;
		[RServiceProperty("p_ActionType")]
		public int ActionType
		{
			// Sent as the enum's number: 1 adds the link and 2 deletes it.
			get { return (int)action; }
		}

		public enum RLinkFileActions
		{
			AddLinkAction = 1,
			DeleteLinkAction = 2
		}

		[RServiceProperty("p_STRF")]
		public decimal FileID
		{
			get { return file.ID; }
		}
	}
	#endregion
}
