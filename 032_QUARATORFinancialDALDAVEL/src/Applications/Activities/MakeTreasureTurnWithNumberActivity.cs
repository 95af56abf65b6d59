/*
 * Opens the statement-with-numbers dialog through MakeTreasureTurnWithNumberView and its view
 * model. The report name and report parameters come in as script parameters. Before start, a
 * report name is required: if it is missing, an error is recorded in the script state and the
 * activity is terminated, and the base OnStarting is still called afterwards.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Money;
using QUARATOR.Money.Core;
using QUARATOR.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.BankOperation;
using QUARATOR.Financial.Interface;
using QUARATOR.CoreActivities;
using QUARATOR.CoreActivities.CellType;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Common;
using QUARATOR.Common.Logging;
using QUARATOR.Agree.Interface;
using QUARATOR.Address;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность для вызова диалога "Формирование выписки с номерами" 
    /// </summary>
    public class MakeTreasureTurnWithNumberActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Имя отчета
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяОтчета")]
        public StringWrapper ReportName { get; set; }

        /// <summary>
        /// Параметры отчета
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыОтчета")]
        public StringWrapper ReportParameters { get; set; }
        
        /// <summary>
        /// Конструктор активности
        /// </summary>
        /// <param name="scriptState"></param>
        public MakeTreasureTurnWithNumberActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        /// <summary>
        /// Получение модели преставления активности
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            // Only creates the view; the report data comes from the view model.
            return new MakeTreasureTurnWithNumberView();
        }

        /// <summary>
        /// Получение модели представления
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            // ReportParameters is not read in this class; the view model gets the activity and can
            // read both public parameters from it.
            return new MakeTreasureTurnWithNumberViewModel(this);
        }

        /// <summary>
        /// Действия перед запуском активности
        /// </summary>
        /// <param name="activityParameters"></param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // A null or empty Value counts as missing. ReportName itself is read without a null
            // check, so the parameter wrapper has to be bound.
            if (string.IsNullOrEmpty(this.ReportName.Value))
            {
                // The error code ERROR_PARAMS and its message go into the script state, so the
                // caller can see why the activity stopped.
                this.ScriptState.AddError("ERROR_PARAMS", "Не задан параметр 'ИмяОтчета'");
                this.Terminate();
            }
            // This line runs on both paths, even right after Terminate, because the error branch
            // has no return.
            base.OnStarting(activityParameters);
        }
    }
}
