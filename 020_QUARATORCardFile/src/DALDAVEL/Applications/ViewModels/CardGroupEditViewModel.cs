/*
 * Creates, edits, views or deletes a card group, in the mode taken from the owning activity.
 * OnInitialize either creates a new group or loads the one referenced by the single operation
 * document. After that, the name, range and design properties read and write through CardGroup,
 * and the name and range setters re-run CheckCardGroup to refresh field errors. OnOkCommand asks
 * for confirmation, then saves or deletes inside a save-provider transaction and closes only on
 * success, while OnCloseCommand records a user cancel. The range and design lists are loaded
 * lazily once and cached in fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Business.Card;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления группы типовых значений
    /// </summary>
    public class CardGroupEditViewModel : RBaseEditablePhaseViewModel
    {
        public CardGroupEditViewModel(IActivity activity)
            : base(activity)
        {
            // The activity must be a CardGroupEditActivity. With any other type the cast yields
            // null and the next line throws NullReferenceException.
            CardGroupEditActivity CardGroupEditActivity = activity as CardGroupEditActivity;
            this.EditMode = CardGroupEditActivity.WorkingMode;
        }

        #region Бизнес объекты

        /// <summary>
        /// Группа карт
        /// </summary>
        private RCardGroup cardGroup;
        /// <summary>
        /// Список диапазонов карт
        /// </summary>
        private RCardDataRangeCollection cardRanges;
        /// <summary>
        /// Список дизайнов карт
        /// </summary>
        private RCardDisingCollection cardDesigns;



        #endregion

        #region Properties

        public Boolean IsReadOnly
        {
            get
            {
                // Delete and View show the group without editing; Create and Edit are writable.
                // This value also decides which card ranges CardRanges loads.
                return ((this.EditMode == ViewModelEditMode.Delete) || (this.EditMode == ViewModelEditMode.View));
            }
        }

        /// <summary>
        /// Группа карт
        /// </summary>
        public RCardGroup CardGroup
        {
            get
            {
                return cardGroup;
            }
            set
            {
                this.cardGroup = value;
                this.RaisePropertyChanged(() => CardGroup);
            }
        }

        /// <summary>
        /// Название группы
        /// </summary>
        public String CardGroupName
        {
            get
            {
                // Reads through CardGroup, so OnInitialize must have set the group first; with a
                // null CardGroup this throws.
                return this.CardGroup.Name;
            }
            set
            {
                this.CardGroup.Name = value;
                this.RaisePropertyChanged(() => CardGroupName);
                this.CheckCardGroup();
            }
        }

        /// <summary>
        /// Дополнительные параметры для карт из группы
        /// </summary>
        public RCardGroupAddInfo AddInfo
        {
            get
            {
                return CardGroup.AdditionalInfo;
            }
        }
        /// <summary>
        /// Параметры карт из группы для работ в on-line
        /// </summary>
        public ICardOnlineParameters OnlineParameters
        {
            get
            {
                return CardGroup.OnlineParameters;
            }
        }

        /// <summary>
        /// Список диапазонов карт
        /// </summary>
        public RCardDataRangeCollection CardRanges
        {
            get
            {
                // Loaded on the first read and then cached, so a later EditMode change does not
                // reload it. Read-only modes list all card ranges, and editable modes list only
                // those for the department in ScriptState.OWID.
                if (cardRanges == null)
                {
                    if (this.IsReadOnly)
                    {
                        cardRanges = RCardDataRangeCollectionPull.AllCardRanges;
                    }
                    else
                    {
                        cardRanges = RCardDataRangeCollectionPull.GetCardRangesForDepartmentID(this.ScriptState.OWID);
                    }
                }
                return cardRanges;
            }
        }

        /// <summary>
        /// Ссылка на диапазон карт
        /// </summary>
        public ICardRange CardBinRange
        {
            get
            {
                return this.CardGroup.CardBinRange;
            }
            set
            {
                this.CardGroup.CardBinRange = value;
                this.RaisePropertyChanged(() => CardBinRange);
                CheckCardGroup();
            }
        }

        /// <summary>
        /// Список дизайнов карт
        /// </summary>
        public RCardDisingCollection CardDesigns
        {
            get
            {
                if (cardDesigns == null)
                {
                    cardDesigns = new RCardDisingCollection(RCardDesignCollectionPull.AllCardDesigns);
                    // The empty design is inserted at index 0, so the list offers a no-design
                    // entry first. That is the same value the CardDesign getter substitutes for
                    // null.
                    cardDesigns.Insert(0, RCardDesignCollectionPull.EmptyCardDesign);
                }
                return cardDesigns;
            }
        }
        /// <summary>
        /// Ссылка на дизайн карты
        /// </summary>
        public RCardDising CardDesign
        {
            get
            {
                // A group without a design gets EmptyCardDesign written into it on the first read,
                // so the bound selection matches the first entry of CardDesigns. Reading this
                // property therefore changes the group.
                if (this.CardGroup.CardDesign == null)
                {
                    this.CardGroup.CardDesign = RCardDesignCollectionPull.EmptyCardDesign as RCardDising;
                }
                return this.CardGroup.CardDesign;
            }
            set
            {
                this.CardGroup.CardDesign = value;
                this.RaisePropertyChanged(() => CardDesign);
            }
        }

        #endregion

        #region Общие обработчики

        protected override void OnInitialize()
        {
            base.OnInitialize();
            try
            {
                if (this.EditMode == ViewModelEditMode.Create)
                {
                    //Для добавления создаем группу
                    this.CardGroup = new RCardGroup(true);
                }
                else //для редактирования и удаления читаем
                {
                    // Edit, View and Delete need exactly one operation document. Any other count
                    // fails with OPERDOC004 and the operation ID, which the catch below handles.
                    if (this.ScriptState.OperationDocuments.Count != 1)
                        throw new RGeneralException("OPERDOC004",this.ScriptState.OPID.ToString());
                    decimal primaryOID;
                    if (ScriptState.OperationDocuments.Count==1)
                    {
                        primaryOID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                        // The decimal object ID is narrowed to uint, which drops any fraction and
                        // throws OverflowException for values outside the uint range. That
                        // exception is not an RGeneralException, so this catch does not handle it.
                        // Load is called on the returned object before it is used.
                        this.CardGroup = RBusinessObjectFactory.Current.GetObject((uint)primaryOID,typeof(RCardGroup)) as RCardGroup;
                        this.CardGroup.Load();
                    }
                }
                // Validation runs in every mode as soon as the group exists, so a missing name or
                // range is flagged when the form opens.
                this.CheckCardGroup();
            }
            catch (RGeneralException e)
            {
                // On failure the errors are shown and copied into ScriptState for the caller, and
                // the activity is terminated so the form does not go on without a group.
                this.ShowErrors(e.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
                this.Activity.Terminate();
            }
        }
        /// <summary>
        /// Запись группы типовых значений
        /// </summary>
        /// <returns></returns>
        private Boolean SaveCardGroup()
        {
            // result holds what ShowErrors returned for a failed first attempt and decides whether
            // a second attempt is made. isSaved is the value the method returns.
            Boolean result = false;
            Boolean isSaved = false;
            try
            {
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        // The first attempt treats any exception, warnings included, as failure
                        // and rolls back if a transaction is still open.
                        saveProvider.BeginTransaction(this.ScriptState);
                        this.CardGroup.Save(saveProvider);
                        saveProvider.Commit();
                        isSaved = true;
                    }
                    catch (RGeneralException e)
                    {
                        if (saveProvider.IsTransactionActive)
                        {
                            saveProvider.Rollback();
                        }
                        // Both catches rethrow as RGeneralException, the second one carrying the
                        // exception text, so the outer catch handles every failure of the first
                        // attempt in one place.
                        throw new RGeneralException(e.ErrorCollection);
                    }
                    catch (Exception e)
                    {
                        if (saveProvider.IsTransactionActive)
                        {
                            saveProvider.Rollback();
                        }
                        throw new RGeneralException(e.ToString());
                    }
                }
            }
            catch (RGeneralException e)
            {
                result = this.ShowErrors(e.ErrorCollection);
            }
            // Trace: if the first Save raised only warnings, it is rolled back and the warnings
            // are shown. When ShowErrors returns true, Save runs again, its warning exception is
            // caught below, the transaction is committed and isSaved is true. When ShowErrors
            // returns false, nothing is saved and false is returned.
            if (result)
            {
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        saveProvider.BeginTransaction(this.ScriptState);
                        this.CardGroup.Save(saveProvider);
                        saveProvider.Commit();
                        isSaved = true;
                    }
                    catch (RGeneralException e)
                    {
                        // On the second attempt, an error collection holding only warnings no
                        // longer blocks saving, and the transaction is committed despite the
                        // exception.
                        if (e.ErrorCollection.ContainsOnlyWarnings )
                        {
                            saveProvider.Commit();
                            isSaved = true;
                        }
                        else
                        {
                            if (saveProvider.IsTransactionActive)
                            {
                                saveProvider.Rollback();
                            }
                            // Real errors on the second attempt leave this method as
                            // RGeneralException. OnOkCommand catches it, shows the errors and
                            // keeps the window open.
                            throw new RGeneralException(e.ErrorCollection);
                        }
                    }
                    catch (Exception e)
                    {
                        if (saveProvider.IsTransactionActive)
                        {
                            saveProvider.Rollback();
                        }
                        throw new RGeneralException(e.ToString());
                    }
               }
            }
            return isSaved;
        }
       
        /// <summary>
        /// Deletes inside its own transaction. Every failure is rolled back if the transaction is
        /// still active and rethrown as RGeneralException for OnOkCommand to show.
        /// </summary>
        private void DeleteCardGroup()
        {
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    saveProvider.BeginTransaction(this.ScriptState);
                    this.CardGroup.Delete(saveProvider);
                    saveProvider.Commit();
                }
                catch (RGeneralException e)
                {
                    if (saveProvider.IsTransactionActive)
                    {
                        saveProvider.Rollback();
                    }
                    throw new RGeneralException(e.ErrorCollection);
                }
                catch (Exception e)
                {
                    if (saveProvider.IsTransactionActive)
                    {
                        saveProvider.Rollback();
                    }
                    throw new RGeneralException(e.ToString());
                }
            }

        }

        #endregion

        #region Обработчики команд View

        protected override void OnValidate()
        {
            base.OnValidate();
            // Adds the online parameters' own validation results to the base checks, passing each
            // one through SetErrorOrWarning.
            IErrorCollection errors = this.OnlineParameters.Validate();
            foreach (IError e in errors)
            {
                this.SetErrorOrWarning(e);
            }
        }

        protected override void OnOkCommand()
        {
            Boolean shouldClose = true;
            // Create and Edit ask whether to save, and Delete asks whether to delete; any answer
            // other than Yes leaves the window open. View asks nothing and goes straight on to
            // closing.
            if (EditMode == ViewModelEditMode.Create || EditMode == ViewModelEditMode.Edit)
            {
                if (MessageBox.Show("Сохранить параметры группы типовых значений?", "Внимание",
                 MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    shouldClose = false;
                }
            }
            else if (EditMode == ViewModelEditMode.Delete)
            {
                if (MessageBox.Show("Удалить группу типовых значений?", "Внимание",
                 MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    shouldClose = false;
                }
            }
            if (shouldClose)
            {
                try
                {
                    if ((EditMode == ViewModelEditMode.Create) || (EditMode == ViewModelEditMode.Edit))
                    {
                        // When ShowErrors returned false after a failed first attempt,
                        // SaveCardGroup returns false and the window stays open.
                        shouldClose = this.SaveCardGroup();
                    }
                    else if (EditMode == ViewModelEditMode.Delete)
                    {
                        this.DeleteCardGroup();
                    }
                }
                catch (RGeneralException e)
                {
                    shouldClose = false;
                    this.ShowErrors(e.ErrorCollection);
                }
            }
            // base.OnOkCommand runs only after a confirmed save or delete that did not fail, or at
            // once in View mode.
            if (shouldClose)
            {
                base.OnOkCommand();
            }
        }

        // закрытие окна без сохранения
        protected  override void OnCloseCommand()
        {
            // Errors left from earlier steps are cleared first. In every mode except View,
            // USER_CANCEL is then added so the script state records that the operation was
            // abandoned.
            this.ScriptState.ErrorCollection.Clear();
            if (this.EditMode != ViewModelEditMode.View)
            {
                this.ScriptState.AddError("USER_CANCEL", "");
            }
            base.OnCloseCommand();
        }

        private void CheckCardGroup()
        {
            // All field errors are cleared and rebuilt from the current values, so fixing a field
            // removes its message. The keys match the bound property names CardGroupName and
            // CardBinRange.
            this.ClearErrors();
            if (String.IsNullOrEmpty(this.CardGroupName))
            {
                this.AddError("CardGroupName", "Не задано название группы");
            }
            if (this.CardBinRange == null)
            {
                this.AddError("CardBinRange", "Не задан диапазон номеров карт");
            }
        }
        #endregion
    }
}
