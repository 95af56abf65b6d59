/*
 * Lists the rows of table T81 that belong to one constant type in a data grid. OnStarting fills
 * each parameter from the activity input, then from a bank operation parameter of the same
 * meaning, then from a default, and builds the report through GetReport. OnGetViewModel passes
 * that Report and the SqlCollection to a T81_ListViewModel and copies the window title and
 * default-settings flag onto it. OnGetView then makes a row double-click show the object, unless
 * the activity is in selection mode.
 */
#pragma warning disable 1591
namespace QUARATOR.TypeManager.DALDAVEL.Applications.Activities
{
    using System;
    using System.Text.RegularExpressions;
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Business.TypeManager.Report;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.CoreActivities.DataGrid;
    using QUARATOR.TypeManager;
    using QUARATOR.TypeManager.Applications.Common;
    using QUARATOR.TypeManager.Common;
    using QUARATOR.ViewModel.Core;

    public class T81_ListActivity: DataGridActivity
    {
        public T81_ListActivity(IScriptState scriptState): base(scriptState)
        {
        }

        [ActivityParameter(AlternativeName = "ТипКонстанты")]
        public NumberWrapper p_nCTYP { get; set; }

        [ActivityParameter(AlternativeName = "ЧисловойКлюч")]
        public NumberWrapper nCNMK { get; set; }

        [ActivityParameter(AlternativeName = "СимвольныйКлюч")]
        public StringWrapper sCSTK { get; set; }

        [ActivityParameter(AlternativeName = "СортироватьПо")]
        public StringWrapper sOrderBy { get; set; }

        /// <summary>
        /// When this is false, double-clicking a row opens the object instead of selecting it.
        /// OnStarting defaults it to true.
        /// </summary>
        [ActivityParameter(AlternativeName = "ВыбиратьОбъектЭ")]
        public BoolWrapper bSelectObject { get; set; }

        protected override IViewModel OnGetViewModel()
        {
            try
            {
                SetReportAndCollection(); // может выдать исключение по недостаточности парамеьтров
            }
            catch (Exception ex)
            {
                // Any exception from the report setup is reported under the ERROR_PARAMS code, and
                // the activity is terminated. Returning null means no grid view model is built.
                ScriptState.AddError("ERROR_PARAMS", ex.Message);
                Terminate();
                return null;
            }

            // A view model that already exists is reused, so the report and collection are bound
            // only once.
            if (dataGridViewModel == null)
            {
                dataGridViewModel = new T81_ListViewModel(this, SqlCollection, Report) { ForTest = false };
            }

            if (this.PhaseWindowHeader != null)
            {
                if (this.PhaseWindowHeader.IsNull == false)
                {
                    if (dataGridViewModel != null)
                    {
                        // A blank or whitespace-only header leaves the view model's own title
                        // unchanged.
                        if (String.IsNullOrWhiteSpace(this.PhaseWindowHeader.Value) == false)
                        {
                            dataGridViewModel.Title = this.PhaseWindowHeader.Value;
                        }
                    }
                }
            }

            if (this.SetDefaultSettingOnStart != null)
            {
                if (this.SetDefaultSettingOnStart.IsNull == false)
                {
                    if (dataGridViewModel != null)
                    {
                        dataGridViewModel.SetDefaultSettingOnStart = this.SetDefaultSettingOnStart.Value.Value;
                    }
                }
            }

            return dataGridViewModel;
        }

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            QUARATOR.View.Core.IView rview = base.OnGetView();

            // The cast relies on OnGetViewModel having produced a T81_ListViewModel.
            T81_ListViewModel vm = (T81_ListViewModel)ViewModel;

            if (bSelectObject.Value.Value == false)
            {
                RDataGrid.RowDoubleClickCommand = vm.ShowObjectCommand;
            }

            return rview;
        }

        #region Общие методы отчета

        private RReportColumn GetColumn(CydaLixReport cydaLixReport, string name, string caption, string configParameter_name)
        {
            // The configuration name decides the column header. "$HIDE" keeps the default caption
            // but hides the column. An empty name keeps the default caption visible. Any other
            // text becomes the caption. For example, "Код" gives the caption "Код", while "$HIDE"
            // gives the hidden caption "T81CNMK".
            if((configParameter_name != "$HIDE")&&(configParameter_name != ""))
            {
                caption = configParameter_name;
            }

            RReportColumn column = new RReportColumn(cydaLixReport) { Name = name, Caption = caption, ColumnType = QUARATOR.Business.TypeManager.Report.CydaLixType.String, 
                                                                   Visible = (configParameter_name != "$HIDE")};

            return column;
        }

