using System;

namespace QUARATOR.Business.Core.Attributes
{
    /// <summary>
    /// Marks a property whose value is converted when the object is loaded into another system.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ConvertablePropertyAttribute : Attribute
    {
    }
}
