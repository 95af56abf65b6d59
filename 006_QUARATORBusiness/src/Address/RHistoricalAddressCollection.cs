/*
 * Holds one owner's address rows as they stood at one cut of history. It is tagged for reading
 * with H_ADRESS.GetAddressList, taking the owner ID, owner type and cut ID as parameters. It
 * mirrors RAddressCollection's type lookup and read-access filter. Save pushes the
 * DisableValidation flag to every row and the owner to new rows. Because CutOfHistory has a
 * private setter, SetCutOfHistory is the public way to move the collection and its current rows to
 * another cut together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Address.Services;
using QUARATOR.Common;

namespace QUARATOR.Business.Address
{
    [RReadCollection("H_ADRESS.GetAddressList", AutoAddErrorParam = false, ThisOnly=true, Method = RReadMethod.Sync, ColID = "n40OBID")]
    public class RHistoricalAddressCollection : RObjectCollection<RHistoricalAddress>
    {
        #region Constructors

        /// <summary>
        /// Leaves Owner unset, so reading MBID or MBST on such a collection throws
        /// NullReferenceException.
        /// </summary>
        public RHistoricalAddressCollection(IEnumerable<RHistoricalAddress> coll) : base(coll) { }

        /// <summary>
        /// The owner and cut set here feed the p_nMBID, p_nMBST and p_nHTID parameters. Owner has a
        /// private setter, so it cannot be replaced afterward.
        /// </summary>
        public RHistoricalAddressCollection(RObject p_objOwner, decimal p_nCutOfHistory)
        {
            this.Owner = p_objOwner;
            this.CutOfHistory = p_nCutOfHistory;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Владелец коллекций
        /// </summary>
        private RObject objOwner;


        /// <summary>
        /// Идентификатор истории объекта
        /// </summary>
        private decimal nCutOfHistory;


        /// <summary>
        /// Собственноручно созданная коллекция 
        /// </summary>
        private RHistoricalAddressCollection objAccessedToRead = null;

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
            private set
            {
                this.objOwner = value;
            }
        }


        [RServiceProperty("p_nHTID")]
        private decimal CutOfHistory
        {
            get { return this.nCutOfHistory; }
            set { this.nCutOfHistory = value; }
        }

        /// <summary>
        /// Иденификатор владельца коллекции
        /// </summary>
        [RServiceProperty("p_nMBID")]
        private decimal MBID
        {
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
                return (decimal)this.Owner.TypeID;
            }
        }

        #endregion

        public RHistoricalAddress FindByAddressType(decimal p_nAddressType)
        {
            try
            {
                // Any exception during the search, such as a row with a null AddressType, yields
                // null, the same result as no match.
                return this.FirstOrDefault(p => p.AddressType.Type == p_nAddressType && !p.Deleted);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Коллекция адресов, к которым у пользователя есть права на чтение
        /// </summary>
        public RHistoricalAddressCollection AccessedToRead
        {
            get
            {
                // A new collection is built on each read from the filtered items alone, so its
                // Owner and cut of history are not set.
                var availablesAddressTypes = this.Where(entry => entry.AddressType.HasUserReadAccess);

                this.objAccessedToRead = new RHistoricalAddressCollection(availablesAddressTypes);
                return this.objAccessedToRead;
            }
        }


        public override void Save(IRSaveProvider provider)
        {
            foreach (var item in this)
            {
                // Every row receives the collection's DisableValidation value, but only rows
                // flagged New get the Owner; other rows keep the owner they already have.
                item.DisableValidation = DisableValidation;
                if (item.New == true)
                {
                    item.Owner = Owner;
                }
            }
            
            base.Save(provider);
        }

        [RNonServiceProperty]
        public bool DisableValidation { get; set; }

        public void SetCutOfHistory(decimal htid)
        {
            CutOfHistory = htid;

            // Only rows present now are updated; rows added later keep their own CutOfHistory
            // until this runs again.
            foreach (var item in this)
            {
                item.CutOfHistory = CutOfHistory;
            }
        }
    }
}
