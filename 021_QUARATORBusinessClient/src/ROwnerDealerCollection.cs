/*
 * Holds the dealers tied to an owner object. Given an owner, it scans the owner's object links for
 * the standard dealer typical link, optionally keeps only Active ones, and adds each linked member
 * that is an RDealer after storing that link on the dealer. The class attribute names a
 * procedure-based read with N31CLID as the column ID, and OwnerID feeds the owner's ID into the
 * p_AGID service parameter. Find looks a dealer up by both ID and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Step;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using System.Runtime.Serialization;
using System.Windows;
using QUARATOR.UserInterface;
using QUARATOR.Common;

namespace QUARATOR.Business.Client
{
    #region ROwnerDealerCollection
    /// <summary>
    /// ROwnerDealerCollection
    /// </summary>
    [RReadCollectionAttribute("CAPITAL.GetAgreeDealerByLinks_CRS", AutoAddErrorParam = false, Method = RReadMethod.Procedure, ColID = "N31CLID")]
    public class ROwnerDealerCollection : RObjectCollection<RDealer>
    {
        private RObject owner;
        private List<RDealer> addedNewDealers = new List<RDealer>();
        /// <summary>
        /// Конструктор
        /// </summary>
        public ROwnerDealerCollection()
        {
        }

        /// <summary>
        /// Defaults onlyActual to true, so only links in the Active state are loaded.
        /// </summary>
        public ROwnerDealerCollection(RObject owner) : this(owner, true)
        {
        }

        public ROwnerDealerCollection(RObject owner, Boolean onlyActual)
        {
            // Owner must be non-null here, because the link scan below reads its
            // ObjectLinkCollection.
            Owner = owner;
            //Грузим дилеров по типовой связи 15.04.2009 (в действительности используется связь только для действующих договоров)
            ITypicalLink objAttachedClientTypicalLink = RTypicalLinkCollectionPull.TypicalLinkCollection.
                                                        FindByID(StandardTypicalLink.DEALER_OBJECT);
            // If the dealer typical link is not found in the pulled collection, no links are
            // scanned and the collection stays empty.
            if (objAttachedClientTypicalLink != null)
            {
                // With onlyActual false, every link of this kind passes whatever its state. With
                // onlyActual true, only links in the Active state pass.
                var filtered = from entry in (IEnumerable<IObjectLink>)Owner.ObjectLinkCollection
                               where entry.TypicalLinkMember.TypicalLink.ID == objAttachedClientTypicalLink.ID && 
                                     ((onlyActual && entry.ApplicationState == RTypicalLinkMemberState.Active) || !onlyActual)
                               select entry;

                RObjectLinkCollection linkColl = new RObjectLinkCollection(filtered);
                foreach (RObjectLink _objObjectLink in linkColl)
                {
                    // Links whose member is not an RDealer are skipped without error.
                    RDealer connectedDealer = _objObjectLink.Member as RDealer;
                    if (connectedDealer != null)
                    {
                        // Stores on the dealer the link through which it was reached, before the
                        // dealer is added.
                        connectedDealer.ObjectLink = _objObjectLink;
                        Add(connectedDealer);
                    }
                }
            }
        }

        /// <summary>
        /// Конструктор по коллекции
        /// </summary>
        /// <param name="coll">Коллекция</param>
        public ROwnerDealerCollection(IEnumerable<RDealer> coll)
            : base(coll)
        {
        }

        #region Properties
        /// <summary>
        /// Ограничивающий договор
        /// </summary>
        public RObject Owner
        {
            get { return owner; }
            set { owner = value; }
        }
        [RServiceProperty("p_AGID")]
        private decimal OwnerID
        {
            // Reads owner.ID directly, so it throws while Owner is unset, as after the
            // parameterless constructor.
            get { return owner.ID; }
        }
        #endregion

        #region Inherited Methods

        protected override void InsertItem(int index, RDealer item)
        {
            base.InsertItem(index, item);
        }

        #endregion

        #region Other Methods

        private void DeleteLink(RDealer dealer, IRSaveProvider provider)
        {
        }

        private void AddLink(RDealer dealer, IRSaveProvider provider)
        {
        }
        #endregion

        public RDealer Find(QUARATOR.Business.Core.IObjectReference p_objDealer)
        {
            try
            {
                // Matches on both ID and TypeID. With no match or an empty collection, First
                // throws, and the catch turns that into null. A null argument on a non-empty
                // collection also ends in null.
                return this.First(p => p.ID == p_objDealer.ID && p.TypeID == p_objDealer.TypeID);
            }
            catch
            {
                return null;
            }
        }
    }
    #endregion ROwnerDealerCollection
}
