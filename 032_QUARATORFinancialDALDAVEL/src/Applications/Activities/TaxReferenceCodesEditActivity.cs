/*
 * A phase activity for editing reference codes that opens its view and passes itself to the view
 * model. Through the activity, the view model can read a working mode reduced to either view or
 * edit.
 */
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Фаза редактирования кодов ссылок - для импорта, для операции
    /// </summary>
    public class TaxReferenceCodesEditActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Only forwards the script state to the phase base class.
        /// </summary>
        public TaxReferenceCodesEditActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new QUARATOR.Financial.DALDAVEL.Presentation.TaxReferenceCodesEditView();
        }

        /// <summary>
        /// Only the activity is passed; the mode is read from it through WorkingMode.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new TaxReferenceCodesEditViewModel(this);
        }

        /// <summary>
        /// Параметр активности - режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkingModeParam { get; set; }

        /// <summary>
        /// Режим работы с моделью выделенного типа раздела - обработка параметра активности
        /// </summary>
        public ViewModelEditMode WorkingMode
        {
            get
            {
                // A missing wrapper or missing value defaults to EditMode; otherwise the decimal
                // is truncated to int and cast to the enum.
                var wm = (ViewModelEditMode)(WorkingModeParam == null || WorkingModeParam.Value == null ? (int)ViewModelEditMode.EditMode : (int)WorkingModeParam.Value);
                // Any value other than ViewMode becomes EditMode, so the result is always one of
                // those two; for example, a stored 5 reads as EditMode.
                return (wm != ViewModelEditMode.ViewMode ? ViewModelEditMode.EditMode : wm);
            }
        }
    }
}