        /// <summary>
        /// экранирование строкового значения для подстановки в запрос
        /// </summary>
        private static string EscapeSqlString(string value)
        {
            // Doubling quotes keeps the value inside its SQL string literal: O'K becomes O''K.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// проверка порядка сортировки: допускаются только имена столбцов, запятые и пробелы
        /// </summary>
        private static string SafeOrderBy(string orderBy)
        {
            // The order text is put into the query as it stands, so only letters, digits,
            // underscores, whitespace, commas and dots are allowed. "T81CNMK, T81CSTK" passes. An
            // empty string or any text containing ";" or "(" falls back to sorting by T81CLDS.
            if (orderBy == null || !Regex.IsMatch(orderBy, @"^[\w\s,\.]+$"))
            {
                return "T81CLDS";
            }
            return orderBy;
        }

        /// <summary>
        /// метод вычисления отчета в зависимости от параметров
        /// </summary>
        /// <param name="p_nCTYP">тип константы</param>
        /// <param name="ORDER_BY">порядок сортировки</param>
        /// <param name="nCNMK">начальный числовой ключ</param>
        /// <param name="sCSTK">начальный строковый ключ</param>
        /// <returns>отчет</returns>
        private CydaLixReport GetReport(decimal p_nCTYP, string ORDER_BY, NumberWrapper nCNMK, StringWrapper sCSTK)
        {
            // The configuration parameter for the constant type supplies the display names for the
            // four key and description columns.
            ConfigurationParameter conf_prms = RBusinessObjectFactory.Current.GetObject<ConfigurationParameter>(p_nCTYP);

            // создем отчет
            CydaLixReport cydaLixReport = new CydaLixReport(true);

            RReportColumn column = GetColumn(cydaLixReport, "colCNMK", "T81CNMK", conf_prms.NameNumberKey);
            cydaLixReport.Columns.Add(column);
            column = GetColumn(cydaLixReport, "colCSTK", "T81CSTK", conf_prms.NameStringKey);
            cydaLixReport.Columns.Add(column);
            column = GetColumn(cydaLixReport, "colCLDS", "T81CLDS", conf_prms.NameLongDescription);
            cydaLixReport.Columns.Add(column);
            column = GetColumn(cydaLixReport, "colCSDS", "T81CSDS", conf_prms.NameSmallDescription);
            cydaLixReport.Columns.Add(column);

            string qw;

            ORDER_BY = SafeOrderBy(ORDER_BY);

            // The narrowed query runs only when both a numeric key and a non-empty string key are
            // given. An empty string key is treated as no key.
            if(nCNMK.Value.HasValue && (sCSTK.Value!=""))
            {
                qw = "SELECT T81CTYP AS colCTYP, T81CNMK AS colCNMK, T81CSTK AS colCSTK, T81CNMK AS colCNMKu, T81CSTK AS colCSTKu, " +
                     "T81CLDS AS colCLDS, T81CSDS AS colCSDS FROM T81 ";
                // Format slots {2} and {3} are used twice. With key 5 and string key "A", rows of
                // the type with number key 7 are kept, the row (5, "A") is kept, and (5, "B") is
                // dropped. The key columns are also selected a second time under the colCNMKu and
                // colCSTKu aliases.
                qw += String.Format("WHERE T81CTYP={0} AND (T81CNMK<>{2} OR (T81CNMK={2} AND T81CSTK='{3}')) ORDER BY {1};",
                                                           p_nCTYP, ORDER_BY, nCNMK.Value.Value, EscapeSqlString(sCSTK.Value));
            }
            else
            {
                qw = String.Format("SELECT T81CTYP AS colCTYP, T81CNMK AS colCNMK, T81CSTK AS colCSTK, T81CNMK AS colCNMKu, T81CSTK AS colCSTKu, " +
                                         "T81CLDS AS colCLDS, T81CSDS AS colCSDS FROM T81 WHERE T81CTYP={0} ORDER BY {1};", p_nCTYP, ORDER_BY);
            }

            cydaLixReport.Query = qw;

            // The fetch count for the report is set to 1000.
            cydaLixReport.FetchCount = 1000;

            return cydaLixReport;
        }
        #endregion

        /// <summary>
        /// Инициализация параметров окна по умолчанию, если они не введены при запуске последовательности.
        /// </summary>
        /// <param name="parameters">Список параметров этого действия</param>
        protected override void OnStarting(IActivityParameters parameters)
        {
            //---------------------------------------------------------
            // 1 p_nCTYP - тип константы
            if (p_nCTYP == null) p_nCTYP = new NumberWrapper();

            // An absent constant type is read from the bank operation parameter CTYP_T81 and
            // converted to decimal.
            if (p_nCTYP.Value == null)
            {
                IBankOperationParameter prm = this.ScriptState.BankOperation.Parameters.Find("CTYP_T81");

                if (prm != null)
                {
                    p_nCTYP.Value = Convert.ToDecimal(prm.Value);
                }
            }

            // If neither source gives a type, an error is added and the activity is terminated,
            // because the report query needs T81CTYP.
            if (p_nCTYP.Value == null)
            {
                ScriptState.AddError("TEXT", "Не задан параметр CTYP_T81");

                Terminate();
            }

            //---------------------------------------------------------
            // 2 nCNMK - числовой ключ
            if (nCNMK == null) nCNMK = new NumberWrapper();

            if (nCNMK.Value == null)
            {
                IBankOperationParameter prm = this.ScriptState.BankOperation.Parameters.Find("CNMK_T81");

                if (prm != null)
                {
                    nCNMK.Value = Convert.ToDecimal(prm.Value);
                }
            }

            //---------------------------------------------------------
            // 3 sCSTK - символьный ключ
            if (sCSTK == null) sCSTK = new StringWrapper();

            // The string key counts as unset only when it equals "". It is then taken from
            // CSTK_T81, if that parameter exists.
            if (sCSTK.Value == "")
            {
                IBankOperationParameter prm = this.ScriptState.BankOperation.Parameters.Find("CSTK_T81");

                if (prm != null)
                {
                    sCSTK.Value = prm.Value;
                }
            }

            //---------------------------------------------------------
            // 4 sOrderBy - сортировка
            if (sOrderBy == null) sOrderBy = new StringWrapper();

            if (sOrderBy.Value == "")
            {
                IBankOperationParameter prm = this.ScriptState.BankOperation.Parameters.Find("ORDER_BY_T81");

                if (prm != null)
                {
                    sOrderBy.Value = prm.Value;
                }
            }

            // If neither the input nor ORDER_BY_T81 gives a value, the rows are sorted by long
            // description.
            if (sOrderBy.Value == "")
            {
                sOrderBy.Value = "T81CLDS";
            }

            //---------------------------------------------------------
            // 5 bSelectObject - признак выбора объекта
            if (bSelectObject == null) bSelectObject = new BoolWrapper();

            if (bSelectObject.Value == null)
            {
                IBankOperationParameter prm = this.ScriptState.BankOperation.Parameters.Find("ВыбиратьОбъект");

                if (prm != null)
                {
                    if (prm.Type == TypeOfParameter.Boolean)
                    {
                        bSelectObject.Value = Convert.ToBoolean(prm.Value);
                    }

                    // A numeric parameter counts as true only when it equals 1. For example, 0 or
                    // 2 gives false. A parameter of any other type leaves the value unset.
                    if (prm.Type == TypeOfParameter.Number)
                    {
                        bSelectObject.Value = (Convert.ToDecimal(prm.Value) == 1);
                    }
                }
            }

            // If no source sets the flag, selection mode is the default.
            if (bSelectObject.Value == null)
            {
                bSelectObject.Value = true;
            }

            //------------------------------------
            SelectObject = new BoolWrapper(true);

            // The report is built last, after all four inputs have their defaults. The numeric and
            // string key wrappers are passed whole, so GetReport can tell whether each is set.
            Report = GetReport(p_nCTYP.Value.Value, sOrderBy.Value, nCNMK, sCSTK);
        }
    }
}
