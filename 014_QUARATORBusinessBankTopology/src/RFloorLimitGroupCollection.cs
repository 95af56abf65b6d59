/*
 * Holds the floor-limit groups of one payment system and loads them in group code order, using the
 * same query shape RFloorLimitGroup uses for a single row. A CollectionChanged handler points each
 * added item's OwnerCollection at this collection and clears it on removal; the items'
 * duplicate-code validation depends on that link. Saving calls Save on every item, and NeedToSave
 * is true when any item needs saving.
 */
using System.Linq;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Коллекция Общих параметров лимитов
    /// </summary>
    public class RFloorLimitGroupCollection : RObjectCollection<RFloorLimitGroup>
    {
        #region Приватные переменные
        private string _paySystem = string.Empty;
        #endregion
        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        public RFloorLimitGroupCollection(string paySystem)
        {
            this.PaySystem = paySystem;
            this.CollectionChanged += RFloorLimitGroupCollection_CollectionChanged;
        }

        /// <summary>
        /// Removed items lose their back-reference and added items gain it; a replace event carries
        /// both lists, and the two loops handle them in turn.
        /// </summary>
        private void RFloorLimitGroupCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                foreach (RFloorLimitGroup itm in e.OldItems)
                {
                    itm.OwnerCollection = null;
                }
            }

            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (RFloorLimitGroup itm in e.NewItems)
                {
                    itm.OwnerCollection = this;
                }                
            }

        }
        #endregion
        #region Свойства
        /// <summary>
        /// Платежная система.
        /// </summary>
        public string PaySystem
        {
            get
            {
                return _paySystem;
            }
            set
            {
                if (_paySystem != value)
                {
                    _paySystem = value;
                }
            }
        }
        #endregion
        #region Переопределенные методы
        public override void Load(IRSaveProvider provider)
        {
            // The collection is emptied first, so a reload does not append to the earlier
            // contents.
            this.Clear();
            string PaySystem = this.PaySystem;
            string SQL = "select C71.*, CASE nvl(a.cnt,0) WHEN 0 THEN 0 ELSE 1 END IsUse from c71 LEFT JOIN (SELECT COUNT(*) cnt, C70PSFL, C70CACG "
                + "FROM C70 GROUP BY C70PSFL,C70CACG) A ON C71PSFL = C70PSFL AND C71CACG = C70CACG WHERE C71PSFL = :sPSFL ORDER BY C71CACG";
            RBaseCommand bc = new RBaseCommand(SQL);
            bc.Parameters.Add("sPSFL", PaySystem);            
            using (IRDataReader record = provider.ExecuteReader(bc.SQL, bc.Parameters))
            {
                Load(record);
            }
        }

        protected override RFloorLimitGroup CreateObject(System.Data.IDataRecord reader)
        {
            // Items start with empty keys; their values come from the record passed to Load.
            RFloorLimitGroup itm = new RFloorLimitGroup("","");
            itm.Load(reader);
            return itm;
        }
        #endregion

        #region Методы

        public override void Save(IRSaveProvider provider)
        {
            // Each item's own Save is called in collection order.
            foreach (RFloorLimitGroup itm in this)
            {
                itm.Save(provider);
            }
        }

        public bool NeedToSave
        {
            get
            {
                return this.Any(itm => itm.NeedToSave);
            }
        }
        #endregion


    }
}
