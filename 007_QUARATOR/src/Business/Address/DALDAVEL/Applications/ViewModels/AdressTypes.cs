/*
 * Data-access types used by the address and contact-info screens, tied to stored procedures and
 * columns through their attributes. UsedOwnerTypes loads on construction and lists its IDs.
 * RContactInfoTypeUsedCount sends a type ID and receives a usage count when executed with a
 * provider. RContactInfoTypeShort loads a contact-info type's name and owner type by ID. The
 * remaining classes copy a standard or user collection, and the two group lists get a "<Не
 * задано>" item with code 0 at index 0.
 */
using System.Collections.Generic;

using QUARATOR.Business.Address;
using QUARATOR.DBMetadata.Core;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels
{
    #region ==================================== класс OwnerTypeShort ===============================================

    /// <summary>
    /// The attribute pairs the CODE column with the ID property, which is the only value these
    /// items carry.
    /// </summary>
    [RSavedClassProperty("CODE", "ID")]
    public class OwnerTypeShort : RObject
    {
        /// <summary>
        /// Создает экземпляр класса <see cref="QUARATOR.Business.Address.RWS.Applications.ViewModels.OwnerTypeShort"/>.
        /// </summary>
        public OwnerTypeShort()
        {
        }
    }
    #endregion

    #region ================================== класс UsedOwnerTypes ===============================================
    [RReadCollection(
        "CONTACT.GetUsedOwnerTypes",
        ColID = "CODE")]
    public class UsedOwnerTypes : RObjectCollection<OwnerTypeShort>
    {
        public UsedOwnerTypes()
        {
            // The load runs in the constructor, so each new instance reads the current used owner
            // types.
            this.Load();
        }

        /// <summary>
        /// Получает список кодов
        /// </summary>
        public List<decimal> GetIds()
        {
            // IDs are returned in collection order, and duplicates are kept.
            List<decimal> ret = new List<decimal>();
            foreach (OwnerTypeShort item in this)
            {
                ret.Add(item.ID);
            }
            return ret;
        }
    }
    #endregion
    #region ================================== RContactInfoTypeUsedCount =========================================================

    [RServiceName("CONTACT.ContactTypeUsedCount", AutoAddErrorParam = false)]
    public class RContactInfoTypeUsedCount : RExecServiceAdapter
    {
        /// <summary>
        /// Count stays 0 until the service is executed with a provider and fills the output
        /// parameter.
        /// </summary>
        public RContactInfoTypeUsedCount(decimal TEID)
        {
            this.TEID = TEID;
        }

        decimal _Count;
        /// <summary>
        /// The output parameter is declared as INT, while the property holds a decimal.
        /// </summary>
        [RServiceProperty("p_nCount", OutDbType = DbParameterType.INT, Direction = System.Data.ParameterDirection.Output)]
        public decimal Count
        {
            get { return _Count; }
            set
            {
                _Count = value;
            }
        }

        decimal _TEID;
        [RServiceProperty("p_nTEID", Direction = System.Data.ParameterDirection.Input)]
        public decimal TEID
        {
            get { return _TEID; }
            set
            {
                _TEID = value;
            }
        }
    }
    #endregion

    #region ================================== RContactInfoTypeShort =========================================================
    [RSavedClassProperty("p_nTEID", "ID", LoadOraType = DbParameterType.INT, LoadDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("t72tnam", "Name")]
    [RLoadProcedure("CONTACT.ContactInfoType_GetCRS", AutoAddErrorParam = false)]
    public class RContactInfoTypeShort : RObject
    {
        private decimal nOwnerTypeID;

        public RContactInfoTypeShort(decimal ID)
        {
            this.ID = ID;
            // An ID of 0 skips loading, leaving Name and OwnerTypeID at their defaults.
            if (ID != 0M)
            {
                this.Load();
            }
        }
        /// <summary>
        /// Код типа субъекта которому принадлежит тип контактной информации
        /// </summary>
        [RSavedProperty("t72mbst", "p_nMBST")]
        public decimal OwnerTypeID { get { return nOwnerTypeID; } set { nOwnerTypeID = value; this.NotifyPropertyChanged("OwnerTypeID"); } }
    }

    #endregion
    #region ================================== ContactInfoSystemNames =========================================================
    public class ContactInfoSystemNames : RStandardCollection
    {
        public ContactInfoSystemNames()
        {
            // The items of the standard collection are copied into this one.
            this.AddRange(RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ContactInfoSystemNames));
        }
    }
    #endregion
    #region ================================== AdressTypeAccessGroups =========================================================
    public class AdressTypeAccessGroups : RStandardCollection
    {
        public AdressTypeAccessGroups()
        {
            IUserCollection SystemNames = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AdressTypeAccessGroup);
            // пустую строку делаем первой
            RStandardCollectionItem obj = new RStandardCollectionItem(0, "", "", "<Не задано>");
            // The placeholder is inserted into the fetched collection before the copy, so it ends
            // up first in this collection too.
            SystemNames.Insert(0, obj);
            this.AddRange(SystemNames);
        }
    }
    #endregion
    #region ================================== AdressTypeEditGroups =========================================================
    public class AdressTypeEditGroups : RStandardCollection
    {
        public AdressTypeEditGroups()
        {
            IUserCollection SystemNames = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AdressTypeEditGroup);
            // пустую строку делаем первой
            RStandardCollectionItem obj = new RStandardCollectionItem(0, "", "", "<Не задано>");
            // The placeholder is inserted into the fetched collection before the copy, so it ends
            // up first in this collection too.
            SystemNames.Insert(0, obj);
            this.AddRange(SystemNames);
        }
    }
    #endregion

}
