using System;

namespace QUARATOR.DataExport.DALDAVEL
{
    /// <summary>
    /// Marks an enumeration whose members serve as a reference book of values (code and text).
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
    public class EnumReferenceAttribute : Attribute
    {
    }
}
