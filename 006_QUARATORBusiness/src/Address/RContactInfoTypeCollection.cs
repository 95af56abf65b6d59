/*
 * Contact-info types for one owner type, read through the attribute's routine with OwnerType as a
 * parameter. Besides lookup by ID and a cached readable subset, it selects the types that serve a
 * notification channel. To do so, it scans the standard collection of system names for entries
 * listing the channel's ID, then returns the types whose SystemName is among those entries.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Address
{
  [RReadCollection("CONTACT.ContactInfoTypes_GetCRS",
                   AutoAddErrorParam = false,
                   Method = RReadMethod.Oracle,
                   ColID = "t72teid")]
  public class RContactInfoTypeCollection : RObjectCollection<RContactInfoType>
  {
    #region Поля

    private decimal? nOwnerType = null;
    private RContactInfoTypeCollection objAccessedToRead = null;

    #endregion

    #region Конструкторы

    /// <summary>
    /// A null owner type is what RAddressCollectionPull passes when it builds its shared list of
    /// all types.
    /// </summary>
    internal RContactInfoTypeCollection(decimal? p_nOwnerTypeID)
      : base()
    {
      OwnerType = p_nOwnerTypeID;
    }

    internal RContactInfoTypeCollection(IEnumerable<RContactInfoType> coll, decimal? p_nOwnerTypeID)
      : base(coll)
    {
      OwnerType = p_nOwnerTypeID;
    }

    #endregion

    #region Свойства

    [RServiceProperty("p_MBST")]
    public decimal? OwnerType
    {
      get => nOwnerType;
      private set => nOwnerType = value;
    }

    /// <summary>
    /// Returns the first type with this ID, or null when none matches.
    /// </summary>
    public RContactInfoType FindByID(decimal p_objContactInfoTypeID)
    {
      RContactInfoType objTmp;
      try
      {
        objTmp = this.First(p => p.ID == p_objContactInfoTypeID);
      }
      catch
      {
        objTmp = null;
      }
      return objTmp;
    }

    private List<RStandardCollectionItem> GetSystemNamesForNotificationChannel(IStandardCollectionItem channel)
    {
      var result = new List<RStandardCollectionItem>();

      // The contact system names list in their ShortName the channel IDs they serve, comma-separated;
      // for example "1,3" fits channels 1 and 3.
      var coll = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ContactInfoSystemNames);
      foreach (RStandardCollectionItem item in coll)
      {
        if (!string.IsNullOrEmpty(item.ShortName))
        {
          var values = item.ShortName.Split(new[] { ',' });
          if (values.Exist(channel.ID.ToString()))
            result.Add(item);
        }
      }

      return result;
    }

    public List<RContactInfoType> GetContactInfoTypesForNotificationChannel(IStandardCollectionItem channel)
    {
      var result = new List<RContactInfoType>();
      var systemNames = GetSystemNamesForNotificationChannel(channel);
      // If no system name lists the channel, the result is empty and the types are not scanned.
      if (systemNames.Count > 0)
      {
        foreach (var item in this)
        {
          if (systemNames.Exist(item.SystemName))
            result.Add(item);
        }
      }

      return result;
    }

    /// <summary>
    /// Computed once from HasUserReadAccess and keeps this collection's OwnerType. Later changes to
    /// this collection are not reflected.
    /// </summary>
    public RContactInfoTypeCollection AccessedToRead
    {
      get
      {
        if (objAccessedToRead == null)
        {
          var coll = this.Where(entry => entry.HasUserReadAccess);
          objAccessedToRead = new RContactInfoTypeCollection(coll, OwnerType);
        }

        return objAccessedToRead;
      }
    }
    #endregion
  }
}
