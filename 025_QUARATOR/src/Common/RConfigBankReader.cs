/*
 * Reads settings values by collection type and parameter code through
 * RGetConfigBankParamerterService, and keeps each result in a case-insensitive in-memory cache
 * under SyncObject. The first read subscribes the reader to the global event manager. A delete or
 * edit event on the watched object type that includes object id 100 clears the local cache and
 * runs a service that resets the cache on the server side. Disposing the reader directly removes
 * the subscription.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Collection;
using QUARATOR.Common.Internal.Service;

namespace QUARATOR.Common
{
    /// <summary>
    /// Реализует интерфейс глобального чтения значений банка настроек
    /// </summary>
    public class RConfigBankReader : RDisposableObject, IConfigBankReader
    {
        // Кэш значений параметров: ключ -> строковое значение
        private Dictionary<string, string> m_ConfigValues;

        private bool m_bSubscribedEvent;

        public RConfigBankReader()
        {
            // Keys ignore case, so parameter codes "rate" and "RATE" share one cached value.
            m_ConfigValues = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            m_bSubscribedEvent = false;
        }

        private OnEventHandler m_EventHandler = null;
        private void SubscribeOnEvent()
        {
            if (!m_bSubscribedEvent)
            {
                // The delegate is stored so that Disposing removes the same instance that was
                // added.
                m_EventHandler = OnEvent;
                REnvironment.Current.EventManager.OnEvent += m_EventHandler;
                m_bSubscribedEvent = true;
            }
        }

        protected override void Disposing(bool bDirectDispose)
        {
            // Unsubscribing happens only on a direct Dispose; otherwise the event manager keeps
            // its handler.
            if (bDirectDispose && m_bSubscribedEvent)
            {
                REnvironment.Current.EventManager.OnEvent -= m_EventHandler;
                m_EventHandler = null;
            }

            base.Disposing(bDirectDispose);
        }

        public string GetStringValue(RUserCollectionTypes ctyp)
        {
            return GetStringValue(ctyp, string.Empty);
        }

        public string GetStringValue(RUserCollectionTypes ctyp, string paramName)
        {
            return GetStringValue((int)ctyp, paramName);
        }


        /// <summary>
        /// Получить строковое значение из К1.01, если значение есть в кэше, вернуть его
        /// </summary>
        /// <param name="ctyp">константа, определяющая коллекцию</param>
        /// <param name="paramName">строковое представление коллекции</param>
        /// <returns></returns>
        public string GetStringValue(int ctyp, string paramName)
        {
            if (paramName == null)
                throw new ArgumentNullException("paramName");

            // The key joins the number and the code: ctyp 7 with "RATE" gives "7RATE", and ctyp 7
            // with an empty code gives "7".
            string sKey = ctyp.ToString() + paramName;
            string sValue = string.Empty;

            SubscribeOnEvent();

            lock (SyncObject)
            {
                if (!m_ConfigValues.TryGetValue(sKey, out sValue))
                {
                    // On a miss, the database is read while SyncObject is held, and the result is
                    // cached whatever it is, including an empty or null value.
                    sValue = ReadParam(ctyp, paramName);

                    m_ConfigValues.Add(sKey, sValue);
                }
            }

            return sValue;
        }


        public int GetNumberValue(int ctyp, string paramName)
        {
            string sValue = GetStringValue(ctyp, paramName);
            // int.Parse uses the current culture and throws FormatException for an empty or
            // non-numeric value and ArgumentNullException for null.
            return int.Parse(sValue);
        }

        public int GetNumberValue(RUserCollectionTypes ctyp)
        {
            return GetNumberValue(ctyp, string.Empty);
        }


        public int GetNumberValue(RUserCollectionTypes ctyp, string paramName)
        {
            string sValue = GetStringValue(ctyp, paramName);
            return int.Parse(sValue);
        }

        /// <summary>
        /// Получить из бд
        /// </summary>
        /// <param name="ctyp"></param>
        /// <param name="paramName"></param>
        /// <returns></returns>
        private string ReadParam(int ctyp, string paramName)
        {
            string strRet = string.Empty;
            using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RGetConfigBankParamerterService s = new RGetConfigBankParamerterService(ctyp, paramName);
                s.Execute(pConnection);
                // Value holds whatever the service returned, once Execute completes on the pooled
                // provider.
                strRet = s.Value;
            }
            return strRet;
        }


        /// <summary>
        /// Тип конвертации при ведении учета в старом Основном Средстве
        /// 4К.01.103 - Сквозные параметры -  "Конвертация в Основном Средстве"
        /// </summary>
        public int ConvertFamil
        {
            // Read with an empty parameter code, so its cache key is just the number of ConvertOS.
            get { return GetNumberValue(RUserCollectionTypes.ConvertOS); }
        }


        private void OnEvent(IEvent e)
        {
            if (e.EventType == REventType.Delete || e.EventType == REventType.Edit)
            {
                if (e.ObjectType == RObjectStandardTypes.RDocumentTypeNames_10 /*десятка*/)
                {
                    // Only this object id triggers a reset; events on other ids of the same type
                    // leave the cache intact.
                    long lDocTypeIDSquash = 100;
                    foreach (var eo in e.Objects)
                    {
                        if (eo.ObjectID == lDocTypeIDSquash)
                        {
                            ResetCache();
                            break;
                        }
                    }
                }
            }
        }

        private void ResetCache()
        {
            lock (SyncObject)
            {
                // The local cache is cleared under the lock, but the server-side reset below runs
                // outside it, so a read in between may fetch and cache a value before the server
                // cache is reset.
                m_ConfigValues.Clear();
            }

            using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RResetConfigBankParamerterCacheService s = new RResetConfigBankParamerterCacheService();
                s.Execute(pConnection);
            }
        }
    }
}
