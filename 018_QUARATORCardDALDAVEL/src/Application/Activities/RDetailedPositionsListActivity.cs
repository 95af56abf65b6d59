using System;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Activity.Core;
using QUARATOR.BankOperationActivities.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core.BackgrounEtl;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

using QUARATOR.Card.DALDAVEL.Application.ViewModels;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    /// <summary>
    /// Активность "Список записей ВС карты с детализацией"
    /// </summary>
    public class RDetailedPositionsListActivity : DataGridActivity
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
        public RDetailedPositionsListActivity(IScriptState scriptState)
            : base(scriptState)
        {
            // начальная инициализация
            ReportName = new StringWrapper("tblDetailedPositions");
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
                NotifyPropertyChanged(() => NMode);
                // Mode is computed from NMode, so listeners bound to Mode are told to refresh
                // whenever NMode is replaced.
                NotifyPropertyChanged(() => Mode);
            }
        }

        /// <summary>
        /// [link] режим работы со списком
        /// </summary>
        public DetailedPositionsWorkingMode Mode
        {
            get
            {
                // если режим работы со списком не установлен, то он по умолчанию - справочник
                if (NMode == null || NMode.Value == null)
                    return DetailedPositionsWorkingMode.Reference;
                // The stored number is truncated to Int32 and cast without a range check, so a
                // value outside the enum yields an unnamed enum value.
                return (DetailedPositionsWorkingMode)(Int32)NMode.Value;
            }
        }

        /// <summary>
        /// идентификатор операции (фазы или операции)
        /// </summary>
        public Nullable<Decimal> Opid { get; set; }
        
        protected override IViewModel OnGetViewModel()
        {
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
                // Returning null after Terminate means no view model is built when the report
                // could not be set up.
                return null;
            }

            // если модель представления не установлена и отчет успешно определен, то создаем модель представления
            if (dataGridViewModel == null)
            {
                // The view model is created once and reused, so a later change of Mode does not
                // reach an existing view model.
                dataGridViewModel = new RDetailedPositionsListViewModel(this, SqlCollection, Report, Mode);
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
                // Report parameters are built only on the first start; an already filled
                // Report_Parameters is kept as is.
                Report_Parameters = SetReportParams(ScriptState);
            }

            // This reads Mode after SetReportParams, which may have remapped or replaced NMode.
            Select_Object = Mode == DetailedPositionsWorkingMode.SelectTransactions;

            // если заголовок окна не задан - задаем его
            if (PhaseWindowHeader == null || PhaseWindowHeader.IsNull)
            {
                PhaseWindowHeader = new StringWrapper("Список принятых уведомлений");                
            }

            base.OnStarting(parameters);
        }

        /// <summary>
        /// определить параметры для вида отчета
        /// </summary>
        protected virtual string SetReportParams(IScriptState scriptState)
        {
            var params_ = String.Empty;

            if (NMode != null && !NMode.IsNull && NMode.Value.HasValue)
            {
                // приводим режим работы в обозначения справочника. Пока не понятно это временный костыль или окончательная реализация.
                var nmode = (Int32)NMode.Value.Value;
                // The incoming mode is remapped in place: -2 becomes 2, 4 becomes 1, any other
                // value becomes 0. For example, NMode 4 is rewritten to 1 and yields "NMODE=1".
                if (nmode == -2)
                    NMode.Value = 2;
                else if (nmode == 4)
                    NMode.Value = 1;
                else
                    NMode.Value = 0;
                
                params_ = "NMODE=" + NMode.Value;
            }
            else
            {
                // Without an explicit mode, the "tblmode" operation parameter is used. Its raw
                // text goes into NMODE, while NMode becomes its parsed number, or zero if it is
                // absent or not numeric.
                var tblmode = scriptState.BankOperation.Parameters.FirstOrDefault(p => p.Name == "tblmode");
                if (tblmode != null)
                    params_ = "NMODE=" + tblmode.Value;
                else
                    params_ = String.Format("NMODE={0}", Decimal.Zero);

                // проверим, возможно режим редактирования перешел из параметров. Для совместимости со старыми написанными скриптами.
                NMode = tblmode != null && Decimal.TryParse(tblmode.Value, out var denmode) ? new NumberWrapper(denmode) : new NumberWrapper(Decimal.Zero);                
            }

            if (Mode == DetailedPositionsWorkingMode.Processing)
            {
                // In processing mode, the phase id takes precedence over the operation id when it
                // is positive.
                Opid = (ScriptState.PRID > 0) ? ScriptState.PRID : ScriptState.OPID;
            }

            // перебираем параметры, из которых не управляем режимом открытия отчета
            if (scriptState.BankOperation.Parameters.Any(p => !p.Name.Contains("tblmode")))
            {
                // Any parameter whose name contains "tblmode" is skipped, not only the one named
                // exactly "tblmode". Unknown names are ignored.
                foreach (var currentBop in scriptState.BankOperation.Parameters.Where(p => !p.Name.Contains("tblmode")))
                {
                    string paramName = currentBop.Name;
                    string paramValue = currentBop.Value;
                    bool isExclude = false;
                    // A leading "~" marks an exclusion filter. The "~" is stripped and the field
                    // gets the "^R" suffix, so "~5" on seidlist yields ";SEID^R=5".
                    if (paramValue.StartsWith("~"))
                    {
                        paramValue = paramValue.Remove(0, 1);
                        isExclude = true;
                    }

                    switch (paramName)
                    {
                        case "seidlist":
                            params_ += isExclude ? ";SEID^R=" + paramValue : ";SEID=" + paramValue;
                            break;
                        case "psfllist":
                            // Processing mode always turns the program and scde filters into
                            // exclusions, whether or not a "~" was given.
                            params_ += (Mode == DetailedPositionsWorkingMode.Processing || isExclude) ? ";PSFL^R=" + paramValue : ";PSFL=" + paramValue;
                            break;
                        case "scdelist":
                            params_ += (Mode == DetailedPositionsWorkingMode.Processing || isExclude) ? ";SCDE^R=" + paramValue : ";SCDE=" + paramValue;
                            break;
                        case "dpidlist":
                            params_ += isExclude ? ";DPID^R=" + paramValue : ";DPID=" + paramValue;
                            break;
                        case  "opidlist":
                            //Возможна ситуация, когда без ФБО, после реестра приходит batchid документа реестра.
                            if (!Opid.HasValue && Mode == DetailedPositionsWorkingMode.Processing)
                            {
                                // Opid is taken from opidlist only if processing mode did not
                                // already set it, and only when the text parses as a number.
                                try { Opid = Convert.ToDecimal(paramValue); }
                                catch (FormatException) { Opid = null; }
                            }
                            params_ += isExclude ? ";OPID^R=" + paramValue : ";OPID=" + paramValue;
                            break;
                        case "trantype":
                            params_ += isExclude ? ";TranzType^R=" + paramValue : ";TranzType=" + paramValue;
                            break;
                    }
                }

                // FilterBehavior is 0 when at least one non-mode parameter exists, and 1 when
                // there are none, even if none of them matched a case.
                FilterBehavior = new NumberWrapper(Decimal.Zero);
            }
            else
            {
                FilterBehavior = new NumberWrapper(Decimal.One);
            }

            return params_;
        }

        #endregion // Методы
    }   
}
