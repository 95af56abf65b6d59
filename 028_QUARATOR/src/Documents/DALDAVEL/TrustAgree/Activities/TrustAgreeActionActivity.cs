using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Documents.DALDAVEL.TrustAgree.Presentation;
using QUARATOR.Documents.DALDAVEL.TrustAgree.ViewModels;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.Activities
{
    /// <summary>
    /// Активность отрабатывает действия с договором доверительного управления
    /// </summary>
    public class TrustAgreeActionActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        /// <param name="scriptState">Контекст операции.</param>
        public TrustAgreeActionActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Устанавливает представление для указанного рабочего режима.
        /// </summary>
        /// <returns>Возвращает представление.</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new TrustAgreeActionView();

        }

        /// <summary>
        /// Устанавливает модель представления.
        /// </summary>
        /// <returns>Возвращает модель для формы представления.</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            return new TrustAgreeActionViewModel(this);
        }

        /// <summary>
        /// Контроль правильности заполнения параметров активности при запуске.
        /// </summary>
        /// <param name="activityParameters">Параметры запуска</param>  
        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters activityParameters)
        {
            // The check runs in every mode, since this activity has no working-mode switch. Zero
            // or several documents record OPERDOC004.
            if (ScriptState.OperationDocuments.Count != 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }

            // The single document must have primary object type 1236, otherwise OPERDOC007 is
            // recorded.
            if (ScriptState.OperationDocuments[0].PrimaryObjectTypeID != 1236)
            {
                ScriptState.AddError("OPERDOC007", ScriptState.OPID.ToString());
                Terminate();
            }
            // Terminate throws on the starting thread, so the base start runs only when both
            // checks pass.
            base.OnStarting(activityParameters);
        }
    }
}
