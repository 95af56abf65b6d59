/*
 * Looks up a client by card number for a payment phase and hands the client's names and the card
 * number back to the phase activity. FindCommand starts the search on a BackgroundWorker, and
 * doFind runs the provider's find service inside a transaction that is always rolled back.
 * doFindFlag and IsLongAction are set while the worker runs, and OnCanCloseCommand reads
 * doFindFlag to block closing until the search ends. A second Find after a successful search
 * clears the result instead of searching again. OnOkCommand copies the found data only when
 * IsUseCard is on.
 */
using System;
using System.Windows.Input;
using QUARATOR.Business.Client;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;
using System.ComponentModel;
using QUARATOR.Activity.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Вьюмодель поиска клиента по номеру карты
    /// </summary>
    internal class UniversalFindPaymentClientByCardViewModel : RBaseEditablePhaseViewModel
    {
        private bool isUseCard;
        private string cardNumber;
        private RHistoricalClient findClient;
        private RBaseRetailRemittanceFindClientByCardNumberService findService;
        private string systemName;
        private BackgroundWorker findWorker;
        private Boolean doFindFlag = false;

        public UniversalFindPaymentClientByCardViewModel(IActivity activity)
            : base(activity)
        {
            // The provider system name is captured here and used when FindService is first
            // created.
            this.phaseActivity = activity as UniversalFindPaymentClientByCardActivity;
            this.systemName = phaseActivity.ProviderSystemName.Value;
        }

        /// <summary>
        /// Использовать карту для идентификации отправителя
        /// </summary>
        public bool IsUseCard
        {
            get { return isUseCard; }
            set
            {
                this.isUseCard = value;
                // Turning the card option off drops any found client, so turning it on again
                // starts without an earlier result.
                if (!isUseCard)
                    FindClient = null;
                RaisePropertyChanged(() => IsUseCard);
            }
        }
        /// <summary>
        /// Номер карты
        /// </summary>
        public string CardNumber
        {
            get { return cardNumber; }
            set
            {
                this.cardNumber = value;
                RaisePropertyChanged(() => CardNumber);
            }
        }
        /// <summary>
        /// Найденный клиент
        /// </summary>
        public RHistoricalClient FindClient
        {
            get { return findClient; }
            set
            {
                this.findClient = value;
                RaisePropertyChanged(() => FindClient);
            }
        }
        /// <summary>
        /// Сервис для поиска клиента по номеру карты
        /// </summary>
        public RBaseRetailRemittanceFindClientByCardNumberService FindService
        {
            get
            {
                // Created once and reused; CardNumber is reassigned before each Execute.
                if (this.findService == null)
                    this.findService = new RBaseRetailRemittanceFindClientByCardNumberService(ScriptState.User, ScriptState.Department, systemName);
                return this.findService;
            }
        }
        private void doFind()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Locks the pooled provider for the whole transaction so nothing else uses it
                // meanwhile.
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(this.ScriptState);

                        this.FindService.CardNumber = this.CardNumber;
                        this.FindService.Execute(provider);

                        // An HTID of zero means no client matched the card.
                        if ((this.FindService.HTID == Decimal.Zero) && (this.FindService.HTID != null))
                            throw new RGeneralException("По указанной карте клиент не найден");

                        // Builds the client from the HTID together with the fixed type argument
                        // 613.
                        RHistoricalClient client = new RHistoricalClient(this.FindService.HTID.Value, 613L);
                        // Invoke blocks the worker until LoadAll finishes on the UI dispatcher, so
                        // the client is fully loaded before FindClient is assigned.
                        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { client.LoadAll(); }));
                        this.FindClient = client;
                        TabItemSelectedName = "FindResult";
                        
                        // The transaction is rolled back even on success, so the lookup commits
                        // nothing.
                        provider.Rollback();

                    }
                    catch (RGeneralException gex)
                    {
                        // Rolls back only if the transaction is still active, then shows the
                        // errors; any other exception is wrapped in an RErrorCollection the same
                        // way below.
                        if (provider.IsTransactionActive) provider.Rollback();
                        ShowErrors(gex);
                    }
                    catch (Exception ex)
                    {
                        RErrorCollection err = new RErrorCollection(ex);
                        if (provider.IsTransactionActive) provider.Rollback();
                        ShowErrors(err);
                    }
                }
            }
        }

        /// <summary>
        /// Выводимая вкладка окна поиска
        /// </summary>
        public string TabItemSelectedName
        {
            get { return _tabItemSelectedName; }
            set
            {
                _tabItemSelectedName = value;
                RaisePropertyChanged(() => TabItemSelectedName);
            }
        }

        string _tabItemSelectedName;

        /// <summary>
        /// Команда выполнения поиска
        /// </summary>
        public ICommand FindCommand
        {
            get
            {
                return new RDelegateCommand(() => Find());
            }
        }

        private void Find()
        {
            // If a client is already found, this press resets the search by clearing the client
            // and the card number.
            if (this.FindClient != null)
            {
                this.FindClient = null;
                this.CardNumber = String.Empty;
                return;
            }

            if (findWorker == null)
            {
                findWorker = new BackgroundWorker();
                findWorker.DoWork += new DoWorkEventHandler(findWorker_DoWork);
                findWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(findWorker_RunWorkerCompleted);
                findWorker.WorkerSupportsCancellation = false;
            }
            // Presses while a search is running are ignored.
            if (!findWorker.IsBusy)
                findWorker.RunWorkerAsync();
        }

        void findWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Clears the busy state when the worker ends, whether the search succeeded or failed,
            // which allows closing again.
            doFindFlag = false;
            IsLongAction = false;
        }

        void findWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs on a worker thread, so doFind and these flag updates happen off the UI
            // thread.
            doFindFlag = true;
            IsLongAction = true;
            LongActionText = "Запрос на поиск клиента...";
            doFind();
        }
        /// <summary>
        /// Соответствующая фазе операции дейтсвий
        /// </summary>
        UniversalFindPaymentClientByCardActivity phaseActivity;

        /// <summary>
        /// Закрытие окна редактирования
        /// </summary>
        protected override void OnCloseCommand()
        {
            this.ScriptState.AddError("USER_CANCEL", "");
            base.OnCloseCommand();
        }

        protected override bool OnCanCloseCommand()
        {
            // Closing is blocked while a search is in progress.
            return !doFindFlag && base.OnCanCloseCommand();
        }

        /// <summary>
        /// Минимальная проверка корректности данных на вьюхе
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            // OK is allowed when the card is not used, or when it is used and a client has been
            // found.
            return (!IsUseCard || (IsUseCard && FindClient != null)) && base.OnCanOkCommand();
        }
        /// <summary>
        /// Подтверждение введенной информации на вьюхе и формирование этой информации на фазу операции
        /// </summary>
        protected override void OnOkCommand()
        {
            if (IsUseCard)
            {
                // Copies the found client's NAMF, NAMI and NAMO into LastName, FirstName and
                // MiddleName, together with the searched card number.
                phaseActivity.LastName.Value = FindClient.NAMF;
                phaseActivity.FirstName.Value = FindClient.NAMI;
                phaseActivity.MiddleName.Value = FindClient.NAMO;
                phaseActivity.CardNumber.Value = this.CardNumber;
            }
            base.OnOkCommand();
        }
    }
}
