/*
 * Backs the form for a single tax calendar period of a client, driven by a TaxCalendarActivity.
 * The activity supplies the working mode, the client ID and, optionally, the period start date.
 * When the mode is not Add and a start date is given, the constructor loads the existing period;
 * otherwise a new period object is edited. Saving writes the period through the provider passed to
 * VirtOnSave. Deletion runs in its own transaction and ends the activity on success.
 */
using System;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.Financial.TaxAccounting;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления события налогового календаря для обработки
    /// </summary>
    public class TaxCalendarViewModel : RBaseEditablePhaseViewModel
    {
        private readonly TaxCalendarActivity _activity;

        public RTaxCalendarPeriod Record { get; set; }

        public TaxCalendarViewModel(IActivity activity)
            : base(activity)
        {
            _activity = (TaxCalendarActivity)activity;
            EditMode = _activity.WorkingMode;

            // A fresh record is built for the client ID in every mode; it stays new unless the
            // load below runs.
            Record = new RTaxCalendarPeriod(_activity.ParamClientId);

            if (EditMode != ViewModelEditMode.Add && _activity.ParamBeginPeriod != null)
            {
                // BeginDate and New are set first, so that Load runs on a record marked as
                // existing and carrying that start date.
                Record.BeginDate = _activity.ParamBeginPeriod.Value;
                Record.New = false;
                Record.Load();
            }
        }

        /// <summary>Гражданство</summary>
        public string Cit
        {
            // Reads through Record.Client.Citizenship, so the record's client and its citizenship
            // must be present.
            get { return @"Гражданство - " + Record.Client.Citizenship.Name; }
        }
        /// <summary>Подпись под датой начала/окончания</summary>
        public string LabelName
        {
            // Chooses the date label suffix by comparing the citizenship ID with 643: any other ID
            // gives the presence wording, and 643 gives the absence wording.
            get { return Record.Client.Citizenship.ID != 643 ? @" присутствия" : @" отсутсвия"; }
        }
        /// <summary>Кнопка удаления записи видна</summary>
        public bool ButtonDeleteVisible
        {
            get { return (EditMode == ViewModelEditMode.Delete); }
        }
        /// <summary>ICommand удаления записи</summary>
        public ICommand DeleteRecordCommand
        {
            get
            {
                return new RDelegateCommand(DeleteRecord, CanDeleteRecord);
            }
        }
        private void DeleteRecord()
        {
            using (IRSaveProvider localirsaveprovider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Locked for the whole transaction, as in TaxBaseEditViewModel. The activity ends
                // only after a successful commit, and any exception rolls back and is shown.
                lock (localirsaveprovider)
                {
                    localirsaveprovider.BeginTransaction(ScriptState);
                    try
                    {
                        Record.Delete(localirsaveprovider);
                        localirsaveprovider.Commit();

                        _activity.Terminate();
                    }
                    catch (Exception ex)
                    {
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
            ErrorCollection.Add(new RError("USER_CANCEL"));
        }
        protected override bool OnCanOkCommand(object param)
        {
            // Unlike the tax base editor, OK here depends only on whether the object may be
            // edited.
            return IsCanEditObject;
        }
        protected override void OnClose()
        {
            base.OnClose();
            ScriptState.ErrorCollection.Clear();
        }
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
                // The record is saved through the caller's provider before base.VirtOnSave runs.
                Record.Save(provider);

            base.VirtOnSave(provider, okCommandParam);
        }

        #endregion Overrides
    }
}
