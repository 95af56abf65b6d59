/*
 * Interface step that supplies a fixed view and a view model built around this activity. It
 * exposes a provider system name and a typical message ID as step parameters. Before base
 * start-up, an empty message ID is set to 0, and the system name gets no default.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    internal class InformationMessageCreateActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Параметр сисменного имени провайдера
        /// </summary>
        [ActivityParameter(AlternativeName = "СистемноеИмяПровайдера")]
        public StringWrapper SysName { get; set; }
        
        /// <summary>
        /// Параметр идентификатора типового сообщения из шаблона
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДТиповогоСообщения")]
        public NumberWrapper TypicalMessageID { get; set; }
        
        /// <summary>
        /// конструктор активности
        /// </summary>
        /// <param name="scriptState">состояние сценария</param>
        public InformationMessageCreateActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }




        protected override IView OnGetView()
        {
            return new InformationMessageCreateView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new InformationMessageCreateViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // TypicalMessageID must be a non-null wrapper, and only an empty value is replaced. A
            // supplied ID passes through unchanged, including 0, so a later 0 cannot tell "unset"
            // from "set to 0".
            if (TypicalMessageID.IsNull)
            {
                TypicalMessageID.Value = 0;
            }
            base.OnStarting(activityParameters);
        }



    }
}
