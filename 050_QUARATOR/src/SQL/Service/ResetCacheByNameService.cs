/*
 * Resets one cache by calling CACHE.Cache_ResetCache. The name given to the constructor is bound
 * as p_sCacheName, although the property is called EventName.
 */
using QUARATOR.Common;

namespace QUARATOR.SQL.Service
{
    [RServiceName("CACHE.Cache_ResetCache", AutoAddErrorParam = false)]
    internal class ResetCacheByNameService : RExecServiceAdapter
    {
        private string m_EventName;
        public ResetCacheByNameService(string eventName)
        {
            m_EventName = eventName;
        }

        [RServiceProperty("p_sCacheName")]
        public string EventName
        {
            get { return m_EventName; }
        }
    }
}
