using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.Views;
using System.Windows;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Класс представляет действие, отображающее форму формирования расширенных параметров расширения сценария
    /// </summary>
    internal class StandartConfigParametersActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояние сценария</param>
        public StandartConfigParametersActivity(IScriptState scriptState)
        : base(scriptState)
        {
        }

        /// <summary>
        /// Возвращает действие, задаваемое классом
        /// </summary>
        /// <returns>Действие</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model takes this activity as owner to reach the scenario state.
            return new StandartConfigParametersViewModel(this);
        }

        /// <summary>
        /// Возвращает представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            // A new view on each call, paired with the view model above.
            return new StandartConfigParametersView();
        }
    }


}
