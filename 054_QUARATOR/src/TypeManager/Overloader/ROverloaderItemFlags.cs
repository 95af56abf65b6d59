/*
 * Per-item flags over UInt32, one bit each from 1 to 0x20, each with a DisplayString text; members
 * combine with bitwise OR.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.DataAccess;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Core.Model;
using System.Windows;
using QUARATOR.Core.AdvancedCollections;

namespace QUARATOR.TypeManager.Overloader
{
    [Flags]
    public enum ROverloaderItemFlags : UInt32
    {
        [DisplayString("Cохранять в момент создания записи")]
        SaveImmediately = 1,

        [DisplayString("Не загружать этот и дочерние объекты")]
        Disabled = 2,

        /// <summary>
        /// Disabled (2) and ChaildDisabled (4) are separate bits, so both may be set and each must
        /// be tested on its own.
        /// </summary>
        [DisplayString("Не загружать дочерние объекты")]
        ChaildDisabled = 4,

        [DisplayString("Oбъект назначен на выгрузку непосредственно")]
        IsRoot = 8,

        [DisplayString("Oбъект не поддерживает интерфейс IOverloadedObject дерево дальше строиться не будет." +
            " При загрузке наличие этих объектов будет проверено через метаданные и при отсутствии будет выдано" +
            " предупреждение о необходимости загрузки данных объектов.")]
        NotOverloadedObject = 0x10,

        /// <summary>
        /// DisableAutoResolve holds the highest bit, 0x20, so a new member would take 0x40.
        /// </summary>
        [DisplayString("Запрет авто решения")]
        DisableAutoResolve = 0x20
    }
}
