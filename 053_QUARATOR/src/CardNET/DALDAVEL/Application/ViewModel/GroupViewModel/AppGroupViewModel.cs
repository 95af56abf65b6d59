/*
 * A card group editing form that passes name, design and range values through to an
 * RCardGroupEditViewModel and saves the group when OK is pressed. OnOkCommand runs the save inside
 * one transaction that uses this view model's ScriptState. It calls the base OK handling only
 * after the commit succeeds. Deletion only sets flags on the group and then goes through the same
 * OnOkCommand path. Only the three-argument constructor sets _cardGroup and internalViewModel.
 * After the one-argument constructor both stay null, yet every delegating member and IsVisible
 * dereferences them.
 */
using System;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Card;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Collections.ObjectModel;
using QUARATOR.CardNET.DALDAVEL.Application.ViewModel;
using System.Linq.Expressions;

namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel.GroupViewModel
{
    /// <summary>
    /// Модель представления группы
    /// </summary>
    public class AppGroupViewModel: RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Группа карт
        /// </summary>
        private ICardGroup _cardGroup;

        /// <summary>
        /// Модель представления редактирования групп
        /// </summary>
        private RCardGroupEditViewModel internalViewModel;

        /// <summary>
        /// Конструктор класса AppGroupViewModel
        /// </summary>
        /// <param name="activity">Ввод групп</param>
        public AppGroupViewModel(IActivity activity): base(activity)
        { 
        }

        /// <summary>
        /// Конструктор класса AppGroupViewModel
        /// </summary>
        /// <param name="activity">Ввод групп</param>
        /// <param name="cardGroup">Группа карт</param>
        /// <param name="groupEditViewModel">Модель представления редактирования групп</param>
        public AppGroupViewModel(QUARATOR.Activity.Core.IActivity activity, ICardGroup cardGroup, RCardGroupEditViewModel groupEditViewModel): base(activity)
        {
            // Both fields are stored as given, without null checks.
            _cardGroup = cardGroup;
            internalViewModel = groupEditViewModel;
        }

        #region Входные данные для проекции

        /// <summary>
        /// Наименование группы
        /// </summary>
        public string GroupName
        {
            // This setter raises no change on this object. Notification happens only on the inner
            // view model.
            get { return internalViewModel.GroupName; }
            set { internalViewModel.GroupName = value; }
        }

        /// <summary>
        /// Коллекция дизайнов карточек
        /// </summary>
        public ObservableCollection<ICardDising> CardDisings
        {
            // The inner getter builds a new collection on each read, so every read here returns a
            // fresh copy, or null when the inner list is null.
            get { return internalViewModel.CardDisings; }
        }

        /// <summary>
        /// Текущий дизайн карой
        /// </summary>
        public ICardDising SelectedDising
        {
            get { return internalViewModel.SelectedDising; }
            set 
            { 
                // The inner setter writes the design ID into the group and throws on null. The
                // extra RaisePropertyChanged is needed because bindings on this object do not see
                // the inner view model's notification.
                internalViewModel.SelectedDising = value;
                RaisePropertyChanged(() => SelectedDising);
            }
        }

        /// <summary>
        /// Коллекция диапазонов карт
        /// </summary>
        public ObservableCollection<ICardRange> CardDateRanges
        {
            get { return internalViewModel.CardDateRanges; }
        }

        /// <summary>
        /// Выбранный номинал карты
        /// </summary>
        public ICardRange SelectedCardDataRange
        {
            get { return internalViewModel.SelectedCardDataRange; }
            set 
            { 
                internalViewModel.SelectedCardDataRange = value;
                RaisePropertyChanged(() => SelectedCardDataRange);
            }
        }

        /// <summary>
        /// Видимость кнопки удаления группы
        /// </summary>
        public Visibility IsVisible
        {
            get
            {
                // The delete button is hidden for a group whose New flag is set and visible
                // otherwise.
                if (_cardGroup.New)
                {
                    return Visibility.Hidden;
                }
                else { return Visibility.Visible; }
            }
        }
        #endregion

        /// <summary>
        /// Сохранение сущностей группы и проекций
        /// </summary>
        protected override void OnOkCommand()
        {
            // The provider is disposed by using on every path, including after a rollback.
            using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // Saving, committing and base.OnOkCommand run in order. If anything throws,
                    // the base handler is skipped, and the first matching catch rolls back.
                    saveProvider.BeginTransaction(ScriptState);
                    _cardGroup.Save(saveProvider);
                    saveProvider.Commit();
                    base.OnOkCommand();
                }
                catch (RDBSavedException dbSaved)
                {
                    // The two typed handlers come before the general Exception catch, which would
                    // otherwise take every failure. These two show the error collection, while the
                    // last one shows only the message.
                    saveProvider.Rollback();
                    REnvironment.Current.ValidateResultForm.ShowErrors(dbSaved.ErrorCollection);
                }
                catch (RGeneralException err)
                {
                    saveProvider.Rollback();
                    REnvironment.Current.ValidateResultForm.ShowErrors(err.ErrorCollection);
                }
                catch (Exception e)
                {
                    saveProvider.Rollback();
                    REnvironment.Current.ShowExceptionMessage(e.Message, null);
                }
            }
        }
        /// <summary>
        /// Событие возможноости сохранения
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanOkCommand()
        {
            // OK is enabled only for a non-empty name. A name made only of spaces, such as "   ",
            // still passes.
            return !(string.IsNullOrEmpty(GroupName));
        }


        /// <summary>
        /// Комманда удаления группы
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                // Each read of the property creates a new command object.
                return new RDelegateCommand(() => deleteCommand());
            }
        }

        /// <summary>
        /// Удаление группы
        /// </summary>
        private void deleteCommand()
        {
            // Nothing changes unless the user confirms with OK. Cancel leaves the group untouched.
            MessageBoxResult result = MessageBox.Show("Удалить группу?", "Внимание", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                // Both flags are set before the save, so the group's Save sees a deleted group.
                _cardGroup.IsDelete = true;
                _cardGroup.Deleted = true;
                // This calls OnOkCommand directly rather than through the OK command, so
                // OnCanOkCommand is not consulted and an empty name does not block deletion.
                OnOkCommand();
            }
        }
    }
}
