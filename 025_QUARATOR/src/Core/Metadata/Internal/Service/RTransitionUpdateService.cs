namespace QUARATOR.Core.Metadata.Internal.Service
{
	using QUARATOR.Common;

	/// <summary>
	/// Сервис обновления сведений о переходе
	/// </summary>
	[RServiceName("TYPE_MANAGER.Transition_Update", AutoAddErrorParam = false)]
	internal class RTransitionUpdateService : RTransitionInsertService
	{
	}
}
