/*
 * View model for the window that edits schemas on one account's plans. It wraps the account in
 * _RAgreeAccountWrapper and offers add, delete, set-default and close commands. Their can-execute
 * checks read the selected plan and whether the account is closed. Menu items for add (F8) and
 * delete (F9) are built once, on first read. Schema edits stay in the wrappers until Close writes
 * them back into the account's plan list. Delete removes unsaved schemas outright, but stored ones
 * are only marked and then hidden by a filter on the default collection view.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QUARATOR.Core.Specifications;
using System.Windows.Data;
using QUARATOR.Client.DALDAVEL.UIServices;
using QUARATOR.Business;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL
{
    public class _RTarifSchemaViewModel : RBaseObject
    {
        /// <summary>
        /// Parent view model; the close command hands window closing to it.
        /// </summary>
        private RBaseAgreeViewModel u_viewModel;

        public _RTarifSchemaViewModel(QUARATOR.Business.Agree.RAgreeAccount agreeAcount, RBaseAgreeViewModel agreeViewModel)
            : base()
        {
            // Building the wrapper builds its plan list at once, so a null account throws here.
            SelectedAccountWrapper = new _RAgreeAccountWrapper(agreeAcount, agreeViewModel.ScriptState);
            u_viewModel = agreeViewModel;
        }

        public string LastCheckedShemaError
        {
            get; set;
        }

        public _RAgreeAccountWrapper SelectedAccountWrapper { get; private set; }

        private ObservableCollection<object> col_externalObjects;
        public ObservableCollection<object> ExternalObjects
        {
            get
            {
                // Built once; the items hold the command instances returned by the command
                // properties.
                if (col_externalObjects == null)
                {
                    col_externalObjects = new ObservableCollection<object>();
                    col_externalObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = QUARATOR.Controls.Images.Plus32X32BitmapImage,
                        ToolTip = "Добавить схему",
                        ItemCommand = AddNewShemaCommand,
                        HotKeyText = "F8",
                        Gesture = new KeyGesture(Key.F8)
                    });
                    col_externalObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = QUARATOR.Controls.Images.Delete32X32BitmapImage,
                        ToolTip = "Удалить схему",
                        ItemCommand = DeleteShemaCommand,
                        HotKeyText = "F9",
                        Gesture = new KeyGesture(Key.F9)
                    });

                }

                return col_externalObjects;
            }
        }

        /// <summary>
        /// Rebuilds the account's Tariffs from the wrappers. A plan is kept only if its wrapper
        /// holds at least one schema, so plans left empty are dropped, even ones the account
        /// already had.
        /// </summary>
        public void Close()
        {
            SelectedAccountWrapper.AgreeAcount.Tariffs.Clear();
            foreach (_RAgreeAccountTarifWrapper t in SelectedAccountWrapper.Tarifs)
            {
                if (t.Schemas.Count > 0)
                {
                    QUARATOR.Business.Agree.RTarif newTarif = t.Tarif;
                    // The plan's schema list is replaced with the wrappers' schemas in their
                    // order. This includes schemas marked Deleted, because delete only hides them
                    // and leaves them in Schemas.
                    newTarif.Shemas.Clear();
                    foreach (_RAgreeAcountSchemaWrapper newSchema in t.Schemas)
                    {
                        newTarif.Shemas.Add(newSchema.Schema);
                    }
                    SelectedAccountWrapper.AgreeAcount.Tariffs.Add(newTarif);
                }
                // Assigns the property to itself so its setter runs; this happens on every pass,
                // including passes for plans that were dropped.
                SelectedAccountWrapper.AgreeAcount.Tariffs = SelectedAccountWrapper.AgreeAcount.Tariffs;
            }
        }

        private ICommand _addNewShemaCommand = null;
        public ICommand AddNewShemaCommand
        {
            get
            {
                if (_addNewShemaCommand == null)
                    _addNewShemaCommand = new RDelegateCommand(() => pr_addNewSchema(), () => pr_canAddNewSchema());

                return _addNewShemaCommand;
            }
        }

        /// <summary>
        /// Plan 1 may hold at most one schema. For example, plan 1 with no schemas allows adding,
        /// and plan 1 with one schema does not. Other plans take any number of schemas. A closed
        /// account or no selected plan blocks adding.
        /// </summary>
        private bool pr_canAddNewSchema()
        {
            if (SelectedAccountWrapper.SelectedTarif == null || SelectedAccountWrapper.AgreeAcount.IsClosedAccount)
                return false;

            if (SelectedAccountWrapper.SelectedTarif.Tarif.ID != 1)
                return SelectedAccountWrapper.SelectedTarif != null;

            return SelectedAccountWrapper.SelectedTarif.Schemas.Count < 1;
        }

        private void pr_addNewSchema()
        {
            // The new schema uses the ID of the plan's default schema, or 0 when there is no
            // default. It starts on the current operating date.
            QUARATOR.Business.Agree.RAccountShema newSchema = new QUARATOR.Business.Agree.RAccountShema(
                SelectedAccountWrapper.SelectedTarif.Tarif,
                SelectedAccountWrapper.SelectedTarif.DefaultSchema != null ? SelectedAccountWrapper.SelectedTarif.DefaultSchema.Schema.ID : 0,
                true) { StartDate = QUARATOR.Common.REnvironment.Current.OperDate };

            _RAgreeAcountSchemaWrapper newWrapper = new _RAgreeAcountSchemaWrapper(newSchema, false, SelectedAccountWrapper.SelectedTarif.Tarif.BaseAccount.ProductAccount);

            SelectedAccountWrapper.SelectedTarif.Schemas.Add(newWrapper);
            // The new schema is selected, so the delete command then acts on it.
            SelectedAccountWrapper.SelectedTarif.SelectedSchema = newWrapper;
        }

        private ICommand _deleteShemaCommand = null;
        public ICommand DeleteShemaCommand
        {
            get
            {
                if (_deleteShemaCommand == null)
                    _deleteShemaCommand = new RDelegateCommand(() => pr_deleteSchema(), () => pr_canDeleteSchema());

                return _deleteShemaCommand;
            }
        }

        /// <summary>
        /// Schemas on plan 1 cannot be deleted. Other plans need an open account and a selected
        /// schema.
        /// </summary>
        private bool pr_canDeleteSchema()
        {
            if (SelectedAccountWrapper.SelectedTarif == null || SelectedAccountWrapper.AgreeAcount.IsClosedAccount)
                return false;

            if (SelectedAccountWrapper.SelectedTarif.Tarif.ID == 1)
                return false;

            return SelectedAccountWrapper.SelectedTarif != null && SelectedAccountWrapper.SelectedTarif.SelectedSchema != null;
        }

        private void pr_deleteSchema()
        {
            // A schema not yet in N38 is simply removed from the list.
            if (!SelectedAccountWrapper.SelectedTarif.SelectedSchema.ExistInN38)
            {
                SelectedAccountWrapper.SelectedTarif.Schemas.Remove(SelectedAccountWrapper.SelectedTarif.SelectedSchema);
            }
            else
            {
                // A stored schema stays in Schemas but is flagged for deletion from N38 and marked
                // Deleted. Close therefore still passes it back to the plan.
                SelectedAccountWrapper.SelectedTarif.SelectedSchema.DeleteFromN38 = true;
                SelectedAccountWrapper.SelectedTarif.SelectedSchema.Schema.Deleted = true;
                // Flagged schemas are hidden through the filter on the default view. The filter is
                // set again on each delete, with the same predicate.
                CollectionViewSource.GetDefaultView(SelectedAccountWrapper.SelectedTarif.Schemas).Filter = (ob) =>
                    {
                        _RAgreeAcountSchemaWrapper s = ob as _RAgreeAcountSchemaWrapper;
                        return s != null && !s.DeleteFromN38;
                    };
            }
        }

        private ICommand _CloseCommand = null;
        public ICommand CloseCommand
        {
            get
            {
                if (_CloseCommand == null)
                    _CloseCommand = new RDelegateCommand(() => pr_closeCommand(), () => pr_canCloseCommand());

                return _CloseCommand;
            }
        }

        private bool pr_canCloseCommand()
        {
            return true;
        }

        private void pr_closeCommand()
        {
            u_viewModel.closeTarifWindow();
        }

        private ICommand setDefaultSchemaCommand = null;
        public ICommand SetDefaultSchemaCommand
        {
            get
            {
                if (setDefaultSchemaCommand == null)
                    setDefaultSchemaCommand = new RDelegateCommand(() => pr_setDefaultSchemaCommand(), () => pr_canSetDefaultSchemaCommand());

                return setDefaultSchemaCommand;
            }
        }

        /// <summary>
        /// Open only while the account is open and a plan is selected.
        /// </summary>
        private bool pr_canSetDefaultSchemaCommand()
        {
            if (SelectedAccountWrapper.SelectedTarif == null || SelectedAccountWrapper.AgreeAcount.IsClosedAccount)
                return false;

            return true;
        }

        private void pr_setDefaultSchemaCommand()
        {
            // Makes the plan's default schema the chosen available schema.
            SelectedAccountWrapper.SelectedTarif.SelectedAvailableSchema = SelectedAccountWrapper.SelectedTarif.DefaultSchema;
        }
    }
}
