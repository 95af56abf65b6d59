/*
 * Runs a phase for a precious metal bar that either creates a new bar or works on an existing one,
 * chosen by the "РежимРаботы" parameter. Script parameters are bound by their alternative names to
 * private NumberWrapper properties. Public read-only properties then pick each value by WorkMode:
 * in New mode they come from those parameters, otherwise from the first operation document in the
 * script state. OnStarting checks the inputs the chosen mode needs, recording an error and
 * terminating for each one that is missing. RBarOfPreciousMetalViewModel receives this activity,
 * and NewBarID is the settable result held in its own parameter wrapper.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    internal class RBarOfPreciousMetalActivity : RBasePhaseActivity
    {
        public RBarOfPreciousMetalActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        private NumberWrapper WorkModeID
        {
            // Creates a wrapper holding 0 when the script did not bind this parameter, so WorkMode
            // yields the WorkModeType value 0 rather than failing on a null wrapper.
            get { return objWorkMode ?? (objWorkMode = new NumberWrapper(0)); }
            set { objWorkMode = value; }
        }
        private NumberWrapper objWorkMode;

        /// <summary>
        /// Режим работы
        /// </summary>
        public WorkModeType WorkMode
        {
            // The wrapper is never null here, but Value.Value throws InvalidOperationException if
            // the bound wrapper carries no number.
            get { return (WorkModeType)WorkModeID.Value.Value; }
        }

        /// <summary>
        /// Тип создаваемого объекта
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипСоздаваемогоОбъекта")]
        private NumberWrapper NewBarOfPreciousMetalTypeID
        {
            // There is no lazy default here, so this stays null when the parameter is unbound;
            // OnStarting reports that case in New mode.
            get { return objNewBarOfPreciousMetalTypeID; }
            set { objNewBarOfPreciousMetalTypeID = value; }
        }
        private NumberWrapper objNewBarOfPreciousMetalTypeID;

        /// <summary>
        /// Тип создаваемого объекта
        /// </summary>
        public long BarOfPreciousMetalTypeID
        {
            get 
            {
                if (WorkMode == WorkModeType.New)
                {
                    // The decimal parameter is truncated to long, so 12.0 becomes 12 and 12.7
                    // would become 12.
                    return (long)NewBarOfPreciousMetalTypeID.Value.Value;
                }

                // In any mode other than New, the type is the primary object type of the first
                // operation document; OnStarting requires exactly one document in that mode.
                return ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
            }
        }

        /// <summary>
        /// Материал
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдМатериала")]
        private NumberWrapper ParameterMaterialID
        {
            get { return objParameterMaterialID; }
            set { objParameterMaterialID = value; }
        }
        private NumberWrapper objParameterMaterialID;

        /// <summary>
        /// Материал
        /// </summary>
        public decimal? MaterialID
        {
            get
            {
                // The material is returned only in New mode and only when the parameter is bound
                // and holds a value; in every other case it is null.
                if (WorkMode == WorkModeType.New && ParameterMaterialID != null && ParameterMaterialID.Value != null)
                    return ParameterMaterialID.Value.Value;

                return null;
            }
        }

        /// <summary>
        /// Состояние
        /// </summary>
        [ActivityParameter(AlternativeName = "Состояние")]
        private NumberWrapper ParameterStateID
        {
            get { return objParameterStateID; }
            set { objParameterStateID = value; }
        }
        private NumberWrapper objParameterStateID;

        /// <summary>
        /// Состояние
        /// </summary>
        public decimal StateID 
        {
            get 
            {
                // Unlike MaterialID, a missing state or a mode other than New gives 0 rather than
                // null.
                if (WorkMode == WorkModeType.New && ParameterStateID != null && ParameterStateID.Value != null)
                    return ParameterStateID.Value.Value;

                return 0;
            }
        }

        /// <summary>
        /// Идентификатор слитка
        /// </summary>
        public decimal? BarOfPreciousMetalID
        {
            get
            {
                // A bar that is still being created has no identifier yet, so New mode returns
                // null and other modes read it from the single operation document.
                if (this.WorkMode == WorkModeType.New)
                { return null; }

                return this.ScriptState.OperationDocuments[0].PrimaryObjectID;
            }
        }

        /// <summary>
        /// Идентификатор владельца слитка
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдВладельцаСлитка")]
        private NumberWrapper NewBarOfPreciousMetalOwnerID
        {
            get { return objNewBarOfPreciousMetalOwnerID; }
            set { objNewBarOfPreciousMetalOwnerID = value; }
        }
        private NumberWrapper objNewBarOfPreciousMetalOwnerID;

        /// <summary>
        /// Идентификатор владельца слитка
        /// </summary>
        public decimal? BarOfPreciousMetalOwnerID
        {
            get 
            {
                if (this.WorkMode != WorkModeType.New)
                {
                    return null;
                }

                // Returns the wrapper's nullable value as it is; OnStarting has already required
                // it to be non-null in New mode.
                return NewBarOfPreciousMetalOwnerID.Value;
            }
        }

        /// <summary>
        /// Идентификатор типа владельца слитка
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдТипаВладельцаСлитка")]
        private NumberWrapper NewBarOfPreciousMetalOwnerTypeID
        {
            get { return objNewBarOfPreciousMetalOwnerTypeID; }
            set { objNewBarOfPreciousMetalOwnerTypeID = value; }
        }
        private NumberWrapper objNewBarOfPreciousMetalOwnerTypeID;

        /// <summary>
        /// Идентификатор типа владельца слитка
        /// </summary>
        public long? BarOfPreciousMetalOwnerTypeID 
        {
            get
            {
                if (this.WorkMode != WorkModeType.New)
                {
                    return null;
                }

                // Only reached in New mode, where OnStarting requires this wrapper to hold a
                // value; the value is truncated to long.
                return (long)NewBarOfPreciousMetalOwnerTypeID.Value.Value;
            }
        }

        /// <summary>
        /// Идентификатор созданного слитка
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдНовогоСлитка")]
        private NumberWrapper NewBarIDParameter
        {
            // Created empty on first access, so the NewBarID setter always has a wrapper to write
            // into even when "ИдНовогоСлитка" was not bound.
            get { return objNewBarID ?? (objNewBarID = new NumberWrapper()); }
            set { objNewBarID = value; }
        }
        private NumberWrapper objNewBarID;

        /// <summary>
        /// Идентификатор созданного слитка
        /// </summary>
        public decimal? NewBarID
        {
            get { return NewBarIDParameter.Value; }
            set { NewBarIDParameter.Value = value; }
        }

        protected override IView OnGetView()
        {
            return new RBarOfPreciousMetalView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RBarOfPreciousMetalViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // The base start runs before the checks, so the parameters it binds are in place when
            // they are read here.
            base.OnStarting(activityParameters);

            // When working on an existing bar, exactly one operation document is required: none
            // gives VBS04 and more than one gives OPERDOC004, each reported with the operation ID.
            if (this.WorkMode != WorkModeType.New)
            {
                if (this.ScriptState.OperationDocuments.Count == 0)
                {
                    this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                    this.Terminate();
                }
                else if (this.ScriptState.OperationDocuments.Count > 1)
                {
                    this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                    this.Terminate();
                }
            }
            else 
            {
                // In New mode each required parameter is checked separately against both an
                // unbound wrapper and an empty value, and each has its own error text.
                if (    NewBarOfPreciousMetalTypeID == null
                     || NewBarOfPreciousMetalTypeID.Value == null)
                {
                    this.ScriptState.AddError("ERROR_PARAMS", "Не задан параметр 'ТипСоздаваемогоОбъекта'");
                    this.Terminate();
                }

                if (    NewBarOfPreciousMetalOwnerID == null
                     || NewBarOfPreciousMetalOwnerID.Value == null)
                {
                    this.ScriptState.AddError("ERROR_PARAMS", "Не задан параметр 'ИдВладельцаСлитка'");
                    this.Terminate();
                }

                if (    NewBarOfPreciousMetalOwnerTypeID == null
                     || NewBarOfPreciousMetalOwnerTypeID.Value == null)
                {
                    this.ScriptState.AddError("ERROR_PARAMS", "Не задан параметр 'ИдТипаВладельцаСлитка'");
                    this.Terminate();
                }
            }
        }
    }
}
