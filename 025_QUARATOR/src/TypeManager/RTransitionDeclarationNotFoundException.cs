namespace QUARATOR.TypeManager
{
	using System;
	using QUARATOR.Common;
	using System.Windows.Forms;

	/// <summary>
	/// Переход не найден
	/// </summary>
	public class RTransitionDeclarationNotFoundException : RGeneralException
	{
		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="p_nTransitionID">Идентификатор перехода</param>
		public RTransitionDeclarationNotFoundException(Decimal p_nTransitionID)
			: base("SM101", Convert.ToInt64(p_nTransitionID).ToString())
		{ }
	}
}
