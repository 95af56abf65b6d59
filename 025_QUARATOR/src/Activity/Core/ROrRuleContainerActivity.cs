namespace QUARATOR.Activity.Core
{
	/// <summary> Контейнер, дочерняя деятельность заканчивающееся, которой немедленно заканчивает родительскую деятельность(деятельность Ч), получает результат завершившейся деятельности и передает его родительской </summary>
	public class ROrRuleContainerActivity: RContainerActivity
	{
		#region Конструкторы

		/// <summary> Создает экземпляр класса ROrRuleContainerActivity </summary>
		public ROrRuleContainerActivity() : this(string.Empty)
		{
		}

		/// <summary> Создает экземпляр класса ROrRuleContainerActivity </summary>
		public ROrRuleContainerActivity(string name)
			: base(name)
		{
		}

		#endregion Конструкторы
	}
}
