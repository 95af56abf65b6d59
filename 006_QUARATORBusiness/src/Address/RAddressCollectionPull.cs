/*
 * Supplies contact-info type and address type collections for a given owner type. The first
 * contact-info getter and the address getter load the full type list once into a static field,
 * then return filtered copies, so later calls reuse that first load. The second contact-info
 * getter and the reorder helper instead drop deleted entries and sort the rest by SortOrder.
 */
using System.Collections.Generic;
using System.Linq;

namespace QUARATOR.Business.Address
{
  public class RAddressCollectionPull
  {
    /// <summary>
    /// Shared list of every contact-info type. It is filled on the first call to
    /// GetContactInfoTypeCollection and is not reassigned anywhere else here.
    /// </summary>
    private static RContactInfoTypeCollection objContactInfoTypeCollection = null;
    private static RAddressTypeCollection objAddressTypeCollection = null;

    public static RContactInfoTypeCollection GetContactInfoTypeCollection(decimal p_nObjectTypeId)
    {
      if (objContactInfoTypeCollection == null)
      {
        objContactInfoTypeCollection = new RContactInfoTypeCollection(null);
        ((QUARATOR.Collection.ObservableCollectionWithViewFactory<RContactInfoType>)objContactInfoTypeCollection).Load();
      }

      // Filters the cached list by owner type. The copy takes the cache's OwnerType, which is the
      // null it was loaded with, not p_nObjectTypeId.
      IEnumerable<RContactInfoType> coll = objContactInfoTypeCollection.Where(entry => entry.OwnerTypeID == p_nObjectTypeId);
      return new RContactInfoTypeCollection(coll, objContactInfoTypeCollection.OwnerType);
    }

    public static RContactInfoTypeCollection GetEmptyContactInfoTypeCollection()
    {
      return new RContactInfoTypeCollection(0);
    }

    /// <summary>
    /// Unlike the cached getter, this loads afresh on each call for the given owner type, then
    /// drops deleted entries and orders the rest by SortOrder.
    /// </summary>
    public static RContactInfoTypeCollection GetContactInfoTypeCollection_2(decimal p_nObjectTypeId)
    {
      var objCollection = new RContactInfoTypeCollection(p_nObjectTypeId);
      ((QUARATOR.Collection.ObservableCollectionWithViewFactory<RContactInfoType>)objCollection).Load();

      var collAccessed = objCollection.Where(entry => entry.Deleted == false);
      var coll = collAccessed.OrderBy(entry => entry.SortOrder);
      return new RContactInfoTypeCollection(coll, p_nObjectTypeId);
    }

    public static RContactInfoTypeCollection ReOrderContactInfoTypeCollection(RContactInfoTypeCollection ContactInfoTypeCollection, decimal OwnerTypeID)
    {
      var collAccessed = ContactInfoTypeCollection.Where(entry => entry.Deleted == false);
      var coll = collAccessed.OrderBy(entry => entry.SortOrder);
      return new RContactInfoTypeCollection(coll, OwnerTypeID);
    }

    /// <summary>
    /// Follows the same cache-then-filter pattern as the contact-info getter, filtering on each
    /// address type's OwnerType.
    /// </summary>
    public static RAddressTypeCollection GetAddressTypeCollection(decimal p_nObjectTypeId)
    {
      if (objAddressTypeCollection == null)
      {
        objAddressTypeCollection = new RAddressTypeCollection((decimal?)null);
        ((QUARATOR.Collection.ObservableCollectionWithViewFactory<RAddressType>)objAddressTypeCollection).Load();
      }

      IEnumerable<RAddressType> coll = objAddressTypeCollection.Where(entry => entry.OwnerType == p_nObjectTypeId);
      return new RAddressTypeCollection(coll);
    }
  }
}
