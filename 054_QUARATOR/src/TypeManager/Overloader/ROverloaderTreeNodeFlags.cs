/*
 * Node flags over UInt32: NoBits is zero, Empty is bit 1, and Disabled is bit 2 with a display
 * text.
 */
using System;
using QUARATOR.Business.Core.DataAccess;
using QUARATOR.ViewModel.Core;
using System.Windows;
using System.Windows.Threading;

namespace QUARATOR.TypeManager.Overloader
{
    [Flags]
    public enum ROverloaderTreeNodeFlags : UInt32
    {
        NoBits = 0,

        Empty	 =	1,

        [DisplayString("Не загружать этот и  дочерние объекты")]
		Disabled = 2,
    }
}
