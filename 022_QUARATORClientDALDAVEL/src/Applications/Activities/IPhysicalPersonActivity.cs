using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BankOperation.DO;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Интерфейс этапа работы с физическим лицом.
    /// </summary>
    public interface IPhysicalPersonActivity : IPhaseActivity
    {
        /// <summary>
        /// Режим работы
        /// </summary>
        QUARATOR.ViewModel.Core.ViewModelEditMode WorkingMode { get; set; }

        /// <summary>
        /// ИД физического лица
        /// </summary>
        decimal? PhysicalPersonId { get; set; }

        /// <summary>
        /// ИД типа физического лица
        /// </summary>
        decimal? PhysicalPersonTypeId { get; set; }
    }
}
