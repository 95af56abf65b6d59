/*
 * View model for annulling cards, which edits the annulment date in single mode and in group mode.
 * In single mode, AnnulmentDate reads and writes the selected document's StatusCardSourceDoc
 * directly. IsAutoAnnulmentDate fills that date from CalculateAnnulmentDate, and
 * OnSelectedDocument re-derives the flag by comparing the stored date with the computed one. In
 * group mode, OnStarting turns on both the auto and the checked flags. GroupModeOkSingle then
 * gives each document either its own computed date or the shared date, and validates it on the UI
 * thread. SaveDocuments saves and runs the operation in one transaction, rolls back on failure and
 * shows the errors.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interop.Common;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Класс для аннулирования карт
    /// </summary>
    public class NullCardsViewModel : BaseMultiEditCardGroupOperationViewModel
    {
        /// <summary>
        /// Флаг авторасчета даты простановки
        /// </summary>
        private bool isAutoAnnulmentDate = false;

        /// <summary>
        /// активность
        /// </summary>
        private NullCardsActivity activity;

        /// <summary>
        /// Признак использования даты простановки в групповом режиме
        /// </summary>
        private bool isCheckedMultiAnnulmentDate = false;

        /// <summary>
        /// Дата простановки
        /// </summary>
        private DateTime? multiAnnulmentDate;

        /// <summary>
        /// Признак авторасчета даты простановки в групповом режиме
        /// </summary>
        private bool isAutoMultiAnnulmentDate = false;

        public NullCardsViewModel(IActivity activity)
            : base(activity)
        {
            this.activity = activity as NullCardsActivity;
        }

        /// <summary>
        /// Признак авторасчета даты простановки
        /// </summary>
        public bool IsAutoAnnulmentDate
        {
            get
            {
                return isAutoAnnulmentDate;
            }
            set
            {
                isAutoAnnulmentDate = value;
                RaisePropertyChanged(() => IsAutoAnnulmentDate);
                // Only switching the flag on writes a date; switching it off keeps whatever date
                // the document already has.
                if (isAutoAnnulmentDate)
                {
                    AnnulmentDate = CalculateAnnulmentDate(SelectedDocument.Card);
                }
            }
        }

        /// <summary>
        /// Дата простановки
        /// </summary>
        public DateTime? AnnulmentDate
        {
            // There is no local copy: the value follows whichever document is currently selected.
            get { return SelectedDocument.StatusCardSourceDoc.AnnulmentDate; }
            set
            {
                SelectedDocument.StatusCardSourceDoc.AnnulmentDate = value;
                RaisePropertyChanged(() => AnnulmentDate);
                // GroupModeOkSingle calls the overload of FixChangeProperty that takes the
                // document; this setter uses the parameterless one.
                FixChangeProperty();
            }
        }

        /// <summary>
        /// Признак использования даты простановки в групповом режиме
        /// </summary>
        public bool IsCheckedMultiAnnulmentDate
        {
            get
            {
                return isCheckedMultiAnnulmentDate;
            }
            set
            {
                isCheckedMultiAnnulmentDate = value;
                RaisePropertyChanged(() => IsCheckedMultiAnnulmentDate);
            }
        }

        /// <summary>
        /// Дата простановки
        /// </summary>
        public DateTime? MultiAnnulmentDate
        {
            get
            {
                return multiAnnulmentDate;
            }
            set
            {
                multiAnnulmentDate = value;
                RaisePropertyChanged(() => MultiAnnulmentDate);
            }
        }

        /// <summary>
        /// Авторасчет даты простановки
        /// </summary>
        public bool IsAutoMultiAnnulmentDate
        {
            get
            {
                return isAutoMultiAnnulmentDate;
            }
            set
            {
                isAutoMultiAnnulmentDate = value;
                RaisePropertyChanged(() => IsAutoMultiAnnulmentDate);
                if (isAutoMultiAnnulmentDate)
                {
                    // With auto on, the shared date is cleared because GroupModeOkSingle computes
                    // a date per card. Turning auto off leaves it null until the user enters one.
                    MultiAnnulmentDate = null;
                }
            }
        }

        private DateTime CalculateAnnulmentDate(RCardBase card)
        {
            DateTime ret;
            // Uses the database system date with the time cut off, so the comparison with expiry
            // is by whole days.
            DateTime now = REnvironment.Current.SystemPreferences.DBSysdate;
            DateTime today = new DateTime(now.Year, now.Month, now.Day); // сегодня

            // For example, today 10 March, expiry 1 April and 30 DaysBeforeDelete give 9 April. An
            // expiry equal to today falls to the else branch.
            if (!card.ExpiryDate.HasValue || card.ExpiryDate > today)
            {
                ret =  today.AddDays((int)card.CardDateRange.DaysBeforeDelete);
            }
            else
            {
                // An expired card counts from the day after expiry: an expiry of 31 January with
                // 30 days gives 1 March. A card without ExpiryDate counts from today above.
                ret = card.ExpiryDate.Value.AddDays((int)card.CardDateRange.DaysBeforeDelete+1);
            }
            return ret;
        }

        /// <summary>
        /// Вернуть признак того, что можно нажать кнопку Ок в Групповом режиме
        /// </summary>
        /// <returns>Если true то можно</returns>
        public override bool CanGroupModeOk()
        {
            // OK is enabled only while the shared-date option is checked; OnStarting sets it on.
            return IsCheckedMultiAnnulmentDate;
        }

        protected override void OnStarting()
        {
            // Auto is set first, which clears MultiAnnulmentDate, and then the shared-date option
            // is checked.
            IsAutoMultiAnnulmentDate = true;
            IsCheckedMultiAnnulmentDate = true;
        }

        protected override bool SaveDocuments()
        {
            bool ret = false;
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // Documents are saved before ExecuteOperation inside the same transaction.
                    // Validate mode is used here, whereas prolongation uses ValidateWithWarning.
                    saveProvider.BeginTransaction(ScriptState);
                    Documents.Save(saveProvider);
                    Documents.ExecuteOperation(saveProvider, ScriptState, RNeedValidCardForTreeModes.Validate);
                    saveProvider.Commit();
                    ret = true;
                }
                catch (RGeneralException genex)
                {
                    // The IsTransactionActive guard covers failures thrown before BeginTransaction
                    // succeeded or after Commit. Any failure leaves the result false.
                    if (saveProvider.IsTransactionActive)
                    {
                        saveProvider.Rollback();
                    }
                    ShowErrors(genex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    if (saveProvider.IsTransactionActive)
                    {
                        saveProvider.Rollback();
                    }
                    ShowErrors(ex);
                }
            }
            return ret;
        }

        protected override void OnSelectedDocument()
        {
            // A null stored date never equals the computed date, so the flag goes false and the
            // date stays null. A match sets the flag through its setter, which writes the same
            // date back.
            IsAutoAnnulmentDate = CalculateAnnulmentDate(SelectedDocument.Card) == AnnulmentDate;
            RaisePropertyChanged(() => IsAutoAnnulmentDate);
            RaisePropertyChanged(() => AnnulmentDate);
        }

        protected override void GroupModeOkSingle(RBaseCardSourceDoc doc)
        {
            // With auto on, each card gets a date from its own expiry. Otherwise the shared value
            // is copied, even when it is null.
            if (IsAutoMultiAnnulmentDate)
            {
                doc.StatusCardSourceDoc.AnnulmentDate = CalculateAnnulmentDate(doc.Card);
            }
            else
            {
                doc.StatusCardSourceDoc.AnnulmentDate = MultiAnnulmentDate;
            }
            // Invoke blocks until the UI thread has validated the document and recorded the
            // change, so each document is finished before the next call.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                doc.Validate();
                FixChangeProperty(doc);
            }
            ));
        }
    }
}
