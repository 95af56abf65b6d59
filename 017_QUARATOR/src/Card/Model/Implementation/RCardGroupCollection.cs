/*
 * Serves card groups from a static cache built on one full list. AllCardGroups loads every group
 * once through RReadCardGroupCollectionService. The department, range, operation-document and
 * actual-group methods then filter that list in memory, joining on range or group IDs.
 * GetCardGroup and GetCardGroupsForDepartmentID also keep their own dictionaries keyed by ID.
 * Reset empties those dictionaries and drops the full list, so the next call reads from the
 * database again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Card.Model.Implementation
{
    /// <summary>
    /// Collection of card groups read by the attributed procedure; the owner and agreement values
    /// given to the two-argument constructor are carried on properties tagged with
    /// RServicePropertyAttribute, the same mechanism the read adapters here use for their
    /// parameters.
    /// </summary>
    [RReadCollectionAttribute("rcard_net.GET_CARD_GROUPS", "B30CGCD", RReadMethod.Proc, ColTypeID = "B30OBTP")]
    public class RCardGroupCollection : RObjectCollection<ICardGroup>, ICardGroupCollection
    {
        public RCardGroupCollection(decimal owndID_, decimal agrc)
        {
            ownID = owndID_;
            this.p_AGRC = agrc;
        }

        public RCardGroupCollection() { }

        /// <summary>
        /// Wraps an already filtered sequence and sets no read adapter; the pull methods below
        /// build their results this way.
        /// </summary>
        public RCardGroupCollection(IEnumerable<ICardGroup> coll) : base(coll)
        {
        }

        private decimal ownID;
        [RServicePropertyAttribute("p_OWID")]
        public decimal p_OWID
        {
            get { return ownID; }
        }

        [RServicePropertyAttribute("p_AGRC")]
        public decimal p_AGRC { get; set; }


        /// <summary>
        /// Linear search that returns the first group whose ID matches, or null when none does.
        /// </summary>
        public ICardGroup getByID(decimal iD)
        {
            return this.Where(r => r.ID == iD).FirstOrDefault();
        }
    }

    /// <summary>
    /// Read adapter for the full group list; its only parameter is the object type passed to the
    /// constructor.
    /// </summary>
    [RReadCollectionAttribute("RCARD_NET.CardGroups_GetCRS", Method = RReadMethod.Proc, ColID = "B30CGCD", ColTypeID = "B30OBTP")]
    class RReadCardGroupCollectionService : RCollectionServiceAdapter
    {
        [RServicePropertyAttribute("p_nOBTP")]
        public decimal? OBTP
        {
            get;
            set;
        }


        public RReadCardGroupCollectionService(decimal typeID)
        {
            this.OBTP = typeID;
        }
    }
    public class RCardGroupCollectionPull
    {
        /// <summary>
        /// Clears the per-ID and per-department caches and drops the full list; EmptyCardGroup and
        /// HaveChooseTree keep the values they already computed.
        /// </summary>
        public static void  Reset()
        {
            cardGroupCash.Clear();
            cardGroupByDepartmentCash.Clear();
            allCardGroups = null;
        }

        private static Dictionary<decimal, ICardGroup> cardGroupCash = new Dictionary<decimal, ICardGroup>();

        private static RCardGroupCollection allCardGroups;
        public static RCardGroupCollection AllCardGroups
        {
            get
            {
                // Lazy load: the first read runs the procedure with type 796, and later reads
                // return the same instance until Reset.
                if (allCardGroups == null)
                {
                    allCardGroups = new RCardGroupCollection();
                    allCardGroups.Adapter = new RReadCardGroupCollectionService(796);
                    allCardGroups.Load();
                }
                return allCardGroups;
            }
        }

        private static Dictionary<decimal, RCardGroupCollection> cardGroupByDepartmentCash = new Dictionary<decimal, RCardGroupCollection>();

        /// <summary>
        /// Returns the cached collection for a department and builds it on the first request from
        /// the department's card ranges. This is an inner join, so a group is kept only when its
        /// CardBinRange ID matches a range, and it appears once for each matching range.
        /// </summary>
        public static RCardGroupCollection GetCardGroupsForDepartmentID(decimal departmentID)
        {
            RCardGroupCollection col = null;

            bool needLoad = !cardGroupByDepartmentCash.TryGetValue(departmentID, out col);

            if (needLoad)
            {
                var departmentCardRanges = RCardDataRangeCollectionPull.GetCardRangesForDepartmentID(departmentID);

                IEnumerable<ICardGroup> groups =
                    from all in AllCardGroups
                    join rng in departmentCardRanges on all.CardBinRange.ID equals rng.ID
                    select all;

                col = new RCardGroupCollection(groups);

                // Add cannot collide here because TryGetValue has just missed this key.
                cardGroupByDepartmentCash.Add(departmentID, col);
            }

            return col;
        }

        /// <summary>
        /// Same join as the department method but not cached, so each call builds a new collection.
        /// </summary>
        public static RCardGroupCollection GetCardGroupsForCardRanges(RCardDataRangeCollection ranges)
        {
            // Группы из определенных диапазонов
            IEnumerable<ICardGroup> groups =
                from all in AllCardGroups
                join rng in ranges on all.CardBinRange.ID equals rng.ID
                select all;

            return new RCardGroupCollection(groups);
        }

        /// <summary>
        /// Looks up one group by ID and caches the result, null misses included. Once an ID is
        /// cached it is not looked up again until Reset, even if AllCardGroups is loaded later.
        /// </summary>
        public static ICardGroup GetCardGroup(decimal groupID)
        {
            ICardGroup res = null;

            bool needLoad = !cardGroupCash.TryGetValue(groupID, out res);

            if (needLoad)
            {
                // Поиск должен происходить в памяти, если загружена коллекция
                if (allCardGroups != null)
                {
                    res = allCardGroups.Where(r => ((IBDObjectReference)r).ID == groupID).FirstOrDefault();
                }
                else
                {
                    // Поиск должен происходить в БД
                    try
                    {
                        // Database path: a missing row raises RDBNotFoundException, which becomes
                        // a cached null.
                        res = RBusinessObjectFactory.Current.GetObject(groupID, typeof(RCardGroup)) as RCardGroup;
                        res.Load();
                    }
                    catch (RDBNotFoundException)
                    {
                        res = null;
                    }
                }
                cardGroupCash.Add(groupID, res);
            }
            return res;

        }

        /// <summary>
        /// The placeholder group is created once, marked New, and the same instance is handed to
        /// every caller.
        /// </summary>
        private static RCardGroup emptyCardGroup;
        public static RCardGroup EmptyCardGroup
        {
            get
            {
                if (emptyCardGroup == null)
                {
                    emptyCardGroup = new RCardGroup(true);
                    emptyCardGroup.Name = "<Не используется>";
                    emptyCardGroup.New = true;
                }
                return emptyCardGroup;
            }
        }

        private static bool? haveChooseTree = null;

        public static bool HaveChooseTree
        {
            get
            {
                // The procedure runs only once; a return value of -1 makes the flag false and any
                // other value makes it true, and the answer stays cached even across Reset.
                if (haveChooseTree == null)
                {
                    RGetCardGroupChooseTreeID proc = new RGetCardGroupChooseTreeID();
                    proc.Execute();
                    haveChooseTree = proc.RetValue != -1;
                }
                return haveChooseTree.Value;
            }
        }

        /// <summary>
        /// Fetches the group IDs bound to the operation document through the choose-tree procedure
        /// on every call, then keeps the groups from the full list that have those IDs.
        /// </summary>
        public static RCardGroupCollection GetCardGroupsForOperationDocument(decimal operationDocumentID)
        {
            RCardGroupCollection groupsByO = null;

            RIDValueCollection treesFilterByOperationDocument = new RIDValueCollection();
            treesFilterByOperationDocument.Adapter = new RGetCardGroupsIDByChooseTreeOperationDocumentService(operationDocumentID);
            treesFilterByOperationDocument.Load();

            // Выбор групп по дереву выбора для кадого кода "Документа подготавливающего операцию"
            IEnumerable<ICardGroup> groups =
                from all in AllCardGroups
                join tree in treesFilterByOperationDocument on all.ID equals tree.ID 
                select all;

            groupsByO = new RCardGroupCollection(groups);

            return groupsByO;
        }

        public static RCardGroupCollection GetActualCardGroups(RCardGroupCollection cardGroups)
        {
            RCardGroupCollection actual = new RCardGroupCollection();

            // Each element is cast to RCardGroup, so the input must hold only that concrete type.
            foreach (RCardGroup cardGroup in cardGroups)
            {
                // A group counts as actual when it has a bin range, that range has HasRight set,
                // and it is neither a block range nor a virtual range.
                if (cardGroup.CardBinRange != null &&
                    cardGroup.CardBinRange.HasRight &&
                    !cardGroup.CardBinRange.IsBlockRange &&
                    !cardGroup.CardBinRange.IsVirtual)
                {
                    actual.Add(cardGroup);
                }
            }

            // The result is rebuilt sorted by Name, so callers get alphabetical order whatever the
            // input order.
            return new RCardGroupCollection(from o in actual orderby o.Name select o);
        }
    }
    /// <summary>
    /// Read adapter that returns ID rows for one operation document, passed as p_nSEID.
    /// </summary>
    [RReadCollectionAttribute("RCARD_NET.CardGroup_GetListBySEID_CRS", Method = RReadMethod.Proc)]
    class RGetCardGroupsIDByChooseTreeOperationDocumentService : RCollectionServiceAdapter
    {
        [RServicePropertyAttribute("p_nSEID")]
        decimal SEID
        {
            get;
            set;
        }


        public RGetCardGroupsIDByChooseTreeOperationDocumentService(decimal SEID)
        {
            this.SEID = SEID;
        }
    }


    /// <summary>
    /// Scalar procedure whose result is read from its return value; no error parameter is added.
    /// </summary>
    [RServiceNameAttribute("RCARD.CardGroup_GetChooseTreeID", AutoAddErrorParam = false)]
    class RGetCardGroupChooseTreeID : RExecServiceAdapter
    {
        [RServicePropertyAttribute(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
        public decimal RetValue
        {
            get;
            set;
        }
    }
}
