/*
 * Interface step that supplies a fixed view and a view model built around this activity. It
 * exposes ServiceName as a step parameter under its alternative name. The activity adds no
 * start-up checks or defaults, so ServiceName may arrive empty.
 */
using QUARATOR.Core;

using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Действие интерфейсного этапа выбора сервиса контакт
    /// </summary>
    public class ContactServiceSelectActivity : RBasePhaseActivity
    {
        public ContactServiceSelectActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Имя услуги оформления, выбранной на шаге
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяУслугиОформления")]
        public StringWrapper ServiceName { get; set; }

        #region Выполнение действия

        protected override IViewModel OnGetViewModel()
        {
            return new ContactServiceSelectViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new ContactServiceSelectView();
        }
        #endregion
    }
}
