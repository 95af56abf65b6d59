/*
 * Holds currencies read by the COURSE.CurrenciesColl procedure and exposes a static cached list
 * plus filtered views of it. The cached list is built once under a lock and sorted by Name. The
 * servicing and precious-metal views filter that cached list again on every access and return a
 * new collection each time. Each row read from the database becomes the object returned by
 * RCurrencyManager.GetCurrency, and it is filled from the reader only if it is not already loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.Money
{
    /// <summary>
    /// Кэшируемая коллеция валют
    /// </summary>
    [RReadCollection("COURSE.CurrenciesColl", AutoAddErrorParam = false, Method = RReadMethod.Explicit, ColID = "b74curc")]
    public class RCurrencyCollection : RObjectCollection<ICurrency>, ICurrencyCollection
    {
        private static RCurrencyCollection m_CurrencyCollection;

        public static RCurrencyCollection CurrencyCollection
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                // Double-checked locking: the outer test avoids taking the lock once the list
                // exists, and the inner test stops two threads that both saw null from building it
                // twice.
                if (m_CurrencyCollection == null)
                {
                    lock (typeof(RCurrencyCollection))
                    {
                        if (m_CurrencyCollection == null)
                        {
                            RCurrencyCollection objCollection = new RCurrencyCollection();
                            objCollection.Load();
                            // The cached collection is a copy ordered by Name. It is built through
                            // the enumerable constructor, which does not call Load.
                            m_CurrencyCollection = new RCurrencyCollection(objCollection.OrderBy(i => i.Name));
                        }
                    }
                }
                return m_CurrencyCollection;
            }
        }

        public static RCurrencyCollection CurrencyServicingCollection
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                // Filters the cached list instead of querying the database. Each call builds a new
                // collection container, but the items in it are the same objects the cached list
                // holds.
                var query = from entry in CurrencyCollection where entry.IsService orderby entry.Name select entry;
                return new RCurrencyCollection(query);
            }
        }

        public static RCurrencyCollection PreciousMetalCollection
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                // A currency counts as a precious metal when its short name contains a digit, as
                // RCurrency.IsPreciousMetal decides.
                var query = from entry in CurrencyCollection where entry.IsPreciousMetal orderby entry.Name select entry;
                return new RCurrencyCollection(query);
            }
        }

        public RCurrencyCollection()
        {
            Load();
        }

        public RCurrencyCollection(IEnumerable<ICurrency> coll)
            : base(coll)
        {
        }

        internal void Load(IRSaveProvider pConnection)
        {
            Load();
        }

        /// <summary>
        /// Загружает коллекцию валют
        /// </summary>
        /// <param name="serviceAdapter"></param>
        [System.Diagnostics.DebuggerStepThrough()]
        public void Load(RBaseCollectionServiceAdapter serviceAdapter)
        {
            using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Load(serviceAdapter, connection);
            }
        }

        /// <summary>
        /// Загружает коллекцию валют
        /// </summary>
        /// <param name="serviceAdapter"></param>
        /// <param name="pConnection"></param>
        [System.Diagnostics.DebuggerStepThrough()]
        public void Load(RBaseCollectionServiceAdapter serviceAdapter, IRSaveProvider pConnection)
        {
            using (IRDataReader objReader = serviceAdapter.GetDataReader(pConnection))
            {
                while (objReader.Read())
                {
                    // The B74CURC column of each row identifies the currency. The object comes
                    // through the same GetCurrency path other callers use, and a row fills it only
                    // while IsLoad is false, so data that is already loaded is not overwritten.
                    int id = Convert.ToInt32(objReader["B74CURC"]);
                    RCurrency item = (new RCurrencyManager().GetCurrency(id) as RCurrency);
                    if (!item.IsLoad)
                    {
                        item.Load(objReader);
                    }

                    Add(item);
                }
            }
        }

        /// <summary>
        /// Возвращает валюту по идентификатору
        /// </summary>
        /// <param name="curc">Идентификатор валюты</param>
        /// <returns></returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public ICurrency Find(decimal curc)
        {
            ICurrency returned = null;
            // Returns null when no currency has this ID.
            returned = this.FirstOrDefault(p => p.ID == curc);
            return returned;
        }

        /// <summary>
        /// Возвращает валюту по коду
        /// </summary>
        /// <param name="CRDS">Код валюты</param>
        /// <returns></returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public ICurrency FindByShortName(string CRDS)
        {
            ICurrency returned = null;
            // Compares with string ==, so the match is exact and case-sensitive. Reading ShortName
            // may load each item in turn.
            returned = this.FirstOrDefault(p => p.ShortName == CRDS);
            return returned;
        }

        /// <summary>
        /// Находит первую валюту, удовлетворяющую указанным условиям
        /// </summary>
        /// <param name="match">Условия поиска</param>
        /// <returns></returns>
        public new ICurrency Find(Predicate<ICurrency> match)
        {
            // Copies the items into a List and uses List.Find, which returns null when nothing
            // matches.
            return this.ToList().Find(match);
        }
    }
}
