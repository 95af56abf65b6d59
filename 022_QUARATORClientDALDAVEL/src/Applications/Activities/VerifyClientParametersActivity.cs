/*
 * A stage that runs client parameter verification using a named report and two history slice IDs
 * bound from stage parameters. OnStarting records an error and terminates for a missing report
 * name or current slice, while a missing previous slice is allowed and left as null.
 * VerifyClientParametersView and VerifyClientParametersViewModel present the stage.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;

using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BankOperation.DO;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Действие верификации параметров клиента
    /// </summary>
    public class VerifyClientParametersActivity : RBasePhaseActivity
    {
        public VerifyClientParametersActivity(IScriptState scriptState) : base(scriptState) { }

        #region Свойства этапа

        /// <summary>
        /// Имя отчета для проведения верификации.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяОтчета")]
        public StringWrapper ReportName { get; set; }

        /// <summary>
        /// ИД текущего среза истории
        /// </summary>
        [ActivityParameter(AlternativeName = "ТекущийСрезИстории")]
        public NumberWrapper CurrentCutOfHistoryID { get; set; }


        /// <summary>
        /// ИД предыдущего среза истории
        /// </summary>
        [ActivityParameter(AlternativeName = "ПредыдущийСрезИстории")]
        public NumberWrapper PreviousCutOfHistoryID { get; set; }

        #endregion

        #region Переопределенные методы
        protected override IView OnGetView()
        {
            return new Presentation.VerifyClientParametersView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // The view model receives this activity and can reach the report name and slice IDs
            // through it.
            return new ViewModels.VerifyClientParametersViewModel(this);
        } 
        #endregion

        /// <summary>
        /// Проверка входящих параметров
        /// </summary>
        /// <param name="activityParameters"></param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // There is no return after Terminate, so both checks run, and a stage missing both
            // values records two errors.
            if (ReportName.IsNull)
            {
                ScriptState.AddError("TEXT", "Не задано имя отчета для проведения верификации");
                Terminate();
            }
            if (CurrentCutOfHistoryID.IsNull)
            {
                ScriptState.AddError("TEXT", "Не задан ИД текущего среза истории");
                Terminate();
            }
            // The previous slice is optional: an unset value is stored as null and does not stop
            // the stage.
            if (PreviousCutOfHistoryID.IsNull)
            {
                PreviousCutOfHistoryID.Value = null;
            }
            // Called even when one of the checks above has terminated the stage.
            base.OnStarting(activityParameters);
        }
        
    }
}
