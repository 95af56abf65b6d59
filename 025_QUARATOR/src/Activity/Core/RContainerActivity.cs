using System;

namespace QUARATOR.Activity.Core
{

	public abstract class RContainerActivity: RBaseActivity
	{
		#region Конструкторы

		/// <summary> Создает экземпляр класса RContainerActivity </summary>
		public RContainerActivity(string name)
			: base(name)
		{
		}

		/// <summary> Создает экземпляр класса RContainerActivity </summary>
		public RContainerActivity()
			: base()
		{
		}

		#endregion Конструкторы

		/// <exclude />
		protected override void OnStarted()
		{
			base.OnStarted();
			// Every child is started with this activity's own parameters; one child failing to
			// start does not prevent the others from starting.
			foreach (IActivity cont in ChildActivities)
			{
				try
				{
					cont.Start(Parameters);
				}
				catch (Exception)
				{ }
			}
		}
	}
}
