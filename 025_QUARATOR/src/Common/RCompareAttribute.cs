using System;

namespace QUARATOR.Common
{
    /// <summary>
    /// Marks a property that object comparison takes into account even though it is not saved.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RCompareAttribute : Attribute
    {
    }
}
