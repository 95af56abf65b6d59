using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Financial.Interface;
using QUARATOR.Financial.Data;
using QUARATOR.Indentification;
using QUARATOR.Common;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Работа с заградительными признаками для списания/зачисления
    /// </summary>
    class RAccountAccessTagActivity : RBasePhaseActivity
    {
        #region Инициализация активности

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Интерфейс процессинга</param>
        public RAccountAccessTagActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        /// <summary>
        /// Метод вызывается перед началом активности до OnStart
        /// </summary>
        /// <param name="activityParameters"></param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
           // At least one operation document is required; unlike the restrictions editor, more
           // than one is accepted here.
           if (ScriptState.OperationDocuments.Count == 0)
           {
               ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
               this.Terminate();
           }
            base.OnStarting(activityParameters);
        }

        /// <summary>
        /// Получение модели преставления активности
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            return new RAccountAccessTagView();
        }

        /// <summary>
        /// Получение модели представления
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            return new RAccountAccessTagViewModel(this);
        }

        #endregion
    }
}
