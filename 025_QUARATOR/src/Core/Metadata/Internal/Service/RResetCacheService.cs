namespace QUARATOR.Core.Metadata.Internal.Service
{
	using QUARATOR.Common;

	/// <summary>
	/// Сброс кеша метаданных в БД
	/// </summary>
	[RServiceName("TYPE_MANAGER.ResetCache", AutoAddErrorParam = false)]
	internal class RResetCacheService : RExecServiceAdapter
	{
		/// <summary>
		/// Takes no parameters; the call only tells the database to drop its metadata cache.
		/// </summary>
		public RResetCacheService()
		{ }
	}
}
