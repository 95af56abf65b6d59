#region Usings

using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Выполняет просмотр документов по платежам внутрибанковского и МБР
    /// </summary>
    /// <remarks>
    /// НаправлятьОплатуВСпр,НаправлятьОплатуВСпрВБ,НаправлятьОплатуВСпрМбр
    /// НаправлятьОплатуВСправкуДП
    /// </remarks>
    internal class RoutingPayDocumentsViewActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Создает Активити
        /// </summary>
        /// <param name="scriptState">контейнер данных сценария<see cref="IScriptState"/></param>
        public RoutingPayDocumentsViewActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        /// Получить модель представления для активити
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            // OperDate has no default and stays null unless it is passed in.
            return new RoutingPayDocumentsViewModel(this);
        }

        /// <summary>
        /// Получить представление активити
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            return new RoutingPayDocumentsView();
        }

        /// <summary>
        /// Операционная дата
        /// </summary>
        public DateWrapper OperDate { get; set; }
    }
}
