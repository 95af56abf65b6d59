/*
 * Caches and serves card data ranges through static state shared by the whole process.
 * AllCardRanges loads the full set once. The department, operation and operation-document lookups
 * each ask a server service for a list of range IDs, load that list into an RIDValueCollection
 * through its Adapter, and inner-join it against AllCardRanges. A single range comes from a per-ID
 * cache, which falls back to the loaded set or to the business object factory. The internal
 * adapter classes below only carry the parameters each server call needs, and HaveChooseTree picks
 * which operation service is used.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Card;
using QUARATOR.Collection;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Card.Model.Implementation
{
    #region RCardDataRangeCollectionPull

    /// <summary>
    /// Пул коллекций диапазонов данных карт
    /// </summary>
    public class RCardDataRangeCollectionPull
    {
        /// <summary>
        /// Per-ID cache filled by GetCardRange. It also holds null for IDs that were not found, so
        /// a miss is not retried until Reset.
        /// </summary>
        static Dictionary<decimal, ICardRange> cardRangesCash = new Dictionary<decimal, ICardRange>();
        /// <summary>
        /// Stays null until AllCardRanges is first read. GetCardRange checks this field directly,
        /// so it never forces the full load.
        /// </summary>
        static RCardDataRangeCollection allCardRanges;
        static ICardRange emptyCardRange;
        /// <summary>
        /// Per-department results of GetCardRangesForDepartmentID. Once stored, a department's list
        /// is not reloaded until Reset.
        /// </summary>
        static Dictionary<decimal, RCardDataRangeCollection> cardRangesByDepartmentCash = new Dictionary<decimal, RCardDataRangeCollection>();
        /// <summary>
        /// Null means the server has not been asked yet (see HaveChooseTree).
        /// </summary>
        static bool? haveChooseTree;

        /// <summary>
        /// Сброс данных (для тестов)
        /// </summary>
        public static void Reset()
        {
            // Clears the three data caches, while EmptyCardRange and the HaveChooseTree answer are
            // kept.
            cardRangesCash.Clear();
            allCardRanges = null;
            cardRangesByDepartmentCash.Clear();
        }

        /// <summary>
        /// Пустой диапазон данных карт
        /// </summary>
        public static ICardRange EmptyCardRange
        {
            get
            {
                if (emptyCardRange == null)
                {
                    // Built once and shared, so every caller gets the same instance marked New. It
                    // is not placed in any cache or in AllCardRanges.
                    emptyCardRange = new RCardRange(true, "<Не используется>");
                    emptyCardRange.New = true;
                }
                return emptyCardRange;
            }
        }



        /// <summary>
        /// Возвращает диапазон данных карт по идентификатору
        /// </summary>
        /// <param name="rangeID">Идентификатор диапазона данных карт</param>
        /// <returns>Диапазон данных карт</returns>
        public static ICardRange GetCardRange(decimal rangeID)
        {
            ICardRange range = null;
            // A cached entry is returned as is, even a null one.
            bool finded = cardRangesCash.TryGetValue(rangeID, out range);
            if (!finded)
            {
                // When the full set is loaded, the range is taken from it and an ID missing there
                // yields null. Otherwise a single object is fetched through the factory, and a
                // result that is not an RCardRange also becomes null.
                if (allCardRanges != null)
                {
                    range = allCardRanges.Where(r => r.ID == rangeID).FirstOrDefault();
                }
                else
                {
                    range = RBusinessObjectFactory.Current.GetObject(rangeID, typeof(RCardRange)) as RCardRange;
                }
                // Add cannot clash here because TryGetValue just reported the key absent. A range
                // cached before AllCardRanges is loaded stays the individually fetched object.
                cardRangesCash.Add(rangeID, range);
            }
            return range;
        }

        /// <summary>
        /// Возвращает коллекцию всех диапазонов данных карт
        /// </summary>
        public static RCardDataRangeCollection AllCardRanges
        {
            get
            {
                if (allCardRanges == null)
                {
                    // Load reads every range, and later calls return this same collection until
                    // Reset.
                    allCardRanges = new RCardDataRangeCollection();
                    allCardRanges.Load();
                }
                return allCardRanges;
            }
        }

        /// <summary>
        /// Возвращает коллекцию неблокирующих диапазонов данных карт
        /// </summary>
        /// <param name="ranges">Коллекция диапазонов данных карт</param>
        /// <returns>Коллекция неблокирующих диапазонов данных карт</returns>
        public static RCardDataRangeCollection GetActualCardRanges(RCardDataRangeCollection ranges)
        {
            // Builds a new collection on each call and leaves the input untouched. A null input
            // throws from Where.
            return new RCardDataRangeCollection(ranges.Where(cr => !cr.IsBlockRange).ToList());
        }
        /// <summary>
        /// Возвращает коллекцию неблокирующих и без виртуальных диапазонов данных карт
        /// </summary>
        /// <param name="ranges">Коллекция диапазонов данных карт</param>
        /// <returns>Коллекция неблокирующих и без виртуальных диапазонов данных карт</returns>
        public static RCardDataRangeCollection GetActualNoVirtualCardRanges(RCardDataRangeCollection ranges)
        {
            // Both flags must be false, so a blocking range or a virtual one is dropped.
            return new RCardDataRangeCollection(ranges.Where(cr => !cr.IsBlockRange && !cr.IsVirtual).ToList());
        }


        /// <summary>
        /// Возвращает коллекцию диапазонов данных карт, к которым есть доступ
        /// </summary>
        /// <param name="ranges">Коллекция диапазонов данных карт</param>
        /// <returns>Коллекция диапазонов данных карт, к которым есть доступ</returns>
        public static RCardDataRangeCollection GetHasRightCardRanges(RCardDataRangeCollection ranges)
        {
            // Keeps only ranges whose HasRight is true, in the order of the input.
            return new RCardDataRangeCollection(ranges.Where(cr => cr.HasRight).ToList());
        }

        /// <summary>
        /// Возвращает коллекцию диапазонов данных карт для подразделения
        /// </summary>
        /// <param name="departmentID">Идентификатор подразделения</param>
        /// <returns>Коллекция диапазонов данных карт</returns>
        public static RCardDataRangeCollection GetCardRangesForDepartmentID(decimal departmentID)
        {
            RCardDataRangeCollection ranges = null;
            bool finded = cardRangesByDepartmentCash.TryGetValue(departmentID, out ranges);
            if (!finded)
            {
                RIDValueCollection idValues = new RIDValueCollection();
                // The adapter must be set before Load, because Load reads this department's IDs
                // through it.
                idValues.Adapter = new RGetCardRangesIDByDepartmentTreeService(departmentID);
                idValues.Load();
                // The inner join keeps the order of AllCardRanges and drops any ID it does not
                // contain. A range appears once per matching ID row. Example: ranges 1, 2, 3 and
                // returned IDs 3, 1 give 1, 3.
                var query = AllCardRanges.Join(idValues, all => all.ID, tree => tree.ID, (all, tree) => all);
                ranges = new RCardDataRangeCollection(query);
                // An empty result is cached too, so the department is not queried again.
                cardRangesByDepartmentCash.Add(departmentID, ranges);
            }
            return ranges;
        }


        /// <summary>
        /// Возвращает коллекцию диапазонов данных карт для операции по выбранному дереву
        /// </summary>
        /// <param name="scriptState">Пул скрипта</param>
        /// <returns>Коллекция диапазонов данных карт</returns>
        public static RCardDataRangeCollection GetCardRangesForOperation(IScriptState scriptState)
        {
            RCardDataRangeCollection ranges = null;
            RIDValueCollection idValues = new RIDValueCollection();
            // Unlike the department lookup, this result is not cached, so each call goes to the
            // server. With a choose tree only OPID is sent; without one, both OPID and PHID are
            // sent.
            if (HaveChooseTree)
            {
                idValues.Adapter = new RGetCardRangesIDByChooseTreeOperationService(scriptState);
            }
            else
            {
                idValues.Adapter = new RGetCardRangesIDByOperationTreeService(scriptState);
            }
            idValues.Load();
            var query = AllCardRanges.Join(idValues, all => all.ID, tree => tree.ID, (all, tree) => all);
            ranges = new RCardDataRangeCollection(query);
            return ranges;
        }

        /// <summary>
        /// Возвращает коллекцию диапазонов данных карт для документа операции
        /// </summary>
        /// <returns>Коллекция диапазонов данных карт</returns>
        public static RCardDataRangeCollection GetCardRangesForOperationDocument(decimal operationDocumentID)
        {
            RCardDataRangeCollection ranges = null;

            RIDValueCollection idValues = new RIDValueCollection();
            idValues.Adapter = new RGetCardRangesIDByChooseTreeOperationDocumentService(operationDocumentID);
            idValues.Load();
            // Uses the same join as the department lookup. The ID list comes from the operation
            // document's service and is not cached.
            var query = AllCardRanges.Join(idValues, all => all.ID, tree => tree.ID, (all, tree) => all);
            ranges = new RCardDataRangeCollection(query);

            return ranges;
        }

        /// <summary>
        /// Причислен ли оператор к выбранному дереву
        /// </summary>
        public static bool HaveChooseTree
        {
            get
            {
                if (!haveChooseTree.HasValue)
                {
                    // A return value of -1 gives false and any other value gives true. The server
                    // is asked once per process, since Reset leaves haveChooseTree set.
                    RGetCardRangeChooseTreeID service = new RGetCardRangeChooseTreeID();
                    service.Execute();
                    haveChooseTree = service.RetValue != -1;
                }
                return haveChooseTree.Value;
            }
        }

    }
    #endregion


    #region Идентификаторы диапазонов данных карт

    /// <summary>
    /// Row type for ID lists. Only COLUMN_VALUE is mapped, into ID, which the join methods match
    /// against range IDs.
    /// </summary>
    [RLoadProcedureAttribute("DUMMY", ThisOnly = true)]
    internal class RIDValue : RBaseObject
    {
        [RSavedPropertyAttribute("COLUMN_VALUE")]
        public decimal ID { get; set; }
    }

    /// <summary>
    /// Every use in this file assigns an Adapter before Load, and that adapter supplies the server
    /// call and its parameters.
    /// </summary>
    [RReadCollectionAttribute("DUMMY", RReadMethod.Server)]
    internal class RIDValueCollection : RBaseObjectCollection<RIDValue>
    {

    }

    #endregion

    #region Идентификаторы диапазонов данных карт для каждого подразделения
    /// <summary>
    /// Сервис чтения идентификаторов диапазонов карт для каждого подразделения
    /// </summary>
    [RReadCollection("RCARD_NET.CardRangesByTreeOWID_GetCR", Method = RReadMethod.Server)]
    internal class RGetCardRangesIDByDepartmentTreeService : RCollectionServiceAdapter
    {
        /// <summary>
        /// When built with a department object, the ID is read from it at the time the parameter is
        /// taken, not at construction.
        /// </summary>
        public RGetCardRangesIDByDepartmentTreeService(IDepartment department)
        {
            this.Department = department;
        }
        /// <summary>
        /// Department is cleared so that OWID falls back to this ID.
        /// </summary>
        public RGetCardRangesIDByDepartmentTreeService(decimal  departmentID)
        {
            this.Department = null;
            this.DepartmentID = departmentID;
        }

        /// <summary>
        /// Marked as non-service; the value reaches the call only through OWID.
        /// </summary>
        [RNonServicePropertyAttribute]
        public decimal DepartmentID { get; set; }

        [RNonServicePropertyAttribute]
        public IDepartment Department { get; set; }

        [RServicePropertyAttribute("p_nOWID")]
        private decimal OWID
        {
            get
            {
                // Department wins when it is set. With the decimal constructor it is null, so
                // DepartmentID is used.
                return Department == null ? DepartmentID : Department.ID;
            }
        }
    }
    #endregion

    #region Идентификаторы диапазонов данных карт для каждой операции на текущем сосединении по выбранному дереву
    /// <summary>
    /// Сервис чтения идентификаторов диапазонов карт для операции на текущем сосединении по выбранному дереву
    /// </summary>
    [RReadCollection("RCARD_NET.CardRangesByTreeOPID_GetCRS", Method = RReadMethod.Server)]
    internal class RGetCardRangesIDByOperationTreeService : RCollectionServiceAdapter
    {
        /// <summary>
        /// ScriptState must stay non-null until the parameters are read, because OPID and PHID read
        /// it then rather than at construction.
        /// </summary>
        public RGetCardRangesIDByOperationTreeService(IScriptState scriptState)
        {
            this.ScriptState = scriptState;
        }

        [RNonServicePropertyAttribute]
        public IScriptState ScriptState { get; set; }

        [RServicePropertyAttribute("p_nOPID")]
        private decimal OPID
        {
            get
            {
                return ScriptState.OPID;
            }
        }

        [RServicePropertyAttribute("p_nPHID")]
        private decimal PHID
        {
            get
            {
                return ScriptState.PHID;
            }
        }
    }

    #endregion

    #region Диапазоны данных карт лиц без кода документа


    /// <summary>
    /// Сервис чтения выбранных валют для диапазона данных карт лиц без документа
    /// </summary>
    [RReadCollection("RCARD_NET.NotPersRange_CurcList_GetCRS", Method = RReadMethod.Server)]
    internal class RGetAvailableCurrenciesForNonPersonalCardRangeService : RCollectionServiceAdapter
    {
        /// <summary>
        /// The range's ID is read when p_nID is taken, so CardRange must be non-null by then.
        /// </summary>
        public RGetAvailableCurrenciesForNonPersonalCardRangeService(ICardRange cardRange)
        {
            this.CardRange = cardRange;
        }

        [RNonServicePropertyAttribute]
        public ICardRange CardRange { get; set; }

        [RServicePropertyAttribute("p_nID")]
        private decimal CardRangeID
        {
            get
            {
                return CardRange.ID;
            }
        }
    }
    #endregion

    #region Идентификаторы диапазонов данных карт для документа операции по выбранному дереву
    /// <summary>
    /// Сервис чтения идентификаторов диапазонов карт для документа операции по выбранному дереву
    /// </summary>
    [RReadCollection("RCARD_NET.CardRangesBySEID_GetCRS", Method = RReadMethod.Server)]
    internal class RGetCardRangesIDByChooseTreeOperationDocumentService : RCollectionServiceAdapter
    {
        /// <summary>
        /// The ID is kept in a private property that supplies p_nSEID, which is the only parameter
        /// this call sends.
        /// </summary>
        public RGetCardRangesIDByChooseTreeOperationDocumentService(decimal SEID)
        {
            this.SEID = SEID;
        }

        [RServicePropertyAttribute("p_nSEID")]
        private decimal SEID { get; set; }
    }
    #endregion

    #region Идентификаторы диапазонов данных карт для каждой операции на текущем сосединении по выбранному дереву
    /// <summary>
    /// Сервис чтения идентификаторов диапазонов карт для операции на текущем сосединении по выбранному дереву
    /// </summary>
    [RReadCollection("RCARD_NET.CardRangesByOPID_GetCRS", Method = RReadMethod.Server)]
    internal class RGetCardRangesIDByChooseTreeOperationService : RCollectionServiceAdapter
    {
        /// <summary>
        /// Works like the operation tree service but sends only OPID, read from ScriptState when
        /// the parameter is taken.
        /// </summary>
        public RGetCardRangesIDByChooseTreeOperationService(IScriptState scriptState)
        {
            this.ScriptState = scriptState;
        }

        [RNonServicePropertyAttribute]
        public IScriptState ScriptState { get; set; }

        [RServicePropertyAttribute("p_nOPID")]
        private decimal OPID
        {
            get
            {
                return ScriptState.OPID;
            }
        }
    }
    #endregion

    [RServiceName("RCARD.CardRange_GetIBRCChooseTreeID", AutoAddErrorParam=false)]
    internal class RGetCardRangeChooseTreeID : RExecServiceAdapter
    {
        public RGetCardRangeChooseTreeID()
            : base()
        {
        }

        /// <summary>
        /// Receives the call's numeric return value, which HaveChooseTree compares with -1.
        /// </summary>
        [RServicePropertyAttribute(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
        public decimal RetValue { get; set; }
    }

}
