/*
 * Holds the members of one typical link and a process-wide cache of all typical links.
 * RTypicalLinkMemberCollection is filled by a stored-procedure read keyed by its owning link's ID.
 * It stamps that link onto each member it stores, and finds members by ID or by a pair of types
 * with optional roles. RTypicalLinkCollectionPull loads the full typical link collection once,
 * keeps it in a static field and filters one link's members by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Foundation;
using QUARATOR.Business.TypeManager.Business;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.AccessRestriction;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// The collection is read by calling the named stored procedure; the LTYP property below
    /// supplies the owning link's ID as its parameter.
    /// </summary>
    [RReadCollection("OBJECT_LINK.GetTypicalLinkMemberCollection", Method = RReadMethod.Procedure, ColID = "C02OBID", AutoAddErrorParam = false)]
    public class RTypicalLinkMemberCollection : RObjectCollection<ITypicalLinkMember>, ITypicalLinkMemberCollection
    {
        RTypicalLink _typicalLink;

        public RTypicalLinkMemberCollection(RTypicalLink typicalLink)
        {
            _typicalLink = typicalLink;
            LTYP = typicalLink.ID;
        }

        [RServiceProperty("LTYP")]
        decimal LTYP { get; set; }

        /// <summary>
        /// Joins member names with ';' and trims the trailing separator, so names A and B give
        /// "A;B" and an empty collection gives "". Trim also strips semicolons at either end of a
        /// name itself.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            foreach (ITypicalLinkMember link in this)
            {
                result += link.Name + ";";
            }
            result = result.Trim(';');
            return result;
        }
        /// <summary>
        /// First throws InvalidOperationException when no member has this ID, so null is never
        /// returned.
        /// </summary>
        public ITypicalLinkMember FindLinkMember(decimal typicalLinkMemberID)
        {
            ITypicalLinkMember result = null;
            result = this.First(p => p.ID == typicalLinkMemberID);
            return result;
        }

        /// <summary>
        /// Matches the two types in either primary/secondary order, with the roles swapped along
        /// with the types. A null role is compared with the member's own role, so it matches any
        /// role. Example: owner 5, member 7, both roles null matches a member with primary type 7
        /// and secondary type 5. Throws if nothing matches.
        /// </summary>
        public ITypicalLinkMember FindLinkMember(long OwnerType, long MemberType, decimal? OwnerRole, decimal? MemberRole)
        {
            ITypicalLinkMember result = null;
            result = this.First(p => ((p.PrimaryMemberTypeID == OwnerType && p.SecondaryMemberTypeID == MemberType && p.PrimaryMemberRoleID == (OwnerRole ?? p.PrimaryMemberRoleID) && p.SecondaryMemberRoleID == (MemberRole ?? p.SecondaryMemberRoleID)) ||
            (p.PrimaryMemberTypeID == MemberType && p.SecondaryMemberTypeID == OwnerType && p.PrimaryMemberRoleID == (MemberRole ?? p.PrimaryMemberRoleID) && p.SecondaryMemberRoleID == (OwnerRole ?? p.SecondaryMemberRoleID))));
            return result;
        }
        /// <summary>
        /// The replacement item is pointed at the owning link; items that are not
        /// RTypicalLinkMember are stored without that back-reference.
        /// </summary>
        protected override void SetItem(int index, ITypicalLinkMember item)
        {
            base.SetItem(index, item);

            RTypicalLinkMember rItem = item as RTypicalLinkMember;

            if (rItem != null)
            {
                rItem.TypicalLink = _typicalLink;
            }
        }

        protected override void InsertItem(int index, ITypicalLinkMember item)
        {
            base.InsertItem(index, item);

            RTypicalLinkMember rItem = item as RTypicalLinkMember;

            if (rItem != null)
            {
                rItem.TypicalLink = _typicalLink;
            }
        }

    }



    public class RTypicalLinkCollectionPull
    {
        private static RTypicalLinkCollection objTypicalLinkCollection; //типовые связи


        /// <summary>
        /// Loads on the first call and returns the same instance afterwards; nothing in this class
        /// clears or reloads it.
        /// </summary>
        public static RTypicalLinkCollection GetTypicalLinkCollection()
        {
            if (objTypicalLinkCollection == null)
            {
                objTypicalLinkCollection = RTypicalLinkCollection.GetTypicalLinkCollection();
            }
            return objTypicalLinkCollection;
        }

        public static RTypicalLinkCollection TypicalLinkCollection
        {
            get
            {
                return GetTypicalLinkCollection();
            }
        }

        /// <summary>
        /// Returns an empty list if the standard link is not found. memberTypeID 0 means any
        /// partner type. Otherwise both types must appear, in either order.
        /// </summary>
        public static List<ITypicalLinkMember> GetTypicalLinkMembers(StandardTypicalLink linkType, decimal ownerTypeID, decimal memberTypeID = 0)
        {
            List<ITypicalLinkMember> linkMemberCollection = new List<ITypicalLinkMember>();
            RTypicalLinkCollection typicalLinkCollection = GetTypicalLinkCollection();
            ITypicalLink link = typicalLinkCollection.FindByID(linkType);
            if (link != null)
            {
                ITypicalLinkMemberCollection memberCollection = link.MemberCollection;

                if (memberTypeID == 0M)
                {
                    linkMemberCollection = memberCollection.Where((ITypicalLinkMember member) => ((decimal)member.PrimaryMemberType.ID == ownerTypeID || (decimal)member.SecondaryMemberType.ID == ownerTypeID)).ToList();
                }
                else
                {
                    linkMemberCollection = memberCollection.Where((ITypicalLinkMember member) => (((decimal)member.PrimaryMemberType.ID == ownerTypeID && (decimal)member.SecondaryMemberType.ID == memberTypeID) || ((decimal)member.SecondaryMemberType.ID == ownerTypeID && (decimal)member.PrimaryMemberType.ID == memberTypeID))).ToList();
                }
            }

            return linkMemberCollection;
        }
    }
}
