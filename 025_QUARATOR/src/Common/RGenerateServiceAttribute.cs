using System;

namespace QUARATOR.Common
{
    /// <summary>
    /// Marks a service adapter for generation and names the class-level RServiceProperty values
    /// that describe it (object code, object kind, object name).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RGenerateServiceAttribute : Attribute
    {
        public const string PropertyObjectCodeName = "ObjectCode";
        public const string PropertyObjectKindCodeName = "ObjectKindCode";
        public const string PropertyObjectName = "ObjectName";
    }
}
