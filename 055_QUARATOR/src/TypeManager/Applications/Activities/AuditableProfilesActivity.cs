using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.TypeManager.Applications.ViewModels;
using QUARATOR.View.Core;
using QUARATOR.TypeManager.Applications.Views;

namespace QUARATOR.TypeManager.Applications.Activities
{
    /// <summary>
    /// Класс предназначен для организации работы с формой списка, отображающего аудиторуемые профили
    /// </summary>
    public class AuditableProfilesActivity : RBasePhaseActivity
    {
        /// <summary> Конструктор </summary>
        /// <param name="scriptState">Состояние сценария</param>
        public AuditableProfilesActivity( IScriptState scriptState )
            : base( scriptState )
        {
        }

        /// <summary>
        /// Возвращает действие, задаваемое классом
        /// </summary>
        /// <returns>Действие</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // The profiles view model takes this activity as owner, giving it access to the
            // scenario state passed to the constructor.
            return new AuditableProfilesViewModel( this );
        }

        /// <summary>
        /// Возвращает представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            // A new profiles view on every call; the pairing with the view model above must be
            // kept if either is replaced.
            return new AuditableProfilesView();
        }
    }
}
