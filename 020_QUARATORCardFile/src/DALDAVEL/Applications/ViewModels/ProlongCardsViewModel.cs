/*
 * View model for prolonging cards. It edits the start date, expiry date and embossing name on the
 * selected document's ExtendedCardSourceDoc. The setters move the start date to the first day of
 * its month and the expiry date to the last. A period panel, driven by the commands below,
 * computes expiry from DatePeriod and the start date in either single or group mode. In group
 * mode, each document takes the shared Multi dates when IsCheckedMultiDate is set and is then
 * validated on the UI thread. SaveDocuments follows the same save, execute and commit pattern with
 * ValidateWithWarning.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interop.Common;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    public class ProlongCardsViewModel : CardGroupMultiEditOperationViewModel
    {
        private ProlongCardsActivity activity;

        public ProlongCardsViewModel(IActivity activity)
            : base(activity)
        {
            this.activity = activity as ProlongCardsActivity;
        }

        public DateTime? DateOfExpiry
        {
            // The getters return null, or an empty string for the name, when no document is
            // selected.
            get { return SelectedDocument == null ? (DateTime?)null : SelectedDocument.ExtendedCardSourceDoc.DateOfExpiry; }
            set
            {
                if (value != null)
                {
                    DateTime dt = value.Value;
                    // For example, 14 Feb 2024 becomes 29 Feb 2024. The normalized value is raised
                    // afterwards, so the UI shows it.
                    SelectedDocument.ExtendedCardSourceDoc.DateOfExpiry = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month));
                }
                else
                {
                    SelectedDocument.ExtendedCardSourceDoc.DateOfExpiry = null;
                }
                
                RaisePropertyChanged(() => DateOfExpiry);
                FixChangeProperty();
            }
        }

        public DateTime? StartingDate
        {
            get { return SelectedDocument == null ? (DateTime?)null : SelectedDocument.ExtendedCardSourceDoc.StartingDate; }
            set
            {
                
                if (value != null)
                {
                    DateTime dt = value.Value;
                    // For example, 14 Feb 2024 becomes 1 Feb 2024.
                    SelectedDocument.ExtendedCardSourceDoc.StartingDate = new DateTime(dt.Year, dt.Month, 1);
                }
                else
                {
                    SelectedDocument.ExtendedCardSourceDoc.StartingDate = null;
                }
                RaisePropertyChanged(() => StartingDate);
                FixChangeProperty();
            }
        }

        /// <summary>
        /// Показывать панель выбора периода
        /// </summary>
        private bool isShowDatePeriod;
        /// <summary>
        /// Controls the period panel. ShowDatePeriodCommand opens it, while SetDatePeriod,
        /// HideDatePeriodCommand and OnSelectedDocument close it.
        /// </summary>
        public bool IsShowDatePeriod
        {
            get
            {
                return this.isShowDatePeriod;
            }
            set
            {
                this.isShowDatePeriod = value;
                this.RaisePropertyChanged(() => this.IsShowDatePeriod);
            }
        }

        public string EmbossingClientName
        {
            get
            {
                return SelectedDocument == null ? string.Empty : SelectedDocument.ExtendedCardSourceDoc.EmbossingClientName;
            }
            set
            {
                SelectedDocument.ExtendedCardSourceDoc.EmbossingClientName = value;
                this.RaisePropertyChanged(() => EmbossingClientName);
                FixChangeProperty();
            }
        }

        protected override void GroupModeOkSingle(RBaseCardSourceDoc doc)
        {
            // Points the selectedDocument field at doc, as OnStarting does for each document.
            this.selectedDocument = doc;
            
            // The shared dates are assigned directly, bypassing the month-start and month-end
            // normalization of the single-mode setters. When unchecked, the document keeps its own
            // dates and is only validated.
            if (IsCheckedMultiDate)
            {
                doc.ExtendedCardSourceDoc.StartingDate = MultiStartingDate;
                doc.ExtendedCardSourceDoc.DateOfExpiry = MultiDateOfExpiry;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                doc.Validate();
                FixChangeProperty(doc);
            }));
        }

        protected override void OnStarting()
        {
            // Each document in turn becomes selectedDocument before FixChangeProperty. After the
            // loop the last document stays in the field.
            foreach (RBaseCardSourceDoc doc in Documents)
            {
                this.selectedDocument = doc;
                FixChangeProperty();
            }

            // The shared start date defaults to the operation date of the script state.
            this.MultiStartingDate = this.ScriptState.OPDT;
        }

        protected override bool SaveDocuments()
        {
            bool ret = false;
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    saveProvider.BeginTransaction(ScriptState);
                    Documents.Save(saveProvider);
                    // ValidateWithWarning is the card validation mode, unlike the Validate used
                    // for annulment and reissue.
                    Documents.ExecuteOperation(saveProvider, ScriptState, RNeedValidCardForTreeModes.ValidateWithWarning);
                    saveProvider.Commit();
                    ret = true;
                }
                catch (RGeneralException genex)
                {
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

        /// <summary>
        /// Does nothing, so a change of card BIN range triggers no reaction in this view model.
        /// </summary>
        protected override void OnChangeCardBinRange()
        {

        }

        /// <summary>
        /// Rebinds every document-backed property for the new selection and closes the period
        /// panel.
        /// </summary>
        protected override void OnSelectedDocument()
        {
            RaisePropertyChanged(() => DateOfExpiry);
            RaisePropertyChanged(() => StartingDate);
            RaisePropertyChanged(() => EmbossingClientName);
            RaisePropertyChanged(() => DistributionDepartment);
            IsShowDatePeriod = false;
        }

        private void SetEmbossingClientName()
        {
            // Goes through the EmbossingClientName setter, so the new name is raised and
            // FixChangeProperty is called.
            EmbossingClientName = GetEmbossingClientName();
        }

        #region Определить срок действия карты по введенному типу периоду и количеству периодов
        /// <summary>
        /// Определить срок действия карты по введенному типу периоду и количеству периодов.
        /// </summary>
        private void SetDatePeriod()
        {
            if (this.CanSetDatePeriod())
            {
                try
                {
                    // Group mode writes MultiDateOfExpiry with no month-end normalization. Single
                    // mode goes through the DateOfExpiry setter, which moves the result to the
                    // month's end. The .Value reads rely on CanSetDatePeriod having confirmed a
                    // start date.
                    if (this.IsShowGroupMode)
                    {
                        // Expiry is the day before the finish date, so a finish date of 1 March
                        // 2027 gives 28 Feb 2027. A null finish date stays null through the ?.
                        // operator.
                        MultiDateOfExpiry = DatePeriod.GetFinishPeriodDate(MultiStartingDate.Value)?.AddDays(-1);
                    }
                    else
                    {
                        DateOfExpiry = DatePeriod.GetFinishPeriodDate(StartingDate.Value)?.AddDays(-1);
                    }
                    
                }
                catch (RGeneralException)
                {
                    // Only RGeneralException is caught here, and the panel is closed afterwards
                    // whether or not an error occurred.
                    MessageBox.Show("Ошибка вычисления даты окончания действия карты", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                this.IsShowDatePeriod = false;
            }
        }

        /// <summary>
        /// Узнать можно ли определить срок действия карты
        /// </summary>
        /// <returns>Да\Нет</returns>
        private bool CanSetDatePeriod()
        {
            // Needs a period type other than None, at least one period, and a start date for the
            // current mode.
            if (this.DatePeriod.PeriodTypeCode != RPeriodCode.None && (this.DatePeriod.NumberOfPeriods > 0))
            {
                if (!IsShowGroupMode)
                {
                    return StartingDate != null;
                }
                else
                {
                    return MultiStartingDate != null;
                }
            }
            return false;
        }
        #endregion

        private void ShowDatePeriod()
        {
            this.IsShowDatePeriod = true;
        }

        private void HideDatePeriod()
        {
            this.IsShowDatePeriod = false;
        }

        private bool CanShowDatePeriod()
        {
            // The panel can be opened only once a start date exists for the current mode.
            if (!IsShowGroupMode)
            {
                return this.StartingDate != null;
            }
            else
            {
                return this.MultiStartingDate != null;
            }
        }

        #region Команды

        /// <summary>
        /// Команда выбора типа даты
        /// </summary>
        public ICommand SetDatePeriodCommand
        {
            get
            {
                // A new command object is built on every read of the property.
                return new RDelegateCommand(SetDatePeriod, CanSetDatePeriod);
            }
        }

        /// <summary>
        /// Команда показа панели с выбором типа даты
        /// </summary>
        public ICommand ShowDatePeriodCommand
        {
            get
            {
                return new RDelegateCommand(this.ShowDatePeriod, this.CanShowDatePeriod);
            }
        }

        /// <summary>
        /// Команда скрытия панели выбора типа даты
        /// </summary>
        public ICommand HideDatePeriodCommand
        {
            get
            {
                return new RDelegateCommand(this.HideDatePeriod);
            }
        }

        /// <summary>
        /// Команда подстановки и пересчета ФИО клиента на карте
        /// </summary>
        public ICommand GetEmbossingClientNameCommand
        {
            get
            {
                return new RDelegateCommand(SetEmbossingClientName);
            }
        }

        #endregion
    }
}
