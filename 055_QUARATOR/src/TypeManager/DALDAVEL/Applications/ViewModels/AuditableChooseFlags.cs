using QUARATOR.Core;
using QUARATOR.Core.Attributes;

using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Флаг выбора аудируемых и не аудируемых.
    /// </summary>
    public enum AuditableChooseFlags
    {
        /// <summary>
        /// Все.
        /// </summary>
        [DisplayString( "<Все>" )]
        None        = 0x2,
        /// <summary>
        /// Аудируемые.
        /// </summary>
        [DisplayString( "Аудируемые" )]
        Yes         = 0x1,
        /// <summary>
        /// Не аудируемые.
        /// </summary>
        [DisplayString( "Не аудируемые" )]
        No          = 0x0,
    }
}
