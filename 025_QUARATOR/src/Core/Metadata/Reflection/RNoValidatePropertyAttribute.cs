using System;

namespace QUARATOR.Core.Metadata.Reflection
{
	/// <summary>
	/// Marks a view-model property that is left out of validation.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class RNoValidatePropertyAttribute : Attribute
	{
	}
}
