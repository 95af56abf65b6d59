/*
 * Test result bits 1 to 8 that combine; NoBits means none set.
 */
namespace QUARATOR.TypeManager.Test
{
    using System;

    [Flags]
    public enum TestResultFlags
    {
        NoBits = 0,
        Ok = 1,
        InnerError = 2,
        Preserve = 4,
        HasWarings = 8
    }
}
