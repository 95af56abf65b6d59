using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Предоставляет жкх каталоги для ввода и редактирования платежных документов.
    /// </summary>
    public class GKXParamEditActivity: RBasePhaseActivity
    {
        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkingModePhaseProperty { get; set; }
        /// <summary>
        /// Идентификатор первого документа.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДИсходногоДокумента")]
        public NumberWrapper SourceDocumentID { get; set; }
        /// <summary>
        /// Тип первого документа.
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипИсходногоДокумента")]
        public NumberWrapper SourceDocumentType { get; set; }
        /// <summary>
        /// Режим работы вью модели.
        /// </summary>
        public ViewModelEditMode WorkingMode { get; private set; }

        /// <summary>
        /// Создать мастер.
        /// </summary>
        public GKXParamEditActivity(IScriptState scriptState) : base(scriptState)
        {

        }

        /// <summary>
        /// Получить представление активити
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            return new GKXParamEditView();
        }

        /// <summary>
        /// Получить модель представления для активити
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            return new GKXParamEditViewModel(this);
        }

        /// <summary>
        /// Начало выполнения активити
        /// </summary>
        /// <param name="activityParameters">параметры ajax запроса<see cref="IActivityParameters"/></param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // No mode passed in means Add.
            if (WorkingModePhaseProperty.IsNull)
            {
                WorkingMode = ViewModelEditMode.Add;
            }
            else
            {
                // The number is cast to int and then to the enum, so any fractional part is
                // dropped (2.7 becomes 2).
                WorkingMode = (ViewModelEditMode)(int)WorkingModePhaseProperty.Value.Value;
            }
            // WorkingMode is fixed before the base starts, so it is ready for whatever runs
            // afterwards.
            base.OnStarting(activityParameters);
        }

    }
}
