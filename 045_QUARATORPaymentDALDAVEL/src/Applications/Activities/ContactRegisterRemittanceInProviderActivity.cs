/*
 * Interface step that pairs a fixed view with a view model built around this activity and exposes
 * a point-of-service ID as a step parameter. Before the base start-up logic runs, it checks that
 * the operation has exactly one document.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Действие интерфейсного этапа регистрации перевода в провайдере
    /// </summary>
    public class ContactRegisterRemittanceInProviderActivity : RBasePhaseActivity
    {
        public ContactRegisterRemittanceInProviderActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        #region Свойства

        [ActivityParameterAttribute(AlternativeName = "ИдентификаторТочкиОбслуживания")]
        public NumberWrapper PointOfServiceID { get; set; }

        #endregion

        #region Выполнение действия

        protected override IViewModel OnGetViewModel()
        {
            return new ContactRegisterRemittanceInProviderViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new ContactRegisterRemittanceInProviderView();
        }

        /// <summary>
        /// начало выполнения действия
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Zero documents adds VBS04 and several add OPERDOC004, each carrying the operation
            // ID, and then Terminate is called. base.OnStarting runs afterwards in every case.
            if (ScriptState.OperationDocuments.Count == 0)
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                Terminate();
            }
            else if (ScriptState.OperationDocuments.Count > 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }
            base.OnStarting(activityParameters);
        }
        #endregion
    }
}
