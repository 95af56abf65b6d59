using System;
using System.Collections.Generic;
using System.Data;

using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Client;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ReportGeneration;
using QUARATOR.Unity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common.Data;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Business.ProviderServices;


namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    public class DistributePaymentViewModel : RBaseEditablePhaseViewModel
    {
        private IOperationEngineActivity getClientActivity;                                                   // для получения плательщика (и его документов)
        private RHistoricalClient _AgreesOwner;                                                               // владелец договора, может быть как клиентом, так и депозитором(с возможным полиморфизмом - от ссылки на контрагента)
        private RClientSourceDoc _NewSourceDoc;
        private bool _SelectDocHawError;
        private RCurrencyCollection _accessibleCurrencies;                                                    // коллекция доступных валют
        private RReportContext reportContext;                                                                 // используется для корректного получения контекста отчета (вместо стандартного метода RBaseEditablePhase.CreateReportContext() , который не может получить контекст процесса с учетом переданных ему параметров)
        private decimal _SummaryDebt;
        private bool _ClientEnable;
        private IOperationDocument _OperDoc;

        #region Конструктор(ы)

        public DistributePaymentViewModel(IActivity activity)
            : base(activity)
        {

        }

        #endregion

        #region Свойства
        public RHistoricalClient AgreesOwner
        {
            get { return _AgreesOwner; }
        }

        public RClientIdentDoc DefaultDoc
        {
            get { return AgreesOwner.Client.IdentDocs.MainDocument; }
        }

        /// <summary>
        /// Новый документ-основание
        /// </summary>
        public RClientSourceDoc NewSourceDoc
        {
            get { return _NewSourceDoc; }
            set 
            { _NewSourceDoc = value;
            NotifyPropertyChanged("NewSourceDoc");
            }
        }

        /// <summary>
        /// Признак ошибки документа
        /// </summary>
        public bool SelectDocHawError
        {
            get { return _SelectDocHawError; }
            set { _SelectDocHawError = value; }
        }
        /// <summary>
        /// Документ посетителя
        /// </summary>
        public RHistoricalClientIdentDoc SelectDoc
        {
            get { return NewSourceDoc.SelectedClientIdentDoc; }
            set
            {
                // Whenever the value is null the error is recorded and the flag is set, so
                // OnCanOkCommand blocks moving on.
                if (value == null)
                {
                    this.AddError("SelectDoc", new RError("TEXT", "Не указан документ посетителя"));
                    SelectDocHawError = true;
                }
                else
                {
                    this.RemoveError("SelectDoc");
                    SelectDocHawError = false;
                }

                base.RaisePropertyChanged("SelectDoc");
                base.RaisePropertyChanged("SelectDocHawError");
                // The value is stored after the change notifications are raised, so a binding that
                // rereads SelectDoc straight away still sees the old document.
                NewSourceDoc.SelectedClientIdentDoc = value;
            }
        }

        /// <summary>
        /// Отделение
        /// </summary>
        public RDepartment Department
        {
            get { return REnvironment.Current.Department as RDepartment; }
        }

        public RCurrencyCollection AccessibleCurrencies
        {
            get
            {
                // Computed once, on first access. The department's own currencies take priority;
                // otherwise the general servicing collection is used.
                if (_accessibleCurrencies == null)
                {
                    if (Department.DepartmentCurrencies.Count > 0)
                        _accessibleCurrencies = new RCurrencyCollection(Department.DepartmentCurrencies);
                    else
                        _accessibleCurrencies = RCurrencyCollection.CurrencyServicingCollection;
                }
                return _accessibleCurrencies;
            }
        }

        /// <summary>
        /// Контекст отчета
        /// </summary>
        public RReportContext ReportContext
        {
            get
            {
                // Built once and cached. Later changes to the client or currency do not rebuild
                // the parameters, and the CollectionFilled handler is attached only once.
                if (reportContext == null)
                {
                    reportContext = new RReportContext();
                    try { reportContext.ReportName = ((DistributePaymentActivity)Activity).ReportName.Value; }
                    catch (Exception) { reportContext.ReportName = string.Empty; }
                    // Empty activity parameters, or ones that throw, fall back to the fixed report
                    // names here and below.
                    if (reportContext.ReportName == string.Empty) reportContext.ReportName = "ClientDebtSummary"; // значение по умолчанию

                    // параметр "Название отчета в программном компоненте"
                    string valueStr = string.Empty;
                    try { valueStr = ((DistributePaymentActivity)Activity).ReportDebtName.Value; }
                    catch (Exception) { valueStr = string.Empty; }
                    if (valueStr == string.Empty) valueStr = "ClientDebtSumm"; // значение по умолчанию
                    reportContext.ParameterList.Add(new NamedValue(valueStr, "NameReport"));

                    // Параметры отчета : CLID (id Клиента) и CURC (id валюты)
                    NamedValue currencyParameter = new NamedValue(NewSourceDoc.Sum.Currency.ID.ToString(), "CURC");
                    reportContext.ParameterList.Add(currencyParameter);
                    valueStr = CydaLixReport.GetParameterString(
                            new List<NamedValue>()
                            {
                                new NamedValue( AgreesOwner.ClientId.ToString(),"CLID"),
                                currencyParameter
                            });
                    reportContext.ParameterList.Add(new NamedValue(valueStr, "ParamReport"));

                    //для отображения контекста отчета в представлении
                    reportContext.ScriptState = ScriptState;

                    //Назначим обработчик, который будет запускаться, когда отчет построит выборку
                    reportContext.CollectionFilled += new EventHandler(Report_CollectionFilled);
                }

                return reportContext;
            }
        }

        /// <summary>
        /// Обработчик, который отработает после построения отчета. Нужен для определения суммы долга клиента.
        /// Сумма по умолчанию берется из строки с признаком DEFAULT, общая задолженность - из строки с признаком MAX.
        /// Если сумма по умолчанию равна нулю, то она принимается равной общей задолженности.
        /// </summary>
        private void Report_CollectionFilled(object sender, EventArgs e)
        {
            DataTable resultTable = reportContext.SqlCollection.ResultTable;
            
            // Both figures are zeroed before the scan, so values left from an earlier fill never
            // carry over when a flag is missing.
            NewSourceDoc.Sum.Amount = 0;
            _SummaryDebt = 0;
            foreach (DataRow row in resultTable.Rows)
            {
                string flag = (string)row["FLAG"];
                if (flag == "DEFAULT")   // выбираем по признаку типа задолженности, а не по номеру строки
                {
                    // The DEFAULT amount is written in minimal units, while the reset above
                    // cleared Amount. If several rows carry the same flag, the last one wins, for
                    // DEFAULT here and for MAX below.
                    NewSourceDoc.Sum.AmountInMinimalUnit = (decimal)row["DEBTSUM"];
                }

                if (flag == "MAX")
                {
                    _SummaryDebt = (decimal)row["DEBTSUM"]; 
                }
            }

            // Если общая задолженность не найдена, то она берется из последней строки выборки
            if (_SummaryDebt == 0 && resultTable.Rows.Count > 0)
            {
                // Fallback when no MAX row gave a nonzero total: the last row's DEBTSUM becomes
                // the total debt. An empty result table has no last row, so the fallback is
                // skipped there.
                _SummaryDebt = (decimal)resultTable.Rows[resultTable.Rows.Count - 1]["DEBTSUM"];
            }


            // если в качестве задолженности по умолчанию вернулся нуль, то будем считать задолженностью общую задолженность

            if (NewSourceDoc.Sum.AmountInMinimalUnit == 0)
            {
                // Заполняем сумму значением равным общей задолженности
                NewSourceDoc.Sum.AmountInMinimalUnit = _SummaryDebt;
            }

            // Routed through the UserSumm setter, not the field, so the proposed amount is checked
            // against the debt and the error state matches it.
            UserSumm = NewSourceDoc.Sum.Amount;
        }

        public Decimal? UserSumm
        {
            get { return NewSourceDoc.Sum.Amount; }
            set
            {
                NewSourceDoc.Sum.Amount = value;

                // если сумма не заявлена ИЛИ превышает задолженность, то
                // данная сумма не может быть принята
                string message;
                // The amount is accepted only when it is non-null, positive, and not above the
                // total debt. The comparison uses minimal units on both sides, because
                // _SummaryDebt is stored in minimal units.
                if (value != null && NewSourceDoc.Sum.AmountInMinimalUnit <= _SummaryDebt && value > 0)
                {
                    RemoveError("UserSumm");
                }
                else
                {
                    // The message order matters. A positive value that failed can only exceed the
                    // debt. For null or non-positive input, a zero debt says nothing is owed;
                    // otherwise it says no amount was entered.
                    message = value > 0 ? "Заявленная сумма превышает задолженность" :
                        _SummaryDebt == 0 ? "Средства для погашения не требуются!" :
                                                    "Сумма взноса не заявлена";
                    AddError("UserSumm", new RError("TEXT", message));
                }

                RaisePropertyChanged("UserSumm");
            }
        }
        

        public Decimal SummaryDebt
        {
            // _SummaryDebt is kept in minimal units; multiplying by the currency's CRCF gives the
            // figure shown to the user.
            get { return _SummaryDebt * NewSourceDoc.Sum.Currency.CRCF; }
        }

        /// <summary>
        /// Кнопка "Ввод Плательщика" доступна только при отсутствии ввеленного плательщика
        /// </summary>
        public bool ClientEnable
        {

            get { return _ClientEnable; }
            set { _ClientEnable = value; base.RaisePropertyChanged("ClientEnable"); }
        }        

        #endregion

        protected override void OnInitialize()
        {
            try
            {
                // Первый вызов обязательно
                base.OnInitialize();

                // This phase works with exactly one operation document; any other count stops the
                // activity.
                if (ScriptState.OperationDocuments.Count != 1)
                    throw new RGeneralException(new RError("R0163", ScriptState.OPID.ToString()));


                _OperDoc = ScriptState.OperationDocuments[0];


                _NewSourceDoc = new RClientSourceDoc(true);
                // The source document shares its ID with the operation document, which ties the
                // saved record to this operation.
                _NewSourceDoc.ID = _OperDoc.ID;

                // выбираем владельца договора
                _AgreesOwner = RHistoricalClient.GetHistoricalClient(_OperDoc.PrimaryObjectID);

                /////// инициализация основания
                NewSourceDoc.Client = AgreesOwner;
                //проставляем сумму в валюте по умолчанию (программно код = 810).

                NewSourceDoc.Sum.Currency.ID = 810;

                // сбрасываем выбранный документ клиента. При инициализации - плательщик/посетитель не задан
                SelectDoc = null;
                

                // Включим поддержку стандартного UserConfirmation, через EventCore.
                UseStandardUserConfirmFramework = true;

                
            }
            catch (RGeneralException ge)
            {
                // Initialization errors are shown and copied to the script state before the
                // activity ends, so callers can see why it ended.
                ShowErrors(ge.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(ge.ErrorCollection);
                Activity.Terminate();
            }
        }


        

        #region Ввод плательщика/ клиента
        /// <summary>
        /// Очистка данных по клиенту-плательщику
        /// </summary>
        private void ClearClient()
        {
            // An empty client object replaces the payer instead of null, so code that reads
            // NewSourceDoc.Client still gets an object.
            NewSourceDoc.Client = new RHistoricalClient(true);
            ClientEnable = true;
        }
        /// <summary>
        /// Получение данных по клиенту-плательщику
        /// </summary>
        private void GetClient()
        {
            // The "enter payer" button stays disabled while the client lookup runs and after a
            // payer is obtained; only ClearClient enables it again.
            ClientEnable = false;
            // Список аргументов OE
            RNamedNullableValueListBase args = new RNamedNullableValueList();
            ITypicalOperation operation = RTypicalOperation.GetOperation(TypicalOperationSystemName.PO_GetClientOperation);
            getClientActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
            getClientActivity.Terminated += new TerminateEventHandler(GetClientActivity_Terminated);
            getClientActivity.Start(operation, args);
        }

        /// <summary>
        /// Обработчик, отрабатывающий при завершении ввода данных плательщика
        /// </summary>
        /// <param name="sender"></param>
        private void GetClientActivity_Terminated(IActivity sender)
        {
            // Unsubscribe first, so a later GetClient run never triggers this handler twice on one
            // activity instance.
            getClientActivity.Terminated -= GetClientActivity_Terminated;

            // если пользователь отменил ввод счета, то ОЕ отдает ZERO результат
            if (sender.Result.Status == ActivityResultStatus.Successful)
            {
                decimal payerID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                // A successful result with ID 0 means nothing was chosen, so the current payer is
                // kept.
                if (payerID != 0)
                {
                    // если что-то выбрали, то делаем это текущим
                    NewSourceDoc.Client = RHistoricalClient.GetHistoricalClient(payerID);
                }
            }
        }
        #endregion

        /// <summary>
        /// Сохранение данных по текущей фазе 
        /// </summary>
        /// <param name="p"></param>
        private void SavePhase(IRSaveProvider p)
        {
            try
            {
                NewSourceDoc.Save(p);
            }
            catch (RGeneralException ge)
            {
                throw ge;
            }
        }

        /// <summary>
        /// Нажатие на кнопку "Далее". Переход на следующую фазу
        /// </summary>
        /// <param name="param"></param>
        protected override void OnOkCommand(Object param)
        {
            base.OnOkCommand(param);
        }

        /// <summary>
        /// Сохранение фазы
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="commandParam"></param>
        protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {
            // The source document is saved before the base save runs.
            SavePhase(provider);
            base.VirtOnSave(provider, commandParam);
        }

        /// <summary>
        /// Запуска операции
        /// </summary>
        protected override void OnOkCommand()
        {
            ScriptState.ErrorCollection.Add(new RError("USER_CANCEL"));
        }

        /// <summary>
        /// Пользователь отрицательно ответил на переход на следующую фазу; Все, возврат управления в клиента.
        /// </summary>
        protected override void OnCloseCommand()
        {
            //наличие ошибок приведет к тому, что при сохранении документа выдастсязапрос на его отмену
            ScriptState.ErrorCollection.Clear();
            ScriptState.ErrorCollection.Add(new RError("USER_CANCEL"));
            base.OnCloseCommand();
        }

        /// <summary>
        /// Если вернется true, то активизируется кнопка перехода далее
        /// </summary>
        protected override bool OnCanOkCommand(Object param)
        {
            //Если коллекция ошибка пуста, то кнопка активна.
            return GetTemporaryErrors.Count == 0;
        }

        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand();
        }

        // Команда "Очистить"
        public System.Windows.Input.ICommand ClearPayerClientCommand
        {
            // Each read creates a new command object.
            get { return new RDelegateCommand(() => ClearClient()); }
        }

        // Команда "Ввести плательщика"
        public System.Windows.Input.ICommand GetPayerClientCommand
        {
            get { return new RDelegateCommand(() => GetClient()); }
        }
    }
}
