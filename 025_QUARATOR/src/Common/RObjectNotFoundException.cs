namespace QUARATOR.Common
{
	/// <summary>
	/// Исключение "образец не найден"
	/// </summary>
	public class RObjectNotFoundException : RGeneralException
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public RObjectNotFoundException(decimal p_nObjectID)
			:base("SM101", p_nObjectID.ToString())
		{
		}
	}
}
