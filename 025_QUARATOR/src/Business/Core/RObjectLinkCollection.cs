/*
 * Holds the links attached to one owning object and searches them. The owner is created lazily,
 * and its type ID and ID are offered to the read service through the MBST and MBID service
 * properties. GetResources fills a collection another way, by setting a GetResourcesService
 * adapter before Load. The Find methods return the first link whose typical link member ID matches
 * and whose member or owner side equals the given reference by both ID and type ID.
 * RObjectLinkCollectionEmpty answers each of its lookups with null and ignores load, save and
 * delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core.Service;


namespace QUARATOR.Business.Core
{
    [System.Runtime.Serialization.CollectionDataContract]
    [RReadCollection("OBJECT_LINK.GetLinkCollection", Method = RReadMethod.Procedure, AutoAddErrorParam = false, ColID = "OBID")]
    public class RObjectLinkCollection : RObjectCollection<IObjectLink>, IObjectLinkCollection
    {
        private IObject objOwner;

        public RObjectLinkCollection(IEnumerable<IObjectLink> coll)
            : base(coll)
        {
        }

		public RObjectLinkCollection()
			: base()
		{
		}

        /// <summary>
        /// Wraps the ID pair in a new RObject and passes it to the owner constructor, so MBST and
        /// MBID report these values.
        /// </summary>
        public RObjectLinkCollection(Int64 ownerTypeID, decimal ownerID) : this(new RObject(ownerID, ownerTypeID))
        {   }

		public RObjectLinkCollection(IObject objOwner) : base()
		{	Owner = objOwner;	}

		/// <summary>
		/// Builds an empty collection, sets its Adapter to a GetResourcesService for the given
		/// owner, and loads through that adapter. The provider from the environment's pool is
		/// disposed in finally, so it is released even when Load throws.
		/// </summary>
		public static RObjectLinkCollection GetResources(IBDObjectReference p_objResourcesOwner)
		{
			GetResourcesService p_objGetResourcesService;
			//------------------------------------------------------------
			RObjectLinkCollection objResult = null;
			REnvironment REnv = REnvironment.Current;
			IRSaveProvider provider = REnv.SaveProviderPool.GetProvider();
			try
			{
				p_objGetResourcesService = new GetResourcesService(p_objResourcesOwner);
				objResult = new RObjectLinkCollection();

				objResult.Adapter = p_objGetResourcesService;
				objResult.Load();
			}
			finally
			{
				if (provider != null)
				{
					provider.Dispose();
				}
			}
			//------------------------------------------------------------
			return objResult;
		}

		#region IObjectLinkCollection Members

		[RNonServiceProperty]
		public IObject Owner
		{
			// Never returns null: a missing owner is replaced by a new RObject on first read and
			// kept, so later reads return that same instance.
			get
			{
				if (objOwner == null)
					objOwner = new RObject();

				return objOwner;
			}
			set
			{
				objOwner = value;
			}
		}

		[RServiceProperty("MBST")]
		private decimal MBST
		{
            get
            {
                // Throws InvalidCastException if the owner does not implement IBDObjectReference;
                // MBID below has the same requirement.
                return ((IBDObjectReference)Owner).TypeID;
            }
		}

		[RServiceProperty("MBID")]
		private decimal MBID
		{
            get
            {
                return ((IBDObjectReference)Owner).ID;
            }
		}

		/// <summary>
		/// A link qualifies when the reference matches either its Member or its Owner, so it is
		/// found from whichever end is known. Deleted and inactive links are included, and null
		/// comes back when nothing matches.
		/// </summary>
		public IObjectLink FindLink(decimal p_nTypicalLinkMemberID, IObjectReference p_objMember)
		{
			IObjectLink objResult = null;
			//------------------------------------------------------------------------------------
			objResult = this.FirstOrDefault(p=>p.TypicalLinkMember.ID == p_nTypicalLinkMemberID
											&& ((p.Member.ID == p_objMember.ID && p.Member.TypeID == p_objMember.TypeID) 
											 || (p.Owner.ID == p_objMember.ID && p.Owner.TypeID == p_objMember.TypeID)));
			//------------------------------------------------------------------------------------
			return objResult;
		}

		/// <summary>
		/// Same matching as FindLink, but skips links marked Deleted and links whose
		/// ApplicationState is not InWork.
		/// </summary>
		public IObjectLink FindActiveLink(decimal p_nTypicalLinkMemberID, IObjectReference p_objMember)
		{
			IObjectLink objResult = null;
			//------------------------------------------------------------------------------------
			objResult = this.FirstOrDefault(p => p.TypicalLinkMember.ID == p_nTypicalLinkMemberID
											&& !p.Deleted
											&& p.ApplicationState == RTypicalLinkMemberState.InWork
											&& ((p.Member.ID == p_objMember.ID && p.Member.TypeID == p_objMember.TypeID)
											 || (p.Owner.ID == p_objMember.ID && p.Owner.TypeID == p_objMember.TypeID)));
			//------------------------------------------------------------------------------------
			return objResult;
		}

        /// <summary>
        /// The role is checked on the side that matched: MemberTypicalRole when the reference is
        /// the Member, OwnerTypicalRole when it is the Owner. Example: a reference equal to Owner,
        /// with OwnerTypicalRole 5, matches only for role 5.
        /// </summary>
        public IObjectLink FindActiveLink(decimal p_nTypicalLinkMemberID, IObjectReference p_objMember, decimal p_RoleID)
        {
            IObjectLink objResult = null;
            //------------------------------------------------------------------------------------
            objResult = this.FirstOrDefault(p => p.TypicalLinkMember.ID == p_nTypicalLinkMemberID
                                            && !p.Deleted
                                            && p.ApplicationState == RTypicalLinkMemberState.InWork
                                            && ((p.Member.ID == p_objMember.ID && p.Member.TypeID == p_objMember.TypeID && p.MemberTypicalRole.ID == p_RoleID)
                                             || (p.Owner.ID == p_objMember.ID && p.Owner.TypeID == p_objMember.TypeID && p.OwnerTypicalRole.ID == p_RoleID)));
            //------------------------------------------------------------------------------------
            return objResult;
        }

        /// <summary>
        /// Collects every match, not just the first, comparing the typical link member's secondary
        /// member type and role instead of either end of the link. Each element is cast to
        /// RObjectLink. Returns an empty list when nothing matches.
        /// </summary>
        public List<IObjectLink> FindLinksByMemberTypeID(decimal linkMemberTypeID, decimal linkMemberRole)
        {
            List<IObjectLink> result = new List<IObjectLink>();

            foreach (RObjectLink link in this)
            {
                if ((decimal)link.TypicalLinkMember.SecondaryMemberTypeID == linkMemberTypeID && link.TypicalLinkMember.SecondaryMemberRole.ID == linkMemberRole)
                {
                    result.Add(link);
                }
            }

            return result;
        }

        #endregion IObjectLinkCollection Members

        /// <summary>
        /// Compares only the link ID, not its type, and stops at the first hit.
        /// </summary>
        internal Boolean Contains(decimal id)
        {
            foreach (IObjectLink ll in this)

                if (ll.ID == id)
                    return true;

            return false;
        }

        /// <summary>
        /// Duplicate detection rests entirely on RObjectLink.Same.
        /// </summary>
        internal bool ExistLink(RObjectLink ol)
        {
            foreach (RObjectLink ll in this)

                if (ll.Same(ol))
                    return true;

            return false;
        }
    }

    [System.Runtime.Serialization.CollectionDataContract()]
    
	internal class RObjectLinkCollectionEmpty : ReadOnlyObservableCollection<IObjectLink>, IObjectLinkCollection
    {
        /// <summary>
        /// Wraps a fresh empty ObservableCollection, so it has no items and the read-only wrapper
        /// rejects changes.
        /// </summary>
        public RObjectLinkCollectionEmpty() :
            base(new ObservableCollection<IObjectLink>()) { }

        #region IObjectLinkCollection Members

		public IObjectLink FindLink(decimal typicalLinkMemberID, IObjectReference objMember)
		{	return null;	}

		public IObjectLink FindActiveLink(decimal typicalLinkMemberID, IObjectReference objMember)
		{	return null;	}

        public IObjectLink FindActiveLink(decimal typicalLinkMemberID, IObjectReference objMember, decimal p_RoleID)
        {
            return null;
        }
		#endregion IObjectLinkCollection Members
		#region RObjectCollection Members

		public bool Changed
		{
			get {	return false;	}
		}

		public void Load() { }

		public void Load(IRSaveProvider provider) { }

		public void Load(System.Data.IDataReader reader) { }

		public void Save(IRSaveProvider provider) { }

		public void Delete(IRSaveProvider provider) { }

	    #endregion RObjectCollection Members
    }
}
