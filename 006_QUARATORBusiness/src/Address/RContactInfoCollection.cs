/*
 * Holds one owner's contact entries, read through the routine named in the class attribute with
 * the owner's ID and type as parameters. Lazily built views give the readable subset and the
 * contact-info types for the owner's type, and ValidateContacts checks required entries against
 * those types. When placeholder rows are requested, Load marks rows with ID 0 as New. Save then
 * stamps the owner on new or changed entries before the base save. The static helpers load a
 * history cut through a separate read service instead.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Address.Services;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Address
{
  [RReadCollection("CONTACT.ContactInfo_GetListCRS",
                    AutoAddErrorParam = false,
                    ThisOnly = true,
                    Method = RReadMethod.Oracle,
                    ColID = "n71obid")]
  public class RContactInfoCollection : RObjectCollection<IContactInfo>, IContactInfoCollection
  {
    #region Поля

    private bool bAddEmptyRows = false;
    private RObject objOwner = null;
    private RContactInfoCollection objAccessedToRead = null;
    private RContactInfoTypeCollection contactInfoTypes;

    #endregion

    #region Конструкторы

    /// <summary>
    /// p_bAddEmptyRows is passed to the read routine as p_bNeedEmptyRows, and it also makes Load
    /// flag ID-0 rows as New.
    /// </summary>
    public RContactInfoCollection(RObject p_objOwner, bool p_bAddEmptyRows)
      : base()
    {
      Owner = p_objOwner;
      AddEmptyRows = p_bAddEmptyRows;
    }

    public RContactInfoCollection(IEnumerable<IContactInfo> coll, RObject p_objOwner)
      : base(coll)
    {
      Owner = p_objOwner;
      AddEmptyRows = false;
    }

    #endregion

    #region Свойства

    [RNonServiceProperty]
    public RObject Owner
    {
      get => objOwner;
      private set => objOwner = value;
    }

    [RServiceProperty("p_bNeedEmptyRows")]
    public bool AddEmptyRows
    {
      get => bAddEmptyRows;
      private set => bAddEmptyRows = value;
    }

    /// <summary>
    /// MBID and MBST both read from Owner, so reading this collection needs a non-null Owner.
    /// </summary>
    [RServiceProperty("p_nMBID")]
    private decimal MBID
    {
      get => Owner.ID;
    }

    [RServiceProperty("p_nMBST")]
    private decimal MBST
    {
      get => (decimal)Owner.TypeID;
    }

    /// <summary>
    /// Built once from the entries whose type grants read access, then reused. Entries added or
    /// removed later do not appear in it.
    /// </summary>
    public RContactInfoCollection AccessedToRead
    {
      get
      {
        if (objAccessedToRead == null)
        {
          var coll = this.Where(entry => entry.ContactInfoType.HasUserReadAccess);
          objAccessedToRead = new RContactInfoCollection(coll, Owner);
        }

        return objAccessedToRead;
      }
    }

    public IContactInfo FindByContactInfoType(IContactInfoType p_objContactInfoType)
    {
      return this.FirstOrDefault(p => p.ContactInfoType.ID == p_objContactInfoType.ID);
    }

    /// <summary>
    /// Compares SystemName.StringID case-insensitively and skips types that have no system name.
    /// Returns the first match, or null if there is none.
    /// </summary>
    public IContactInfo FindByContactSystemName(string systemName)
    {
      IContactInfo result = null;
      foreach (var item in this)
      {
        var std = item.ContactInfoType.SystemName;
        if (std != null && string.Compare(std.StringID, systemName, true) == 0)
        {
          result = item;
          break;
        }
      }

      return result;
    }

    #endregion

    public override void Save(IRSaveProvider provider)
    {
      foreach (RContactInfo item in this)
      {
        // Only new or changed entries are given this collection's Owner; unchanged entries keep
        // theirs.
        if (item.New || item.Changed)
          item.Owner = Owner;
      }

      base.Save(provider);
    }

    [RNonServiceProperty]
    public RContactInfoTypeCollection ContactInfoTypes
    {
      get
      {
        if (contactInfoTypes == null)
          contactInfoTypes = RAddressCollectionPull.GetContactInfoTypeCollection((decimal)Owner.TypeID);

        return contactInfoTypes;
      }
    }

    public RErrorCollection ValidateContacts()
    {
      var result = new RErrorCollection();
      // An empty collection yields no errors, even when some types are required. Otherwise, each
      // required type with no entry, or with a null or empty value, adds one error naming that
      // type.
      if (Count > 0)
      {
        IContactInfo ciMain = null;
        foreach (RContactInfoType ciType in ContactInfoTypes)
        {
          if (ciType.IsRequired)
          {
            ciMain = FindByContactInfoType(ciType);
            if (ciMain == null || ciMain != null && (ciMain.Value == null || ciMain.Value == string.Empty))
              result.Add(new RError("Не задано значение контактной информации типа '" + ciType.Name + "'"));
          }
        }
      }

      return result;
    }

    public static RContactInfoCollection GetObjectHistoricalCollection(RObject owner, decimal htid)
    {
      var collection = new RContactInfoCollection(owner, false);
      // Replacing Adapter before Load makes this collection read the history cut htid instead of
      // the current contacts.
      collection.Adapter = new RReadCutOfHistoryContactCollectionService(htid, owner);
      ((QUARATOR.Collection.ObservableCollectionWithViewFactory<IContactInfo>)collection).Load();
      return collection;
    }

    public static RContactInfoCollection GetObjectHistoricalCollection(decimal htid)
    {
      var htidOwner = new RCutOfHistory(htid);
      // Takes the owner from the cut; if that owner is not an RObject, null is passed on.
      return GetObjectHistoricalCollection(htidOwner.Owner as RObject, htid);
    }

    public override void Load(IRSaveProvider provider)
    {
      base.Load(provider);
      if (AddEmptyRows)
      {
        foreach (RContactInfo item in this)
        {
          // With placeholder rows requested, rows come back with ID 0. Flagging them New lets
          // Save's New check stamp the owner on them.
          if (item.ID == 0)
            item.New = true;
        }
      }
    }
  }
}
