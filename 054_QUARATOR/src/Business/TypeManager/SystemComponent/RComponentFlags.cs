/*
 * Internal uint bits for a system component. Standard, Mandatory and Temporary are bits 0x1, 0x2
 * and 0x4, so all three together make 0x7.
 */
using System;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    [Flags]
    internal enum RComponentFlags :
        uint
    {
        NoBits = 0x0,
        Standard = 0x1, //Штатный
        Mandatory = 0x2, //Обязателен
		Temporary = 0x4,
    }
}
