/*
 * Supplies the view and view model for the bankruptcy document phase. The document ID and edit
 * mode are read from script parameters, defaulting to 0 and view mode when absent or null, and
 * passed to BankruptcyEditorViewModel, which BankruptcyViewWindow displays.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Operations;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Documents;
using QUARATOR.Activity.Core;
using QUARATOR.Documents.Services;
using QUARATOR.View.Documents;
using QUARATOR.View.Core;
using QUARATOR.Core;

namespace QUARATOR.Activity.Documents
{
    /// <summary>
    /// Действие редактирования документа Банкротства
    /// </summary>
    public class BankruptcyEditorActivity : RBasePhaseActivity
    {
        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        public BankruptcyEditorActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        #endregion
        #region Параметры
        /// <summary>
        /// Идентификатор документа
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторДокумента")]
        public NumberWrapper ArrestID { get; set; }

        /// <summary>
        /// РежимРедактирования
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРедактирования")]
        public NumberWrapper EditMode { get; set; }
        
        #endregion
        #region Методы
        #region Инициализация
        /// <summary>
        /// Создание View
        /// </summary>
        /// <returns>View</returns>
        protected override IView OnGetView()
        {
            return new BankruptcyViewWindow();
        }

        protected override IViewModel OnGetViewModel()
        {
            // 0 means no document ID was passed; the ArrestID property here carries the parameter
            // named ИдентификаторДокумента.
            decimal arrestId=0;
            ViewModelEditMode workingMode = ViewModelEditMode.View;

            if (ArrestID!=null && !ArrestID.IsNull)
                arrestId = (decimal) ArrestID.Value;
            if (EditMode !=null && !EditMode.IsNull)
            {
                // Convert.ToInt32 rounds a fractional value to the nearest integer with ties to
                // even, so 2.5 becomes 2, before the cast to the enum.
                int mode = System.Convert.ToInt32(EditMode.Value);
                workingMode = (ViewModelEditMode) mode;
            }
            return new BankruptcyEditorViewModel(this, arrestId,workingMode);
        }
        #endregion
        #endregion
    }
}
