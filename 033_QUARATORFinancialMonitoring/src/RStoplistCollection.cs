/*
 * Keeps one process-wide, lazily loaded list of all stop-lists and gives a shortcut to the KFM
 * stop-list. The static constructor subscribes to the event manager once. Any event for the
 * stop-list object type drops the cached list through Reload, and the next read of
 * StoplistCollection creates and loads a fresh one.
 */
using System;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core.Event;
using QUARATOR.Unity.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Коллекция объектов класса <see cref="RStoplist">"Cтоп-лист"</see>.
    /// </summary>
    [RReadCollection("TERROR_PCKG.Stoplists_GetCRS", ColID = "h01slid", Method = RReadMethod.ReadFromCursor,
        AutoAddErrorParam = false)]
    public class RStoplistCollection : RObjectCollection<IStoplist>, IStoplistCollection
    {
        static RStoplistCollection()
        {
            IEventManager eventManager = ServiceLocator.Instance.Resolve<IEventManager>();
            m_EventHandler = new OnEventHandler(OnEventHandler);
            eventManager.OnEvent += m_EventHandler;
        }
        public static void OnEventHandler(IEvent e)
        {
            if (e.ObjectType == QUARATOR.Core.RObjectStandardTypes.Stoplist)
                Reload();
        }

        private static OnEventHandler m_EventHandler;

        private static RStoplistCollection m_StoplistCollection;

        public static RStoplistCollection StoplistCollection
        {
            get
            {
                if (m_StoplistCollection == null)
                {
                    m_StoplistCollection = new RStoplistCollection();
                    // Load runs only when the cache is empty, which happens on first use or after
                    // Reload.
                    m_StoplistCollection.Load();
                }
                return m_StoplistCollection;
            }
        }

        public static IStoplist KfmStoplist
        {
            // Returns null when no stop-list has the PERMANENT_KFM type. Each read scans the
            // cached list again.
            get { return StoplistCollection.Where(stopList => stopList.IsKfm).FirstOrDefault(); }
        }

        public static void Reload()
        {
            m_StoplistCollection = null;
        }
    }
}
