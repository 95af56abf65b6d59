using QUARATOR.Common;

namespace QUARATOR.Core.Event.Internal.Service
{
    /// <summary>
    /// Сервис очистки списка отсылки уведомлений
    /// </summary>
	[RServiceName("EVENT.SendUDPList_Clear", AutoAddErrorParam = false)]
	internal class RClearUDPMessagesService : RExecServiceAdapter
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public RClearUDPMessagesService()
			: base()
		{
		}
	}
}
