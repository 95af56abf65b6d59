using System.Collections.Generic;
using System.Linq;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.CommonDefinitions;

namespace QUARATOR.Business.ProviderServices.Notification
{
	#region RTypicalNotificationCollection class
	/// <summary>
	/// Коллецкия типовых уведомлений
	/// </summary>
	[RReadCollection("RNOTIFY.TypicalNotify_GetListCRS", AutoAddErrorParam = false, ColID = "i18obid")]
	public class RTypicalNotificationCollection : RObjectCollection<RTypicalNotification>
	{
		#region РKTypicalNotificationCollection() constructors
		/// <summary>
		/// Инициализация экземпляра класса без данных
		/// </summary>
		public RTypicalNotificationCollection() 
			: base()
		{
		} 
		#endregion

		#region RKTypicalNotificationCollection(IEnumerable<RTypicalNotification> coll) constructors
		/// <summary>
		/// Инициализация экземпляра класса из типизированного множества данных
		/// </summary>
		/// <param name="coll">Coll - типовые уведомления</param>
		public RTypicalNotificationCollection(IEnumerable<RTypicalNotification> coll) 
			: base(coll)
		{
		}
		#endregion

		#region FindTypicalNotification(RTypicalNotification p_objTypicalNotification)
		/// <summary>
		/// Поиск типового уведомления по другому типовому уведомлению
		/// </summary>
		/// <param name="p_objTypicalNotification">Другое типовое уведомление</param>
		public RTypicalNotification FindTypicalNotification(RTypicalNotification p_objTypicalNotification)
		{
			try
			{
				// Any exception thrown during the search, including one caused by a null Form or
				// Channel on the argument or an item, is swallowed and reported as "not found".
				return this.FirstOrDefault(p => p.Form != null && p.Form.NotifyEventID == p_objTypicalNotification.Form.NotifyEventID && p.Channel.ID == p_objTypicalNotification.Channel.ID);
			}
			catch
			{
				return null;	
			}
		}
		#endregion

		#region FindTypicalNotification(decimal p_nFormID, NotificationChannels p_Channel)
		/// <summary>
		/// Поиск типового уведомления по форме и каналу уведомления
		/// </summary>
		/// <param name="p_nFormID">Идентификатор типового уведомления</param>
		/// <param name="p_Channel">Канал уведомления</param>
		public RTypicalNotification FindTypicalNotification(decimal p_nFormID, NotificationChannels p_Channel)
		{
			try
			{
				// The channel enum is compared by its numeric value against the channel ID.
				return this.FirstOrDefault(p => p.Form != null && p.Form.NotifyEventID == p_nFormID && p.Channel.ID == (decimal)p_Channel );
			}
			catch
			{
				return null;
			}
		} 
		#endregion

		#region TypicalNotificationCollection - Единственный экземпляр коллекции типовых сообщений
		private static RTypicalNotificationCollection m_TypicalNotificationCollection;
		public static RTypicalNotificationCollection TypicalNotificationCollection
		{
			get
			{
				// The shared instance is created and loaded lazily on first access, without
				// locking, and is never reloaded afterwards.
				if (m_TypicalNotificationCollection == null)
				{
					m_TypicalNotificationCollection = new RTypicalNotificationCollection();
					m_TypicalNotificationCollection.Load();
				}

				return m_TypicalNotificationCollection;
			}
		} 
		#endregion

		/// <summary>
		/// Получение коллекции задействованных каналов для 
		/// получения уведомлений по форме
		/// </summary>
		/// <param name="form">Форма уведомления</param>
		/// <returns>Коллекция каналов для получения уведомлений по форме</returns>
		public IList<RNotificationChannel> GetUsedChannelsForForm(ITypicalNotificationForm form)
		{
			return (from typicalNotification in this 
				   where typicalNotification.Form == form
				   select typicalNotification.NotificationChannel).ToList();
		}

		/// <summary>
		/// Получение каналов уведомлений, 
		/// не подписанных на получение указанного 
		/// типа уведомлений
		/// </summary>
		/// <param name="form">Тип уведомления</param>
		/// <returns>Коллекция неподписанных каналов</returns>
		public IList<RNotificationChannel> GetUnUsedChannelsForForm(ITypicalNotificationForm form)
		{
			// Except compares channel objects using their own equality, so the result depends on
			// the used-channel lookups returning comparable instances.
			return RNotificationChannelList.NotificationChannelList
				.Except(GetUsedChannelsForForm(form)).ToList();
		}

		#region ImplicitlSubscriptions
		/// <summary>
		/// Неявные подписки
		/// </summary>
		public List<RTypicalNotification> ImplicitlSubscriptions
		{
			get
			{
				// This reads the shared collection, not the current instance, so the result is the
				// same for every collection object. Application states 2 and 3 are the ones that
				// count as subscriptions.
				return
					(from typicalNotification in TypicalNotificationCollection
					 where typicalNotification.NotificationChannel.IsForClientChanel
						&& (typicalNotification.State.ApplicationStateID == 3 || typicalNotification.State.ApplicationStateID == 2)
					 select typicalNotification).ToList();
			}
		}

		/// <summary>
		/// Получение списка типовых сообщений для оповещения о создании документа определённого типа
		/// </summary>
		/// <param name="p_nTypeID">Идентификатор типа документа</param>
		/// <returns>Список типовых сообщений</returns>
		public List<RTypicalNotification> GetForObjectTypeId(decimal p_nTypeID)
		{
			// Only client channels, events of the given object type, and events whose
			// NotifyStateId is 1 are included. A null NotificationChannel would throw on the first
			// condition.
			return
					(from typicalNotification in this
					 where 
						typicalNotification.NotificationChannel.IsForClientChanel && 
						(typicalNotification.Form != null && typicalNotification.Form.NotifyEventObjectTypeID == p_nTypeID) && 
						(typicalNotification.Form != null && typicalNotification.Form.NotifyStateId == 1m)
					 select typicalNotification).ToList();
		}
		#endregion

	}
	#endregion
}
