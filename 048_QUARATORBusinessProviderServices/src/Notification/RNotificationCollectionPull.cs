using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Protocol;
using QUARATOR.Protocol.Core;
using QUARATOR.Persistence;
using QUARATOR.Persistence.ORM;
using QUARATOR.Persistence.ORM.ADO;
using QUARATOR.Business.Core;
using QUARATOR.Business.Model;
using QUARATOR.Business.ProviderServices.Notification;

namespace QUARATOR.Business.ProviderServices.Notification
{
    /// <summary>
    /// Коллекция событий для уведомлений.
    /// </summary>
    public class RNotificationCollectionPull
    {
        /// <summary>
        /// Тип справочника стандартных событий для уведомлений
        /// </summary>
        const long NotificationEventsTypeID = 945L;

        /// <summary>
        /// Тип справочника внешних событий для уведомлений
        /// </summary>
        const long ExternalNotificationEventsTypeID = 946L;

        /// <summary>
        /// Коллекция для  стандартных событий для уведомлений.
        /// </summary>
        static RNotificationEventsCollection objNotificationEvents;

        /// <summary>
        /// Коллекция для  внешних событий для уведомлений.
        /// </summary>
        static RExternalNotificationEventsCollection objExternalNotificationEvents;
        
        /// <summary>
        /// Обработчик событий
        /// </summary>
        static QUARATOR.Core.Event.OnEventHandler objEventHandler;
        
        /// <summary>
        /// Обьединение коллекций стандартных и внешних событий для уведомлений
        /// </summary>
        public static RNotificationEventsCollection NotificationEvents
        {
            // Builds the cache lazily on first read. ResetCache empties it, and the next read
            // loads both dictionaries again.
            get
            {
                // Standard events load first, because the external events are then added into this
                // same collection.
                if (objNotificationEvents == null)
                {
                    objNotificationEvents = new RNotificationEventsCollection();
                    try
                    {
                        objNotificationEvents.Load();
                    }
                    catch (Exception e)
                    {
                        // The error is logged at Debug level and then rethrown, so the caller
                        // still sees the failure.
                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Debug, e.Message);
                        objNotificationEvents = null;
                        throw;
                    }
                }
                //Сначала получаем Внешние объекты
                if (objExternalNotificationEvents == null)
                {
                    // The external collection is null on the first read and after every
                    // ResetCache.
                    objExternalNotificationEvents = new RExternalNotificationEventsCollection();
                    try
                    {
                        objExternalNotificationEvents.Load();
                    }
                    catch (Exception e)
                    {
                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Debug, e.Message);
                        objExternalNotificationEvents = null;
                        throw;
                    }
                    //И добавляем их в Стандартные объекты, чтобы потом, внешние
                    //объекты использовать через общую коллекцию
                    objNotificationEvents.AddRange(objExternalNotificationEvents);
                }
                // The handler is created and subscribed only once. ResetCache does not clear it,
                // so it stays subscribed for the life of the process.
                if (objEventHandler == null)
                {
                    objEventHandler = new QUARATOR.Core.Event.OnEventHandler(OnEvent);
                    REnvironment.Current.EventManager.OnEvent += objEventHandler;
                }
                // Callers get one collection that holds the standard events followed by the
                // external ones.
                return objNotificationEvents;
            }
        }
        
        /// <summary>
        /// Drops both cached collections. The next read of NotificationEvents reloads them from
        /// their dictionaries.
        /// </summary>
        public static void ResetCache()
        {
            objNotificationEvents = null;
            objExternalNotificationEvents = null;
        }
        static private void OnEvent(QUARATOR.Core.Event.IEvent e)
        {
            // Any event on dictionary type 945 or 946 makes the whole cache invalid. Events on all
            // other types are ignored.
            if (e.ObjectTypeID == NotificationEventsTypeID
                || e.ObjectTypeID == ExternalNotificationEventsTypeID)
            {
                ResetCache();
            }
        }
    }
}
