/*
 * Deletes one product options set without showing a real view. The set's ID comes from the
 * activity parameter or, failing that, from the single operation document. It is passed to a
 * DeleteOptionSetModel that is built when the view model is requested. Once the activity has
 * started, that model performs the deletion and the activity terminates itself straight away. Any
 * problems are recorded on the script state rather than shown on screen.
 */
using QUARATOR.Activity.Core;
using QUARATOR.BankProduct.ProductOptions;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankProduct.DALDAVEL.ProductOptions
{
    /// <summary>
    /// Активность для удаления набора опций
    /// </summary>
    public class DeleteOptionSetActivity : RBasePhaseActivity
    {
        #region Параметры активности

        #region ИдентификаторОпции

        private NumberWrapper _optionId = new NumberWrapper();

        /// <summary>
        /// Идентификатор набора опций.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторОпции")]
        protected virtual NumberWrapper OptionId
        {
            get { return _optionId; }
            set { _optionId = value; }
        }

        #endregion

        #endregion

        private DeleteOptionSetModel _deleteOptionSetModel;

        /// <summary>
        /// Конструктор активности.
        /// </summary>
        public DeleteOptionSetActivity(IScriptState ssScriptState) : base(ssScriptState)
        {

        }

        /// <summary>
        /// Возврат вида.
        /// </summary>
        /// <returns>Экземпляр вида.</returns>
        protected override IView OnGetView()
        {
            return new RStubView();
        }

        /// <summary>
        /// Возврат представления.
        /// </summary>
        /// <returns>Экземпляр представления.</returns>
        protected override IViewModel OnGetViewModel()
        {
            decimal? id = this.OptionId.Value;
            // The fallback applies only when the parameter has no value and there is exactly one
            // operation document. For example, with no parameter and two documents the id stays
            // null, and the model later records an error instead of deleting anything.
            if (!id.HasValue && this.ScriptState.OperDocCount == 1)
            {
                id = this.ScriptState.OperationDocuments[0].PrimaryObjectID;

            }

            _deleteOptionSetModel = new DeleteOptionSetModel(this, id);

            return _deleteOptionSetModel;
        }

        /// <summary>
        /// Событие вызывается после того, как активность стартовала.
        /// </summary>
        protected override void OnStarted()
        {
            base.OnStarted();
            // Relies on OnGetViewModel having run first, since that is where the model is created
            // and stored.
            _deleteOptionSetModel.init();
            this.Terminate();
        }

    }
}
