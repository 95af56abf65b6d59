using System.Diagnostics;
using System.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.CoreActivities
{
    public class ExternalApplicationRunnerActivity : RNonInterfacePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">состояние скрипта</param>
        public ExternalApplicationRunnerActivity(IScriptState scriptState)
            : base(scriptState)
        {
            Visible = true;//Активность видна
        }

        /// <summary>
        /// Процесс активности
        /// </summary>
        /// <param name="parameters">входящие параметры</param>
        protected override void Process(IActivityParameters parameters)
        {
            // Rollback does nothing: a launched program cannot be undone.
            if (ScriptState.Rollback)
            {//Если мы находимся в режиме отката, то ничего не делаем
                //Для данной активности это допустимо
                return;
            }

            RunApplication();
        }

        /// <summary>
        /// Запускает внешнее приложение и ожидает его завершения
        /// </summary>
        protected void RunApplication()
        {
            using (Process AppProc = new Process())
            {
                // If the program cannot start, Windows shows its own error dialog.
                AppProc.StartInfo.ErrorDialog = true;
                AppProc.StartInfo.FileName = ApplicationName.Value;
                AppProc.StartInfo.Arguments = ApplicationParameters.Value;
                
                AppProc.Start();

                while (!AppProc.HasExited)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Имя запускаемого приложения
        /// </summary>
        public StringWrapper ApplicationName { get; set; }

        /// <summary>
        /// Параметры запускаемого приложения
        /// </summary>
        public StringWrapper ApplicationParameters { get; set; }
    }
}
