/*
 * Holds the address rows of one owner object, tagged for reading through ADRESS.GetAddressList
 * with the owner's ID and type as the p_nMBID and p_nMBST parameters. Lookups by address type or
 * system name skip rows marked Deleted. AccessedToRead builds a new filtered copy on every read.
 * Save stamps the owner onto new or changed rows before calling the base save. ValidateAddresses
 * combines per-row checks with a check that every mandatory address type the user may read has a
 * row. The static GetObjectHistoricalCollection methods swap in a history-reading adapter and load
 * one cut of history instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Address.Services;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Коллекция адресов
    /// </summary>
    [RReadCollection("ADRESS.GetAddressList", AutoAddErrorParam = false, Method = RReadMethod.Sync, ColID = "n40OBID")]
    public class RAddressCollection : RObjectCollection<RAddress>
    {

        #region Pulled ownerBase

        /// <summary>
        /// Владелец коллекций
        /// </summary>
        private RObject objOwner;

        /// <summary>
        /// Собственноручно созданная коллекция 
        /// </summary>
        private RAddressCollection objAccessedToRead;

        /// <summary>
        /// Владелец коллекций
        /// </summary>
        [RNonServiceProperty]
        public RObject Owner
        {
            get
            {
                return this.objOwner;
            }
            set
            {
                this.objOwner = value;
            }
        }

        /// <summary>
        /// Иденификатор владельца коллекции
        /// </summary>
        [RServiceProperty("p_nMBID")]
        private decimal MBID
        {
            // Owner must be set before the service parameters are read; with a null Owner this
            // getter throws NullReferenceException.
            get
            {
                return this.Owner.ID;
            }
        }

        /// <summary>
        /// Тип владельца
        /// </summary>
        [RServiceProperty("p_nMBST")]
        private decimal MBST
        {
            get
            {
                // TypeID is cast so it can be returned as the decimal parameter value; this too
                // needs a non-null Owner.
                return (decimal)this.Owner.TypeID;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public RAddressCollection() : base() { }

        /// <summary>
        /// Конструктор с элементами.
        /// </summary>
        /// <param name="coll">The coll.</param>
        public RAddressCollection(IEnumerable<RAddress> coll) : base(coll) { }

        /// <summary>
        /// Конструктор с установкой владельца.
        /// </summary>
        /// <param name="p_objOwner">The p_obj owner.</param>
        public RAddressCollection(RObject p_objOwner)
            : this()
        {
            this.Owner = p_objOwner;
        }

        public RAddressCollection(RObject p_objOwner, bool empty)
            : this()
        {
            this.Owner = p_objOwner;
        }


        #endregion

        #region Methods & Accessors

        /// <summary>
        /// Поиск по типу адреса
        /// </summary>
        /// <param name="p_nAddressType">Тип адреса</param>
        /// <returns></returns>
        public RAddress FindByAddressType(decimal p_nAddressType)
        {
            try
            {
                // Returns the first row whose type matches and that is not Deleted, or null when
                // none does. Any exception during the search, such as a row with a null
                // AddressType, is caught and also yields null, so callers cannot tell the two
                // cases apart.
                return this.FirstOrDefault(p => p.AddressType.Type == p_nAddressType && !p.Deleted);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Исправленный доступ к элементу по типу из-за оригинального метода
        /// </summary>
        /// <param name="systemName"></param>
        /// <returns></returns>
        public new RAddress this[string systemName]
        {
            get
            {
                int intValue;
                RAddress item = null;

                // A numeric string such as "2" is passed to the inherited integer indexer. Any
                // other string is matched against AddressType.SystemName among rows not marked
                // Deleted, giving null when nothing matches.
                if (int.TryParse(systemName, out intValue))
                {
                    item = this[intValue];
                }
                else
                {
                    // Unlike FindByAddressType, exceptions raised here are not caught.
                    item = this.FirstOrDefault(p => p.AddressType.SystemName == systemName && !p.Deleted);
                }

                return item;
            }
        }

        /// <summary>
        /// Коллекция адресов, к которым у пользователя есть права на чтение
        /// </summary>
        public RAddressCollection AccessedToRead
        {
            get
            {
                // Filters only on the type's HasUserReadAccess, so Deleted rows are kept. A new
                // collection is built on every read and replaces the one stored in
                // objAccessedToRead. It gets the same Owner, so its MBID and MBST parameters still
                // work.
                var availablesAddressTypes = this.Where(entry => entry.AddressType.HasUserReadAccess);

                this.objAccessedToRead = new RAddressCollection(availablesAddressTypes);
                this.objAccessedToRead.Owner = this.Owner;

                return this.objAccessedToRead;
            }
        }

        #endregion

        public override void Save(IRSaveProvider provider)
        {
            // Only rows that are new or changed receive the collection's Owner. A changed row with
            // ID 0 is also flagged New, so it reaches base.Save marked as new even if only its
            // Changed flag was set.
            foreach (var item in this)
            {
                if (item.New || item.Changed)
                {
                    item.Owner = this.Owner;
                }
                if (item.Changed && item.ID == 0)
                    item.New = true;
            }
            base.Save(provider);
        }

        /// <summary>
        /// Валидация коллекции адресов
        /// </summary>
        /// <returns></returns>
        public RErrorCollection ValidateAddresses()
        {
            RErrorCollection resultErrors = new RErrorCollection();

            foreach (var item in this)
            {
                // Deleted rows are not validated here, and FindByAddressType below also ignores
                // them when checking mandatory types.
                if (!item.Deleted)
                {
                    var itemErrors = item.ValidateAddress();
                    resultErrors.AddRange(itemErrors);
                }
            }

            // Reads the address types for the owner's type, which needs Owner to be set, limited
            // to those the user may read. Each type with AddressMustFill that has no non-deleted
            // row adds one error naming that type.
            var addresstypes = RAddressCollectionPull.GetAddressTypeCollection(MBST).AccessedToRead;

            foreach (var item in addresstypes)
            {
                if (item.AddressMustFill && FindByAddressType(item.Type) == null)
                    resultErrors.Add(new RError("TEXT", "Не задан адрес: " + item.Name));
            }

            return resultErrors;
        }

        /// <summary>
        /// Возвращает исторические адреса для объекта
        /// </summary>
        /// <param name="owner">Объект, владелец адресов</param>
        /// <param name="htid">Идентификатор истории</param>
        /// <returns></returns>
        public static RAddressCollection GetObjectHistoricalCollection(RObject owner, decimal htid)
        {
            RAddressCollection resultList = new RAddressCollection(owner);

            // The history adapter replaces the default reader, so Load fetches this owner's rows
            // for cut htid.
            resultList.Adapter = new RReadCutOfHistoryAddressCollectionService(htid, owner);
            resultList.Load();

            return resultList;
        }

        /// <summary>
        /// Возвращает исторические адреса для объекта
        /// </summary>
        /// <param name="htid">Идентификатор истории объекта</param>
        /// <returns></returns>
        public static RAddressCollection GetObjectHistoricalCollection(decimal htid)
        {
            // The owner comes from the cut-of-history record. If that owner is not an RObject, the
            // as-cast gives null, and null becomes the collection's Owner.
            Business.Core.RCutOfHistory history = new Business.Core.RCutOfHistory(htid);

            return GetObjectHistoricalCollection(history.Owner as RObject, htid);
        }

    }
}
