/*
 * A phase activity for the dealers screen of an agreement. OnStarted checks that there is exactly
 * one operation document, takes its PrimaryObjectID as the agreement id, and passes that id and an
 * edit mode to DealersViewModel. The edit mode comes from the Mode parameter, mapped through
 * WorkMode.
 */
namespace QUARATOR.Agree.DALDAVEL.Application.Activities.Capital
{
    using System.Linq;
    using QUARATOR.Activity.Core;
    using QUARATOR.Agree.DALDAVEL.Application.ViewModels.Capital;
    using QUARATOR.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Управляющий. Активность "Дилеры"
    /// </summary>
    public class DealersActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public DealersActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region Properties

        /// <summary>
        /// Raw mode from the script; WorkMode turns it into an enum value.
        /// </summary>
        [ActivityParameter(AlternativeName = "Режим")]
        public NumberWrapper Mode { get; set; }

        /// <summary>
        /// Filled in OnStarted from the operation document, then copied into the view model.
        /// </summary>
        public decimal AgreeId { get; set; }

        /// <summary>
        /// Falls back to View whenever Mode is null, empty, not a number or not a defined enum
        /// value. For example, Mode 2 gives Edit, Mode 1 gives View, and Mode 3 also gives View.
        /// </summary>
        public WorkModes WorkMode
        {
            get
            {
                var mode = WorkModes.View;
                if (Mode != null && !Mode.IsNull && Mode.IsNumber)
                {
                    // Cast to int? so a missing value can be told apart before the IsDefined
                    // check.
                    var val = (int?)Mode.Value;
                    if (val.HasValue && System.Enum.IsDefined(typeof(DealersActivity.WorkModes), val.Value))
                    {
                        mode = (WorkModes)val.Value;
                    }
                }

                return mode;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Вернуть представление для активности
        /// </summary>
        /// <returns>Экземпляр представления <see cref="IView"/></returns>
        protected override IView OnGetView()
        {
            // Представление
            return new DealersEditView();
        }

        /// <summary>
        /// Вернуть представление модели
        /// </summary>
        /// <returns>Экземпляр модели представления <see cref="IViewModel"/></returns>
        protected override IViewModel OnGetViewModel()
        {
            // Модель представления
            return new DealersViewModel(this);
        }

        /// <summary>
        /// Runs the document check first, so the First() call below has an error recorded when the
        /// document count is wrong.
        /// </summary>
        protected override void OnStarted()
        {
            this.CheckSingleOperationDocuments();

            // Reads the first operation document, which is the only one when the check passes.
            AgreeId = this.ScriptState.OperationDocuments.First().PrimaryObjectID;

            (base.ViewModel as DealersViewModel).EditMode = this.WorkMode == WorkModes.Edit ? QUARATOR.ViewModel.Core.ViewModelEditMode.Modify : QUARATOR.ViewModel.Core.ViewModelEditMode.View;                
            (base.ViewModel as DealersViewModel).AgreeId = AgreeId;

            // The base call comes last, after the view model has its mode and agreement id.
            base.OnStarted();
        }

        /// <summary>
        /// Проверка коллекции операционных документов на пустоту и наличие нескольких документов.
        /// </summary>
        private void CheckSingleOperationDocuments()
        {
            // No documents is reported as VBS04 and more than one as OPERDOC004; both cases call
            // Terminate.
            if (base.ScriptState.OperationDocuments.Count == 0)
            {
                base.ScriptState.AddError("VBS04", base.ScriptState.OPID.ToString());
                base.Terminate();
                return;
            }
            else if (base.ScriptState.OperationDocuments.Count > 1)
            {
                base.ScriptState.AddError("OPERDOC004", base.ScriptState.OPID.ToString());
                base.Terminate();
            }
        }

        #endregion

        #region Enums

        /// <summary>
        /// Режим работы активности
        /// </summary>
        public enum WorkModes
        {
            /// <summary>
            /// Просмотр
            /// </summary>
            View = 1,

            /// <summary>
            /// Редактирование
            /// </summary>
            Edit = 2
        }

        #endregion
    }
}
