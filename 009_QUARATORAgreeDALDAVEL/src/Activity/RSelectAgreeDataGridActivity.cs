/*
 * Shows a data grid of agreements that the user can pick from. It gathers filter settings from the
 * activity's own properties and from the bank operation's parameters, builds a report parameter
 * string from them, and uses them to choose the view model, the view and how the grid first loads.
 * OnStarting runs pr_getPreSetParams, pr_getParamsIfNoSet, pr_afterGetParams and
 * pr_setParamsToReport2 in that order, and all four share dict_PreSetParams. OnGetViewModel and
 * OnGetView later read the "NMode" entry from that dictionary, so they depend on OnStarting having
 * filled it. When _fSetAgreeNumberMode is true, a different view model is used and its operation
 * documents are saved when the activity terminates.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Data;
using System.Data;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.DALDAVEL.Application.ViewModels;
using QUARATOR.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;

namespace QUARATOR.Agree.DALDAVEL.Activity
{
    /// <summary>
    /// Grid activity whose filters come from typed parameter properties and from operation
    /// parameters looked up by name, with fallbacks between the two.
    /// </summary>
    public class RSelectAgreeDataGridActivity : DataGridActivity
    {
        /// <summary>
        /// Parameter name to raw value, filled during OnStarting. Keys come from the properties
        /// that are set, from the names in lst_params_names, and from four department IDs that are
        /// always added. Later readers index it directly, so any key they read must be present by
        /// then.
        /// </summary>
        internal Dictionary<string, object> dict_PreSetParams;
        /// <summary>
        /// Names to look up among the bank operation's parameters when the matching property left
        /// no entry. Filling every one of these keys lets pr_setParamsToReport2 and OnStarting read
        /// them with the indexer without a missing-key exception.
        /// </summary>
        List<string> lst_params_names;

        /// <summary>
        /// Holds the two-row layout built by OnGetView in NMode 5. It stays null in every other
        /// mode.
        /// </summary>
        Grid u_grid = null;

        /// <summary>
        /// Passed to either view model as its form context-menu flag. The constructor sets it to
        /// true.
        /// </summary>
        protected bool b_formContextMenu;

        /// <summary>
        /// Chooses RSetUpAgreeNumberViewModel over RSelectAgreeViewModel, replaces NMode with the
        /// "СпособЗаданияКода" value in OnStarting, and triggers the document save in
        /// OnTerminating. Nothing in this class assigns it, so it stays false unless set from
        /// outside.
        /// </summary>
        protected bool _fSetAgreeNumberMode;
        
        /// <summary>
        /// Only prepares the empty dictionary and the lookup name list. Nothing is read from the
        /// parameters until OnStarting.
        /// </summary>
        public RSelectAgreeDataGridActivity(IScriptState scriptState): base(scriptState)
        {
            dict_PreSetParams = new Dictionary<string, object>();
     
            // The order here only sets the lookup order in pr_getParamsIfNoSet. What matters is
            // which names are present, because every listed name ends up as a key.
            lst_params_names = new List<string>();
            lst_params_names.Add("NMode");
            lst_params_names.Add("NVisibleMode");
            lst_params_names.Add("NVisibleOWID");
            lst_params_names.Add("AgreeList");
            lst_params_names.Add("ClientList");
            lst_params_names.Add("ScdeList");
            lst_params_names.Add("ProductCode");
            lst_params_names.Add("Curclist");
            lst_params_names.Add("Clientflag");
            lst_params_names.Add("Mfgrlist");
            lst_params_names.Add("Portf_id");
            lst_params_names.Add("Sbcd_id");
            lst_params_names.Add("Bacplist");
            lst_params_names.Add("Obidlist");
            lst_params_names.Add("Creditlinelist");
            lst_params_names.Add("Transhlist");
            lst_params_names.Add("Safecelllist");
            lst_params_names.Add("Vaid_id");
            lst_params_names.Add("Bpgilist");
            lst_params_names.Add("Autosearch");
            lst_params_names.Add("Autoload");
            lst_params_names.Add("HideAgreeColumnList");
            lst_params_names.Add("GL_CLID");
            lst_params_names.Add("РасчетныйАгент");
            lst_params_names.Add("ПодразделениеОбслуживания");
            lst_params_names.Add("ПодразделениеСоздания");
            lst_params_names.Add("Categories");
            lst_params_names.Add("СпособЗаданияКода");
            lst_params_names.Add("PermissionOPTP");

            //контекстное меню на форме
            b_formContextMenu = true;
        }

        #region Параметры

        /// <summary>
        /// Выбор из списка
        /// </summary>
        [ActivityParameter(AlternativeName = "SelectedID")]
        public NumberWrapper SelectedAgreeID
        {
            // Reads and writes the base class's selected object ID, so the selection is shared
            // with the base grid logic.
            get { return base.IdSelectedObject; }
            set { base.IdSelectedObject = value; }
        }

        /// <summary>
        /// Дополнительный параметр настройки для оперции "Назначение кода договора"
        /// </summary>
        private StringWrapper _CalcAgent = null;
        [ActivityParameter(AlternativeName = "РасчетныйАгент")]
        public StringWrapper CalcAgent
        {
            // Lazily creates an empty wrapper, so this getter never returns null. The same pattern
            // is used by every parameter property below. As a result, the null checks in
            // pr_getPreSetParams always pass, and only IsNull decides whether a value is copied
            // into the dictionary.
            get
            {
                if (_CalcAgent == null)
                    _CalcAgent = new StringWrapper();

                return _CalcAgent;
            }
            set
            {
                _CalcAgent = value;
            }
        }

        /// <summary>
        /// Дополнительный параметр настройки для оперции "Назначение кода договора"
        /// </summary>
        private StringWrapper _ServiceDepartment = null;
        [ActivityParameter(AlternativeName = "ПодразделениеОбслуживания")]
        public StringWrapper ServiceDepartment
        {
            get
            {
                if (_ServiceDepartment == null)
                    _ServiceDepartment = new StringWrapper();

                return _ServiceDepartment;
            }
            set
            {
                _ServiceDepartment = value;
            }
        }

        /// <summary>
        /// Дополнительный параметр настройки для оперции "Назначение кода договора"
        /// </summary>
        private StringWrapper _CreateDepartment = null;
        [ActivityParameter(AlternativeName = "ПодразделениеСоздания")]
        public StringWrapper CreateDepartment
        {
            get
            {
                if (_CreateDepartment == null)
                    _CreateDepartment = new StringWrapper();

                return _CreateDepartment;
            }
            set
            {
                _CreateDepartment = value;
            }
        }

        /// <summary>
        /// Дополнительный параметр настройки для оперции "Назначение кода договора"
        /// </summary>
        private StringWrapper _Categories = null;
        [ActivityParameter(AlternativeName = "Categories")]
        public StringWrapper Categories
        {
            get
            {
                if (_Categories == null)
                    _Categories = new StringWrapper();

                return _Categories;
            }
            set
            {
                _Categories = value;
            }
        }

        /// <summary>
        /// Режим выборки для операций
        /// Устанавливается в параметре операции NMode
        /// </summary>
        private NumberWrapper _nMode = null;
        /// <summary>
        /// Exposed under the alternative name "nMode", while the dictionary key is "NMode". The
        /// value 5 selects the pick-an-agreement mode with a Continue button.
        /// </summary>
        [ActivityParameter(AlternativeName = "nMode")]
        public NumberWrapper NMode
        {
            get
            {
                if (_nMode == null)
                    _nMode = new NumberWrapper();

                return _nMode;
            }
            set
            {
                _nMode = value;
            }
        }

        /// <summary>
        /// Режим работы (видимости полей) табличной части
        /// Устанавливается в параметре операции NVisibleMode
        /// </summary>
        private NumberWrapper _nVisibleMode = null;
        [ActivityParameter(AlternativeName = "nVisibleMode")]
        public NumberWrapper NVisibleMode
        {
            get
            {
                if (_nVisibleMode == null)
                    _nVisibleMode = new NumberWrapper();

                return _nVisibleMode;
            }
            set
            {
                _nVisibleMode = value;
            }
        }

        /// <summary>
        /// Автоматическое прохождение по маршруту
        /// Устанавливается в параметре операции NVisibleOWID
        /// </summary>
        private NumberWrapper _nVisibleOWID = null;
        [ActivityParameter(AlternativeName = "nVisibleOWID")]
        public NumberWrapper NVisibleOWID
        {
            get
            {
                if (_nVisibleOWID == null)
                    _nVisibleOWID = new NumberWrapper();

                return _nVisibleOWID;
            }
            set
            {
                _nVisibleOWID = value;
            }
        }

        /// <summary>
        /// Список договоров
        /// </summary>
        private StringWrapper _agreelist = null;
        [ActivityParameter(AlternativeName = "agreelist")]
        public StringWrapper AgreeList
        {
            get
            {
                if (_agreelist == null)
                    _agreelist = new StringWrapper();

                return _agreelist;
            }
            set
            {
                _agreelist = value;
            }
        }

        /// <summary>
        /// Список клиентов
        /// </summary>
        private StringWrapper _clientlist = null;
        [ActivityParameter(AlternativeName = "clientlist")]
        public StringWrapper ClientList
        {
            get
            {
                if (_clientlist == null)
                    _clientlist = new StringWrapper();

                return _clientlist;
            }
            set
            {
                _clientlist = value;
            }
        }

        /// <summary>
        /// Список состояний договоров
        /// </summary>
        private StringWrapper _scdelist = null;
        [ActivityParameter(AlternativeName = "scdelist")]
        public StringWrapper ScdeList
        {
            get
            {
                if (_scdelist == null)
                    _scdelist = new StringWrapper();

                return _scdelist;
            }
            set
            {
                _scdelist = value;
            }
        }

        /// <summary>
        /// Код продукта
        /// </summary>
        private NumberWrapper GL_AGTP = null;
        /// <summary>
        /// The backing field is named GL_AGTP while the property is ProductCode. The report
        /// receives its value as AGREETYPE_.
        /// </summary>
        [ActivityParameter(AlternativeName = "GL_AGTP")]
        public NumberWrapper ProductCode
        {
            get
            {
                if (GL_AGTP == null)
                    GL_AGTP = new NumberWrapper();

                return GL_AGTP;
            }
            set
            {
                GL_AGTP = value;
            }
        }

        /// <summary>
        /// Список валют в договорах
        /// </summary>
        private StringWrapper _curclist = null;
        [ActivityParameter(AlternativeName = "curclist")]
        public StringWrapper Curclist
        {
            get
            {
                if (_curclist == null)
                    _curclist = new StringWrapper();

                return _curclist;
            }
            set
            {
                _curclist = value;
            }
        }

        /// <summary>
        /// Фильтр по резидентности клиента
        /// </summary>
        private NumberWrapper _clientflag = null;
        [ActivityParameter(AlternativeName = "clientflag")]
        public NumberWrapper Clientflag
        {
            get
            {
                if (_clientflag == null)
                    _clientflag = new NumberWrapper();

                return _clientflag;
            }
            set
            {
                _clientflag = value;
            }
        }

        /// <summary>
        /// Фильтр по тарифу
        /// </summary>
        private StringWrapper _mfgrlist = null;
        [ActivityParameter(AlternativeName = "_mfgrlist")]
        public StringWrapper Mfgrlist
        {
            get
            {
                if (_mfgrlist == null)
                    _mfgrlist = new StringWrapper();

                return _mfgrlist;
            }
            set
            {
                _mfgrlist = value;
            }
        }

        /// <summary>
        /// Признак отображения датагрида в портфеле
        /// </summary>
        private NumberWrapper _portf_id = null;
        [ActivityParameter(AlternativeName = "portf_id")]
        public NumberWrapper Portf_id
        {
            get
            {
                if (_portf_id == null)
                    _portf_id = new NumberWrapper();

                return _portf_id;
            }
            set
            {
                _portf_id = value;
            }
        }

        /// <summary>
        /// Режим отображения    -1 - только неархивные
        /// </summary>
        private NumberWrapper _archmode = null;
        [ActivityParameter(AlternativeName = "archmode")]
        public NumberWrapper Archmode
        {
            get
            {
                if (_archmode == null)
                    _archmode = new NumberWrapper();

                return _archmode;
            }
            set
            {
                _archmode = value;
            }
        }

        /// <summary>
        /// ID Расчетного агента
        /// </summary>
        private NumberWrapper _sbcd_id = null;
        [ActivityParameter(AlternativeName = "sbcd_id")]
        public NumberWrapper Sbcd_id
        {
            get
            {
                if (_sbcd_id == null)
                    _sbcd_id = new NumberWrapper();

                return _sbcd_id;
            }
            set
            {
                _sbcd_id = value;
            }
        }

        /// <summary>
        /// Категория типа договоров
        /// </summary>
        private StringWrapper _bacplist = null;
        [ActivityParameter(AlternativeName = "bacplist")]
        public StringWrapper Bacplist
        {
            get
            {
                if (_bacplist == null)
                    _bacplist = new StringWrapper();

                return _bacplist;
            }
            set
            {
                _bacplist = value;
            }
        }

        /// <summary>
        /// OBIDLIST
        /// </summary>
        private StringWrapper _obidlist = null;
        [ActivityParameter(AlternativeName = "obidlist")]
        public StringWrapper Obidlist
        {
            get
            {
                if (_obidlist == null)
                    _obidlist = new StringWrapper();

                return _obidlist;
            }
            set
            {
                _obidlist = value;
            }
        }

        /// <summary>
        /// CREDITLINELIST
        /// </summary>
        private StringWrapper _creditlinelist = null;
        [ActivityParameter(AlternativeName = "creditlinelist")]
        public StringWrapper Creditlinelist
        {
            get
            {
                if (_creditlinelist == null)
                    _creditlinelist = new StringWrapper();

                return _creditlinelist;
            }
            set
            {
                _creditlinelist = value;
            }
        }

        /// <summary>
        /// TRANSHLIST
        /// </summary>
        private StringWrapper _transhlist = null;
        [ActivityParameter(AlternativeName = "transhlist")]
        public StringWrapper Transhlist
        {
            get
            {
                if (_transhlist == null)
                    _transhlist = new StringWrapper();

                return _transhlist;
            }
            set
            {
                _transhlist = value;
            }
        }

        /// <summary>
        /// SAFECELLLIST
        /// </summary>
        private StringWrapper _safecelllist = null;
        [ActivityParameter(AlternativeName = "safecelllist")]
        public StringWrapper Safecelllist
        {
            get
            {
                if (_safecelllist == null)
                    _safecelllist = new StringWrapper();

                return _safecelllist;
            }
            set
            {
                _safecelllist = value;
            }
        }

        /// <summary>
        /// Подразделение по месту обслуживания
        /// </summary>
        private NumberWrapper _vaid_id = null;
        [ActivityParameter(AlternativeName = "vaid_id")]
        public NumberWrapper Vaid_id
        {
            get
            {
                if (_vaid_id == null)
                    _vaid_id = new NumberWrapper();

                return _vaid_id;
            }
            set
            {
                _vaid_id = value;
            }
        }

        /// <summary>
        /// Банковский продукт
        /// </summary>
        private StringWrapper _bpgilist = null;
        [ActivityParameter(AlternativeName = "bpgilist")]
        public StringWrapper Bpgilist
        {
            get
            {
                if (_bpgilist == null)
                    _bpgilist = new StringWrapper();

                return _bpgilist;
            }
            set
            {
                _bpgilist = value;
            }
        }

        /// <summary>
        /// Способ задания кода
        /// </summary>
        private NumberWrapper _wayToSetUpCode = null;
        [ActivityParameter(AlternativeName = "СпособЗаданияКода")]
        public NumberWrapper WayToSetUpCode
        {
            get
            {
                if (_wayToSetUpCode == null)
                    _wayToSetUpCode = new NumberWrapper();

                return _wayToSetUpCode;
            }
            set
            {
                _wayToSetUpCode = value;
            }
        }

        /// <summary>
        /// Признак автоматической поисковой выборки:
        /// Y    -    идет сразу поиск,
        /// N    -   в основном окне в панели фильтров заполняется разбивка по договорам, во всплывающем окне заппоняются дефолтные значения.
        /// </summary>
        private StringWrapper _autosearch = null;
        [ActivityParameter(AlternativeName = "autosearch")]
        public StringWrapper Autosearch
        {
            get
            {
                if (_autosearch == null)
                    _autosearch = new StringWrapper();

                return _autosearch;
            }
            set
            {
                _autosearch = value;
            }
        }

        /// <summary>
        /// Признак автоматической выборки без фильтра - Y - выборка сразу без фильтра, N - выборку запрашиваем
        /// </summary>
        private StringWrapper _autoload = null;
        [ActivityParameter(AlternativeName = "autoload")]
        public StringWrapper Autoload
        {
            get
            {
                if (_autoload == null)
                    _autoload = new StringWrapper();

                return _autoload;
            }
            set
            {
                _autoload = value;
            }
        }

        /// <summary>
        /// Тип договора, при котором колонка не отображается
        /// </summary>
        private StringWrapper _HideAgreeColumnList = null;
        [ActivityParameter(AlternativeName = "HideAgreeColumnList")]
        public StringWrapper HideAgreeColumnList
        {
            get
            {
                if (_HideAgreeColumnList == null)
                    _HideAgreeColumnList = new StringWrapper();

                return _HideAgreeColumnList;
            }
            set
            {
                _HideAgreeColumnList = value;
            }
        }
    
        /// <summary>
        /// Клиент ЕФР
        /// </summary>
        private NumberWrapper _GL_CLID = null;
        /// <summary>
        /// Used as the client filter only when the "ClientList" entry is empty. OnStarting and
        /// pr_setParamsToReport2 each fall back between the two in opposite orders of preference.
        /// </summary>
        [ActivityParameter(AlternativeName = "GL_CLID")]
        public NumberWrapper GL_CLID
        {
            get
            {
                if (_GL_CLID == null)
                    _GL_CLID = new NumberWrapper();

                return _GL_CLID;
            }
            set
            {
                _GL_CLID = value;
            }
        }

        /// <summary>
        /// Опер. течения
        /// </summary>
        private NumberWrapper _PermissionOPTP = null;
        [ActivityParameter(AlternativeName = "PermissionOPTP")]
        public NumberWrapper PermissionOPTP
        {
            get
            {
                if (_PermissionOPTP == null)
                    _PermissionOPTP = new NumberWrapper();

                return _PermissionOPTP;
            }
            set
            {
                _PermissionOPTP = value;
            }
        }
        #endregion

        /// <summary>
        /// Builds the grid's view model from the "NMode" entry and the SelectObject flag, then lets
        /// the base class finish. It indexes the dictionary directly, so it must run after
        /// OnStarting has added "NMode".
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // Sets up the report and the SQL collection first, because both are passed to the view
            // model constructors below.
            base.SetReportAndCollection();
            RContextMenuMode mode = RContextMenuMode.TblAgreeMode;// TblAgreeMode - местоположение договора TblAgreeMiniMode - с сайта

            // An empty or null entry leaves mode at TblAgreeMode and w_nMode at 0. A non-numeric
            // string would make Convert.ToInt32 throw a FormatException.
            object w_nMode = dict_PreSetParams["NMode"];
            if (w_nMode != null && w_nMode.ToString() != "")
            {
                // Mapping: 0, -1 and -2 give TblAgreeMode, 5 gives TblSelAgreeMode, and any other
                // number gives TblAgreeMiniMode. For example, "3" gives the mini mode.
                int w_nModenum = Convert.ToInt32(w_nMode);
                if (w_nModenum == 0 
                    || w_nModenum == -1
                    || w_nModenum == -2)   //общий список договоров
                    mode = RContextMenuMode.TblAgreeMode;
                else if (w_nModenum == 5)  //выбор договора
                    mode = RContextMenuMode.TblSelAgreeMode;
                else  //мини режим
                    mode = RContextMenuMode.TblAgreeMiniMode;
            }
            else
                w_nMode = 0;

            // Stays false unless SelectObject and its nullable inner value are both present. In
            // that case the inner boolean is used.
            bool bSelectMode = false;
            if (this.SelectObject != null)
            {   
                if (this.SelectObject.Value != null)
                {
                    bSelectMode = this.SelectObject.Value.Value;
                }
            }

            // Both branches pass the same arguments. The only difference is the view model type,
            // chosen by _fSetAgreeNumberMode. The numeric mode is converted again from w_nMode,
            // which the else branch above has already set to 0 when it was empty.
            if (_fSetAgreeNumberMode)
                dataGridViewModel = new RSetUpAgreeNumberViewModel(this, this.SqlCollection, base.Report, mode, Convert.ToInt32(w_nMode ?? 0), b_formContextMenu) { SelectObjectMode = bSelectMode };                
            else
                dataGridViewModel = new RSelectAgreeViewModel(this, this.SqlCollection, base.Report, mode, Convert.ToInt32(w_nMode ?? 0), b_formContextMenu) { SelectObjectMode = bSelectMode };
            // The base implementation runs after dataGridViewModel is assigned, so it sees the new
            // instance.
            return base.OnGetViewModel();
        }

        /// <summary>
        /// In NMode 5 the base view is placed in a grid with a right-aligned Continue button below
        /// it. In every other mode, including an empty NMode, the base view is returned as is.
        /// </summary>
        protected override IView OnGetView()
        {
            object w_nMode = dict_PreSetParams["NMode"];
            if (w_nMode != null && w_nMode.ToString() != "")
            {
                int w_nModenum = Convert.ToInt32(w_nMode);
                if (w_nModenum == 5)
                {
                    // The base view is cast to FrameworkElement when added to the grid, so the
                    // base class must return a FrameworkElement here.
                    IView v_base = base.OnGetView();
                    RContentControl v_content = new RContentControl();

                    u_grid = new Grid();

                    // The content row keeps the default star height and fills the space left over.
                    // The button row is sized to the button by GridLength.Auto.
                    RowDefinition contentRow = new RowDefinition();
                    RowDefinition buttonRow = new RowDefinition();
                    buttonRow.Height = GridLength.Auto;

                    u_grid.RowDefinitions.Add(contentRow);
                    u_grid.RowDefinitions.Add(buttonRow);

                    u_grid.Children.Add((FrameworkElement)v_base);
                    Grid.SetRow((FrameworkElement)v_base, 0);

                    Button v_continueButton = new Button();
                    // The click handler calls the view model's continue method directly, and the
                    // button's Command is also bound to the view model's ContinueCommand below.
                    v_continueButton.Click += new RoutedEventHandler(ContinueButton_Click);
                    v_continueButton.Width = 100;
                    v_continueButton.Content = "Продолжить";
                    v_continueButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;

                    Binding continueBinding = new Binding();
                    // The binding source is whatever dataGridViewModel holds at this moment, so
                    // the view model must already exist when this view is built.
                    continueBinding.Source = this.dataGridViewModel;
                    continueBinding.Path = new System.Windows.PropertyPath("ContinueCommand");
                    continueBinding.Mode = BindingMode.TwoWay;
                    v_continueButton.SetBinding(Button.CommandProperty, continueBinding);

                    u_grid.Children.Add(v_continueButton);
                    Grid.SetRow(v_continueButton, 1);

                    v_content.Content = u_grid;
                    return v_content;
                }
            }
            return base.OnGetView();
        }

        /// <summary>
        /// Casts to RSelectAgreeViewModel, so the current view model must be of that type or
        /// derived from it, or the click throws an InvalidCastException.
        /// </summary>
        void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            ((RSelectAgreeViewModel)dataGridViewModel).pr_ContinueCommandCommandCommand();
        }

        /// <summary>
        /// Prepares the report name and parameters, then sets FilterBehavior, before the base start
        /// runs. The base class therefore sees all of these values already in place.
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            //Строка Отчета
            if (this.ReportName == null)
            {
                // A missing ReportName wrapper, or one with a null value, falls back to the
                // "tblAgreeClientList" report.
                this.ReportName = new StringWrapper();
            }
            if (this.ReportName.IsNull)
            {
                this.ReportName.Value = "tblAgreeClientList";
            }
            // The order matters. Values from set properties are added first, then only the missing
            // names are filled from operation parameters, then a hook runs for derived classes,
            // and only then is the report string built from the complete dictionary.
            pr_getPreSetParams();
            pr_getParamsIfNoSet();
            pr_afterGetParams();
            pr_setParamsToReport2();

            // This runs after the report string is built, so the report still gets the original
            // nMode. FilterBehavior and the view model later see the "СпособЗаданияКода" value
            // instead.
            if (_fSetAgreeNumberMode)
            {
                dict_PreSetParams["NMode"] = dict_PreSetParams["СпособЗаданияКода"];
            }

            //Автоматическая выборка или выборка пустой таблицы
            object nmode = dict_PreSetParams["NMode"];
            // Prefers "GL_CLID" and falls back to "ClientList" when it is null or empty. For
            // example, with GL_CLID "" and ClientList "42", the client filter counts as set.
            object GL_CLID = dict_PreSetParams["GL_CLID"];
            if (GL_CLID == null || String.IsNullOrEmpty(GL_CLID.ToString()))
                GL_CLID = dict_PreSetParams["ClientList"];
            object obidlist = dict_PreSetParams["Obidlist"];
            object agreelist = dict_PreSetParams["AgreeList"];
            // Every key read here is in lst_params_names, so the entries exist. Autosearch must
            // hold a non-null value, because ToString is called on it without a check.
            object autosearch = dict_PreSetParams["Autosearch"];
            object creditlinelist = dict_PreSetParams["Creditlinelist"];
                        
            bool b_agreelist = (agreelist != null && !String.IsNullOrEmpty(agreelist.ToString()));            
            bool b_GL_CLID = (GL_CLID != null && !String.IsNullOrEmpty(GL_CLID.ToString()));
            bool b_obidlist = (obidlist != null && !String.IsNullOrEmpty(obidlist.ToString()));
            bool b_creditlinelist = (creditlinelist != null && !String.IsNullOrEmpty(creditlinelist.ToString()));
                        
            // Any agreement, client, application or credit line filter, or Autosearch equal to
            // exactly "Y", loads the data at once.
            if (b_agreelist || b_GL_CLID || b_obidlist || b_creditlinelist || autosearch.ToString() == "Y") //если указан код договора, клиента или идентификатор заявки
                FilterBehavior = new NumberWrapper(0); //делаем автовыборку
            else if (nmode != null && !String.IsNullOrEmpty(nmode.ToString()) && nmode.ToString() == "5")
                FilterBehavior = new NumberWrapper(2); //выборка договра из ресурса, начальная выборка пустая
            else
                FilterBehavior = new NumberWrapper(1); //начальная выборка пустая

            // Called last so the base start sees the chosen FilterBehavior, ReportName and
            // ReportParameters.
            base.OnStarting(parameters);
        }

        /// <summary>
        /// For the set-up-number view model only, saves or updates its operation documents before
        /// the base termination. Any other view model type leaves the as-cast result null and skips
        /// the save.
        /// </summary>
        protected override void OnTerminating()
        {
            RSetUpAgreeNumberViewModel w_viewmodel = this.ViewModel as RSetUpAgreeNumberViewModel;
            if (w_viewmodel != null)
            {
                w_viewmodel.SaveOrUpdateOperationDocuments();
            }
            base.OnTerminating();
        }

        /// <summary>
        /// Copies each parameter property that holds a value into the dictionary under a fixed key.
        /// It uses Add, so each key must not already be present; this holds on the first run
        /// because the dictionary starts empty.
        /// </summary>
        protected virtual void pr_getPreSetParams()
        {
            if (WayToSetUpCode != null && !WayToSetUpCode.IsNull)
                dict_PreSetParams.Add("СпособЗаданияКода", WayToSetUpCode.GetValue());
            if (NMode != null && !NMode.IsNull)
                dict_PreSetParams.Add("NMode", NMode.GetValue());
            if (NVisibleMode != null && !NVisibleMode.IsNull)
                dict_PreSetParams.Add("NVisibleMode", NVisibleMode.GetValue());
            if (NVisibleOWID != null && !NVisibleOWID.IsNull)
                dict_PreSetParams.Add("NVisibleOWID", NVisibleOWID.GetValue());
            if (AgreeList != null && !AgreeList.IsNull)
                dict_PreSetParams.Add("AgreeList", AgreeList.GetValue());
            if (ClientList != null && !ClientList.IsNull)
                dict_PreSetParams.Add("ClientList", ClientList.GetValue());
            if (ScdeList != null && !ScdeList.IsNull)
                dict_PreSetParams.Add("ScdeList", ScdeList.GetValue());
            if (ProductCode != null && !ProductCode.IsNull)
                dict_PreSetParams.Add("ProductCode", ProductCode.GetValue());
            if (Curclist != null && !Curclist.IsNull)
                dict_PreSetParams.Add("Curclist", Curclist.GetValue());
            if (Clientflag != null && !Clientflag.IsNull)
                dict_PreSetParams.Add("Clientflag", Clientflag.GetValue());
            if (Mfgrlist != null && !Mfgrlist.IsNull)
                dict_PreSetParams.Add("Mfgrlist", Mfgrlist.GetValue());
            if (Portf_id != null && !Portf_id.IsNull)
                dict_PreSetParams.Add("Portf_id", Portf_id.GetValue());
            if (Sbcd_id != null && !Sbcd_id.IsNull)
                dict_PreSetParams.Add("Sbcd_id", Sbcd_id.GetValue());
            if (Bacplist != null && !Bacplist.IsNull)
                dict_PreSetParams.Add("Bacplist", Bacplist.GetValue());
            if (Obidlist != null && !Obidlist.IsNull)
                dict_PreSetParams.Add("Obidlist", Obidlist.GetValue());
            if (Creditlinelist != null && !Creditlinelist.IsNull)
                dict_PreSetParams.Add("Creditlinelist", Creditlinelist.GetValue());
            if (Transhlist != null && !Transhlist.IsNull)
                dict_PreSetParams.Add("Transhlist", Transhlist.GetValue());
            if (Safecelllist != null && !Safecelllist.IsNull)
                dict_PreSetParams.Add("Safecelllist", Safecelllist.GetValue());
            if (Bpgilist != null && !Bpgilist.IsNull)
                dict_PreSetParams.Add("Bpgilist", Bpgilist.GetValue());
            if (Autosearch != null && !Autosearch.IsNull)
                dict_PreSetParams.Add("Autosearch", Autosearch.GetValue());
            if (Autoload != null && !Autoload.IsNull)
                dict_PreSetParams.Add("Autoload", Autoload.GetValue());

            if (HideAgreeColumnList != null && !HideAgreeColumnList.IsNull)
                dict_PreSetParams.Add("HideAgreeColumnList", HideAgreeColumnList.GetValue());
            if (GL_CLID != null && !GL_CLID.IsNull)
                dict_PreSetParams.Add("GL_CLID", GL_CLID.GetValue());
                        
            // The bank, department, branch and division IDs come from the current department and
            // its owners, and are added unconditionally. The report builder reads them with the
            // indexer without checking whether they exist.
            dict_PreSetParams.Add("BANKID", ScriptState.Department.Bank.ID);
            dict_PreSetParams.Add("DEPARTMENTID", ScriptState.Department.ID);
            dict_PreSetParams.Add("BRANCHID", ScriptState.Department.ParentOwner1.ID);
            dict_PreSetParams.Add("DIVISIONID", ScriptState.Department.ParentOwner2.ID);

            // These four keys match names in lst_params_names, so they are filled from operation
            // parameters when the properties are empty.
            if (CalcAgent != null && !CalcAgent.IsNull)
                dict_PreSetParams.Add("РасчетныйАгент", CalcAgent.GetValue());
            if (ServiceDepartment != null && !ServiceDepartment.IsNull)
                dict_PreSetParams.Add("ПодразделениеОбслуживания", ServiceDepartment.GetValue());
            if (CreateDepartment != null && !CreateDepartment.IsNull)
                dict_PreSetParams.Add("ПодразделениеСоздания", CreateDepartment.GetValue());
            if (Categories != null && !Categories.IsNull)
                dict_PreSetParams.Add("Categories", Categories.GetValue());
            if (PermissionOPTP != null && !PermissionOPTP.IsNull)
                dict_PreSetParams.Add("PermissionOPTP", PermissionOPTP.GetValue());
        }

        /// <summary>
        /// Empty hook that runs after both parameter sources have been merged and before the report
        /// string is built. A derived class can adjust dict_PreSetParams here.
        /// </summary>
        protected virtual void pr_afterGetParams()
        { }

        /// <summary>
        /// For each listed name not already in the dictionary, looks up the bank operation
        /// parameter of that name. A missing parameter gives "", and a parameter with a null value
        /// gives "". Names that pr_getPreSetParams never adds, such as "Vaid_id", always come from
        /// here.
        /// </summary>
        protected virtual void pr_getParamsIfNoSet()
        {
            foreach (var v_ParameterName in lst_params_names)
            {
                if (!dict_PreSetParams.ContainsKey(v_ParameterName))
                {
                    //Получить параметр
                    IBankOperationParameter parameter = base.ScriptState.BankOperation.Parameters.Find(v_ParameterName);
                    // ScdeList is the one exception: an empty or null value is stored as null
                    // rather than "". pr_setParamsToReport2 relies on this difference when
                    // deciding whether to write AGREESTATUS.
                    if (parameter != null && v_ParameterName == "ScdeList")
                    {
                        if (string.IsNullOrEmpty(parameter.Value))
                            dict_PreSetParams.Add(v_ParameterName, null);
                        else
                            dict_PreSetParams.Add(v_ParameterName, parameter.Value);
                    }
                    else if (parameter != null)
                        dict_PreSetParams.Add(v_ParameterName, parameter.Value ?? "");
                    else
                        dict_PreSetParams.Add(v_ParameterName, "");
                }
            }
        }

        /// <summary>
        /// Builds a semicolon-separated list of name=value pairs from the dictionary and stores it
        /// as ReportParameters. Most pairs are written only when the value is non-empty. ИдКлиента,
        /// OPTP, OPID and OPERDATE are always written, and OPERDATE comes last with no trailing
        /// semicolon.
        /// </summary>
        protected virtual void pr_setParamsToReport2()
        {
            string strGL_CLID = String.Empty;
            // Here ClientList takes priority over GL_CLID, the reverse of OnStarting. For example,
            // ClientList "5" with GL_CLID "9" gives ИдКлиента=5.
            if (dict_PreSetParams.ContainsKey("ClientList") && !String.IsNullOrEmpty(dict_PreSetParams["ClientList"].ToString()))
                strGL_CLID = dict_PreSetParams["ClientList"].ToString();
            else if (dict_PreSetParams.ContainsKey("GL_CLID"))
                strGL_CLID = dict_PreSetParams["GL_CLID"].ToString();

            string w_params = "";

            if (!String.IsNullOrEmpty(dict_PreSetParams["AgreeList"].ToString()))
                w_params += "AGREEID=" + dict_PreSetParams["AgreeList"] + ";";
            
            // Written even when empty, giving "ИдКлиента=;".
            w_params += "ИдКлиента=" + strGL_CLID + ";";
            // A null ScdeList, meaning empty operation parameter or none at all, still writes
            // "AGREESTATUS=;", because null concatenates as an empty string. A non-empty list
            // writes its value. Only an empty string from a set property is left out.
            if (dict_PreSetParams["ScdeList"] == null || !String.IsNullOrEmpty(dict_PreSetParams["ScdeList"].ToString()))
                w_params += "AGREESTATUS=" + dict_PreSetParams["ScdeList"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["ProductCode"].ToString()))
                w_params += "AGREETYPE_=" + dict_PreSetParams["ProductCode"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["Curclist"].ToString()))
                w_params += "AGREECURRENCY=" + dict_PreSetParams["Curclist"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["Clientflag"].ToString()))
                w_params += "РЕЗИДЕНТНОСТЬ=" + dict_PreSetParams["Clientflag"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["Mfgrlist"].ToString()))
                w_params += "OPERATIONTARIF_ID=" + dict_PreSetParams["Mfgrlist"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["Portf_id"].ToString()))
                w_params += "THESAME_SUMM=" + dict_PreSetParams["Portf_id"] + ";";

            // AGENT can come from both "РасчетныйАгент" and Sbcd_id. When both are set, two AGENT
            // pairs are written in this order.
            if (!String.IsNullOrEmpty(dict_PreSetParams["РасчетныйАгент"].ToString()))
                w_params += "AGENT=" + dict_PreSetParams["РасчетныйАгент"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["Sbcd_id"].ToString()))
                w_params += "AGENT=" + dict_PreSetParams["Sbcd_id"] + ";";
            // Likewise, Bacplist and Categories each write their own AGREETYPE_CATEGORY pair when
            // non-empty.
            if (!String.IsNullOrEmpty(dict_PreSetParams["Bacplist"].ToString()))
                w_params += "AGREETYPE_CATEGORY=" + dict_PreSetParams["Bacplist"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["Categories"].ToString()))
                w_params += "AGREETYPE_CATEGORY=" + dict_PreSetParams["Categories"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["Obidlist"].ToString()))
                w_params += "CREDITDOC_ID=" + dict_PreSetParams["Obidlist"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["Creditlinelist"].ToString()))
                w_params += "BASE_AGREE_ID=" + dict_PreSetParams["Creditlinelist"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["Transhlist"].ToString()))
                w_params += "SUB_AGREE_ID=" + dict_PreSetParams["Transhlist"] + ";";
            // SERVEDEPARTMENT can likewise appear twice: from Vaid_id and from
            // "ПодразделениеОбслуживания".
            if (!String.IsNullOrEmpty(dict_PreSetParams["Vaid_id"].ToString()))
                w_params += "SERVEDEPARTMENT=" + dict_PreSetParams["Vaid_id"] + ";";
                        
            if (!String.IsNullOrEmpty(dict_PreSetParams["ПодразделениеОбслуживания"].ToString()))
                w_params += "SERVEDEPARTMENT=" + dict_PreSetParams["ПодразделениеОбслуживания"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["ПодразделениеСоздания"].ToString()))
                w_params += "REGDEPARTMENT=" + dict_PreSetParams["ПодразделениеСоздания"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["Bpgilist"].ToString()))
                w_params += "BANKPRODUCT=" + dict_PreSetParams["Bpgilist"] + ";";
            // Uses the NMode as it stands before OnStarting replaces it in set-up-number mode.
            if (!String.IsNullOrEmpty(dict_PreSetParams["NMode"].ToString()))
                w_params += "nMode=" + dict_PreSetParams["NMode"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["NVisibleMode"].ToString()))
                w_params += "VISIBLEMODE=" + dict_PreSetParams["NVisibleMode"] + ";";

            // The operation type from the PermissionOPTP parameter takes priority. When it is
            // absent or empty, the script state's OPTP is used.
            if (dict_PreSetParams.ContainsKey("PermissionOPTP") && !String.IsNullOrEmpty(dict_PreSetParams["PermissionOPTP"].ToString()))
                w_params += "OPTP=" + dict_PreSetParams["PermissionOPTP"] + ";";
            else
                w_params += "OPTP=" + base.ScriptState.OPTP + ";";

            // OPID comes from the script state and is written without an emptiness check.
            w_params += "OPID=" + base.ScriptState.OPID + ";";
            // The four department IDs are always present as keys. Their pairs are skipped only if
            // an ID's string form is empty.
            if (!String.IsNullOrEmpty(dict_PreSetParams["BANKID"].ToString()))
                w_params += "BANKID=" + dict_PreSetParams["BANKID"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["BRANCHID"].ToString()))
                w_params += "BRANCHID=" + dict_PreSetParams["BRANCHID"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["DIVISIONID"].ToString()))
                w_params += "DIVISIONID=" + dict_PreSetParams["DIVISIONID"] + ";";
            if (!String.IsNullOrEmpty(dict_PreSetParams["DEPARTMENTID"].ToString()))
                w_params += "DEPARTMENTID=" + dict_PreSetParams["DEPARTMENTID"] + ";";
            // Operation date from the script state, written as the last pair.
            w_params += "OPERDATE=" + base.ScriptState.ODDT;

            // Each tilde is removed and "^R" is inserted one position before where it stood, so
            // "x~y" becomes "^Rxy". The loop's bound follows the string as it grows.
            for (int i = 0; i < w_params.Length; i++)
            {
                if (w_params[i].ToString() == "~")
                {
                    w_params = w_params.Remove(i, 1);
                    w_params = w_params.Insert(i - 1, "^R");
                }
            }
            // Replaces any earlier ReportParameters wrapper with a new one holding the built
            // string.
            this.ReportParameters = new StringWrapper(w_params);
        }

    }
}
