using System;

namespace QUARATOR.Expression.CodeLevel.Dynamic
{
    /// <summary>
    /// Marks a property whose change alters the metadata (the set of attributes and rules) that
    /// applies to the object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class MetadataChangeDependencyAttribute : Attribute
    {
    }
}
