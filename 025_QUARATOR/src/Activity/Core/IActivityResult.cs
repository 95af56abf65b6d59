using System;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Результат выполнения деятельности
	/// </summary>
	public interface IActivityResult
	{
		ActivityResultStatus Status { get; }

		/// <summary>
		/// Исключение, завершившее деятельность с ошибкой
		/// </summary>
		Exception ActivityException { get; }

		/// <summary>
		/// Объект, возвращаемый деятельностью
		/// </summary>
		object ResultObject { get; }
	}
}
