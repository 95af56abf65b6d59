using QUARATOR.Activity.Core;

namespace QUARATOR.Activity.Event
{
	/// <summary>
	/// Деятельность, слушающая очередь событий сервера
	/// </summary>
	public interface IQueueActivity : IActivity
	{
		/// <summary>
		/// Подписать оператора на события регистрации объекта
		/// </summary>
		void RegisterOperationEventSubscriber();

		/// <summary>
		/// Отписать оператора от событий регистрации объекта
		/// </summary>
		void UnRegisterOperationEventSubscriber();
	}
}
