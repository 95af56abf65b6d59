namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// Типы директорий для файлов обмена.
	/// </summary>
	public enum RExchangeFileDirectoryTypes
	{
		/// <summary>
		/// Директория, куда загружаются входящие файлы обмена.
		/// </summary>
		In = 0x00,

		/// <summary>
		/// Директория, куда выгружаются исходящие файлы обмена.
		/// </summary>
		Out = 0x01,

		/// <summary>
		/// Директория, откуда производится загрузка транзитных зеркальных файлов обмена (в случае, когда Access-Медиация).
		/// </summary>
		Source = 0x02,

		/// <summary>
		/// Корректируемые файлы.
		/// </summary>
		Correct = 0x03,

		/// <summary>
		/// Корректируемые входящие файлы.
		/// </summary>
		InCorrect = 0x04,
		/// <summary>
		/// Directory types with no subdirectory of their own: the file is looked for in the
		/// contragent's directory itself.
		/// </summary>
		Unknow = 0x05,
		MAIL = 0x06,
		STANDART = 0x07,
		ExchangArchive = 0x08
	}
}
