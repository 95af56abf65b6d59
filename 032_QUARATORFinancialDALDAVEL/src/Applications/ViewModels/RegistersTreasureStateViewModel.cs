/*
 * Edits the register treasure-state rows of one member and status code. It loads the existing rows
 * once, lists the typical treasures and states that have no active row yet, and lets the user add
 * one state, add every remaining state, or remove a row. All changes go into the cached
 * objRegistersTreasureStates collection. RegistersTreasureStates, TypicalTreasureCollection and
 * StatesCollection are filtered copies rebuilt on every read, so each change raises
 * PropertyChanged for them to refresh the bindings. MemberId and MemberStatusCode must be set
 * before any of these views is first read, because both caches are filled from them only once. On
 * OK in edit mode the user is asked before changed rows are saved through the provider, ahead of
 * the base save.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Collection;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    class RegistersTreasureStateViewModel : RBaseEditablePhaseViewModel
    {
        private bool bIsNew;
        private bool bIsEditMode;
        /// <summary>
        /// Together with nMemberStatusCode this is the key for both lazy loads; whatever value it
        /// holds at the first read of a view is the value used for loading.
        /// </summary>
        private decimal nMemberId = 0;
        private decimal nMemberStatusCode = 0;
        private RTypicalTreasure currentTypicalTreasure = null;
        /// <summary>
        /// The unfiltered list of typical treasures, filled on the first read of
        /// TypicalTreasureCollection and not reloaded afterwards.
        /// </summary>
        private RTypicalTreasureCollection pTypicalTreasureCollection;
        private RTypicalTreasureState currentState = null;
        private RRegistersTreasureState objCurrentTypicalTreasureState = null;
        /// <summary>
        /// The backing collection, which also keeps rows flagged Deleted; additions and removals go
        /// here and never into the filtered copies that the property returns.
        /// </summary>
        private RRegistersTreasureStates objRegistersTreasureStates;

        public RegistersTreasureStateViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            // A save question is still asked by OnOkCommand below, but only in edit mode and only
            // when rows have changed.
            ConfirmQuestionOnOk = false;
        }

        /// <summary>
        /// Получет/устанавливает значение, указывающее создается ли данный объект
        /// </summary>
        public bool IsNew
        {
            get { return bIsNew; }
            set
            {
                bIsNew = value;
                RaisePropertyChanged("IsNew");
            }
        }

        public bool IsEditMode
        {
            get { return bIsEditMode; }
            set
            {
                bIsEditMode = value;
                RaisePropertyChanged("IsEditMode");
            }
        }

        /// <summary>
        /// Получет значение режима: Просмотр или редактирование
        /// (сопряжено с IsEditMode)
        /// </summary>
        public bool IsReadOnly
        {
            get { return !IsEditMode; }
        }

        /// <summary>
        /// Получет значение доступности: Доступен или Не доступен
        /// (сопряжено с IsReadOnly)
        /// </summary>
        public bool IsEnabled
        {
            // Through the double negation this equals IsEditMode.
            get { return !IsReadOnly; }
        }

        /// <summary>
        /// в случае отладки будем отображать состояния в гриде
        /// </summary>
        public bool IsDebugMode
        {
            get
            {
                return REnvironment.Current.IsDebug;
            }
        }

        /// <summary>
        /// Получет вариант текста для кнопки Отменить - Закрыть
        /// в соответствии с IsEditMode
        /// </summary>
        public string CancelButtonText
        {
            get
            {
                // When viewing, the button closes the form ("Закрыть"); when editing, it cancels
                // ("Отменить").
                if (this.IsReadOnly)
                {
                    return "Закрыть";
                }
                else
                {                    
                    return "Отменить";
                }
            }
        }

        public decimal MemberId
        {
            get
            {
                return nMemberId;
            }
            set
            {
                nMemberId = value;
                RaisePropertyChanged("MemberId");
            }
        }

        public decimal MemberStatusCode
        {
            get
            {
                return nMemberStatusCode;
            }
            set
            {
                nMemberStatusCode = value;
                RaisePropertyChanged("MemberStatusCode");
            }
        }

        public RTypicalTreasure CurrentTypicalTreasure
        {
            get { return currentTypicalTreasure; }
            set
            {
                currentTypicalTreasure = value;
                RaisePropertyChanged(() => CurrentTypicalTreasure);
                // StatesCollection is derived from the selected treasure, so selecting a different
                // treasure must also refresh the states list.
                RaisePropertyChanged(() => StatesCollection);
            }
        }

        public RTypicalTreasureCollection TypicalTreasureCollection
        {
            get
            {
                if (pTypicalTreasureCollection == null)
                {
                    // Loaded once with the current MemberId and MemberStatusCode; later changes to
                    // those values do not reload it.
                    pTypicalTreasureCollection = RTypicalTreasure.GetByReg(MemberId, MemberStatusCode);
                }
                // A treasure is kept while at least one of its states has no non-deleted row with
                // the same treasure ID and a TreasureCategoryStateID equal to the state's StateID.
                // Example: a treasure with states A and B where A is registered stays in the list;
                // once B is registered too, it drops out. A new collection is returned on every
                // read.
                return new RTypicalTreasureCollection(pTypicalTreasureCollection.Where(item => item.States.Any(s => !RegistersTreasureStates.Any(r => s.TypicalTreasure.ID == r.TypicalTreasure.ID 
                                                                                           && r.TreasureCategoryStateID == s.TypicalState.StateID
                                                                                           && !r.Deleted))));
            }
        }

        public RTypicalTreasureState CurrentState
        {
            get { return currentState; }
            set
            {
                currentState = value;
                RaisePropertyChanged(() => CurrentState);
            }
        }

        public RTypicalTreasureStates StatesCollection
        {
            get
            {
                if (CurrentTypicalTreasure != null)
                {
                    // The same match as in TypicalTreasureCollection, applied to each state of the
                    // selected treasure, leaves only the states that are still free to add.
                    return new RTypicalTreasureStates(CurrentTypicalTreasure.States
                        .Where(item => !RegistersTreasureStates.Any(r => r.TypicalTreasure.ID == item.TypicalTreasure.ID
                        && r.TreasureCategoryStateID == item.TypicalState.StateID
                        && !r.Deleted)));
                }
                // When no treasure is selected there is no states list, rather than an empty one.
                return null;
            }
        }

        public RRegistersTreasureState CurrentTypicalTreasureState
        {
            get { return objCurrentTypicalTreasureState; }
            set
            {
                objCurrentTypicalTreasureState = value;
                RaisePropertyChanged(() => CurrentTypicalTreasureState);
            }
        }

        public RRegistersTreasureStates RegistersTreasureStates
        {
            get
            {
                if (objRegistersTreasureStates == null)
                {
                    // The criteria object built from the member key drives Load, which fills the
                    // collection on the first read only.
                    RRegistersTreasureState criteria = new RRegistersTreasureState(MemberId, MemberStatusCode);
                    objRegistersTreasureStates = new RRegistersTreasureStates(criteria);
                    objRegistersTreasureStates.Load();
                }

                // Rows flagged Deleted stay in the backing collection but vanish from this view.
                // Because of that, their states count as free again in the other filtered views.
                // The setter below replaces the backing collection without raising a notification.
                return new RRegistersTreasureStates(objRegistersTreasureStates.Where(item => !item.Deleted));
            }
            set
            {
                objRegistersTreasureStates = value;
            }
        }

        /// <summary>
        /// Программная реализация панели инструментов для грида
        /// </summary>
        public ObservableCollection<object> StatesGridToolBarItems
        {
            get
            {
                // The toolbar is rebuilt on each read, and each item takes a newly created command
                // from the command getters.
                return new ObservableCollection<object>{
                    RViewModelSeparator.Empty,
                    new RViewModelMenuItem{Header = "Добавить состояние", Icon = Images.Plus16X16BitmapImage, ToolTip = "Добавить состояние", ItemCommand = this.AddStateCommand},
                    new RViewModelMenuItem{Header = "Добавить все состояния", Icon = Images.PlusAll16X16BitmapImage, ToolTip = "Добавить все состояния", ItemCommand = this.AddAllStatesCommand},
                    new RViewModelMenuItem{Header = "Удалить", Icon = Images.Delete16X16BitmapImage, ToolTip = "Удалить состояние", ItemCommand = this.DeleteStateCommand}
                };
            }
        }

        #region AddState
        /// <summary>
        /// Команда добавления нового состояния
        /// </summary>
        public ICommand AddStateCommand
        {
            get
            {
                // A new command is created on each read; it can run only when
                // AddStateCommandCanExecute allows it.
                return new RDelegateCommand(() => {
                    addNewState();
                },() => {
                    return AddStateCommandCanExecute();
                });
            }
        }

        #endregion
        #region DeleteState
        /// <summary>
        /// Команда удаления состояния
        /// </summary>
        public ICommand DeleteStateCommand
        {
            get
            {
                return new RDelegateCommand((object curItem) => {
                    deleteState(curItem);
                }, (object curItem) => {
                    return DeleteStateCommandCanExecute();
                });
            }
        }

        void deleteState(object curItem)
        {
            // The default button is No, so dismissing the dialog keeps the row.
            MessageBoxResult pRes = MessageBox.Show("Удалить строку?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (pRes == MessageBoxResult.Yes)
            {
                // The row acted on is the selected CurrentTypicalTreasureState. A new, unsaved row
                // is simply dropped, while a loaded row is only flagged Deleted and kept in the
                // backing collection.
                if (CurrentTypicalTreasureState.New)
                {
                    objRegistersTreasureStates.Remove(CurrentTypicalTreasureState);
                }
                else
                {
                    CurrentTypicalTreasureState.Deleted = true;
                }
                // All four views are recomputed from the backing collection, so the removed state
                // becomes selectable again and its treasure can reappear in
                // TypicalTreasureCollection.
                RaisePropertyChanged(() => RegistersTreasureStates);
                RaisePropertyChanged(() => CurrentTypicalTreasure);
                RaisePropertyChanged(() => StatesCollection);
                RaisePropertyChanged(() => TypicalTreasureCollection);
            }
        }

        bool DeleteStateCommandCanExecute()
        {
            // Deleting requires a selected row and edit mode.
            return CurrentTypicalTreasureState != null && !IsReadOnly;
        }
        #endregion

        void addNewState()
        {
            // A row can only be built from a chosen state; the treasure comes from
            // CurrentTypicalTreasure.
            if (CurrentState != null)
            {
                // Nullable enumeration flags on the typical state default to false on the new row.
                RRegistersTreasureState pNewItem = new RRegistersTreasureState()
                {
                    New = true,
                    MemberId = MemberId,
                    MemberStatusCode = MemberStatusCode,
                    TypicalTreasure = CurrentTypicalTreasure,
                    TreasureCategoryStateID = CurrentState.TreasureCategoryStateID,
                    TypicalState = CurrentState.TypicalState,
                    IsNominalEnumeration = CurrentState.IsNominalEnumeration ?? false,
                    IsNumberedEnumeration = CurrentState.IsNumberedEnumeration ?? false
                };
                // The row is added to the backing collection, because the filtered copy from
                // RegistersTreasureStates is thrown away after each read.
                objRegistersTreasureStates.Add(pNewItem);
                RaisePropertyChanged(() => RegistersTreasureStates);
                RaisePropertyChanged(() => TypicalTreasureCollection);
                RaisePropertyChanged(() => StatesCollection);
                RaisePropertyChanged(() => CurrentTypicalTreasure);

                // The freshly filtered view is read again, and its last New row is selected as the
                // one just appended.
                CurrentTypicalTreasureState = RegistersTreasureStates.Where(p => p.New).Last();
            }
            else
            {
                // The two messages tell apart two cases: states remain but none was picked, or no
                // treasure has a free state left.
                if (TypicalTreasureCollection != null && TypicalTreasureCollection.Count > 0)
                {
                    MessageBox.Show("Выберите значение из списка 'Состояния'", "Добавление состояния");
                }
                else
                {
                    MessageBox.Show("Нет доступных состояний!", "Добавление состояния");
                }
            }
        }

        bool AddStateCommandCanExecute()
        {
            return !IsReadOnly;
        }

        #region AddAllStates
        /// <summary>
        /// Команда
        /// </summary>
        public ICommand AddAllStatesCommand
        {
            get
            {
                // Like add and delete, this command is unavailable when the form is read-only.
                return new RDelegateCommand(() => {
                    AddAllStates();
                },() => {
                    return !IsReadOnly;
                });
            }
        }

        void AddAllStates()
        {
            // TypicalTreasureCollection holds only treasures with free states, so a count of zero
            // means nothing can be added and the method ends without a message.
            if (TypicalTreasureCollection.Count > 0)
            {
                MessageBoxResult res = MessageBox.Show("Добавить все возможные состояния?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                if (res == MessageBoxResult.Yes)
                {
                    // The property returns a fresh collection, so the loop enumerates a snapshot
                    // that is not affected by the rows added inside it.
                    foreach (RTypicalTreasure itemTypicalTreasure in TypicalTreasureCollection)
                    {
                        // RegistersTreasureStates is read again for each state, so rows added for
                        // earlier treasures are already counted. Example: a treasure with three
                        // states, one of them registered, yields two new rows.
                        var statesCollection = new RTypicalTreasureStates(itemTypicalTreasure.States
                            .Where(s => !RegistersTreasureStates.Any(r => r.TypicalTreasure.ID == s.TypicalTreasure.ID
                            && r.TreasureCategoryStateID == s.TypicalState.StateID
                            && !r.Deleted)));
                        foreach (RTypicalTreasureState itemTypicalState in statesCollection)
                        {
                            RRegistersTreasureState pNewItem = new RRegistersTreasureState()
                            {
                                New = true,
                                MemberId = MemberId,
                                MemberStatusCode = MemberStatusCode,
                                TypicalTreasure = itemTypicalTreasure,
                                TreasureCategoryStateID = itemTypicalState.TreasureCategoryStateID,
                                TypicalState = itemTypicalState.TypicalState,
                                IsNominalEnumeration = itemTypicalState.IsNominalEnumeration ?? false,
                                IsNumberedEnumeration = itemTypicalState.IsNumberedEnumeration ?? false
                            };
                            objRegistersTreasureStates.Add(pNewItem);
                        }
                    }
                    // Notifications are raised once after the loop, not once per added row.
                    RaisePropertyChanged(() => RegistersTreasureStates);
                    RaisePropertyChanged(() => TypicalTreasureCollection);
                    RaisePropertyChanged(() => StatesCollection);
                    RaisePropertyChanged(() => CurrentTypicalTreasure);

                    // As in addNewState, the last New row in the refreshed view is selected.
                    CurrentTypicalTreasureState = RegistersTreasureStates.Where(p => p.New).Last();
                }
            }
        }

        #endregion

        #region OnOkCommand
        protected override void OnOkCommand()
        {
            bool bResult = true;
            // The question is asked only in edit mode and only when the loaded collection reports
            // Changed. Answering No cancels the whole OK, and base.OnOkCommand is then not called.
            if (IsEditMode)
            {
                // The collection is null if no view was ever read, and then there is nothing to
                // save.
                if (objRegistersTreasureStates != null && objRegistersTreasureStates.Changed)
                {
                    MessageBoxResult pRes = MessageBox.Show("Сохранить изменения?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    if (pRes == MessageBoxResult.No)
                    {
                        bResult = false;
                    }
                }
            }
            if (bResult)
            {
                base.OnOkCommand();
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // Rows are written only when they were loaded and changed; the base save step runs in
            // every case afterwards.
            if (objRegistersTreasureStates != null && objRegistersTreasureStates.Changed)
            {
                objRegistersTreasureStates.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }
        #endregion

    }
}
