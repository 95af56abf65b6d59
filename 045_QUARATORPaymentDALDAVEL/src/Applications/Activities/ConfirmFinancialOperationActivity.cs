using QUARATOR.Core.OperationEngine;

using QUARATOR.Activity.Core;
using QUARATOR.View.Core;

using QUARATOR.ViewModel.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
    {
    /// <summary>
    /// Активность, для фазы подтверждения финансовой операции
    /// </summary>
    internal class ConfirmFinancialOperationActivity : RBasePhaseActivity
        {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Экземпляр интерфейса скрипта состояния операции</param>
        public ConfirmFinancialOperationActivity( IScriptState scriptState )
        : base(scriptState)
            {
            }// ConfirmFinancialOperationActivity( IScriptState scriptState )

        #endregion Конструктор

        #region Методы базового класса

        /// <summary>
        /// Получить View для данной активности. View является окном отображения данных 
        /// и интерфейсом для взаимодействия с пользователем.
        /// Метод вызывается фреймворком при необходимости использования View. 
        /// В любой фазе может использоваться несколько разных активностей и активность выбирает View.
        /// </summary>
        /// <returns>View, используемый для данной активности или null, если View не требуется.</returns>
        protected override IView OnGetView()
            {
            // This phase always shows the same confirmation screen and has no parameters or start
            // checks of its own.
            return new ConfirmFinancialOperationView();
            } // OnGetView()

		/// <summary>
		/// ViewModel, в который усанавливается конкретный View
		/// </summary>
		protected override IViewModel OnGetViewModel()
			{
			// The view model receives this activity, so it reads the phase state from here.
			return new ConfirmFinancialOperationViewModel( this );
            }// protected override IViewModel OnGetViewModel()

        #endregion Методы базового класса
        }//ConfirmFinancialOperationActivity
    }//namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
