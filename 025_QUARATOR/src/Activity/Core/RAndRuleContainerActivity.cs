namespace QUARATOR.Activity.Core
{
	/// <summary> Контейнер, деятельность заканчивающие которых не приведет к завершению родительской, пока не завершится деятельность Ч </summary>
	public class RAndRuleContainerActivity : RContainerActivity
	{
		#region Конструкторы

		/// <summary> Создает экземпляр класса RAndRuleContainerActivity </summary>
		public RAndRuleContainerActivity()
		{
		}

		/// <summary> Создает экземпляр класса RAndRuleContainerActivity </summary>
		public RAndRuleContainerActivity(string name)
			: base(name)
		{
		}

		#endregion Конструкторы

		/// <exclude />
		protected override bool CanTerminateOnTerminateChildActivity(IActivity activity)
		{
			// The container ends only after all its children have terminated.
			return base.CanTerminateOnTerminateChildActivity(activity);
		}
	}
}
