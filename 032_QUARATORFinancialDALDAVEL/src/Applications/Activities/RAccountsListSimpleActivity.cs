/*
 * Prepares a simpler account-list data grid. Before it starts, it merges its input parameters with
 * same-named bank operation parameters, encodes them into the ReportParameters string and chooses
 * FilterBehavior. OnStarting calls pr_getPreSetParams, then pr_getParamsIfNoSet, then
 * pr_setParamsToReport2, all working on the shared dict_PreSetParams. The card-account list
 * ACNClist adds its own report key and forces filter behaviour 3. OnGetViewModel builds a plain
 * DataGridViewModel over the report and SQL collection, and the default report is "AccountsList".
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public class RAccountsListSimpleActivity : DataGridActivity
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
        /// 1 - Обязательное подключение к архиву с первой попытки, если не удачно, то переключение подключения
        ///  на рабочую ЦБД, отбор данных только с рабочей ЦБД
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
        /// Ограничения на выборку счетов:
        /// 0 - выбираются только счета физ. лица;
        /// 1 - выбираются только счета юр.лица;
        /// -1 выбираются счета физич. и юрич. лица (default)
        /// </summary>
        [ActivityParameter(AlternativeName = "ТолькоТехнологическиеСчета")]
        public NumberWrapper Flagtehn2
        {
            get { return _flagtehn2 ?? (_flagtehn2 = new NumberWrapper()); }
            set { _flagtehn2 = value; }
        }
        private NumberWrapper _flagtehn2;

        /// <summary>
        /// Мероприятия с карточными счетами
        /// </summary>
        [ActivityParameter(AlternativeName = "ACNClist")]
        public NumberWrapper ACNCList
        {
            // Its alternative name "ACNClist" is also used as the dictionary key and as the bank
            // operation parameter name. A non-empty value writes the N67ACNC report key and forces
            // FilterBehavior 3.
            get { return m_ACNCList ?? (m_ACNCList = new NumberWrapper()); }
            set { m_ACNCList = value; }
        }
        private NumberWrapper m_ACNCList;
        #endregion

        #endregion

        /// <summary>
        /// Holds the merged parameter values, keyed by alternative name. After the first two
        /// helpers in OnStarting have run, it holds exactly one entry per name in lst_params_names.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, object> dict_PreSetParams;
        /// <summary>
        /// Names looked up on the bank operation when the activity did not supply them. Every key
        /// later read through the dictionary indexer must be listed here, or that lookup throws
        /// KeyNotFoundException whenever the activity gave no value for it.
        /// </summary>
        System.Collections.Generic.List<string> lst_params_names;

        public RAccountsListSimpleActivity(IScriptState scriptState)
            : base(scriptState)
        {
            dict_PreSetParams = new System.Collections.Generic.Dictionary<string, object>();

            lst_params_names = new System.Collections.Generic.List<string>();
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
            lst_params_names.Add("ACNClist");
        }
        /// <summary>
        /// SetReportAndCollection is called before the DataGridViewModel is constructed from
        /// SqlCollection and Report. The model is stored in dataGridViewModel before the base
        /// implementation is called.
        /// </summary>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            SetReportAndCollection();

            dataGridViewModel = new DataGridViewModel(this, SqlCollection, Report);

            return base.OnGetViewModel();
        }


        /// <summary>
        /// 13/01/2016. Функция обратного вызова, вызывается перед началом выполнения активности
        /// </summary>
        /// <param name="parameters"></param>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // Uses the report "AccountsList" only when no report name was given; a name supplied
            // by the caller is kept.
            if (ReportName == null)
                ReportName = new StringWrapper();

            if (ReportName.IsNull)
                ReportName.Value = "AccountsList";

            // Activity values are recorded first, so the bank operation only fills names still
            // missing. The report string is built last because it indexes every key and would
            // throw on one that is absent.
            pr_getPreSetParams();
            pr_getParamsIfNoSet();
            pr_setParamsToReport2();

            // A non-empty client or agreement list gives 0. Otherwise the exact, case-sensitive
            // autosearch value "Y" gives 2, and anything else, "y" or "" included, gives 1.
            if ((dict_PreSetParams["clientlist"] != null && !string.IsNullOrEmpty(dict_PreSetParams["clientlist"].ToString()))
                || (dict_PreSetParams["agreelist"] != null && !string.IsNullOrEmpty(dict_PreSetParams["agreelist"].ToString())))
            {
                FilterBehavior = new NumberWrapper(0);
            }
            else
            {
                if (dict_PreSetParams["autosearch"].ToString() == "Y")
                {
                    FilterBehavior = new NumberWrapper(2);
                }
                else
                {
                    FilterBehavior = new NumberWrapper(1);
                }
            }

            // This check runs after the choice above and overrides it, so a non-empty ACNClist
            // yields 3 even when a client or agreement list is present.
            if (dict_PreSetParams["ACNClist"] != null && (!string.IsNullOrEmpty(dict_PreSetParams["ACNClist"].ToString())))
            {
                FilterBehavior = new NumberWrapper(3);
            }

            // The base start runs only after ReportParameters and FilterBehavior have been set.
            base.OnStarting(parameters);
        }

        /// <summary>
        /// Records each parameter that has a value under its alternative name. Dictionary.Add
        /// throws on a key that is already present, so this expects the empty dictionary made in
        /// the constructor and a single OnStarting per instance.
        /// </summary>
        private void pr_getPreSetParams()
        {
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

            if ((ACNCList != null) && (!ACNCList.IsNull))
            {
                dict_PreSetParams.Add("ACNClist", ACNCList.GetValue());
            }
        }
        /// <summary>
        /// For each expected name still missing, stores the same-named bank operation parameter's
        /// value, or "" when no such parameter exists. Values already set on the activity are never
        /// overwritten.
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
                        // A null bank operation value is stored as "" so the ToString calls that
                        // follow do not throw.
                        dict_PreSetParams.Add(par_name, (object)bop.Value ?? "");

                    }
                    else
                        dict_PreSetParams.Add(par_name, "");
                }
            }
        }
        /// <summary>
        /// Writes "KEY=value;" segments in a fixed order, skipping values whose text is empty.
        /// Status comes from scdelist, else from СтатусСчета, and the technological flag comes from
        /// flagtehn, else from ТолькоТехнологическиеСчета. Example: clientlist "3" and ACNClist "1"
        /// with everything else empty give "CLID=3;N67ACNC=1;".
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
                inter_params += "N66ACGN=" + dict_PreSetParams["acgnlist"] + ";";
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
                inter_params += "CLID=" + dict_PreSetParams["clientlist"] + ";";
            }

            if (!string.IsNullOrEmpty(dict_PreSetParams["ACNClist"].ToString()))
            {
                inter_params += "N67ACNC=" + dict_PreSetParams["ACNClist"] + ";";
            }

            // No characters are substituted, so a '~' in a value reaches the report unchanged. The
            // value is assigned even when empty.
            ReportParameters = new StringWrapper(inter_params);
        }
    }
}
