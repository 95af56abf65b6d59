namespace QUARATOR.TypeManager
{
	using System;
	using QUARATOR.Common;
	using System.Windows.Forms;

	/// <summary>
	/// Класс не найден
	/// </summary>
	public class RTypeDeclarationNotFoundException : RGeneralException
	{
		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="typeID">Идентификатор класса</param>
		internal RTypeDeclarationNotFoundException(Int64 typeID)
			: base("TP039", typeID.ToString())
		{
		}
	}
}
