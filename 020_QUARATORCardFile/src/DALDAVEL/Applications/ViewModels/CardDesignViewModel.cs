/*
 * Edit screen for one card design record, working in the insert, edit, browse or delete mode taken
 * from the activity. OnInitialize either builds a new design with no code and the empty treasure
 * placeholder, or loads the design named by the single operation document and matches its treasure
 * against the loaded list. Changes to Name and DesignID rerun CheckDesign, which rebuilds the
 * property errors. On OK the user confirms, then SaveDesign or DeleteDesign runs in a transaction;
 * a failure is shown and keeps the screen open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using System.Windows;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Services;
using QUARATOR.Business.Card;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Представление дизайнов
    /// </summary>
    public class CardDesignViewModel : RBaseEditablePhaseViewModel
    {
        public CardDesignViewModel(IActivity activity) : base(activity) 
        {
            // The cast result is used without a null check, so the activity must be a
            // CardDesignActivity.
            CardDesignActivity cardDesignActivity = activity as CardDesignActivity;

            // EditMode drives IsReadOnly, OnInitialize, OnOkCommand and OnCloseCommand.
            EditMode = cardDesignActivity.WorkingMode;
        }

        private RCardDising design;
        public RCardDising Design
        {
            get { return design; }
            set
            {
                // Setting Design also notifies Name, which reads through to the design object;
                // DesignID is a separate field and is not read from the design.
                design = value;
                RaisePropertyChanged(() => this.Design);
                RaisePropertyChanged(() => this.DesignID);
                RaisePropertyChanged(() => this.Name);
            }
        }

        private decimal? designID;
        public decimal? DesignID
        {
            get { return designID; }
            set
            {
                // DesignID holds the code the user enters, kept apart from Design.ID so that
                // SaveDesign can detect a changed code.
                designID = value;
                RaisePropertyChanged(() => this.DesignID);
                CheckDesign();
            }
        }

        public string Name
        {
            // Reads and writes go straight to Design, so Design must be set before Name is bound
            // or checked.
            get { return Design.Name; }
            set
            {
                Design.Name = value;
                RaisePropertyChanged(() => this.Name);
                CheckDesign();
            }
        }

        List<RTypicalTreasure> treasuries;
        private RTypicalTreasure emptyTypicalTreasure;

        public RTypicalTreasure EmptyTypicalTreasure
        {
            get
            {
                // Built once and reused: a new object with ID 0 named as not set, used both as the
                // first list entry and as the Treasure value for no treasure.
                if (emptyTypicalTreasure == null)
                {
                    emptyTypicalTreasure = new RTypicalTreasure();
                    emptyTypicalTreasure.New = true;
                    emptyTypicalTreasure.ID = 0;
                    ((RObject)emptyTypicalTreasure).Name = "<Не задан>";
                }
                return emptyTypicalTreasure;
            }
        }

        public List<RTypicalTreasure> Treasuries
        {
            get
            {
                // Loaded once; the service result is ordered by name and the placeholder is
                // inserted first, so the list always starts with it.
                if (treasuries == null)
                {
                    RTypicalTreasureCollection tresureCollection = new RTypicalTreasureCollection();
                    tresureCollection.Adapter = new RGetTypicalTreasureListByTreasureCategoryIDService(5);
                    tresureCollection.Load();
                    treasuries = tresureCollection.OrderBy(o => o.Name).ToList();
                    treasuries.Insert(0, EmptyTypicalTreasure);
                }

                return treasuries;
            }
        }

        private RTypicalTreasure treasure;
        public RTypicalTreasure Treasure
        {
            get
            {
                return treasure;
            }
            set
            {
                treasure = value;
                RaisePropertyChanged(() => this.Treasure);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // Browse and Delete are read-only; Insert and Edit allow editing.
                return EditMode == ViewModelEditMode.Browse
                        || EditMode == ViewModelEditMode.Delete;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            try
            {
                // A new design starts with no code, the placeholder treasure and state Actual;
                // CheckDesign then reports the missing name and code.
                if (EditMode == ViewModelEditMode.Insert)
                {
                    Design = new RCardDising(true);
                    DesignID = null;
                    Treasure = EmptyTypicalTreasure;
                    Design.ApplicationState = CardDesingStates.Actual;
                }
                else
                {
                    // Any count other than one aborts with OPERDOC004 and the OPID, so the check
                    // that follows is always true.
                    if (ScriptState.OperationDocuments.Count != 1)
                        throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());

                    if (ScriptState.OperationDocuments.Count == 1)
                    {
                        // The primary object ID of the operation document is taken as the design
                        // ID.
                        decimal designID = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                        Design = RBusinessObjectFactory.Current.GetObject(designID, typeof(RCardDising)) as RCardDising;
                        Design.Load();

                        // The loaded ID is copied into the editable code, so SaveDesign sees no
                        // change until the user edits it.
                        DesignID = Design.ID;

                        // A TreasureId of 0 or below, or one missing from the list, ends with the
                        // placeholder.
                        if (Design.TreasureId > 0)
                        {
                            Treasure = Treasuries.Where(p => p.ID == Design.TreasureId).FirstOrDefault();
                        }

                        if (Treasure == null)
                        {
                            Treasure = EmptyTypicalTreasure;
                        }

                    }

                }

                CheckDesign();
            }
            catch (RGeneralException ex)
            {
                // On failure the errors go both to the screen and to the script state before the
                // activity ends.
                this.ShowErrors(ex.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                this.Activity.Terminate();
            }
        }

        /// <summary>
        /// Проверить состояние дизайна
        /// </summary>
        private void CheckDesign()
        {
            ClearErrors();

            // Errors are keyed by property name so that the view can mark the Name and DesignID
            // fields.
            if (string.IsNullOrEmpty(Name))
            {
                AddError("Name", "Не задано название дизайна");
            }

            if (!DesignID.HasValue)
            {
                AddError("DesignID", "Не задан код дизайна");
            }
        }


        /// <summary>
        /// Запись информации о дизайнах
        /// </summary>
        private void SaveDesign()
        {
            bool needDelete = false;
            try
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        provider.BeginTransaction(ScriptState);

                        // For a new design the entered code becomes its ID. For an existing design
                        // a different code deletes the old record and saves a copy under the new
                        // code in the same transaction. Example: loaded ID 10, entered 12 gives
                        // record 10 deleted and record 12 saved with the same name, treasure and
                        // state.
                        if (Design.New)
                        {
                            if (DesignID != null)
                            {
                                Design.ID = (decimal)DesignID;
                            }
                        }
                        else if (!Design.New && DesignID != Design.ID)
                        {
                            needDelete = true;
                        }

                        // The placeholder treasure writes TreasureId 0.
                        Design.TreasureId = this.Treasure.ID;

                        if (needDelete)
                            Design.Delete(provider);
                        else
                            Design.Save(provider);

                        if (needDelete)
                        {
                            // The copy takes TreasureId from Design after it was assigned just
                            // above.
                            RCardDising designNew = new RCardDising(true);
                            designNew.ID = (decimal)DesignID;
                            designNew.TreasureId = Design.TreasureId;
                            designNew.Name = Design.Name;
                            designNew.ApplicationState = Design.ApplicationState;
                            designNew.Save(provider);
                        }
                        // Commit happens only after both the delete and the save; any exception
                        // rolls back while the transaction is active and is rethrown as
                        // RGeneralException.
                        provider.Commit();
                    }
                    catch (RGeneralException ex)
                    {
                        if (provider.IsTransactionActive)
                            provider.Rollback();

                        throw new RGeneralException(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        if (provider.IsTransactionActive)
                            provider.Rollback();

                        // Other exceptions are wrapped with their full text.
                        throw new RGeneralException(ex.ToString());
                    }
                }
            }
            catch (RGeneralException ex)
            {
                // The outer catch rewraps the error collection into a new RGeneralException for
                // OnOkCommand.
                throw new RGeneralException(ex.ErrorCollection);
            }
        }

        /// <summary>
        /// Удаление информации о дизайнах
        /// </summary>
        private void DeleteDesign()
        {
            // Deletes the loaded design in its own transaction, with the same rollback and rewrap
            // rules as SaveDesign.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    provider.BeginTransaction(ScriptState);

                    Design.Delete(provider);

                    provider.Commit();
                }
                catch (RGeneralException ex)
                {
                    if (provider.IsTransactionActive)
                        provider.Rollback();

                    throw new RGeneralException(ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    if (provider.IsTransactionActive)
                        provider.Rollback();

                    throw new RGeneralException(ex.ToString());
                }
            }
        }

        protected override void OnOkCommand()
        {
            bool doCommit = true;

            // Insert and Edit ask whether to save, Delete asks whether to delete, and Browse asks
            // nothing and goes straight to the base OK.
            if (EditMode == ViewModelEditMode.Insert || EditMode == ViewModelEditMode.Edit)
            {
                if (MessageBox.Show("Сохранить параметры дизайна?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    doCommit = false;
                }
            }
            else
                if (EditMode == ViewModelEditMode.Delete)
                {
                    if (MessageBox.Show("Удалить дизайн?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        doCommit = false;
                    }
                }

            if (doCommit)
            {
                try
                {
                    if (EditMode == ViewModelEditMode.Insert || EditMode == ViewModelEditMode.Edit)
                        SaveDesign();
                    else
                        if (EditMode == ViewModelEditMode.Delete)
                            DeleteDesign();
                }
                catch (RGeneralException ex)
                {
                    // A failed save or delete shows the errors and keeps the screen open.
                    doCommit = false;
                    this.ShowErrors(ex.ErrorCollection);
                }
            }

            if (doCommit)
                base.OnOkCommand();
        }

        protected override void OnCloseCommand()
        {
            this.ScriptState.ErrorCollection.Clear();
            // Browse closes without an error; every other mode leaves a USER_CANCEL error in the
            // script state.
            if (EditMode != ViewModelEditMode.Browse)
                this.ScriptState.AddError("USER_CANCEL", "");

            base.OnCloseCommand();
        }
    }
}
