using System;

namespace QUARATOR.Expression.CodeLevel.Dynamic
{
    /// <summary>
    /// Marks a property whose value other properties and expressions of the object depend on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class DependencyAttribute : Attribute
    {
    }
}
