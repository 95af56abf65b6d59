/*
 * Interface step that supplies a fixed view and a view model built around this activity. It
 * exposes a typical message ID and a read-only flag as step parameters. Only the flag gets a
 * default, false when empty; the message ID stays as configured, possibly empty.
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
    internal class InformationMessageTemplateActivity : RBasePhaseActivity
    {   
        /// <summary>
        /// Параметр идентификатора типового сообщения из шаблона
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДТиповогоСообщения")]
        public NumberWrapper TypicalMessageID { get; set; }
        
        /// <summary>
        /// Параметр режима просмотра
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимПросмотра")]
        public BoolWrapper IsReadOnly { get; set; }

        /// <summary>
        /// конструктор действия
        /// </summary>
        /// <param name="scriptState">состояние сценария</param>
        public InformationMessageTemplateActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }



        protected override IView OnGetView()
        {
            return new InformationMessageTemplateView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new InformationMessageTemplateViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // IsReadOnly must already be a non-null wrapper. An empty value becomes false before
            // base.OnStarting, so after start-up the flag holds true or false.
            if (IsReadOnly.IsNull)
            {
                IsReadOnly.Value = false;
            }
            base.OnStarting(activityParameters);
        }



    }
}
