/*
 * Treats two standard collection items as equal when their IDs match, and hashes the ID alone so
 * hash-based lookups agree with Equals.
 */
using System.Collections.Generic;
using QUARATOR.Collection;

namespace QUARATOR.Financial.DALDAVEL.Presentation;

internal class StandardObjectTypesComparer : IEqualityComparer<IStandardCollectionItem>
{
  public bool Equals(IStandardCollectionItem x, IStandardCollectionItem y)
  {
      return x.ID == y.ID;
    }

  public int GetHashCode(IStandardCollectionItem obj)
  {
      return obj.ID.GetHashCode();
    }
}
