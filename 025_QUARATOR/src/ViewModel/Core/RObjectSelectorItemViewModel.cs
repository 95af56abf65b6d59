/*
 * View model for a menu item that hosts an inline object selector, shown through the
 * "ObjectSelectorDataTemplate" template. Choosing an object or changing the parent form's enabled
 * state runs the command assigned for it before the property change is raised, so both commands
 * must be set before those properties are. IsEnabled is computed by a supplied delegate. An
 * external event handler re-raises its change so that bindings ask the delegate again.
 */
using System;
using System.Windows.Input;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.ViewModel.Core
{
    /// <summary>
    /// Базавый класс для управления встроенным селектором
    /// </summary>
    public class RObjectSelectorItemViewModel : RAdvansedMenuItemViewModel
    {
        public RObjectSelectorItemViewModel() {
            ItemTemplateName = "ObjectSelectorDataTemplate";
        }

        private ICommand objectSelectedCommand;

        /// <summary>
        /// Команда, которая запусктся при выборе объекта
        /// </summary>
        public ICommand ObjectSelectedCommand {
            get { return objectSelectedCommand; }
            set { objectSelectedCommand = value; }
        }

        private ICommand parentFormEnabledChangedCommand;

        public ICommand ParentFormEnabledChangedCommand {
            get { return parentFormEnabledChangedCommand; }
            set { parentFormEnabledChangedCommand = value; }
        }

        private IObject selectedObject;

        /// <summary>
        /// Выбранный объект
        /// </summary>
        public IObject SelectedObject
        {
            get { return selectedObject; }
            set
            {
                // The command receives the new object on every set, including a repeat of the same
                // object or null. Setting this before ObjectSelectedCommand is assigned throws
                // NullReferenceException.
                selectedObject = value;

                objectSelectedCommand.Execute(SelectedObject);

                RaisePropertyChanged(() => SelectedObject);
            }
        }

        private ITypicalOperation typicalOperation;

        /// <summary>
        /// Типовая операция, внутри которой требуется выбрать объект
        /// </summary>
        public ITypicalOperation TypicalOperation
        {
            get { return typicalOperation; }
            set
            {
                typicalOperation = value;

                RaisePropertyChanged(() => TypicalOperation);
            }
        }

        private RNamedNullableValueListBase typicalOperationParameters;

        public RNamedNullableValueListBase TypicalOperationParameters
        {
            get { return typicalOperationParameters; }
            set
            {
                typicalOperationParameters = value;

                RaisePropertyChanged(() => TypicalOperationParameters);
            }
        }

        private bool isParentFormEnabled;

        public bool IsParentFormEnabled
        {
            get { return isParentFormEnabled; }
            set
            {
                isParentFormEnabled = value;
                // As with SelectedObject, parentFormEnabledChangedCommand must be assigned first;
                // it receives the new bool.
                parentFormEnabledChangedCommand.Execute(IsParentFormEnabled);

                RaisePropertyChanged(() => IsParentFormEnabled);
            }
        }

        private bool? isShowSelectedObject;

        /// <summary>
        /// Отображение выбранного объекта
        /// </summary>
        public bool? IsShowSelectedObject
        {
            get { return isShowSelectedObject; }
            set
            {
                isShowSelectedObject = value;

                RaisePropertyChanged(() => IsShowSelectedObject);
            }
        }

        private string buttonObjectSelectStylePathAndName;

        /// <summary>
        /// Путь к стилю кнопки выбора объекта
        /// </summary>
        public string ButtonObjectSelectStylePathAndName
        {
            get { return buttonObjectSelectStylePathAndName; }
            set
            {
                buttonObjectSelectStylePathAndName = value;

                RaisePropertyChanged(() => ButtonObjectSelectStylePathAndName);
            }
        }

        #region Enabled
        private bool isEnabled;
        /// <summary>
        /// Hides the base IsEnabled with new, so code holding the base type still sees the base
        /// member. The getter calls IsEnabledDelegate on each read and ignores the stored
        /// isEnabled, so a read before the delegate is set throws.
        /// </summary>
        public new bool IsEnabled
        {
            get {
                return IsEnabledDelegate();
            }
            set {
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }
        #endregion
        #region IsEnabledDelegate
        Func<bool> isEnabledDelegate;

        public Func<bool> IsEnabledDelegate
        {
            get { return isEnabledDelegate; }
            set {
                isEnabledDelegate = value;

                // Evaluates the delegate once at assignment and passes the result through the
                // IsEnabled setter, whose only lasting effect is the change notification.
                IsEnabled = isEnabledDelegate();
            }
        }
        #endregion

        /// <summary>
        /// Matches the event handler signature. Raising the change makes bindings read IsEnabled
        /// again, which calls the delegate for a fresh value.
        /// </summary>
        public void ThirdPartyRightsDocumentViewModel_ThirdPartyOSIsEnabledChanged(object sender, EventArgs e) {
            RaisePropertyChanged(() => IsEnabled);
        }
    }
}
