/*
 * Builds the filter string and the data-grid view model for a list of financial messages. At
 * start, OnStarting calls SetReportParams. That method turns the list mode, taken from NMode or a
 * "tblmode" operation parameter, plus the operation's other parameters or its first document, into
 * a semicolon-separated "KEY=value" string. As side effects it fills IdRegister, StatusRegister,
 * TypeRegister, Opid, FilterBehavior and sometimes the window header. OnGetViewModel later loads
 * the report and collection, ends the activity on failure, and otherwise creates
 * RFinMessageListViewModel once with the resolved Mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperationActivities.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Business.BankOperation;

using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.Card.DALDAVEL;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{ 
    /// <summary>
    /// Активность "Список финансовых сообщений" и редактирование финансовых сообщений
    /// </summary>
    public class RFinMessageListActivity : DataGridActivity
    {
        #region Члены

        /// <summary>
        /// режим работы со списком
        /// </summary>
        NumberWrapper _nmode;
        
        #endregion // Члены

        #region Конструктор/Деструктор

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="scriptState">состояние сценария операции</param>
        public RFinMessageListActivity(IScriptState scriptState)
            : base(scriptState)
        {
            // начальная инициализация
            ReportName = new StringWrapper("tblFinMessageList");
        }

        #endregion // Конструктор/Деструктор
        
        #region Параметры

        /// <summary>
        /// [link] режим работы со списком
        /// </summary>
        [ActivityParameter(AlternativeName = "Режим")]
        public NumberWrapper NMode
        {
            get { return _nmode; }
            set
            {
                _nmode = value;
                // Both NMode and Mode are announced as changed, because Mode has no setter and is
                // computed from NMode on every read.
                NotifyPropertyChanged(() => NMode);
                NotifyPropertyChanged(() => Mode);
            }
        }

        /// <summary>
        /// [link] режим работы со списком
        /// </summary>
        public TransactionListWorkingMode Mode
        {
            get
            {
                // если режим работы со списком не установлен, то он по умолчанию - справочник
                if (NMode == null || NMode.Value == null)
                    return TransactionListWorkingMode.Reference;
                // A null wrapper or empty value gives Reference; otherwise the decimal is
                // truncated toward zero to Int32 before the enum cast, so 1.9 maps to the member
                // numbered 1.
                return (TransactionListWorkingMode)(Int32)NMode.Value;
            }
        }

        /// <summary>
        /// идентификатор регистра
        /// </summary>
        public Nullable<Decimal> IdRegister { get; set; }

        /// <summary>
        /// статус регистра
        /// </summary>
        public Nullable<Int16> StatusRegister { get; set; }

        /// <summary>
        /// тип регистра
        /// </summary>
        public Nullable<Int16> TypeRegister { get; set; }

        /// <summary>
        /// идентификатор операции (фазы или операции)
        /// </summary>
        public Nullable<Decimal> Opid { get; set; }

        /// <summary>
        /// Получить модель представления активности.
        /// </summary>
        /// <returns><see cref="RFinMessageListViewModel"/></returns>
        protected override IViewModel OnGetViewModel()
        {
            // Any exception while loading the report and collection ends the activity. It is
            // recorded under ERROR_PARAMS unless it is RTerminateActivityException, and null is
            // returned instead of a view model.
            try
            {
                // устанавливаем отчет
                SetReportAndCollection();
            }
            catch (Exception error)
            {
                // заведем ошибку
                if (!(error is RTerminateActivityException))
                    ScriptState.AddError("ERROR_PARAMS", error.Message);

                // завершим выполнение операции
                Terminate();
                return null;
            }

            // если модель представления не установлена и отчет успешно определен, то создаем модель представления
            if (dataGridViewModel == null)
            {
                // The view model is created only on the first successful call and then reused
                // through the dataGridViewModel field, so the Mode passed here is the one in
                // effect at that first call.
                dataGridViewModel = new RFinMessageListViewModel(this, SqlCollection, Report,  Mode);
            }

            // устанавливаем заголовок окна
            if (PhaseWindowHeader != null && !PhaseWindowHeader.IsNull && dataGridViewModel != null &&
                !String.IsNullOrWhiteSpace(PhaseWindowHeader.Value))
                dataGridViewModel.Title = PhaseWindowHeader.Value;

            // в режиме выбора со справочника, устанавливаем атрибуты для кнопок
            if (SetDefaultSettingOnStart != null && !SetDefaultSettingOnStart.IsNull)
                dataGridViewModel.SetDefaultSettingOnStart = SetDefaultSettingOnStart.Value.Value;

            // возвращаем модель представления
            return dataGridViewModel;
        }

        /// <summary>
        /// вернуть вид
        /// </summary>
        protected override IView OnGetView()
        {
            return base.OnGetView();
        }
        
        /// <summary>
        /// действия при старте активности
        /// </summary>
        /// <param name="parameters">параметры из операционного движка</param>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // если вид отчета не задан(скрипт не обработан), то формируем параметры вида отчета
            if (String.IsNullOrEmpty(Report_Parameters))
            {
                // SetReportParams runs only while Report_Parameters is empty. With a preset
                // string, mode remapping and filter building are skipped, and Opid, IdRegister and
                // FilterBehavior keep their previous values.
                Report_Parameters = SetReportParams(ScriptState);
            }

            // This is read after SetReportParams because that call may rewrite NMode, and Mode is
            // derived from it.
            Select_Object = Mode == TransactionListWorkingMode.SelectTransactions;

            // если заголовок окна не задан - задаем его
            if (PhaseWindowHeader == null || PhaseWindowHeader.IsNull)
            {
                // The default header is applied only when no header is set, so a register header
                // set earlier by SetReportParams for btchlist or a type 1036 document is kept.
                PhaseWindowHeader = new StringWrapper("Редактирование сообщений");                
            }
            // The base start-up runs last, once the report parameters, selection flag and header
            // are in place.
            base.OnStarting(parameters);
        }

        /// <summary>
        /// определить параметры для вида отчета
        /// </summary>
        protected virtual string SetReportParams(IScriptState scriptState)
        {
            var params_ = String.Empty;

            // An explicit NMode value takes precedence over the tblmode operation parameter.
            if (NMode != null && !NMode.IsNull && NMode.Value.HasValue)
            {
                // приводим режим работы в обозначения справочника. Пока не понятно это временный костыль или окончательная реализация.
                var nmode = (Int32)NMode.Value.Value;
                // Maps -2 to 2, 4 to 1 and every other value to 0, after truncation, so 4.5
                // becomes 1. The wrapper's Value is changed in place and does not pass through the
                // NMode setter.
                if(nmode == -2)
                    NMode.Value = 2;
                else if (nmode == 4)
                    NMode.Value = 1;
                else
                    NMode.Value = 0;

                // Example: NMode 4 produces "NMODE=1".
                params_ = "NMODE=" + NMode.Value;
            }
            else
            {
                // Without NMode, the first parameter named exactly tblmode supplies the mode text
                // unchanged; if there is none, the string starts with "NMODE=0".
                var tblmode = scriptState.BankOperation.Parameters.FirstOrDefault(p => p.Name == "tblmode");
                // NMode is then rebuilt from tblmode if it parses as a decimal, otherwise from 0.
                // This value is not remapped like an explicit NMode, so tblmode "4" gives both
                // Mode 4 and "NMODE=4".
                if (tblmode != null)
                    params_ = "NMODE=" + tblmode.Value;
                else
                    params_ = String.Format("NMODE={0}", Decimal.Zero);

                // проверим, возможно режим редактирования перешел из параметров. Для совместимости со старыми написанными скриптами.
                NMode = tblmode != null && Decimal.TryParse(tblmode.Value, out var denmode) ? new NumberWrapper(denmode) : new NumberWrapper(Decimal.Zero);                
            }

            // In Processing mode Opid comes from the script state, using PRID when it is positive
            // and OPID otherwise. The opidlist case can fill Opid only when this leaves it null.
            if (Mode == TransactionListWorkingMode.Processing)
            {
                Opid = (ScriptState.PRID > 0) ? ScriptState.PRID : ScriptState.OPID;
            }

            // перебираем параметры, из которых не управляем режимом открытия отчета
            if (scriptState.BankOperation.Parameters.Any(p => !p.Name.Contains("tblmode")))
            {
                // Every parameter whose name does not contain tblmode is visited in order. Names
                // the switch does not match append nothing.
                foreach (var currentBop in scriptState.BankOperation.Parameters.Where(p => !p.Name.Contains("tblmode")))
                {
                    string paramName = currentBop.Name;
                    string paramValue = currentBop.Value;
                    bool isExclude = false;
                    // A leading ~ is stripped and marks an exclusion, written as KEY^R instead of
                    // KEY; for example strflist "~7" appends ";MESSAGECODE^R=7".
                    if (paramValue.StartsWith("~"))
                    {
                        paramValue = paramValue.Remove(0, 1);
                        isExclude = true;
                    }

                    switch (paramName)
                    {
                        case "strflist":
                            params_ += isExclude ? ";MESSAGECODE^R=" + paramValue : ";MESSAGECODE=" + paramValue;
                            break;
                        case "btchlist":
                            // btchlist always writes the ^R form and ignores the ~ flag, and the
                            // same value also goes to C14MBNM_OP.
                            params_ += ";S01BTCH^R=" + paramValue + ";C14MBNM_OP=" + paramValue;
                            // Only a FormatException is handled here, by showing an error box and
                            // clearing IdRegister. The filter and the header below still use the
                            // raw value.
                            try { IdRegister = Convert.ToDecimal(paramValue); }
                            catch (FormatException) { 
                                MessageBox.Show("Не удалось определить идентификатор регистра(пакета)", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK)
                                ;
                                IdRegister = null; }
                            // задаем свой заголовок окна
                            PhaseWindowHeader = new StringWrapper("Редактирование сообщений реестра " + paramValue);
                            break;
                        case "Register_state":
                            // Register_state and Register_type ignore the ~ flag. Their raw values
                            // enter the filter even when the Int16 parse fails and leaves the
                            // property null.
                            params_ += ";C14BSTC_OP=" + paramValue;
                            try { StatusRegister = Convert.ToInt16(paramValue); }
                            catch (FormatException) { StatusRegister = null; }
                            break;
                        case "Register_type":
                            params_ += ";C14MBTP_OP=" + paramValue;
                            try { TypeRegister = Convert.ToInt16(paramValue); }
                            catch (FormatException) { TypeRegister = null; }
                            break;
                        case "psfllist":
                            // In Processing mode psfllist, scdelist and tprflist are always
                            // written in the ^R form, whether or not ~ was given.
                            params_ += (Mode == TransactionListWorkingMode.Processing || isExclude) ? ";CARDPROGRAMCODE^R=" + paramValue : ";CARDPROGRAMCODE=" + paramValue;
                            break;
                        case "scdelist":
                            params_ += (Mode == TransactionListWorkingMode.Processing || isExclude) ? ";S01SCDE^R=" + paramValue : ";S01SCDE=" + paramValue;
                            break;
                        case "tprflist":
                            params_ += (Mode == TransactionListWorkingMode.Processing || isExclude) ? ";TPRF^R=" + paramValue : ";TPRF=" + paramValue;
                            break;
                        case "typelist":
                            params_ += isExclude ? ";CBTYPE^R=" + paramValue : ";CBTYPE=" + paramValue;
                            break;
                        case "dpidlist":
                            params_ += isExclude ? ";S19DPID^R=" + paramValue : ";S19DPID=" + paramValue;
                            break;
                        case "opidlist":
                            //Возможна ситуация, когда без ФБО, после реестра приходит batchid документа реестра.
                            if (!Opid.HasValue && Mode == TransactionListWorkingMode.Processing)
                            {
                                // Opid is taken from opidlist only in Processing mode when the
                                // script state gave none, and a non-numeric value leaves it null.
                                // The filter is appended in either case.
                                try { Opid = Convert.ToDecimal(paramValue); }
                                catch (FormatException) { Opid = null; }
                            }

                            params_ += isExclude ? ";S01OPID^R=" + paramValue : ";S01OPID=" + paramValue;
                            break;
                        case "p038list":
                            params_ += isExclude ? ";AUTHCODE^R=" + paramValue : ";AUTHCODE=" + paramValue;
                            break;
                        case "p002list":
                            params_ += isExclude ? ";CARDNUMBER^R=" + paramValue : ";CARDNUMBER=" + paramValue;
                            break;
                        case "p041list":
                            params_ += isExclude ? ";TERMINAL^R=" + paramValue : ";TERMINAL=" + paramValue;
                            break;
                        case "p011list":
                            params_ += isExclude ? ";S01P011^R=" + paramValue : ";S01P011=" + paramValue;
                            break;
                        case "p012":
                            // The single p012 value serves as both ends of the OPERDATE range;
                            // lcdt does the same for LOCALDATE.
                            params_ += ";OPERDATE_FROM=" + paramValue + ";OPERDATE_TO=" + paramValue;
                            break;
                        case "lcdt":
                            params_ += ";LOCALDATE_FROM=" + paramValue + ";LOCALDATE_TO=" + paramValue;
                            break;
                        case "p031list":
                            params_ += isExclude ? ";S01P031^R=" + paramValue : ";S01P031=" + paramValue;
                            break;
                    }
                }

            // FilterBehavior is 0 whenever at least one non-tblmode parameter exists, even if none
            // matched the switch.
            FilterBehavior = new NumberWrapper(Decimal.Zero);
            }
            else if (scriptState.OperationDocuments.Any())
            {
                // Without such parameters, only the first operation document is read, and its
                // primary object type chooses the filter.
                var earn_doc = scriptState.OperationDocuments[0];
                if (earn_doc.PrimaryObjectTypeID== 1036)
                {
                    // For type 1036 the object ID filters S01BTCH^R and C14MBNM_OP, becomes
                    // IdRegister and appears in the header, which OnStarting then keeps.
                    params_ += ";S01BTCH^R=" + earn_doc.PrimaryObjectID + ";C14MBNM_OP="+ earn_doc.PrimaryObjectID;
                    IdRegister = earn_doc.PrimaryObjectID;
                PhaseWindowHeader = new StringWrapper("Редактирование сообщений реестра " + earn_doc.PrimaryObjectID);
                    FilterBehavior = new NumberWrapper(Decimal.Zero);
                }
                else if (earn_doc.PrimaryObjectTypeID== 1223)
                {
                    // For type 1223 only S01BTCH^R is filtered and a fixed header is set;
                    // IdRegister stays unset.
                    params_ += ";S01BTCH^R=" + earn_doc.PrimaryObjectID ;
                    PhaseWindowHeader = new StringWrapper("Список сообщений");
                    FilterBehavior = new NumberWrapper(Decimal.Zero);
                }
                else
            {
                    // Any other type filters MESSAGECODE by the object ID. FilterBehavior is 0 for
                    // a positive ID and 1 otherwise, so ID 0 appends ";MESSAGECODE=0" with
                    // FilterBehavior 1.
                    params_ += ";MESSAGECODE=" + earn_doc.PrimaryObjectID;
                    FilterBehavior = (earn_doc.PrimaryObjectID > 0) ? new NumberWrapper(Decimal.Zero) : new NumberWrapper(Decimal.One);
                }
            }
            else
            {
                // With no such parameters and no documents, only the mode reaches the string and
                // FilterBehavior is 1.
                FilterBehavior = new NumberWrapper(Decimal.One);
            }
            

            // The result always starts with "NMODE=..." and is followed by zero or more
            // ";KEY=value" pairs in parameter order.
            return params_;
        }

        #endregion // Методы
    }
}
