/*
 * Sets up a type-manager phase that shows a ClassViewerWindow bound to a ClassViewerViewModel.
 * OnGetViewModel passes the resolved base type ID to the view model. It then copies each of the
 * six edit flags across only when the script supplied a value. BaseTypeID falls back to 3 when it
 * is unset. BeforeTerminate clears the script state's error collection before the base class
 * finishes terminating.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.View.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.TypeManager;
using QUARATOR.Activity.Core;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Мероприятие по выбору класса и его редактированию 
    /// </summary>
    public class ClassViewerActivity : RBasePhaseActivity
    {
        #region ctors

        public ClassViewerActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        #endregion ctors

        #region protected methods

        protected override IView OnGetView()
        {
            return new ClassViewerWindow();
        }

        protected override IViewModel OnGetViewModel()
        {
            // The view model receives the resolved ID from BaseTypeIDInternal, never the raw
            // wrapper, so an absent parameter still yields a concrete type ID.
            var viewModel = new ClassViewerViewModel(this, this.BaseTypeIDInternal);
            // Each flag is copied only when its wrapper exists and holds a value; an unset flag
            // leaves the view model's own setting untouched.
            if (EditableTypes != null && !EditableTypes.IsNull)
            {
                viewModel.EditableTypes = EditableTypes.Value.Value;
            }
            if (EditableAttributes != null && !EditableAttributes.IsNull)
            {
                viewModel.EditableAttributes = EditableAttributes.Value.Value;
            }
            if (EditableStates != null && !EditableStates.IsNull)
            {
                viewModel.EditableStates = EditableStates.Value.Value;
            }
            if (EditableMethods != null && !EditableMethods.IsNull)
            {
                viewModel.EditableMethods = EditableMethods.Value.Value;
            }
            if (EditableTransitions != null && !EditableTransitions.IsNull)
            {
                viewModel.EditableTransitions = EditableTransitions.Value.Value;
            }
            if (EditableValidationRules != null && !EditableValidationRules.IsNull)
            {
                viewModel.EditableValidationRules = EditableValidationRules.Value.Value;
            }
            return viewModel;
        }

        /// <summary>
        /// Termination clears the errors held in the shared script state, and the null check lets
        /// termination go on when the activity has no script state.
        /// </summary>
        protected override void BeforeTerminate()
        {
            if (ScriptState != null)
            {
                ScriptState.ErrorCollection.Clear();
            }
            // The base termination runs only after the error collection has been cleared.
            base.BeforeTerminate();
        }

        #endregion protected methods

        #region public properties

        /// <summary>
        /// Resolves the base type ID: the parameter's value when it is set and non-null, otherwise
        /// 3. For example, an unset BaseTypeID or one wrapping null gives 3, and one wrapping 12
        /// gives 12.
        /// </summary>
        private decimal BaseTypeIDInternal
        {
            get {
                var result = new decimal(3);
                if (this.BaseTypeID != null && !this.BaseTypeID.IsNull)
                {
                    result = this.BaseTypeID.Value.Value;
                }
                return result;
            }
        }

        private NumberWrapper m_BaseTypeID;

        /// <summary>
        /// The Russian AlternativeName on each parameter gives a second name for that property.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторБазовогоТипа")]
        public NumberWrapper BaseTypeID
        {
            get { return m_BaseTypeID; }
            set { m_BaseTypeID = value; }
        }

        [ActivityParameter(AlternativeName = "РедактированиеТипов")]
        public BoolWrapper EditableTypes { get; set; }

        [ActivityParameter(AlternativeName = "РедактированиеАтрибутов")]
        public BoolWrapper EditableAttributes { get; set; }

        [ActivityParameter(AlternativeName = "РедактированиеСостояний")]
        public BoolWrapper EditableStates { get; set; }

        [ActivityParameter(AlternativeName = "РедактированиеМетодов")]
        public BoolWrapper EditableMethods { get; set; }

        [ActivityParameter(AlternativeName = "РедактированиеПереходов")]
        public BoolWrapper EditableTransitions { get; set; }

        [ActivityParameter(AlternativeName="РедактированиеПравилПроверки")]
        public BoolWrapper EditableValidationRules { get; set; }

        #endregion public properties
    }
}
