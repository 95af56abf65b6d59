/*
 * Maps scenario parameters onto the accessors that LongProcedureActivityBase uses to run a long
 * procedure and its rollback. Each parameter is a wrapper property tagged with an alternative
 * name. Its matching override unwraps the value, or falls back when the wrapper is absent or holds
 * a null value: to an empty string, null, true, or the base class's close mode. The getters are
 * protected overrides, so the base class decides when they are read, and the activity keeps no
 * other state.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.Core.LongProcedure
{
    public class LongProcedureActivity : LongProcedureActivityBase
    {
        [ActivityParameterAttribute(AlternativeName = "ИмяПроцедуры")]
        internal StringWrapper ProcedureName {get;set;}

        protected override string GetProcedureName()
        {
            // ProcedureName has no default, so an unset parameter leaves it null; the same holds
            // for the other string getters below.
            if ((ProcedureName != null) && (!ProcedureName.IsNull))
            {
                return ProcedureName.Value;
            }
            return string.Empty;
        }

        [ActivityParameterAttribute(AlternativeName = "СтрокаПараметровПроцедуры")]
        internal StringWrapper ProcedureParams {get;set;}

        protected override string GetProcedureParams()
        {
            if ((ProcedureParams != null) && (!ProcedureParams.IsNull))
            {
                return ProcedureParams.Value;
            }
            return string.Empty;
        }

        [ActivityParameterAttribute(AlternativeName = "УникальноеИмяПроцедуры")]
        internal StringWrapper ProcedureUnicName {get;set;}

        protected override string GetProcedureUnicName()
        {
            if ((ProcedureUnicName != null) && (!ProcedureUnicName.IsNull))
            {
                return ProcedureUnicName.Value;
            }
            return string.Empty;
        }

        [ActivityParameterAttribute(AlternativeName = "ИмяПроцедурыОтката")]
        internal StringWrapper RollbackProcedureName {get;set;}

        protected override string GetRollbackProcedureName()
        {
            if ((RollbackProcedureName != null) && (!RollbackProcedureName.IsNull))
            {
                return RollbackProcedureName.Value;
            }
            return string.Empty;
        }

        [ActivityParameterAttribute(AlternativeName = "СтрокаПараметровПроцедурыОтката")]
        internal StringWrapper RollbackProcedureParams {get;set;}

        protected override string GetRollbackProcedureParams()
        {
            if ((RollbackProcedureParams != null) && (!RollbackProcedureParams.IsNull))
            {
                return RollbackProcedureParams.Value;
            }
            return string.Empty;
        }

        [ActivityParameterAttribute(AlternativeName = "ИдентификаторXAML_в_X10")]
        NumberWrapper IdXaml {get;set;}

        /// <summary>
        /// A missing id is returned as null rather than 0, so "not set" stays distinguishable from
        /// a zero id.
        /// </summary>
        protected override decimal? GetIdXaml()
        {
            if ((IdXaml != null) && (!IdXaml.IsNull))
            {
                return IdXaml.Value;
            }
            return null;
        }

        [ActivityParameterAttribute(AlternativeName = "КомментарийКПрогрессБаруДляОтображенияВИнтерфейсе")]
        public StringWrapper IterationDiscription {get;set;}

        protected override string GetIterationDiscription()
        {
            if ((IterationDiscription != null) && (!IterationDiscription.IsNull))
            {
                return IterationDiscription.Value;
            }
            return string.Empty;
        }

        [ActivityParameterAttribute(AlternativeName = "ТипИндикатораВыполненияПроцент")]
        internal BoolWrapper IsProgressTypePercent {get;set;}

        /// <summary>
        /// Unlike the string getters, an unset flag defaults to true, which makes percentage
        /// progress the default for this activity.
        /// </summary>
        protected override bool GetIsProgressTypePercent()
        {
            if ((IsProgressTypePercent != null) && (!IsProgressTypePercent.IsNull))
            {
                // The wrapper's Value is itself nullable; the IsNull check above is what guards
                // this second unwrap.
                return IsProgressTypePercent.Value.Value;
            }
            return true;
        }

        [ActivityParameterAttribute(AlternativeName = "НеЗакрыватьОкноЭтапаПоОкончании")]
        internal NumberWrapper NotCloceAfterEnd { get; set; }

        protected override LongProcedureCloseMode GetCloseModeAfterEnd()
        {
            if ((NotCloceAfterEnd != null) && (!NotCloceAfterEnd.IsNull))
            {
                // The int cast truncates toward zero, so 1.7 gives mode 1. C# enum casts accept
                // any int, so a number with no named member passes through as that raw enum value.
                return (LongProcedureCloseMode)((int)NotCloceAfterEnd.Value.Value);
            }
            
            // An unset parameter leaves the choice of close mode to the base class.
            return base.GetCloseModeAfterEnd();
        }

        /// <summary>
        /// Only the script state arrives here; all other inputs come through the attributed
        /// properties.
        /// </summary>
        public LongProcedureActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
    }
}
