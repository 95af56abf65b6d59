/*
 * Collection of address types for an optional owner type, which is bound to the p_nMBST parameter
 * of its read. It can also be built from any sequence of address types, which is how the filtered
 * view of readable entries is made. Lookup by type needs both the address type and the owner type
 * to match.
 */
namespace QUARATOR.Business.Address
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUARATOR.Business.Address.Services;
    using QUARATOR.Common;
    using QUARATOR.Core;

    [RReadCollection("ADRESS.getAddressTypeArray", Method = RReadMethod.Standart, AutoAddErrorParam = false)]
    public class RAddressTypeCollection : RBaseObjectCollection<RAddressType>
    {
        private decimal? nOwnerType;
        private RAddressTypeCollection objAccessedToRead;

        /// <summary>
        /// Only records the owner type, which may be null; this constructor does not call Load.
        /// </summary>
        internal RAddressTypeCollection(decimal? p_nOwnerTypeID)
        {
            OwnerType = p_nOwnerTypeID;
        }

        public RAddressTypeCollection(IEnumerable<RAddressType> coll)
            : base(coll)
        { }

        [RServiceProperty("p_nMBST")]
        public decimal? OwnerType
        {
            get { return nOwnerType; }
            private set { nOwnerType = value; }
        }

        /// <summary>
        /// Built on first read from the entries whose HasUserReadAccess is true, so a null or false
        /// flag excludes an entry; later reads return the cached collection.
        /// </summary>
        public RAddressTypeCollection AccessedToRead
        {
            get
            {
                if (objAccessedToRead == null)
                {

                    var accessedEntries = from entry in this
                                          where entry.HasUserReadAccess == true
                                          select entry;
                    objAccessedToRead = new RAddressTypeCollection(accessedEntries);
                }
                return objAccessedToRead;
            }
        }

        /// <summary>
        /// An entry matches only when both its owner type and its type equal the arguments; no
        /// match, or any other exception, gives null.
        /// </summary>
        public RAddressType FindByID(decimal p_nAddressTypeID, decimal p_nOwnerTypeId)
        {
            try
            {
                return this.First(p => p.OwnerType == p_nOwnerTypeId && p.Type == p_nAddressTypeID);
            }
            catch
            {
                return null;
            }
        }

    }
}
