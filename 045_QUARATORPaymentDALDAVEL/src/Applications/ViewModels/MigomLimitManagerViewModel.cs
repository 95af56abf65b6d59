/*
 * Lets the user view, request and set a participant limit for the current department. The
 * constructor takes a save provider, builds a MigomLimitManager on it, wires a BackgroundWorker,
 * and loads the current limit straight away. RequestLimitCommand sends the remote request on the
 * worker thread. The completion handler then parses the XML reply into the requested currency and
 * amounts and enables SetLimitCommand. SetLimitExecute creates the limit record if needed, sets
 * the fixed amount inside a provider transaction, reloads the current limit and closes through
 * OnOkCommand. ScriptState.ErrorCollection is shared by all steps: any error other than
 * USER_CANCEL disables OK and Set, and OnClose adds USER_CANCEL unless OK was reached.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;
using System.Xml.Linq;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Money;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.Payment.DALDAVEL.Model;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Business.Core;
using System.Windows.Threading;
using QUARATOR.Collection;
using System.Collections.Generic;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>класс ViewModel для управления лимитами</summary>
    public class MigomLimitManagerViewModel : RBaseEditablePhaseViewModel
    {
        #region Поля
        /// <summary>Фоновый рабочий</summary>
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>Менеджер лимитов</summary>
        private IMigomLimitManager limitManager;
        /// <summary>Лимит фиксированной части</summary>
        private decimal fixedLimit;
        /// <summary>Лимит нефиксированной части</summary>
        private decimal unusedLimit;
        /// <summary>Запрашиваемый лимит фиксированной части</summary>
        private decimal requestedFixedLimit;
        /// <summary>Запрашиваемый лимит нефиксированной части</summary>
        private decimal requestedUnusedLimit;
        /// <summary>Флаг, выполняется ли запрос</summary>
        private bool isRequestInProcess;
        /// <summary>Флаг, можно ли устанавливать запрашиваемый лимит</summary>
        private bool canSetLimit;
        /// <summary>Запрашиваемая валюта лимита</summary>
        private ICurrency requestedLimitCurrency;
        /// <summary>Валюта текущего лимита</summary>
        private ICurrency currentLimitCurrency;
        /// <summary>Поставщик для сохранения транзакции</summary>
        private IRSaveProvider provider;
        /// <summary>Сервис для сообщений от пользователю</summary>
        private IMessageBoxService messageboxService;
        /// <summary>Флаг, существует ли лимит</summary>
        private bool doesCurrentLimitExist;
        /// <summary>Флаг, нажата ли кнопка ОК</summary>
        private bool isOk;
        #endregion

        #region Конструктор
        /// <summary>Конструктор</summary>
        /// <param name="activity">Ассоциированное activity</param>
        public MigomLimitManagerViewModel(IActivity activity)
            : base(activity)
        {
            // A provider is taken from the pool, and OnClose returns it when the form closes.
            provider = REnvironment.Current.SaveProviderPool.GetProvider();
            // The manager is built on the same provider on which SetLimitExecute and
            // BackSetLimitExecute begin, commit and roll back their transactions.
            limitManager = new MigomLimitManager(provider);
            // The handlers are attached once, here, before any RunWorkerAsync call can happen.
            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            // DoWork reports an RGeneralException by setting e.Cancel. The completion handler then
            // sees this as Cancelled and skips parsing.
            backgroundWorker.WorkerSupportsCancellation = true;
            // загружаем действующий лимит
            GetCurrentLimitCommand.Execute(null);
        }
        #endregion

        #region Команды для таблицы
        /// <summary>Команда непосредственной установки запрашиваемого лимита</summary>
        public ICommand SetLimitCommand
        {
            // A new command object is built on every read. Whether it is available is decided each
            // time by SetLimitCanExecute.
            get { return new RDelegateCommand(() => SetLimitExecute(), () => SetLimitCanExecute()); }
        }

        /// <summary>Команда отмены предыдущей установки лимита</summary>
        public ICommand BackSetLimitCommand
        {
            get { return new RDelegateCommand(() => BackSetLimitExecute(), () => BackSetLimitCanExecute()); }
        }

        /// <summary>Команда запроса лимитов</summary>
        public ICommand RequestLimitCommand
        {
            // The command parameter is ignored. Availability depends only on whether a request is
            // already running.
            get { return new RDelegateCommand(param => RequestLimitExecute(), param => RequestLimitCanExecute()); }
        }

        /// <summary>Команда получения текущих лимитов</summary>
        public ICommand GetCurrentLimitCommand
        {
            // The constructor executes this command directly; the predicate always returns true.
            get { return new RDelegateCommand(param => GetCurrentLimitExecute(), param => GetCurrentLimitCanExecute()); }
        }
        #endregion

        #region Свойства для ХАМЛ
        // <summary>Выполняется ли в данный момент запрос лимитов</summary>
        public bool IsRequestInProcess
        {
            get { return isRequestInProcess; }
            // The setter notifies the view so that bindings which depend on the running request
            // can update.
            private set { isRequestInProcess = value; RaisePropertyChanged(() => IsRequestInProcess); }
        }

        // <summary>Существует ли текущий лимит</summary>
        public bool DoesCurrentLimitExist
        {
            get { return doesCurrentLimitExist; }
            private set { doesCurrentLimitExist = value; RaisePropertyChanged(() => DoesCurrentLimitExist); }
        }

        // <summary>Установленное значение фиксированного лимита</summary>
        public decimal FixedLimit
        {
            // The stored amount is multiplied by the current currency's CRCF and rounded to 2
            // places using Math.Round's default banker's rounding. For example, 12345 with CRCF
            // 0.01 gives 123.45. CurrentLimitCurrency must already be set, and
            // GetCurrentLimitExecute sets it only when a limit exists. The setter stores the value
            // unscaled.
            get { return Math.Round(fixedLimit * CurrentLimitCurrency.CRCF, 2); }
            private set { fixedLimit = value; RaisePropertyChanged(() => FixedLimit); }
        }

        // <summary>Установленное значение нефиксированного лимита</summary>
        public decimal UnusedLimit
        {
            get { return Math.Round(unusedLimit * CurrentLimitCurrency.CRCF, 2); }
            private set { unusedLimit = value; RaisePropertyChanged(() => UnusedLimit); }
        }

        // <summary>Запрашиваемое значение фиксированного лимита</summary>
        public decimal RequestedFixedLimit
        {
            // Same scaling as FixedLimit, but using the requested currency. The completion handler
            // sets that currency before it sets the amounts. The raw, unscaled field is what
            // SetLimitExecute sends.
            get { return Math.Round(requestedFixedLimit * requestedLimitCurrency.CRCF, 2); }
            private set { requestedFixedLimit = value; RaisePropertyChanged(() => RequestedFixedLimit); }
        }

        // <summary>Запрашиваемое значение нефиксированного лимита</summary>
        public decimal RequestedUnusedLimit
        {
            get { return Math.Round(requestedUnusedLimit * requestedLimitCurrency.CRCF, 2); }
            private set { requestedUnusedLimit = value; RaisePropertyChanged(() => RequestedUnusedLimit); }
        }

        // <summary>Можно ли устанавливать запрашиваемый лимит</summary>
        public bool CanSetLimit
        {
            get { return canSetLimit; }
            private set { canSetLimit = value; RaisePropertyChanged(() => CanSetLimit); }
        }

        // <summary>Запрашиваемая валюта лимита</summary>
        public ICurrency RequestedLimitCurrency
        {
            get { return requestedLimitCurrency; }
            private set { requestedLimitCurrency = value; RaisePropertyChanged(() => RequestedLimitCurrency); }
        }

        // <summary>Валюта текущего лимита</summary>
        public ICurrency CurrentLimitCurrency
        {
            get { return currentLimitCurrency; }
            private set { currentLimitCurrency = value; RaisePropertyChanged(() => CurrentLimitCurrency); }
        }
        #endregion

        #region Переопределяемые методы

        /// <summary>Событие нажатия на OK</summary>
        protected override void OnOkCommand()
        {
            isOk = true;
            base.OnOkCommand();
        }

        /// <summary>Предикат выполнения метода OnOkCommand</summary>
        protected override bool OnCanOkCommand()
        {
            // Only USER_CANCEL entries are ignored. For example, a collection that holds just
            // USER_CANCEL still allows OK, while any L1900 error blocks it.
            IEnumerable<IError> err = ScriptState.ErrorCollection.Where(e => e.Code != "USER_CANCEL");
            return !IsRequestInProcess && err.Count() == 0;
        }

        /// <summary>Возвращает значение, указывающее, доступна ли команда закрытия вюшки</summary>
        /// <returns>True - команда закрытия формы доступна, False - недоступна</returns>
        protected override bool OnCanCloseCommand()
        {
            // Closing is blocked while the worker is running, so the provider is not released in
            // the middle of a request.
            return !IsRequestInProcess;
        }

        #endregion

        /// <summary>Переопределяемый метод инициализации вюшки</summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            try
            {
                // If resolution fails, U0001 is recorded with the missing type's name and the
                // activity terminates. In that case messageboxService stays null.
                messageboxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
            }
            catch (ResolutionFailedException ex)
            {
                ScriptState.AddError("U0001", ex.RequestedTypeName);
                Activity.Terminate();
            }
        }

        /// <summary>Метод непосредственного получения лимитов</summary>
        private void GetCurrentLimitExecute()
        {
            // The limit type comes from the activity's LTYP parameter. The same value is used
            // later when a limit is created.
            decimal ltyp = ((MigomLimitManagerPhaseActivity)Activity).LTYP.Value.Value;
            // Earlier errors are cleared on every reload, including the reload that
            // SetLimitExecute and BackSetLimitExecute perform.
            ScriptState.ErrorCollection.Clear();
            try
            {
                decimal? fixedLimit;
                decimal? unusedLimit;
                ICurrency currency;
                // Currency and the two amounts come back through out parameters for the current
                // department. They are applied only if the manager then holds an OBID.
                limitManager.GetCurrentLimits(ltyp, REnvironment.Current.Department.ID, out currency, out fixedLimit, out unusedLimit);
                if (limitManager.OBID != null)
                {
                    DoesCurrentLimitExist = true;
                    CurrentLimitCurrency = currency;
                    // A null part leaves the previously shown amount unchanged rather than setting
                    // it to zero.
                    if (fixedLimit != null)
                        FixedLimit = fixedLimit.Value;
                    if (unusedLimit != null)
                        UnusedLimit = unusedLimit.Value;
                }
                else
                {
                    // When there is no limit, the currency and the amounts keep whatever values
                    // they held before.
                    DoesCurrentLimitExist = false;
                }
            }
            catch (RGeneralException ex)
            {
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                // Errors are shown, but the activity is not terminated, so the form stays open.
                REnvironment.Current.ValidateResultForm.ShowErrors(ScriptState.ErrorCollection as RErrorCollection);
            }
        }

        /// <summary>Метод доступности команды непосредственного получения лимитов</summary>
        private bool GetCurrentLimitCanExecute()
        {
            return true;
        }

        /// <summary>Метод непосредственного запроса лимитов</summary>
        private void RequestLimitExecute()
        {
            // RunWorkerAsync throws if the worker is still busy, so a repeated click during a
            // request is ignored.
            if (!backgroundWorker.IsBusy)
            {
                ScriptState.ErrorCollection.Clear();
                IsRequestInProcess = true;
                // Set is disabled before the request starts, so a previously parsed result cannot
                // be applied while a new one is pending.
                CanSetLimit = false;
                backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>Метод доступности команды непосредственного запроса лимитов</summary>
        private bool RequestLimitCanExecute()
        {
            return !IsRequestInProcess;
        }

        /// <summary>Событие по завершении работы фонового процесса</summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // RequestLimitCanExecute and the OK and close predicates depend on this flag.
            // Requerying makes WPF re-evaluate command availability now rather than on the next
            // input event.
            IsRequestInProcess = false;
            Dispatcher.CurrentDispatcher.Invoke(new Action(() => System.Windows.Input.CommandManager.InvalidateRequerySuggested()));
            // Cancelled means DoWork caught an RGeneralException, and that case is handled there.
            if (!e.Cancelled)
            {
                // Any other exception thrown in DoWork arrives here as e.Error. Its message is
                // recorded under L1900.
                if (e.Error != null)
                {
                    ScriptState.ErrorCollection.Add(new RError("L1900", e.Error.Message));
                    REnvironment.Current.ValidateResultForm.ShowErrors(ScriptState.ErrorCollection as RErrorCollection);
                    return;
                }
                XDocument reply = (XDocument)e.Result;
                try
                {
                    // Only the first RqResult is read. If there is none, result is null, and the
                    // access below throws into the catch that reports a parse error.
                    var result = (from rqResult in reply.Descendants("RqResult")
                                  select new
                                  {
                                      status = rqResult.Element("Status"),
                                      comment = rqResult.Element("Comment")
                                  }).FirstOrDefault();
                    // The status must be exactly "Ok"; any other text is treated as a refusal.
                    if (result.status.Value == "Ok")
                    {
                        // Only the first PointOfService and its first Limit are used. A missing
                        // element or attribute that is read through .Value throws and is reported
                        // as a parse error.
                        var pointofservices = (from point in reply.Descendants("PointOfService")
                                                 select new
                                                 {
                                                     // internal_id and internal_name are the static
                                                     // attribute names declared at the end of the class.
                                                     // Only the LimitType attribute is read through
                                                     // .Value, so it is the only one that must be
                                                     // present.
                                                     ID = new { value = point.Element("ID").Value, 
                                                                internal_id = point.Element("ID").Attribute(internal_id) },
                                                     name = point.Element("Name").Value,
                                                     limits = from limit in point.Descendants("Limit")
                                                              select new
                                                              {
                                                                  limittype = new { value = limit.Element("LimitType").Value,
                                                                                    internal_id = limit.Element("LimitType").Attribute(internal_id).Value},
                                                                  currency = new { value = limit.Element("Currency").Value, 
                                                                                   internal_id = limit.Element("Currency").Attribute(internal_id),
                                                                                   internal_name = limit.Element("Currency").Attribute(internal_name)},
                                                                  fixedlimit = limit.Element("FixedLimit").Value,
                                                                  unusedlimit = limit.Element("UnusedLimit").Value
                                                              }
                                                 }).First();
                        var pointOfServiceLimit = pointofservices.limits.First();
                        // The currency is matched by comparing the Currency element text with
                        // ShortName.
                        RequestedLimitCurrency = RCurrencyCollection.CurrencyCollection.Find(currency => currency.ShortName == pointOfServiceLimit.currency.value);
                        // decimal.Parse uses the current culture. For example, "1500.50" can fail
                        // under a culture whose decimal separator is a comma, and that failure is
                        // reported as a parse error.
                        RequestedFixedLimit = decimal.Parse(pointOfServiceLimit.fixedlimit);
                        RequestedUnusedLimit = decimal.Parse(pointOfServiceLimit.unusedlimit);
                        // Set is enabled only after the currency and both amounts have been
                        // parsed.
                        CanSetLimit = true;
                    }
                    else
                    {
                        // A refusal reports the Comment text. If Comment is missing, the access
                        // throws into the parse-error catch.
                        ScriptState.ErrorCollection.Add(new RError("L1900", result.comment.Value));
                        REnvironment.Current.ValidateResultForm.ShowErrors(ScriptState.ErrorCollection as RErrorCollection);
                    }
                }
                catch (Exception)
                {
                    ScriptState.ErrorCollection.Add(new RError("L1900", "Ошибка разбора принятого XML ответа с параметрами лимита"));
                    REnvironment.Current.ValidateResultForm.ShowErrors(ScriptState.ErrorCollection as RErrorCollection);
                }
            }
        }


        /// <summary>Метод непосредственного запроса лимитов в отдельном потоке</summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аргументы события</param>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The department and user IDs are read on the worker thread. If the user ID is null,
            // .Value throws, and the exception reaches the completion handler as e.Error.
            decimal drid = REnvironment.Current.Department.ID;
            decimal? us = REnvironment.Current.User.ID;
            try
            {
                XDocument reply = limitManager.RequestParticipantLimits(drid, us.Value);
                // The reply is passed to the completion handler through e.Result.
                e.Result = reply;
            }
            catch (RGeneralException ex)
            {
                // After cancelling, the errors are added and shown only while the activity is
                // terminating. Otherwise this exception's errors are not recorded.
                e.Cancel = true;
                if (Activity.State == ActivityState.Terminating)
                {
                    ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                    REnvironment.Current.ValidateResultForm.ShowErrors(ScriptState.ErrorCollection as RErrorCollection);
                }
            }
        }

        /// <summary>Метод непосредственной установки запрашиваемого лимита</summary>
        private void SetLimitExecute()
        {
            // Set is disabled before any work, so a second click cannot start another transaction.
            // After a failure it stays disabled until a new request succeeds.
            CanSetLimit = false;
            provider.BeginTransaction(ScriptState);
            try
            {
                // A limit record is created only when none is known. Its new ID is stored on the
                // manager so that SetLimit and a later BackSetLimit use it.
                if (limitManager.OBID == null)
                {
                    decimal ltyp = ((MigomLimitManagerPhaseActivity)Activity).LTYP.Value.Value;
                    decimal obid = limitManager.CreateLimit(ScriptState.OPID
                                                            , ScriptState.PHID
                                                            , ScriptState.EMID
                                                            , ScriptState.SEID
                                                            , ScriptState.OWID
                                                            , ltyp
                                                            , requestedLimitCurrency.ID
                                                            , ScriptState.ODDT);
                    limitManager.OBID = obid;
                }
                // The raw, unscaled requested fixed amount is sent, and null is passed for the
                // other amount.
                limitManager.SetLimit(ScriptState.OPID, ScriptState.PHID, ScriptState.EMID, ScriptState.SEID, limitManager.OBID.Value, ScriptState.ODDT, requestedFixedLimit, null);
                // The reload runs before Commit. It catches its own RGeneralException, so a failed
                // reload does not roll back the set.
                GetCurrentLimitExecute();
                provider.Commit();
                messageboxService.Show("Лимит успешно установлен!", "Установка лимита");
                // The reload also clears errors. This second clear runs after the message box,
                // immediately before closing.
                ScriptState.ErrorCollection.Clear();
                // Marks isOk, so OnClose does not add USER_CANCEL.
                OnOkCommand();
            }
            catch (RGeneralException ex)
            {
                // The errors are kept, the transaction is rolled back and the errors are shown,
                // and the form stays open.
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                provider.Rollback();
                REnvironment.Current.ValidateResultForm.ShowErrors(ScriptState.ErrorCollection as RErrorCollection);
            }
        }

        /// <summary>Метод доступности команды непосредственной установки запрашиваемого лимита</summary>
        private bool SetLimitCanExecute()
        {
            // The same error filter as OK, plus the need for a fully parsed request and no running
            // worker.
            IEnumerable<IError> err = ScriptState.ErrorCollection.Where(e => e.Code != "USER_CANCEL");
            return CanSetLimit && !IsRequestInProcess && err.Count() == 0;
        }

        /// <summary>Метод отмены предыдущей установки лимита</summary>
        private void BackSetLimitExecute()
        {
            provider.BeginTransaction(ScriptState);
            try
            {
                // This needs an existing limit ID and a non-null SEID, because both are read
                // through .Value.
                limitManager.BackSetLimit(ScriptState.OPID, ScriptState.PHID, ScriptState.EMID, ScriptState.SEID.Value, limitManager.OBID.Value);
                provider.Commit();
                // Here the reload happens after Commit, whereas SetLimitExecute reloads before
                // committing.
                GetCurrentLimitExecute();
            }
            catch (Exception ex)
            {
                // Every exception type is caught here, and the exception is added through an
                // IError cast. Unlike SetLimitExecute, nothing is shown to the user.
                var err = ex as IError;
                ScriptState.ErrorCollection.Add(err);
                provider.Rollback();
            }
        }

        /// <summary>Метод доступности команды отмены предыдущей установки лимита</summary>
        private bool BackSetLimitCanExecute()
        {
            // Always available, whether or not a limit has been loaded or set.
            return true;
        }

        /// <summary>Метод по особому закрытию формы</summary>
        protected override void OnClose()
        {
            // On cancel, USER_CANCEL is recorded for the caller first.
            if (!isOk)
            {
                // The OK and Set predicates skip this code, so it does not block them.
                ScriptState.AddError("USER_CANCEL", "");
            }
            // The provider goes back to the pool before base.OnClose runs, on both the cancel path
            // and the OK path.
            REnvironment.Current.SaveProviderPool.ReleaseProvider(provider);
            base.OnClose();
        }

        #region приватные поля
        /// <summary>внутренний айдишник атрибута XML</summary>
        private static readonly string internal_id = "internal_id";
        /// <summary>параметр названия валюты</summary>
        private static readonly string internal_name = "internal_name";
        #endregion
    }
}
