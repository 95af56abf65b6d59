using System;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Describes an activity class for the operation designer: its registered name, the name shown
	/// to the user, where in a phase it runs and whether it is shown.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class ActivityAttribute : Attribute
	{
		public string Name { get; set; }

		public string AlternativeName { get; set; }

		public string Description { get; set; }

		public ActivityTypeEnum ActivityType { get; set; }

		/// <summary>
		/// True when the activity runs before the phase's own processing.
		/// </summary>
		public bool Preprocessing { get; set; }

		/// <summary>
		/// True when the activity opens the standard interface of its phase.
		/// </summary>
		public bool StandartInterface { get; set; }

		public bool Visible { get; set; } = true;
	}
}
