using System;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.DataGrid;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Report grid listing suspicious operations from messages, filtered by working mode.
    /// </summary>
    public class OesSuspectOperationReferenceActivity : DataGridActivity
    {
        #region Конструкторы
        public OesSuspectOperationReferenceActivity(IScriptState scriptState) : base(scriptState)
        {
        }
        #endregion

        #region Вспомогательные методы

        /// <summary>
        /// Вызывается при запуске процесса и активности
        /// <param name="parameters">параметры активности</param>
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            //Указываем имя 'клиентского' отчета для активности
            ReportName = new StringWrapper();
            // The report name is fixed, and the working mode is passed as the report parameter.
            ReportName.Value = "tblOesSuspectOperationList";
            //Передаем параметры в отчет
            ReportParameters = new StringWrapper(String.Format("РежимПросмотра^R={0}", (Int32)WorkingMode));
            //Проставляем параметр 'Открывать форму фильтра'
            FilterBehavior = new NumberWrapper();
            // A value of 1 opens the filter form first.
            this.FilterBehavior.Value = 1;
            base.OnStarting(parameters);
        }
        #endregion

        #region Параметры и свойства

        #region WorkingMode(RO)
        /// <summary>
        /// Режим работы с этапом
        /// </summary> 
        [ActivityParameter(AlternativeName = "РежимРаботы")] 
        protected NumberWrapper WorkingModeProperty { get; set; }

        /// <summary>
        /// Режим работы с этапом
        /// </summary>
        public OesSuspectOperationPhaseWorkingMode WorkingMode
        {
            // An unset mode falls back to viewing the current branch's messages.
            get { return (OesSuspectOperationPhaseWorkingMode?)(int?)WorkingModeProperty.Value ?? OesSuspectOperationPhaseWorkingMode.CurrentFilialMessagesView; }
        }

        #endregion WorkingMode

        #endregion
    }
}
