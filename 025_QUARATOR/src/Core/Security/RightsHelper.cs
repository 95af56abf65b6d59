using System;
using System.Collections.Generic;

using QUARATOR.Business.Core;
using QUARATOR.Core.Security.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Security;
using QUARATOR.Core.Event;
using QUARATOR.Collection;
using QUARATOR.Protocol.Core;


namespace QUARATOR.Core.Security
{
	/// <summary>
	/// Класс содержит методы для проверки прав пользователя
	/// </summary>
	public static class RightsHelper
	{
		
		/// <summary>
		/// Created on first use through RightsHelperCache. Keys are "id;typeId" for objects and
		/// "tagType;tag" for tags, and both kinds share one dictionary.
		/// </summary>
		private static Dictionary<string, bool> g_RightsHelperCache = null;
		/// <summary>
		/// Глобальный кэш наличия прав пользователя на объекты
		/// </summary>
		private static IDictionary<string, bool> RightsHelperCache
		{
			get
			{
				if (RightsHelper.g_RightsHelperCache == null)
				{
                    // Double-checked creation, so the reset handler is subscribed at most once. If
                    // no event manager exists at that moment, no handler is ever subscribed and
                    // this cache is never reset.
                    lock (typeof(RightsHelper))
                    {
                        if (RightsHelper.g_RightsHelperCache == null)
                        {
                            RightsHelper.g_RightsHelperCache = new Dictionary<string, bool>();
                            //регистрация обработчика события сброса кэша
                            if (REnvironment.Current.EventManager != null)
                            {
                                RightsHelper.m_EventHandler = new OnEventHandler(RightsHelper.OnEvent);
                                REnvironment.Current.EventManager.OnEvent += RightsHelper.m_EventHandler;
                            }

                        }
                    }
				}
				return RightsHelper.g_RightsHelperCache;
			}
		}
        private static OnEventHandler m_EventHandler;

        /// <summary>
        /// Clears every cached answer, both object and tag entries, on an ObjectRightsReset event.
        /// Before the cache exists there is nothing to clear, so the cache is not created just to
        /// empty it.
        /// </summary>
        private static void OnEvent(IEvent e)
        {
            if (e.EventType == REventType.ObjectRightsReset)
            {
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Debug, "Проверка прав: Сброшен кэш прав на объекты по событию");
                //если глобальный кэш создан то сбрасываем кэш
                if (RightsHelper.g_RightsHelperCache != null)
                    lock (RightsHelper.RightsHelperCache)
                        RightsHelper.RightsHelperCache.Clear();
            }
        }

		/// <summary>
		/// Возвращает наличие прав текущего пользователя на объект
		/// </summary>
		/// <param name="obj">Проверяемый объект</param>
		/// <returns>Наличие прав на объект</returns>
		/// <exception cref="InvalidOperationException">Инстанция объекта не реализует интерфейс IRightSubject</exception>
		public static bool HasRight(IObject obj)
		{
			// Rights are checked by id and type only, but the object must still declare that it
			// takes part in rights checks.
			if (!(obj is IRightSubject)) 
				throw new InvalidOperationException("Объект должен реализовать интерфейс QUARATOR.Core.Security.IRightSubject");
		
			return HasRight(obj.ID, obj.TypeID);
		}


        /// <summary>
        /// Not cached: each call goes to the database.
        /// </summary>
        public static bool HasPermissionForObject(ITypicalOperation typicalOperation, IBDObjectReference obj)
        {
            ObjectPermissionService srv = new ObjectPermissionService((long)obj.ID, obj.TypeID, (long)((IBDObjectReference)typicalOperation).ID);
            srv.Execute();
            return srv.Value;
        }

		/// <summary>
		/// Возвращает наличие прав текущего пользователя на объект заданного типа
		/// </summary>
		/// <param name="id">Идентификатор объекта</param>
		/// <param name="typeId">Тип объекта</param>
		public static bool HasRight(decimal id, long typeId)
		{
			bool val = false;
			// The id is rounded to a whole number for the key, so 5.4 and 5 share one entry; the
			// service below truncates it when casting to long.
			string key = string.Format("{0};{1}", Convert.ToInt64(id), typeId);

			// The database call runs under the lock, so concurrent checks wait for each other.
			// This also ensures that Add never meets a duplicate key.
			lock (RightsHelper.RightsHelperCache)
			{
				if (RightsHelper.RightsHelperCache.TryGetValue(key, out val))
				{
					//если полученные данные присутствуют в кэше то ничего не делаем. Значение переменной val будет возвращено из этого метода
				}
				else
				{
					//выбираем значение из БД и добавляем в кэш
					MayIService service = new MayIService((long)id, typeId);
					service.Execute();
					val = service.Value;
					RightsHelper.RightsHelperCache.Add(key, val);
				}
			}

			return val;
		}


        /// <summary>
        /// Проверка прав текущего пользователя на переданный тег коллекции
        /// </summary>
        /// <param name="tagType">Код типа тега коллекции</param>
        /// <param name="tag">Тег коллекции</param>
        public static bool IsHasRightOnTag(RUserCollectionTypes tagType, int? tag)
        {
            // Only tag types 301 through 400 pass; the message says 399, while 400 is accepted as
            // well.
            if ((int)tagType < 301 || (int)tagType >= 401)
                throw new ArgumentException("Параметр tagType должен быть в диапазоне 301 - 399");

            bool val = false;
            // A missing tag or tag 0 always means access, without a database call or caching.
            if (!tag.HasValue || tag.Value == 0)
                val = true;
            else
            {
                // The key uses the enum name of tagType, not its number, so tag keys cannot
                // coincide with numeric object keys.
                string key = string.Format("{0};{1}", tagType, tag.Value);
                lock (RightsHelper.RightsHelperCache)
                {
                    if (RightsHelper.RightsHelperCache.TryGetValue(key, out val))
                    {
                        //если полученные данные присутствуют в кэше то ничего не делаем. Значение переменной val будет возвращено из этого метода
                    }
                    else
                    {
                        //выбираем значение из БД и добавляем в кэш
                        MayIService service = new MayIService(tag.Value, (int)tagType);
                        service.Execute();
                        val = service.Value;
                        RightsHelper.RightsHelperCache.Add(key, val);
                    }
                }
            }
            return val;
        }

	}



}
