/*
 * Prepares an account-list data grid activity. Before it starts, it merges its named input
 * parameters with same-named parameters of the script's bank operation, encodes them into a
 * semicolon-separated report parameter string, and picks the grid's filter behaviour and filter
 * form. OnStarting drives the sequence: pr_getPreSetParams records the values given to the
 * activity, pr_getParamsIfNoSet fills each remaining name from lst_params_names from the bank
 * operation or with an empty string, and pr_setParamsToReport2 reads that merged dictionary to
 * build ReportParameters. dict_PreSetParams is the state these helpers share. OnGetViewModel
 * builds an RAccountListViewModel over the report and SQL collection.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public class RAccountListActivity : DataGridActivity
    {
        #region Параметры

        #region [I] входные

        /// <summary>
        /// Список идентификаторов договоров, по которым нужно отобрать счета
        /// </summary>
        [ActivityParameter(AlternativeName = "agreelist")]
        public StringWrapper AgreeList
        {
            // The getter creates an empty wrapper on first read, so the property never yields null
            // even when no value was bound. The same lazy pattern repeats for every parameter in
            // this class.
            get { return _agreelist ?? (_agreelist = new StringWrapper()); }
            set { _agreelist = value; }
        }
        private StringWrapper _agreelist;

        /// <summary>
        /// Код клиента
        /// </summary>
        [ActivityParameter(AlternativeName = "clientlist")]
        public StringWrapper ClientList
        {
            get { return _clientlist ?? (_clientlist = new StringWrapper()); }
            set { _clientlist = value; }
        }
        private StringWrapper _clientlist;

        /// <summary>
        /// Статус счета
        /// </summary>
        [ActivityParameter(AlternativeName = "scdelist")]
        public StringWrapper ScdeList
        {
            get { return _scdelist ?? (_scdelist = new StringWrapper()); }
            set { _scdelist = value; }
        }
        private StringWrapper _scdelist;

        /// <summary>
        /// Кода валюты
        /// </summary>
        [ActivityParameter(AlternativeName = "currlist")]
        public StringWrapper Curclist
        {
            get { return _curclist ?? (_curclist = new StringWrapper()); }
            set { _curclist = value; }
        }
        private StringWrapper _curclist;

        /// <summary>
        /// Код группы счетов
        /// </summary>
        [ActivityParameter(AlternativeName = "acgnlist")]
        public StringWrapper Acgnlist
        {
            get { return _acgnlist ?? (_acgnlist = new StringWrapper()); }
            set { _acgnlist = value; }
        }
        private StringWrapper _acgnlist;

        /// <summary>
        /// Признак технологического счета
        /// </summary>
        [ActivityParameter(AlternativeName = "flagtehn")]
        public NumberWrapper Flagtehn
        {
            get { return _flagtehn ?? (_flagtehn = new NumberWrapper()); }
            set { _flagtehn = value; }
        }
        private NumberWrapper _flagtehn;

        /// <summary>
        /// Добавлять автоматическое условие в запрос
        /// </summary>
        [ActivityParameter(AlternativeName = "autosearch")]
        public StringWrapper Autosearch
        {
            get { return _autosearch ?? (_autosearch = new StringWrapper()); }
            set { _autosearch = value; }
        }
        private StringWrapper _autosearch;

        /// <summary>
        /// Режим работы со архивами в рабочей ЦБД:
        /// 0 - произвести попытку подключения к архиву, если не удачно, то отбор данных только с рабочей ЦБД (defalut)
        /// 1 - Обязательное подключение к архиву с первой попытки, если не удачно, то переключение подключения на рабочую ЦБД,
        ///  отбор данных только с рабочей ЦБД
        /// 2 - (default для архивных ЦБД) Обязательное подключение к использование архива с первой попытки, если не
        /// удачно, то ошибка
        /// </summary>
        [ActivityParameter(AlternativeName = "archmode")]
        public NumberWrapper Archmode
        {
            get { return _archmode ?? (_archmode = new NumberWrapper()); }
            set { _archmode = value; }
        }
        private NumberWrapper _archmode;

        /// <summary>
        /// Статус счетов
        /// </summary>
        [ActivityParameter(AlternativeName = "СтатусСчета")]
        public StringWrapper AccountStatus
        {
            get { return _accountStatus ?? (_accountStatus = new StringWrapper()); }
            set { _accountStatus = value; }
        }
        private StringWrapper _accountStatus;

        /// <summary>
        /// Ограничения на выборку счетов: 0 - выбираются только счета физ. лица, 1 - выбираются только счета юр.лица, -1 выбираются счета физич. и юрич. лица (default)
        /// </summary>
        [ActivityParameter(AlternativeName = "ТолькоТехнологическиеСчета")]
        public NumberWrapper Flagtehn2
        {
            get { return _flagtehn2 ?? (_flagtehn2 = new NumberWrapper()); }
            set { _flagtehn2 = value; }
        }
        private NumberWrapper _flagtehn2;

        /// <summary>
        /// Read only in OnStarting, where a value of 1 switches the filter form to "Общая". It is
        /// merged like the other parameters but is not written into ReportParameters.
        /// </summary>
        [ActivityParameter(AlternativeName = "Fnc")]
        public NumberWrapper Fnc
        {
            get { return _fnc ?? (_fnc = new NumberWrapper()); }
            set { _fnc = value; }
        }
        private NumberWrapper _fnc;

        #endregion

        #endregion

        /// <summary>
        /// Holds the merged parameter values, keyed by the parameters' alternative names.
        /// OnStarting fills it through pr_getPreSetParams and then pr_getParamsIfNoSet, after which
        /// it holds exactly one entry per name in lst_params_names.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, object> dict_PreSetParams;
        /// <summary>
        /// Names to look up on the bank operation when the activity did not supply them. Every key
        /// later read through the dictionary indexer must appear here, because only these names are
        /// guaranteed an entry; a key left out makes that lookup throw KeyNotFoundException
        /// whenever the activity itself gave no value.
        /// </summary>
        System.Collections.Generic.List<string> lst_params_names;

        public RAccountListActivity(IScriptState scriptState)
            : base(scriptState)
        {
            dict_PreSetParams = new System.Collections.Generic.Dictionary<string, object>();

            lst_params_names = new System.Collections.Generic.List<string>();
            lst_params_names.Add("fnc");
            lst_params_names.Add("flagtehn");
            lst_params_names.Add("currlist");
            lst_params_names.Add("acgnlist");
            lst_params_names.Add("agreelist");
            lst_params_names.Add("clientlist");
            lst_params_names.Add("scdelist");
            lst_params_names.Add("archmode");
            lst_params_names.Add("autosearch");
            lst_params_names.Add("СтатусСчета");
            lst_params_names.Add("ТолькоТехнологическиеСчета");
        }
        /// <summary>
        /// SetReportAndCollection is called before the RAccountListViewModel is constructed from
        /// SqlCollection and Report. The new model is stored in dataGridViewModel before control
        /// passes to the base implementation.
        /// </summary>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            SetReportAndCollection();

            dataGridViewModel = new RAccountListViewModel(this, SqlCollection, Report);

            return base.OnGetViewModel();
        }

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return base.OnGetView();
        }


        /// <summary>
        /// 13/01/2016. Функция обратного вызова, вызывается перед началом выполнения активности
        /// </summary>
        /// <param name="parameters"></param>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // Falls back to the report "ClientAccountsListWPF" only when no report name was given;
            // a name supplied by the caller is kept.
            if (ReportName == null)
                ReportName = new StringWrapper();

            if (ReportName.IsNull)
                ReportName.Value = "ClientAccountsListWPF";


            // The order matters. Values set on the activity are recorded first, so
            // pr_getParamsIfNoSet only consults the bank operation for names still missing.
            // pr_setParamsToReport2 runs last because it indexes every key and would throw on one
            // that is absent.
            pr_getPreSetParams();
            pr_getParamsIfNoSet();
            pr_setParamsToReport2();

            // A non-empty client or agreement list gives FilterBehavior 0 and takes precedence
            // over autosearch. Otherwise the exact, case-sensitive value "Y" gives 2, and anything
            // else, including "", gives 1. Example: clientlist "" with agreelist "5" gives 0,
            // whatever autosearch holds.
            if ((dict_PreSetParams["clientlist"] != null && !string.IsNullOrEmpty(dict_PreSetParams["clientlist"].ToString()))
                || (dict_PreSetParams["agreelist"] != null && !string.IsNullOrEmpty(dict_PreSetParams["agreelist"].ToString())))
            {
                FilterBehavior = new NumberWrapper(0);
            }
            else if (dict_PreSetParams["autosearch"].ToString() == "Y")
            {
                FilterBehavior = new NumberWrapper(2);
            }
            else
            {
                FilterBehavior = new NumberWrapper(1);
            }

            // The default filter form is "ФильтрФизЛица", and only an fnc that converts to exactly
            // 1 selects "Общая". Convert.ToDecimal parses with the current culture and throws
            // FormatException on text that is not a number.
            FilterFormName = new StringWrapper("ФильтрФизЛица");
            if (dict_PreSetParams["fnc"] != null &&
                  !string.IsNullOrEmpty(dict_PreSetParams["fnc"].ToString()))
            {
                decimal fnc = Convert.ToDecimal(dict_PreSetParams["fnc"].ToString());
                if (fnc == 1)
                    FilterFormName = new StringWrapper("Общая");
            }

            // The base start runs last, after ReportParameters, FilterBehavior and FilterFormName
            // have been assigned.
            base.OnStarting(parameters);
        }

        /// <summary>
        /// Copies each parameter that has a value into dict_PreSetParams under its alternative
        /// name. Dictionary.Add throws on an existing key, so this relies on the empty dictionary
        /// made in the constructor and on OnStarting running once per instance.
        /// </summary>
        private void pr_getPreSetParams()
        {
            if ((Fnc != null) && (!Fnc.IsNull))
            {
                dict_PreSetParams.Add("fnc", Fnc.GetValue());
            }

            if ((Flagtehn != null) && (!Flagtehn.IsNull))
            {
                dict_PreSetParams.Add("flagtehn", Flagtehn.GetValue());
            }
            if ((Acgnlist != null) && (!Acgnlist.IsNull))
            {
                dict_PreSetParams.Add("acgnlist", Acgnlist.GetValue());
            }

            if ((Curclist != null) && (!Curclist.IsNull))
            {
                dict_PreSetParams.Add("currlist", Curclist.GetValue());
            }

            if ((AgreeList != null) && (!AgreeList.IsNull))
            {
                dict_PreSetParams.Add("agreelist", AgreeList.GetValue());
            }

            if ((ClientList != null) && (!ClientList.IsNull))
            {
                dict_PreSetParams.Add("clientlist", ClientList.GetValue());
            }

            if ((ScdeList != null) && (!ScdeList.IsNull))
            {
                dict_PreSetParams.Add("scdelist", ScdeList.GetValue());
            }

            if ((Archmode != null) && (!Archmode.IsNull))
            {
                dict_PreSetParams.Add("archmode", Archmode.GetValue());
            }
            if ((Autosearch != null) && (!Autosearch.IsNull))
            {
                dict_PreSetParams.Add("autosearch", Autosearch.GetValue());
            }

            if ((AccountStatus != null) && (!AccountStatus.IsNull))
            {
                dict_PreSetParams.Add("СтатусСчета", AccountStatus.GetValue());
            }

            if ((Flagtehn2 != null) && (!Flagtehn2.IsNull))
            {
                dict_PreSetParams.Add("ТолькоТехнологическиеСчета", Flagtehn2.GetValue());
            }
        }
        /// <summary>
        /// For each expected name the activity did not supply, stores the bank operation parameter
        /// of that name, or "" when no such parameter exists. Afterwards every listed name has an
        /// entry, and values set on the activity are never overwritten.
        /// </summary>
        private void pr_getParamsIfNoSet()
        {
            IBankOperationParameter bop;

            foreach (string par_name in lst_params_names)
            {
                if (!dict_PreSetParams.ContainsKey(par_name))
                {
                    bop = ScriptState.BankOperation.Parameters.Find(par_name);
                    if (bop != null)
                    {
                        // A bank operation value can itself be null; it is stored as "" so the
                        // later ToString calls in pr_setParamsToReport2 always have a value.
                        dict_PreSetParams.Add(par_name, bop.Value ?? "");

                    }
                    else
                        dict_PreSetParams.Add(par_name, "");
                }
            }
        }
        /// <summary>
        /// Builds ReportParameters as consecutive "KEY=value;" segments in a fixed order, skipping
        /// values whose text is empty. For the pairs scdelist/СтатусСчета and
        /// flagtehn/ТолькоТехнологическиеСчета, only the first non-empty value of each pair is
        /// written. Example: agreelist "7" and currlist "2" with everything else empty give
        /// "N30AGID=7;N67ACRC=2;".
        /// </summary>
        private void pr_setParamsToReport2()
        {
            string inter_params = "";


            if (!string.IsNullOrEmpty(dict_PreSetParams["agreelist"].ToString()))
            {
                inter_params += "N30AGID=" + dict_PreSetParams["agreelist"] + ";";
            }

            if (!string.IsNullOrEmpty(dict_PreSetParams["scdelist"].ToString()))
            {
                inter_params += "N67ACST=" + dict_PreSetParams["scdelist"] + ";";
            }
            else if (!string.IsNullOrEmpty(dict_PreSetParams["СтатусСчета"].ToString()))
            {
                inter_params += "N67ACST=" + dict_PreSetParams["СтатусСчета"] + ";";
            }

            if (!string.IsNullOrEmpty(dict_PreSetParams["currlist"].ToString()))
            {
                inter_params += "N67ACRC=" + dict_PreSetParams["currlist"] + ";";
            }
            if (!string.IsNullOrEmpty(dict_PreSetParams["acgnlist"].ToString()))
            {
                inter_params += "ACGN=" + dict_PreSetParams["acgnlist"] + ";";
            }

            if (!string.IsNullOrEmpty(dict_PreSetParams["flagtehn"].ToString()))
            {
                inter_params += "technologicalAcc=" + dict_PreSetParams["flagtehn"] + ";";
            }
            else if (!string.IsNullOrEmpty(dict_PreSetParams["ТолькоТехнологическиеСчета"].ToString()))
            {
                inter_params += "technologicalAcc=" + dict_PreSetParams["ТолькоТехнологическиеСчета"] + ";";
            }

            if (!string.IsNullOrEmpty(dict_PreSetParams["clientlist"].ToString()))
            {
                inter_params += "N30CLID=" + dict_PreSetParams["clientlist"] + ";";
            }

            // Each '~' is removed and "^R" is inserted one position earlier, before the character
            // that preceded it. Example: "X=1~2;" becomes "X=^R12;". A '~' cannot be the first
            // character, because the string always begins with a key name, so i - 1 is never
            // negative.
            for (int i = 0; i < inter_params.Length; i++)
            {
                if (inter_params[i].ToString() == "~")
                {
                    inter_params = inter_params.Remove(i, 1);
                    inter_params = inter_params.Insert(i - 1, "^R");
                }
            }

            // Assigned even when the string is empty, so a run without filters still replaces any
            // earlier ReportParameters value.
            ReportParameters = new StringWrapper(inter_params);
        }
    }
}
