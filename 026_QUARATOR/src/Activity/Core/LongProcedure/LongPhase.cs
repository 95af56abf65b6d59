/*
 * Defines a phase that runs one long server procedure under a fixed procedure name and unique
 * name, giving the base activity those names, the progress mode and a parameter string. The
 * parameter string is empty until the phase starts; OnStarting builds it from the launch
 * parameters and stores it, so GetProcedureParams returns what was captured at start.
 */
using System.Text;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Activity.Core.LongProcedure
{
    /// <summary>
    /// Этап - длительная процедура с постоянными именем процедуры и уникальным именем.
    /// Строка параметров процедуры строится из параметров запуска этапа: "Имя=Значение",
    /// разделенные тремя символами '\u00A6'; у пустого значения после '=' ничего нет.
    /// </summary>
    public abstract class LongPhase : LongProcedureActivityBase
    {
        private readonly string m_ProcedureName;
        private readonly string m_UniqueName;
        private readonly bool m_IsProgressTypePercent;
        /// <summary>
        /// Empty string rather than null, so GetProcedureParams before the phase starts returns an
        /// empty parameter string.
        /// </summary>
        private string m_ProcedureParams = string.Empty;

        /// <summary>
        /// Defaults to progress in percent.
        /// </summary>
        protected LongPhase(IScriptState scriptState, string procedureName, string uniqueName)
            : this(scriptState, procedureName, uniqueName, true)
        {
        }

        /// <param name="isProgressTypePercent">true - ход выполнения в процентах, false - в количестве обработанных записей.</param>
        protected LongPhase(IScriptState scriptState, string procedureName, string uniqueName, bool isProgressTypePercent)
            : base(scriptState)
        {
            m_ProcedureName = procedureName;
            m_UniqueName = uniqueName;
            m_IsProgressTypePercent = isProgressTypePercent;
        }

        internal static string ParametersSeparator
        {
            // A new string is built on each call; its content never changes.
            get { return new string('\u00A6', 3); }
        }

        protected override string GetProcedureName()
        {
            return m_ProcedureName;
        }

        protected override string GetProcedureUnicName()
        {
            return m_UniqueName;
        }

        protected override string GetProcedureParams()
        {
            return m_ProcedureParams;
        }

        protected override bool GetIsProgressTypePercent()
        {
            return m_IsProgressTypePercent;
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // Built before the base starting logic runs, so the parameter string is already stored
            // when the base class proceeds.
            m_ProcedureParams = BuildParameterString(parameters);
            base.OnStarting(parameters);
        }

        /// <summary>
        /// Null parameters or zero parameters give an empty string. For parameters A with
        /// serialized value x and B being null the result is A=x, then the separator, then B= with
        /// nothing after the equals sign.
        /// </summary>
        protected static string BuildParameterString(IActivityParameters parameters)
        {
            var result = new StringBuilder();
            if (parameters != null)
            {
                for (int i = 0; i < parameters.Count; i++)
                {
                    // The separator goes only between entries, never before the first or after the
                    // last.
                    if (i > 0)
                    {
                        result.Append(ParametersSeparator);
                    }
                    INamedNullableValue value = parameters[i];
                    result.Append(value.Name);
                    result.Append('=');
                    if (!value.IsNull)
                    {
                        result.Append(value.Value.Serialize());
                    }
                }
            }
            return result.ToString();
        }
    }
}
