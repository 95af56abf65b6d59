using QUARATOR.Core;
using QUARATOR.Core.Attributes;

using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Values are fixed identifiers (616, 103), not ordinals, so their order is irrelevant and they
    /// must stay unchanged.
    /// </summary>
    public enum AuditablePlacesTypes
    {
        /// <summary>
        /// Аудируемое расположение - Отчёт.
        /// </summary>
        [DisplayString( "Отчёт" )]
        Report = 616,
        /// <summary>
        /// Аудируемое расположение - Типовой этап.
        /// </summary>
        [DisplayString( "Типовой этап" )]
        TypicalPhase = 103,
    }
}
