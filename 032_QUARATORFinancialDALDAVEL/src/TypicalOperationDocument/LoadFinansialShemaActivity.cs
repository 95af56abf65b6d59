/*
 * Phase activity that hosts the screen for merging financial accounting schemas from a typical
 * operation document loaded from XML into the current one. It supplies LoadFinansialShemaView as
 * the view. It also supplies one LoadFinansialShemaModel, created on first use of Model and reused
 * afterwards, so every view-model request returns the same instance.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
    /// <summary>
    /// Деятельность для загрузки финансовой схемы бух.учета из Типового операционного документа
    /// </summary>
    public class LoadFinansialShemaActivity : RBasePhaseActivity
    {

        private LoadFinansialShemaModel _model;


        public LoadFinansialShemaActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        /// <summary>
        /// Модель представления
        /// </summary>
        public LoadFinansialShemaModel Model
        {
            get
            {
                if (_model == null)
                {
                    // The model constructor reads this activity's script state and throws unless
                    // it holds exactly one typical operation document, so the first access to
                    // Model can fail.
                    _model = new LoadFinansialShemaModel(this);
                }
                return _model;
            }
        }

        protected override IViewModel OnGetViewModel()
        {
            return Model;
        }

        protected override View.Core.IView OnGetView()
        {
            return new LoadFinansialShemaView();
        }

        protected override void OnFinallyStarted()
        {
            base.OnFinallyStarted();
        }

        protected override void OnStarted()
        {
            base.OnStarted();
        }
    }
}
