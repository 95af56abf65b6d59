using System;

namespace QUARATOR.Common
{
    /// <summary>
    /// Marks a property whose value is kept when the object is reloaded or merged with only new
    /// values (see CompareObjectExt).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class PreserveValueOnReloadAttribute : Attribute
    {
    }
}
