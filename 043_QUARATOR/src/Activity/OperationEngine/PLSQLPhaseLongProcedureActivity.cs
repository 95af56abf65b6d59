/*
 * Runs a PL/SQL phase as a long procedure with progress shown in percent, packing the activity's
 * parameters into one name=value string for both forward and rollback runs. OnStarting records
 * whether the typical phase declares any output parameter, then calls the base start. That flag
 * and the thread count from the phase's entry in the operation go to
 * PLSQLPhaseLongProcedureViewModel. The thread count also picks the view: a multi-thread view with
 * its own protocol text box, or the base view. When a forward run with outputs terminates, the
 * view model's returned string is split back into name=value pairs and assigned to the matching
 * parameters.
 */
using System.Text;

using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Business.OperationEngine;
using QUARATOR.Business.TypeManager;
using QUARATOR.View.Core;
using QUARATOR.View.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.OperationEngine;

using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Activity.OperationEngine
{
    internal class PLSQLPhaseLongProcedureActivity : LongProcedureActivityBase
    {
        public PLSQLPhaseLongProcedureActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        private bool IsTypicalPhaseHasOutputParameters { get; set; }

        /// <summary>
        /// The flag is reset and then recomputed before the base start logic runs. It stays false
        /// when no phase parameter has IsOutput set, and the loop stops at the first output
        /// parameter found.
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // устанавливаем выходные параметры этапа
            IsTypicalPhaseHasOutputParameters = false;
            var phase = this.ScriptState.TypicalPhase;
            foreach (var param in phase.PhaseParameters)
            {	
                if (param.IsOutput)
                {
                    IsTypicalPhaseHasOutputParameters = true;
                    break;
                }
            }

            base.OnStarting(parameters);
        }

        protected override string GetProcedureName()
        {
            return "DUMMY";
        }

        /// <summary>
        /// Used both by GetProcedureParameters when joining and by OnTerminating when splitting, so
        /// input and output strings share one three-character delimiter. A new string is built on
        /// each access.
        /// </summary>
        private static string ParametersSeparator
        {
            get { return new string('\u00A6', 3); }
        }

        protected override bool GetIsProgressTypePercent()
        {
            return true;
        }

        /// <summary>
        /// Joins every parameter as Name=Value, with the separator between entries and none before
        /// the first. A null value leaves nothing after '='. For A (serialising to 5) and B (null),
        /// the result is A=5¦¦¦B=. With Parameters null or empty, the result is an empty string.
        /// </summary>
        private string GetProcedureParameters()
        {
            // параметры делятся между собой при помощи трех раз повторящихся символов '\u00A6'
            var parameters = new StringBuilder(200);
            if (Parameters != null)
            {
                for (int i = 0; i < Parameters.Count; i++)
                {
                    if (i > 0)
                    {
                        parameters.Append(ParametersSeparator);
                    }

                    INamedNullableValue value = Parameters[i];
                    parameters.Append(value.Name);
                    parameters.Append('=');
					if (!value.IsNull)
					{
	                    parameters.Append(value.Value.Serialize());
					}
                }
            }
            return parameters.ToString();
        }

        /// <summary>
        /// Forward and rollback runs receive the same parameter string.
        /// </summary>
        protected override string GetRollbackProcedureParams()
        {
            return GetProcedureParameters();
        }

        protected override string GetProcedureParams()
        {
            return GetProcedureParameters();
        }

        /// <summary>
        /// Количество потоков запуска процедуры
        /// </summary>
        private int ThreadsCount
        {
            get
            {
                int result = 0;
                var phaseInOperation = this.ScriptState.TypicalOperation.TypicalPhasesInOperation.Find(this.ScriptState.PHID);
                if (this.ScriptState.Rollback)
                {
                    if (phaseInOperation.IsRollbackParallelMode)
                    {
                        result = phaseInOperation.RollbackThreadsCount;
                    }
                }
                else
                {
                    if (phaseInOperation.IsParallelMode)
                    {
                        result = phaseInOperation.ThreadsCount;
                    }
                }
                return result;
            }
        }

        protected override IView OnGetView()
        {
            IView view = null;
            bool needToCreateThreadView = false;
            // Only a count above one gets the thread view. A count of 0 or 1 falls through to the
            // base view, as does any count when the user interface is hidden.
            if (ThreadsCount > 1)
            {
                needToCreateThreadView = true;
            }
            if (needToCreateThreadView && !ScriptState.IsHideUserInterface)
            {
                view = new PLSQLPhaseLongProcedureView();
                var thisView = view as FrameworkElement;
                // The protocol text box is looked up in the new view by the element name textBox,
                // so protocol output can be written to it.
                ProtocolTextBox = thisView.FindName("textBox") as TextBox;
            }
            else
            {
                view = base.OnGetView();
            }
            return view;
        }

        protected override LongProcedureViewModel CreateLongProcedureViewModel()
        {
            return new PLSQLPhaseLongProcedureViewModel(this, IsTypicalPhaseHasOutputParameters, ThreadsCount);
        }

        protected override LongProcedureCloseMode GetCloseModeAfterEnd()
        {
            // The closing mode configured on the phase entry is used unless the user interface is
            // hidden; in that case the window always closes.
            var phaseInOperation = this.ScriptState.TypicalOperation.TypicalPhasesInOperation.Find(this.ScriptState.PHID);
            var result = phaseInOperation.LongProcedureClosingMode;
            if (this.ScriptState.IsHideUserInterface)
            {
                result = LongProcedureCloseMode.Close;
            }
            return result;
        }

        protected override void OnTerminating()
        {
            // Output values are copied back only on forward runs, and only for a phase that
            // declares output parameters.
            if (!ScriptState.Rollback && IsTypicalPhaseHasOutputParameters)
            {
                // заполняем выходные параметры типового этапа
                var viewModel = (PLSQLPhaseLongProcedureViewModel)LongProcedureViewModel;
                var outputProcedureParameter = viewModel.OutputProcedureParameter;
                if (!string.IsNullOrWhiteSpace(outputProcedureParameter))
                {
                    var parameters = this.Parameters;
                    // Splits on the same separator used to build the input string. Each piece is
                    // Name=Value, and the first '=' divides name from value. For A=5¦¦¦B= the
                    // pieces are A=5 and B=. B= has pos 1 and length 2, so pos + 1 is not below
                    // the length, its value stays null, and null is assigned.
                    string[] parameterValues = outputProcedureParameter.Split(new string[] { ParametersSeparator }, System.StringSplitOptions.None);
                    for (int i = 0; i < parameterValues.Length; i++)
                    {
                        int pos = parameterValues[i].IndexOf('=');

                        string paramName = parameterValues[i].Substring(0, pos);
                        string paramValue = null;
                        if (pos + 1 < parameterValues[i].Length)
                        {
                            paramValue = parameterValues[i].Substring(pos + 1);
                        }
                        // The name from the returned string looks up the parameter in the
                        // activity's Parameters collection, and its value is replaced in place
                        // through Assign.
                        var param = parameters[paramName];
                        param.Value.Assign(paramValue);
                    }
                }
            }

            // Base termination runs only after the output values have been written back.
            base.OnTerminating();
        }
    }

}
