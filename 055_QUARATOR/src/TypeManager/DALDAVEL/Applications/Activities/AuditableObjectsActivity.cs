using System.CodeDom.Compiler;

using QUARATOR.Core;
using QUARATOR.Utility;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.TypeManager.DALDAVEL.Applications.Views;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.TypeManager.Presentation;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Класс представляет действие, отображающее список аудиторуемых объектов
    /// </summary>
    public class AuditableObjectsActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояние сценария</param>
        public AuditableObjectsActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Возвращает действие, задаваемое классом
        /// </summary>
        /// <returns>Действие</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // The view model gets this activity as its owner, so it can read the scenario state
            // and any parameters the base activity carries.
            return new AuditableObjectsViewModel(this);
        }

        /// <summary>
        /// Возвращает представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            // A new view is built on each call; this activity keeps no reference to it, and it is
            // paired with the view model returned above.
            return new AuditableObjectsView();
        }

    }
}
