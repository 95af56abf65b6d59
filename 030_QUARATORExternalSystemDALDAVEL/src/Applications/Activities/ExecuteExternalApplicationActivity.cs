/*
 * Starts an external program as a non-interface phase step: the ИмяПриложения parameter is the
 * executable and ПараметрыПриложения its command-line arguments. The combined command text is
 * written back into the СтрокаЗапуска parameter. Nothing is launched while the script is rolling
 * back, and in both directions control then passes to the base Process.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Assistants;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.UI;
    using QUARATOR.Core.UI.MessageControl;
    using QUARATOR.Core.UI.MessageControl.Providers;
    using QUARATOR.Unity.Core;
    using System.Diagnostics;

    /// <summary>
    /// Вызов внешнего приложения
    /// </summary>
    internal class ExecuteExternalApplicationActivity : RNonInterfacePhaseActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ExecuteExternalApplicationActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменные состояния выполнения операции.</param>
        public ExecuteExternalApplicationActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region  ---- Ручные параметры ----

        /// <summary>
        /// Имя приложения
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "ИмяПриложения")]
        public StringWrapper AppName { get; set; }

        /// <summary>
        /// Параметры приложения
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "ПараметрыПриложения")]
        public StringWrapper AppParams { get; set; }

        /// <summary>
        /// Строка запуска
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "СтрокаЗапуска")]
        public StringWrapper AppExecString { get; set; }

        #endregion

        /// <summary>
        /// Реализация обработки фазы активности
        /// </summary>
        /// <param name="parameters">Коллекция считанных параметров</param>
        protected override void Process(IActivityParameters parameters)
        {
            // The launch happens only on forward execution; a rollback neither undoes nor
            // relaunches the program, and AppExecString keeps whatever value it already had.
            if (!this.ScriptState.Rollback)
            {
                // Process.Start returns without waiting for the program to exit, so the phase goes
                // on while the program runs, and its exit code and output are never read.
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = this.AppName.Value;
                startInfo.Arguments = this.AppParams.Value;
                process.StartInfo = startInfo;
                process.Start();

                // Name and parameters are joined with one space, e.g. AppName notepad.exe and
                // AppParams a.txt give 'notepad.exe a.txt'; empty parameters leave a trailing
                // space.
                this.AppExecString.Value = this.AppName.Value + " " + this.AppParams.Value;
            }

            base.Process(parameters);
        }
    }
}
