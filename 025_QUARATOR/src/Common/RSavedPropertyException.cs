namespace QUARATOR.Common
{
	/// <summary>
	/// Исключительная ситуация контроля правильности переданных параметров.
	/// </summary>
	public class RSavedPropertyException : RGeneralException
	{
		/// <summary>
		/// Конструктор. Добавляет запись в протокол
		/// </summary>
		/// <param name="message">Причина</param>
		public RSavedPropertyException (string message ) : base ( message ) 
		{
		}
	}
}
