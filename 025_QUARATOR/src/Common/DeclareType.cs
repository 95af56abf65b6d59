namespace QUARATOR.Common
{
	/// <summary>
	/// Где объявлено сохраняемое свойство относительно описываемого класса
	/// </summary>
	public enum DeclareType
	{
		/// <summary>Свойство уровня класса</summary>
		Class,
		/// <summary>Свойство объявлено в самом классе</summary>
		Current,
		/// <summary>Свойство объявлено в одном из предков</summary>
		Prev
	}
}
