/*
 * Backs the edit form for one tax residency base record of an external client and serves as the
 * base for more specific record editors. The constructor takes the record and the driving
 * TaxBaseEditActivity, whose WorkingMode sets EditMode. Fields are editable only when the object
 * may be edited and the record was entered by an operator. Deletion runs inside a save-provider
 * transaction and ends the activity on success. Errors during initialisation are shown, copied
 * into ScriptState and also end the activity. Closing the form clears the errors kept in
 * ScriptState.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.Financial.TaxAccounting;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Unity.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления для обработки оснований определения статуса
    /// налоговой резиденции внешнего клиента
    /// </summary>
    public class TaxBaseEditViewModel : RBaseEditablePhaseViewModel
    {
        private readonly TaxBaseEditActivity _activity;
        private IMessageBoxService messageBox;
        private IList<IDepartment> _filialList;

        public TaxBaseEditViewModel(IActivity activity, RTaxBaseRecordBase record)
            : base(activity)
        {
            Record = record;

            // The cast throws InvalidCastException for any other activity type, so this model can
            // only be driven by TaxBaseEditActivity or a subclass of it.
            _activity = (TaxBaseEditActivity)activity;
            EditMode = _activity.WorkingMode;
        }
        protected IMessageBoxService MessageBox
        {
            get
            {
                // Resolved from the service locator on first use and cached for later calls.
                if (messageBox == null)
                {
                    messageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }
                return messageBox;
            }
        }

        public RTaxBaseRecordBase Record { get; set; }
        /// <summary>Данные внесены оператором</summary>
        public bool IsOperator
        {
            get { return Record.RecordSource == RDatabaseRecordSource.Operator; }
        }
        /// <summary>Можно ли редактировать виджеты</summary>
        public bool IsEnabled
        {
            get { return !IsReadOnly; }
        }
        /// <summary>Является ли объект редактируемым</summary>
        public bool IsReadOnly
        {
            get
            {
                // Read-only if the framework forbids editing or if the record came from a source
                // other than the operator. For example, an editable object whose RecordSource is
                // not Operator still stays read-only.
                return !IsCanEditObject || !IsOperator;
            }
        }
        /// <summary>Полное имя клиента</summary>
        public string ClientName
        {
            // A null full name becomes an empty string for display.
            get { return Record.Client.FullName != null ? Record.Client.FullName : string.Empty; }
        }
        /// <summary>Кнопка удаления записи видна</summary>
        public bool ButtonDeleteVisible
        {
            get { return (EditMode == ViewModelEditMode.Delete); }
        }
        /// <summary>Типовая операция установки кода налогового резидента
        /// </summary>
        public ITypicalOperation SetTaxReferenceCodeTypicalOperation
        {
            get
            {
                return REnvironment.Current.SystemPreferences.TypicalOperationManager.
                    GetTypicalOperation(TypicalOperationSystemName.SETTAXREFERENCECODE);
            }
        }
        /// <summary>Список филиалов</summary>
        public IList<IDepartment> FilialList
        {
            get
            {
                // Loaded from the department collection on the first read and reused afterwards.
                return _filialList ?? (_filialList = RDepartmentCollection.DepartmentsCollection.GetSettlementBankDepartments());
            }
        }
        /// <summary>ICommand удаления записи</summary>
        public ICommand DeleteRecordCommand
        {
            get
            {
                // A new command is built on each read; through CanDeleteRecord it can execute only
                // in Delete mode.
                return new RDelegateCommand(DeleteRecord, CanDeleteRecord);
            }
        }

        private void DeleteRecord()
        {
            using (IRSaveProvider localirsaveprovider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // The pooled provider is locked for the whole transaction, so other code that also
                // locks this provider cannot run between BeginTransaction and Commit or Rollback.
                lock (localirsaveprovider)
                {
                    localirsaveprovider.BeginTransaction(ScriptState);
                    try
                    {
                        Record.Delete(localirsaveprovider);
                        localirsaveprovider.Commit();

                        // The activity is ended only after a successful commit; on failure the
                        // form stays open.
                        _activity.Terminate();
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the delete or the commit rolls the transaction back
                        // and is shown to the user.
                        localirsaveprovider.Rollback();
                        ShowErrors(ex);
                    }
                }
            }
        }
        private bool CanDeleteRecord()
        {
            return ButtonDeleteVisible;
        }


        #region Overrides

        protected override void OnInitialize()
        {
            UseStandardUserConfirmFramework = true;

            // Only RGeneralException is handled here: its errors are shown, recorded in
            // ScriptState, and the activity is terminated. Any other exception propagates.
            try
            {
                base.OnInitialize();
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Activity.Terminate();
            }
        }

        protected override void OnOkCommand()
        {
            // Adds an error coded USER_CANCEL to the model's ErrorCollection; this method does no
            // saving itself.
            ErrorCollection.Add(new RError("USER_CANCEL"));
        }
        protected override bool OnCanOkCommand(object param)
        {
            // OK is available exactly when the fields are editable, as decided by IsReadOnly.
            return !IsReadOnly;
        }
        protected override void OnClose()
        {
            base.OnClose();
            // Runs after base.OnClose and clears the ScriptState errors, including any that
            // OnInitialize copied there.
            ScriptState.ErrorCollection.Clear();
        }

        #endregion
    }
}
