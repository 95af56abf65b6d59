using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.Views;
using System.Windows;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Класс представляет действие, отображающее форму редактирования конфигурационного параметра банка
    /// </summary>
    internal class EditConfigurationParametersBankActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояние сценария</param>
        public EditConfigurationParametersBankActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Возвращает действие, задаваемое классом
        /// </summary>
        /// <returns>Действие</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The list form is the default; it is kept when the identifier is 200 or more, and
            // also when it is missing.
            IViewModel result = new ListConfigurationParametersViewModel(this);
            // Only identifiers below 200 open the edit form, so 150 gets the edit form while 200
            // or 250 gets the list.
            if ((IdConfigurationParameters != null) && (IdConfigurationParameters.Value != null) && (IdConfigurationParameters.Value < 200))
            {
                result = new EditConfigurationParametersViewModel(this);
            }
            // A missing wrapper or empty value shows an error and ends the activity, but the list
            // view model is still returned to the caller.
            if (IdConfigurationParameters == null || IdConfigurationParameters.Value == null)
            {
                MessageBox.Show("Не выбран конфигурационный параметр", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Terminate();
            }
            return result;
        }

        /// <summary>
        /// Возвращает представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            // The view choice must repeat the view model test above exactly, or the list view
            // could be paired with the edit view model.
            IView result = new ListConfigurationParametersView();
            if ((IdConfigurationParameters != null) && (IdConfigurationParameters.Value != null) && (IdConfigurationParameters.Value < 200))
            {
                result = new EditConfigurationParametersView();
            }
            return result;
        }

        #region Properties
        /// <summary>
        /// Идентификатор конфигурационного параметра
        /// </summary>
        public NumberWrapper IdConfigurationParameters { get; set; }

        /// <summary>
        /// Значение для числового ключа конфигурационного параметра
        /// </summary>
        public NumberWrapper NumberKeyConfigurationParameter { get; set; }

        /// <summary>
        /// Значение для строкового ключа конфигурационного параметра
        /// </summary>
        public StringWrapper StringKeyConfigurationParameter { get; set; }

        /// <summary>
        /// Значение для флага создания нового конфигурационного параметра
        /// </summary>
        public BoolWrapper FlagNewConfigurationParameter { get; set; }

        /// <summary>
        /// Значение для флага открытия только для чтения
        /// </summary>
        public BoolWrapper FlagReadOnlyConfigurationParameter { get; set; }
        #endregion

    }
}
