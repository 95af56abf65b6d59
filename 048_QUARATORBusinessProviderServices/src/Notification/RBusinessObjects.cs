namespace QUARATOR.Business.ProviderServices.Notification
{
	/// <summary>
	/// Типы бизнес-объектов уведомлений
	/// </summary>
	public enum RBusinessObjects
	{
		/// <summary>
		/// Типовое уведомление. Its database type id is not given by the code; -1 matches no type.
		/// </summary>
		TypicalNotification = -1,
	}
}
