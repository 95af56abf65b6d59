/*
 * Saves and restores named user settings for a form: it reads current values from opted-in input
 * controls, from a parameter view model's parameter collection, or from data grid layout XML, and
 * stores them as named value lists in a setting store keyed by a unique name. A public Init
 * overload must run first to set that key, the apply callback and the optional activity. The first
 * read of SaveUserSettingCommand starts a one-shot timer. When the store has loaded, that timer
 * runs the private Init, which finds the controls, snapshots their values for reset, and can apply
 * the default setting. The commands then save through a dialog, apply a stored item back into the
 * controls and the callback, reset to the snapshot, toggle flags or delete items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.TypeManager.Report;
using QUARATOR.Core;
using System.Windows.Threading;
using System.Windows;
using QUARATOR.Controls.Xaml.UserSettingAdapter;
using System.Xml;
using System.Windows.Controls;
using QUARATOR.Common;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using System.Windows.Data;
using System.IO;
using QUARATOR.Configuration.Core;
using QUARATOR.View.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Raises change notifications for ExistSetting and AvaiableSetting whenever sources or stored
    /// settings change, so UI bound to them can re-query command state.
    /// </summary>
    public class RUserSettingAdapter : ObservableObject, IUserSettingAdapter
    {
        #region Fields
        /// <summary>
        /// When set, the grid's layout XML is saved along with the other values, and SetUserSetting
        /// skips assigning values to individual controls and only calls the callback.
        /// </summary>
        private RDataGridView _dataGridView;
        /// <summary>
        /// Key used for the first read of UserSetting. The public Init overloads set it, so one of
        /// them must run before UserSetting is accessed.
        /// </summary>
        private string _unicName;
        private RUserSettingBase _userSetting;
        private ICommand _setAsDefaultSettingCommand;
        private ICommand _setRunWithOutShowFilterSettingCommand;
        private ICommand _EditSettingCommand;
        private ICommand _removeSettingCommand;
        /// <summary>
        /// Assigned only in the private Init, when SetDefaultOnStart is true and a stored item is
        /// flagged Default.
        /// </summary>
        private RUserSettingItem _defaultUserSetting;
        private ICommand _saveUserSettingCommand;
        /// <summary>
        /// Controls whose values are saved and restored. Null means control discovery has not run
        /// yet. An empty list counts as having no controls in AvaiableSetting and
        /// CanSaveUserSetting.
        /// </summary>
        private List<FrameworkElement> _controls;
        /// <summary>
        /// When non-null, GetSettings takes values from its ParameterCollection and ignores both
        /// the controls and the grid view.
        /// </summary>
        private ParameterViewModelBase _parameterViewModelBase;
        private ICommand _setUserSettingCommand;
        private ICommand _resetSettingCommand;
        private Func<XmlNode> _getSettingFunction;
        /// <summary>
        /// Apply callback. SetUserSetting calls it with the chosen item, and ResetSetting calls it
        /// with the InitSetting snapshot.
        /// </summary>
        private Action<IUserSettingItem> _setSettingFuntion;
        private IVisualActivity _activity;
        /// <summary>
        /// Activity title captured in the activity Init overload. SetUserSetting appends the
        /// setting name to it, and ResetSetting restores it.
        /// </summary>
        private string _oldTitle;
        /// <summary>
        /// Set by the two getter-based Init overloads. SaveUserSetting then stores the values at
        /// once under an empty name, marked default, without a dialog. GetSettings treats every
        /// path as already present.
        /// </summary>
        private bool _noNameSetting = false;

        /// <summary>
        /// Reads the per-user config file in the directory named by the "Dirs"/"DirUSER_CFG"
        /// configuration entry. It returns the rest of the first line that begins with the
        /// upper-cased key. It returns an empty string when the directory or file is missing or no
        /// line matches.
        /// </summary>
        public string GetInitUserSetting(string param)
        {
            string reportParam = string.Empty;
            var savePath = RConfigurationManager.GetConfigFileProperty("Dirs", "DirUSER_CFG");
            if (!System.IO.Directory.Exists(savePath))
            {
                return reportParam;
            }

            // The file name carries the user ID padded to three digits, for example ID 7 gives
            // "usercfg.007".
            var path = savePath + System.IO.Path.DirectorySeparatorChar + string.Format("usercfg.{0}", REnvironment.Current.User.ID.ToString("000"));
            if (File.Exists(path))
            {
                var file_ = File.ReadAllLines(path);
                foreach (var item in file_)
                {
                    // The comparison is case-sensitive, so lines must start with the key in upper
                    // case. Only the first matching line is used.
                    if (item.StartsWith(param.ToUpper()))
                    {
                        // Skips the key plus one separator character, so key "rep" and line
                        // "REP=abc" give "abc".
                        reportParam = item.Substring(param.Length + 1);
                        break;
                    }
                }
            }
            return reportParam;
        }
        #endregion

        #region .ctor

        /// <summary>
        /// Leaves every source null. Controls are found later from the activity view or the main
        /// window.
        /// </summary>
        public RUserSettingAdapter()
        {

        }

        /// <summary>
        /// With a grid view, AvaiableSetting is true from the start, and the grid layout is the
        /// saved value.
        /// </summary>
        public RUserSettingAdapter(RDataGridView dataGridView)
        {
            _dataGridView = dataGridView;
        }

        /// <summary>
        /// Pre-filling _controls makes testViewForSaveUserSettingControls skip its discovery,
        /// because discovery runs only while the list is null.
        /// </summary>
        public RUserSettingAdapter(RDataGrid dataGrid)
        {
            _controls = new List<System.Windows.FrameworkElement>() { dataGrid };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Values read in the private Init before any default setting is applied. ResetSetting
        /// reapplies them, and CanResetSetting needs at least one entry.
        /// </summary>
        private RUserSettingItem InitSetting
        {
            get; set;
        }

        /// <summary>
        /// Read only by the private Init. The getter-based Init overloads force it to true.
        /// </summary>
        public bool SetDefaultOnStart
        {
            get; set;
        }

        /// <summary>
        /// True when any value source exists: a parameter view model, a non-empty control list, or
        /// a grid view.
        /// </summary>
        public bool AvaiableSetting
        {
            get
            {
                return _parameterViewModelBase != null ||
                       ((_controls != null && _controls.Count > 0) | _dataGridView != null);
            }
        }

        /// <summary>
        /// Reading this also triggers the lazy fetch of UserSetting.
        /// </summary>
        public bool ExistSetting
        {
            get
            {
                return AvaiableSetting && UserSetting.SettingCollection.Count > 0;
            }
        }

        /// <summary>
        /// Fetched once from UserSettingPull by _unicName on the first read and cached afterwards.
        /// A later change of _unicName does not refetch it.
        /// </summary>
        public RUserSettingBase UserSetting
        {
            get
            {
                if (_userSetting == null)
                {
                    _userSetting = UserSettingPull.GetSetting(_unicName, 10, -1);
                }
                return _userSetting;
            }
        }

        /// <summary>
        /// Commands are created on first access and cached. Their parameter is a setting name,
        /// which FindSetting resolves by the parameter's ToString.
        /// </summary>
        public ICommand SetAsDefaultSettingCommand
        {
            get
            {
                return _setAsDefaultSettingCommand ?? (_setAsDefaultSettingCommand = new RDelegateCommand(x => SetAsDefaultSetting(x), x => CanSetAsDefaultSetting(x)));
            }
        }

        private bool CanSetAsDefaultSetting(object x)
        {
            return x != null;
        }

        /// <summary>
        /// Marks the named stored item as default through the collection's setDefault.
        /// </summary>
        private void SetAsDefaultSetting(object x)
        {
            if (x == null)
            {
                return;
            }
            RUserSettingItem item = UserSetting.FindSetting(x.ToString());
            UserSetting.SettingCollection.setDefault(item);
        }

        private bool _enableRunWithOutFilter = true;
        /// <summary>
        /// The setter notifies listeners. The value is copied into the save dialog model and gates
        /// whether the run-without-filter flag can be stored.
        /// </summary>
        public bool EnableRunWithOutFilter
        {
            get
            {
                return _enableRunWithOutFilter;
            }
            set
            {
                _enableRunWithOutFilter = value;
                RaisePropertyChanged(() => this.EnableRunWithOutFilter);
            }
        }

        public ICommand SetRunWithOutShowFilterSettingCommand
        {
            get
            {
                return _setRunWithOutShowFilterSettingCommand ??
                      (_setRunWithOutShowFilterSettingCommand = new RDelegateCommand(x => SetRunWithOutShowFilterSetting(x), x => CanSetRunWithOutShowFilterSetting(x)));
            }
        }

        /// <summary>
        /// Always disabled while EnableRunWithOutFilter is false, whatever the parameter.
        /// </summary>
        private bool CanSetRunWithOutShowFilterSetting(object x)
        {
            return EnableRunWithOutFilter && x != null;
        }

        private void SetRunWithOutShowFilterSetting(object x)
        {
            if (x == null)
            {
                return;
            }
            var item = UserSetting.FindSetting(x.ToString());
            // Toggles rather than sets, so each execution flips the item's current flag.
            item.RunWithOutFilter = !item.RunWithOutFilter;
        }

        public ICommand EditSettingCommand
        {
            get
            {
                return _EditSettingCommand ?? (_EditSettingCommand = new RDelegateCommand(x => EditSetting(x), x => CanEditSetting(x)));
            }
        }

        private bool CanEditSetting(object x)
        {
            return x != null;
        }

        /// <summary>
        /// Builds one "caption=value" line for each entry of the named item and shows them in a
        /// message box. Entries whose name has no matching parameter control, or whose value is
        /// null or empty, are left out.
        /// </summary>
        private void EditSetting(object x)
        {
            if (x == null)
            {
                return;
            }
            var item = UserSetting.FindSetting(x.ToString());
            var textStrBuilder = new StringBuilder();
            string label;
            foreach (var itm in item)
            {
                label = getDiscr(itm.Name);
                if (label != null && itm.Value != null && itm.Value.ToString() != string.Empty)
                {
                    textStrBuilder.Append(label);
                    textStrBuilder.Append('=');
                    textStrBuilder.Append(itm.Value);
                    textStrBuilder.Append(System.Environment.NewLine);
                }
            }
            MessageBox.Show(textStrBuilder.ToString());
        }

        /// <summary>
        /// Looks for a control whose DataContext is a CydaLixParameter with the given Name. It
        /// returns the parameter's Caption, or its Name when the caption is blank. It returns null
        /// when _controls is null or nothing matches.
        /// </summary>
        private string getDiscr(string path)
        {
            string label = null;
            if (_controls != null)
            {
                foreach (var lb in _controls)
                {
                    var param = lb.DataContext as Collection.Builder.CydaLixParameter;
                    if (param != null && param.Name == path)
                    {
                        label = string.IsNullOrWhiteSpace(param.Caption) ? param.Name : param.Caption;
                        break;
                    }
                }
            }
            return label;
        }

        public ICommand RemoveSettingCommand
        {
            get
            {
                return _removeSettingCommand ?? (_removeSettingCommand = new RDelegateCommand(x => RemoveSetting(x), x => CanRemoveSetting(x)));
            }
        }

        private bool CanRemoveSetting(object x)
        {
            return true;
        }

        /// <summary>
        /// A null argument clears every stored item and reapplies the startup snapshot. A known
        /// name removes only that item. An unknown name reapplies the snapshot, but only when a
        /// grid view is attached.
        /// </summary>
        private void RemoveSetting(object x)
        {
            if (x == null)
            {
                UserSetting.SettingCollection.Clear();
                ResetSetting(null);
            }
            else
            {
                var item = UserSetting.FindSetting(x.ToString());
                if (item != null)
                {
                    UserSetting.SettingCollection.Remove(item);
                }
                else
                {
                    if (_dataGridView != null)
                    {
                        ResetSetting(null);
                    }
                }
            }
            // Removal can leave the collection empty, so ExistSetting is re-announced.
            RaisePropertyChanged(() => this.ExistSetting);
        }

        /// <summary>
        /// The first read also schedules startup. When SQL is initialized and a WPF Application
        /// exists, a 300 ms background-priority timer runs dt_Tick once. The private Init is
        /// reached only through this timer, so it never runs if this getter is never read.
        /// </summary>
        public ICommand SaveUserSettingCommand
        {
            get
            {
                if (_saveUserSettingCommand == null)
                {
                    _saveUserSettingCommand = new RDelegateCommand(x => SaveUserSetting(x), x => CanSaveUserSetting(x));
                    if (REnvironment.Current.SQLInitialized && System.Windows.Application.Current != null)
                    {
                        DispatcherTimer dt = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 300),
                                                  DispatcherPriority.Background, dt_Tick, System.Windows.Application.Current.Dispatcher);
                        dt.Start();
                    }
                }

                return _saveUserSettingCommand;
            }
        }

        /// <summary>
        /// Finds the controls, records their current values in InitSetting, and, if
        /// SetDefaultOnStart is true, applies the first stored item flagged Default and stops
        /// looking. Without any value source nothing is recorded, so Reset stays disabled.
        /// </summary>
        private void Init()
        {
            testViewForSaveUserSettingControls();
            if (AvaiableSetting)
            {
                InitSetting = new RUserSettingItem();
                // The snapshot is taken before the default is applied, so Reset returns the form
                // to its startup values, not to the default setting.
                InitSetting.AddRange(GetSettings());
                foreach (var item in UserSetting.SettingCollection)
                {
                    if (item.Default && SetDefaultOnStart)
                    {
                        _defaultUserSetting = item;
                        if (_defaultUserSetting == null)
                        {
                            break;
                        }
                        SetUserSetting(_defaultUserSetting);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// One-shot: the timer is stopped and unsubscribed so Init runs once. If the store is still
        /// loading, Init is deferred to its LoadEnded event.
        /// </summary>
        private void dt_Tick(object sender, EventArgs e)
        {
            var dt = sender as DispatcherTimer;
            dt.Stop();
            dt.Tick -= dt_Tick;

            if (UserSetting.IsLoaded)
            {
                Init();
            }
            else
            {
                UserSetting.LoadEnded += new EventHandler(SettingLoaded);
            }
        }

        /// <summary>
        /// Unsubscribes first so that a later load does not run Init again. Init is invoked
        /// synchronously on the application dispatcher because it reads and writes WPF controls.
        /// </summary>
        void SettingLoaded(object sender, EventArgs e)
        {
            UserSetting.LoadEnded -= SettingLoaded;
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)(() =>
                {
                    Init();
                }));

        }

        /// <summary>
        /// Runs only while no control list exists yet. The search order is: the activity view's
        /// model, then its "FilterArea" element, then the main window. The view is searched only
        /// when the activity is neither Starting nor just Created.
        /// </summary>
        private void testViewForSaveUserSettingControls()
        {
            if (_controls == null)
            {
                if (_activity != null)
                {
                    if (!(_activity.State == ActivityState.Starting || _activity.State == ActivityState.Created))
                    {
                        var view = _activity.View as FrameworkElement;
                        if (view != null)
                        {
                            _parameterViewModelBase = view.DataContext as ParameterViewModelBase;
                            if (_parameterViewModelBase != null)
                            {
                                // Only descendants opted in through the
                                // UserSettingAttached.UseSetting attached property, and of a
                                // supported control type, are collected.
                                _controls = GetAllVisualChildrenWhereUseSaveSettingOn<FrameworkElement>(view, null);
                            }
                            else
                            {
                                var control__ = view.FindName("FilterArea") as FrameworkElement;
                                if (control__ != null)
                                {
                                    _parameterViewModelBase = control__.DataContext as ParameterViewModelBase;
                                    if (_parameterViewModelBase != null)
                                    {
                                        _controls = GetAllVisualChildrenWhereUseSaveSettingOn<FrameworkElement>(control__, null);
                                    }
                                }
                            }
                        }
                    }
                }
                // Falls back to the main window whenever the activity path found nothing,
                // including when there is no activity or it is still Starting or Created.
                if (_controls == null || _controls.Count == 0)
                {
                    System.Windows.Controls.Control control = System.Windows.Application.Current.MainWindow;
                    _controls = GetAllVisualChildrenWhereUseSaveSettingOn<FrameworkElement>(control, null);
                }

                // Diagnostics only: logs the parameter model's collection name, logs an exception
                // when that model has no SqlCollection, or logs that no controls were found.
                // Otherwise it logs the control count.
                if (_controls == null || _controls.Count == 0)
                {
                    if (_parameterViewModelBase != null)
                    {
                        if (_parameterViewModelBase.SqlCollection != null)
                        {
                            REnvironment.Current.Protocol.PutDebugMessage(String.Format("RUserSettingAdapter настройки по коллекции {0}",
                                              _parameterViewModelBase.SqlCollection.Name));
                        }
                        else
                        {
                            REnvironment.Current.Protocol.PutExceptionMessage(new Exception("_parameterViewModelBase должна содержать заполненное свойство SqlCollection"));
                        }
                    }
                    else
                    {
                        REnvironment.Current.Protocol.PutDebugMessage(String.Format("RUserSettingAdapter контролов для настроек не найдено "));
                    }
                }
                else
                {

                    REnvironment.Current.Protocol.PutDebugMessage(String.Format("RUserSettingAdapter контролов для настроек= " + _controls.Count));
                }
                // Sources may have changed, so bindings on AvaiableSetting are refreshed.
                RaisePropertyChanged(() => this.AvaiableSetting);
            }

            // A grid-view adapter re-announces AvaiableSetting even when discovery was skipped
            // because _controls was already set.
            if (_dataGridView != null)
            {
                RaisePropertyChanged(() => this.AvaiableSetting);
            }
        }




        /// <summary>
        /// Enabled by a non-null parameter, a parameter view model, or a non-empty control list. A
        /// grid view alone enables it only when a parameter is passed.
        /// </summary>
        private bool CanSaveUserSetting(object x)
        {
            return x != null || _parameterViewModelBase != null || (_controls != null && _controls.Count > 0);
        }

        /// <summary>
        /// Reusable buffer. It is cleared at the start of each save and passed to SaveSetting.
        /// </summary>
        List<INamedValue> _namedValueCollection = new List<INamedValue>();

        /// <summary>
        /// Collects the current values and stops if there are none. In no-name mode it stores them
        /// at once. Otherwise it shows a modal, topmost dialog bound to the store and saves only if
        /// the dialog reports Ok.
        /// </summary>
        public void SaveUserSetting(object x)
        {
            _namedValueCollection.Clear();
            _namedValueCollection.AddRange(GetSettings());
            if (_namedValueCollection.Count == 0)
            {
                return;
            }

            if (_noNameSetting)
            {
                SaveSetting("", _namedValueCollection, true, false);
                return;
            }
            var view = new RSaveUserSettingDialogView();

            var saveUserSetting = new Window();
            saveUserSetting.Content = view;
            var Model = new QUARATOR.Controls.Xaml.UserSettingAdapter.RSaveUserSettingDialogModel(saveUserSetting, UserSetting);
            saveUserSetting.Title = "Сохранение пользовательской настройки";
            Model.EnableRunWithOutFilter = EnableRunWithOutFilter;
            saveUserSetting.DataContext = Model;
            saveUserSetting.ShowInTaskbar = false;
            saveUserSetting.SizeToContent = SizeToContent.WidthAndHeight;
            saveUserSetting.Topmost = true;
            saveUserSetting.ShowDialog();

            if (Model.Ok)
            {
                // Run-without-filter is stored only when the adapter allows it and the user also
                // ticked it in the dialog.
                SaveSetting(Model.Name, _namedValueCollection, Model.SetAsDefault, EnableRunWithOutFilter && Model.RunWithOutFilter);
            }
        }

        /// <summary>
        /// Adds the item through UserSetting.AddSetting, then re-announces ExistSetting so setting
        /// lists and menus can appear.
        /// </summary>
        private void SaveSetting(string name, IEnumerable<INamedValue> namedValue, bool setAsDefault, bool setRunWithOutFilter)
        {
            UserSetting.AddSetting(name, namedValue, setAsDefault, setRunWithOutFilter);
            RaisePropertyChanged(() => this.ExistSetting);
        }

        /// <summary>
        /// A parameter view model takes precedence: its parameter collection supplies every value.
        /// Otherwise each control is tested against each supported type to get a path and a value.
        /// Entries with a usable path and a non-null value are added once per path, and the first
        /// one wins. The grid view layout is appended last under the view's Name.
        /// </summary>
        private List<INamedValue> GetSettings()
        {
            List<INamedValue> settingList = new List<INamedValue>();
            if (_parameterViewModelBase != null)
            {
                settingList.AddRange(_parameterViewModelBase.ParameterCollection.GetParametersAsNamedValues(null, true));
            }
            else
            {
                if (_controls != null)
                {

                    foreach (var konrol in _controls)
                    {
                        string path = null;
                        object value = null;
                        var textBox = konrol as System.Windows.Controls.TextBox;
                        if (textBox != null)
                        {
                            path = GetTextBoxPath(textBox);
                            value = textBox.Text;
                        }

                        var autocompleteBox = konrol as System.Windows.Controls.AutoCompleteBox;
                        if (autocompleteBox != null)
                        {
                            path = GetAutoCompleteBoxPath(autocompleteBox);
                            value = autocompleteBox.Text;
                        }

                        var listBox = konrol as RListBox;
                        if (listBox != null)
                        {
                            path = GetListBoxPath(listBox);
                            if (path != null)
                            {
                                // Joins the selected values with commas, for example selections 3
                                // and 5 give "3,5". With no SelectedValuePath the item itself is
                                // used. Otherwise ObjectHelper.GetSubItem extracts the value, and
                                // items whose lookup throws or yields null are skipped. With
                                // nothing selected the value stays null, so nothing is saved for
                                // this list box.
                                string valuePath = listBox.SelectedValuePath;
                                if (listBox.SelectedItems != null && listBox.SelectedItems.Count > 0)
                                {
                                    var valueBuilder = new StringBuilder();
                                    foreach (var item in listBox.SelectedItems)
                                    {
                                        object valueItem = null;
                                        if (string.IsNullOrWhiteSpace(valuePath))
                                        {
                                            valueItem = item;
                                        }
                                        else
                                        {
                                            try
                                            {
                                                valueItem = ObjectHelper.GetSubItem(item, valuePath);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                        if (valueItem != null)
                                        {
                                            if (valueBuilder.Length > 0)
                                            {
                                                valueBuilder.Append(',');
                                            }
                                            valueBuilder.Append(valueItem);
                                        }
                                    }
                                    value = valueBuilder.ToString();
                                }
                            }
                        }

                        var comboBox = konrol as System.Windows.Controls.ComboBox;
                        if (comboBox != null)
                        {
                            path = GetComboBoxPath(comboBox);
                            value = comboBox.Text;
                        }

                        var checkBox = konrol as System.Windows.Controls.CheckBox;
                        if (checkBox != null)
                        {
                            // Rewrites a check box path that points into a parameter. Given
                            // "DataContext.Region" and a check box without a DataContext, the
                            // parameter "Region" is taken from the enclosing TabItem's model, and
                            // the path becomes its full path plus ".IsEnabled". Otherwise the
                            // first segment is matched against the child parameters' valid names,
                            // and the path is prefixed with the parent parameter's full path.
                            path = GetCheckBoxPath(checkBox);
                            // <- костыль
                            if (!String.IsNullOrWhiteSpace(path))
                            {
                                string[] namePathArray = path.Split(new[] { '.' });
                                CydaLixParameter prmtr = null;
                                string contextName = namePathArray[0];
                                ParameterViewModelBase parModel = null;
                                if (contextName == "DataContext" && checkBox.DataContext == null)
                                {
                                    var tabControl = Helper.FindVisualParent<TabItem>(checkBox);
                                    if (tabControl != null)
                                    {
                                        parModel = tabControl.DataContext as ParameterViewModelBase;
                                        if (parModel != null)
                                        {
                                            prmtr = parModel.ParameterCollection.GetByName(namePathArray[1], false);
                                        }
                                    }
                                }
                                else
                                {
                                    parModel = checkBox.DataContext as ParameterViewModelBase;
                                }
                                if (prmtr != null)
                                {
                                    path = prmtr.GetFullPath() + ".IsEnabled";
                                }
                                else
                                {
                                    if (parModel != null && parModel.Parameter != null)
                                    {
                                        foreach (var childParam in parModel.Parameter.ChildParameters)
                                        {
                                            if (childParam.Name.GetValidName() == contextName)
                                            {
                                                prmtr = childParam;
                                                break;
                                            }
                                        }
                                    }
                                    if (prmtr != null)
                                    {
                                        path = parModel.Parameter.GetFullPath() + '.' + path;
                                    }
                                }
                            }
                            //<- конец костыля
                            value = checkBox.IsChecked;
                        }

                        // An indeterminate check box (IsChecked null) or a date picker without a
                        // date yields a null value, so that control is not saved.
                        var datePicker = konrol as System.Windows.Controls.DatePicker;
                        if (datePicker != null)
                        {
                            path = GetDatePickerPath(datePicker);
                            value = datePicker.SelectedDate;
                        }

                        RDataGrid rDataGrid = konrol as RDataGrid;
                        if (rDataGrid != null)
                        {
                            // The grid's layout XML is added directly here. The shared block below
                            // then treats its name as already present, so it is not added a second
                            // time.
                            path = rDataGrid.Name;
                            value = rDataGrid.GetSetting().OuterXml;
                            settingList.Add(new QUARATOR.Core.NamedValue(value, path));
                        }

                        // In no-name mode PathAlreadyExists starts as true, so this block adds
                        // nothing. Only grid entries added directly reach the list.
                        if (!string.IsNullOrEmpty(path) || _noNameSetting)
                        {
                            if (value != null)
                            {
                                bool PathAlreadyExists = _noNameSetting;
                                if (!PathAlreadyExists)
                                {
                                    // проверка на дубликаты
                                    foreach (var item in settingList)
                                    {
                                        if (item.Name == path)
                                        {
                                            PathAlreadyExists = true;
                                            break;
                                        }
                                    }
                                }

                                if (!PathAlreadyExists)
                                {
                                    settingList.Add(new QUARATOR.Core.NamedValue(value, path));
                                }
                            }
                        }
                    }
                }
                // The grid view's layout XML is appended after all control values, keyed by the
                // view's Name.
                if (_dataGridView != null)
                {
                    string path = _dataGridView.Name;
                    string value = _dataGridView.GetSetting().OuterXml;
                    settingList.Add(new QUARATOR.Core.NamedValue(value, path));
                }
            }

            return settingList;
        }

        /// <summary>
        /// Checks the properties in order and keeps the binding path of the last bound one. A combo
        /// box bound on both SelectedValue and Text therefore yields the Text path. Without a
        /// binding it falls back to the control's Name, which for an unnamed WPF element is an
        /// empty string that GetSettings skips.
        /// </summary>
        private string GetControlPath(FrameworkElement control, params DependencyProperty[] propertyList)
        {
            string path = null;
            BindingExpression binding;
            foreach (DependencyProperty prty in propertyList)
            {
                binding = control.GetBindingExpression(prty);
                if (binding != null)
                {
                    path = binding.ParentBinding.Path.Path;
                }
            }
            if (path == null && control.Name != null)
            {
                path = control.Name;
            }

            return path;
        }
        private string GetDatePickerPath(System.Windows.Controls.DatePicker picker)
        {
            return GetControlPath(picker, System.Windows.Controls.DatePicker.SelectedDateProperty);
        }

        private string GetAutoCompleteBoxPath(System.Windows.Controls.AutoCompleteBox autoCompleteBox)
        {
            return GetControlPath(autoCompleteBox, System.Windows.Controls.TextBox.TextProperty);
        }

        private string GetTextBoxPath(System.Windows.Controls.TextBox textBox)
        {
            return GetControlPath(textBox, System.Windows.Controls.TextBox.TextProperty);
        }

        private string GetComboBoxPath(System.Windows.Controls.ComboBox cb)
        {
            // The order matters: the Text binding, listed last, overrides the SelectedValue
            // binding when both exist.
            return GetControlPath(cb, System.Windows.Controls.ComboBox.SelectedValueProperty, System.Windows.Controls.ComboBox.TextProperty);
        }

        private string GetCheckBoxPath(System.Windows.Controls.CheckBox cb)
        {
            return GetControlPath(cb, System.Windows.Controls.CheckBox.IsCheckedProperty);
        }

        /// <summary>
        /// A list box is identified by the binding on its SelectedValues property, or by its Name.
        /// </summary>
        private string GetListBoxPath(RListBox cb)
        {
            return GetControlPath(cb, RListBox.SelectedValuesProperty);
        }
        #endregion

        #region SetUserSettingCommand
        public ICommand SetUserSettingCommand
        {
            get
            {
                return _setUserSettingCommand ?? (_setUserSettingCommand = new RDelegateCommand(x => SetUserSetting(x), x => CanSetUserSetting(x)));
            }
        }

        /// <summary>
        /// The stored field is an Action&lt;IUserSettingItem&gt;. Exposing it as
        /// Action&lt;RUserSettingItem&gt; relies on delegate contravariance.
        /// </summary>
        public Action<RUserSettingItem> SetSettingFuntion
        {
            get
            {
                return _setSettingFuntion;
            }
        }

        /// <summary>
        /// Uses the same enabling rule as saving.
        /// </summary>
        private bool CanSetUserSetting(object x)
        {
            return CanSaveUserSetting(x);
        }

        /// <summary>
        /// Acts only when the parameter is an RUserSettingItem. Without a grid view and without a
        /// callback, it splits PersentationValue on ';' into "path=value" pairs and writes each
        /// value into the control whose path matches. It then calls the callback, logging any
        /// exception, updates the activity title and re-announces ExistSetting.
        /// </summary>
        private void SetUserSetting(object x)
        {
            RUserSettingItem item = x as RUserSettingItem;

            if (item != null)
            {
                if (_dataGridView == null)
                {
                    var settingList = item.PersentationValue.Split(new char[] { ';' }).ToList();

                    if (SetSettingFuntion == null)
                    {
                        foreach (var konrol in _controls)
                        {
                            string path = null;
                            // Only a Text binding path is used here. GetTextBoxPath, used when
                            // saving, also falls back to the control's Name.
                            var textBox = konrol as System.Windows.Controls.TextBox;
                            if (textBox != null)
                            {
                                BindingExpression binding;
                                binding = textBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                                if (binding != null)
                                {
                                    path = binding.ParentBinding.Path.Path;
                                    var val = GetValue(settingList, path);
                                    if (val != null)
                                    {
                                        textBox.Text = val;
                                    }
                                }
                            }

                            var autocompleteBox = konrol as RAutoCompleteBox;
                            if (autocompleteBox != null)
                            {
                                path = GetAutoCompleteBoxPath(autocompleteBox);
                                var val = GetValue(settingList, path);
                                if (val != null)
                                {
                                    autocompleteBox.Text = val;
                                }
                            }

                            var listBox = konrol as RListBox;
                            if (listBox != null)
                            {
                                path = GetListBoxPath(listBox);
                                var val = GetValue(settingList, path);
                                if (val != null)
                                {
                                    // Tries decimals first, so "3,5" becomes [3, 5]. If any part
                                    // fails to parse, the raw strings are assigned instead.
                                    string[] indexList = val.Split(new[] { ',' });
                                    try
                                    {
                                        List<decimal> selectedItemList = new List<decimal>();
                                        foreach (var index in indexList)
                                        {
                                            selectedItemList.Add(decimal.Parse(index));
                                        }
                                        listBox.SelectedValues = selectedItemList;
                                    }
                                    catch
                                    {
                                        listBox.SelectedValues = indexList;
                                    }
                                }
                            }

                            var comboBox = konrol as System.Windows.Controls.ComboBox;
                            if (comboBox != null)
                            {
                                path = GetComboBoxPath(comboBox);
                                var val = GetValue(settingList, path);
                                if (val != null)
                                {
                                    comboBox.Text = val;
                                }
                            }

                            var checkbox = konrol as System.Windows.Controls.CheckBox;
                            if (checkbox != null)
                            {

                                path = GetCheckBoxPath(checkbox);
                                var val = GetValue(settingList, path);
                                // Expects the text form of the saved IsChecked value, such as
                                // "True". A blank value leaves the check box unchanged.
                                if (!string.IsNullOrWhiteSpace(val))
                                {
                                    checkbox.IsChecked = Convert.ToBoolean(val);
                                }
                            }

                            var datepicker = konrol as System.Windows.Controls.DatePicker;
                            if (datepicker != null)
                            {
                                path = GetDatePickerPath(datepicker);
                                var val = GetValue(settingList, path);
                                DateTime date;
                                // A missing or unparsable date leaves the picker's current date in
                                // place.
                                if (DateTime.TryParse(val, out date))
                                {
                                    datepicker.SelectedDate = date;
                                }
                            }
                        }
                    }
                }
                try
                {
                    SetSettingFuntion(item);
                }
                catch (Exception exc)
                {
                    REnvironment.Current.Protocol.PutDebugMessage(exc.Message);
                }
                if (_activity != null)
                {
                    // Always built from the title captured in Init, so applying several settings
                    // in turn replaces the suffix instead of stacking it.
                    _activity.ViewModel.Title = _oldTitle + " Настройка «" + item.Name + "»";
                }
                RaisePropertyChanged(() => this.ExistSetting);
            }
        }

        /// <summary>
        /// Returns the text after the first '=' of the first entry whose key equals the path.
        /// "Region=5" with path "Region" gives "5", and "A=b=c" gives only "b". It returns null for
        /// an empty path or when no entry matches.
        /// </summary>
        private static string GetValue(List<string> param, string settingPath)
        {
            if (string.IsNullOrEmpty(settingPath))
            {
                return null;
            }
            string val = null;
            foreach (var item in param)
            {
                string[] valueList = item.Split(new char[] { '=' });
                if (valueList.Length > 1 && valueList[0] == settingPath)
                {
                    val = valueList[1];
                    break;
                }
            }
            return val;
        }
        #endregion

        #region ResetSettingCommand
        public ICommand ResetSettingCommand
        {
            get
            {
                return _resetSettingCommand ?? (_resetSettingCommand = new RDelegateCommand(x => ResetSetting(x), x => CanResetSetting(x)));
            }
        }

        /// <summary>
        /// Needs a value source and a non-empty startup snapshot from the private Init.
        /// </summary>
        private bool CanResetSetting(object x)
        {
            return AvaiableSetting && InitSetting != null && InitSetting.Count > 0;
        }

        /// <summary>
        /// Reapplies the snapshot only through the callback and then restores the original title.
        /// Without a callback nothing happens; controls are not reset directly.
        /// </summary>
        private void ResetSetting(object x)
        {
            if (InitSetting != null && InitSetting.Count > 0)
            {
                if (_setSettingFuntion != null)
                {
                    _setSettingFuntion(InitSetting);
                    if (_activity != null)
                    {
                        _activity.ViewModel.Title = _oldTitle;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Setup for activity forms. It stores the key, the callback and the activity; an activity
        /// that is not an IVisualActivity is treated as absent. It also sets the default-on-start
        /// flag and captures the current title for later suffixing. It must precede any read of
        /// UserSetting.
        /// </summary>
        public void Init(string unicName, Action<IUserSettingItem> setSettingFinction, IActivity activity, bool setDefaultOnStart)
        {
            _unicName = unicName;

            _setSettingFuntion = setSettingFinction;
            _activity = activity as IVisualActivity;

            SetDefaultOnStart = setDefaultOnStart;

            if (_activity != null)
            {
                _oldTitle = _activity.ViewModel.Title;
            }
            REnvironment.Current.Protocol.PutDebugMessage(String.Format("Инициализация RUserSettingAdapter для формы {0} {1}", unicName, _oldTitle));
        }

        /// <summary>
        /// Setup for getter-based use. It forces default-on-start and no-name mode. It also ensures
        /// a non-null control list, which stops view discovery because discovery runs only while
        /// _controls is null.
        /// </summary>
        public void Init(string unicName, Action<IUserSettingItem> setSettingFinction, Func<XmlNode> getSettingFunction, System.Windows.FrameworkElement control)
        {
            SetDefaultOnStart = true;
            _noNameSetting = true;
            _unicName = unicName;

            _setSettingFuntion = setSettingFinction;
            _getSettingFunction = getSettingFunction;
            if (_controls == null)
            {
                _controls = new List<FrameworkElement>();
            }
        }

        /// <summary>
        /// Same effect as the overload above, without the element argument.
        /// </summary>
        public void Init(string unicName, Action<IUserSettingItem> setSettingFinction, Func<XmlNode> getSettingFunction)
        {
            SetDefaultOnStart = true;
            _noNameSetting = true;
            _unicName = unicName;

            _setSettingFuntion = setSettingFinction;
            _getSettingFunction = getSettingFunction;
            if (_controls == null)
            {
                _controls = new List<FrameworkElement>();
            }
        }

        /// <summary>
        /// Recursively walks the logical tree from parent. An invisible element hides its whole
        /// subtree. An element is opted in when its attached UseSetting is true, or when the
        /// inherited flag us is true and the element is not explicitly false. The flag then passes
        /// down, so a marked container enables its descendants unless they opt out. Only the six
        /// supported control types are collected.
        /// </summary>
        List<T> GetAllVisualChildrenWhereUseSaveSettingOn<T>(FrameworkElement parent, bool? us)
            where T : FrameworkElement
        {
            
            List<T> childList = new List<T>();
            if ((parent != null) && (parent.Visibility == Visibility.Visible))
            {
                bool? UseSave = null;
                var element = parent as T;
                if (element != null && element.Visibility == Visibility.Visible)
                {

                    // UseSave is passed to the children. True enables them; an explicit false or
                    // null means each child must opt in itself.
                    UseSave = element.GetValue(UserSettingAttached.UseSettingProperty) as bool?;
                    if (UseSave == true || (us == true && UseSave != false))
                    {
                        UseSave = true;
                        if (element is CheckBox || element is TextBox || element is ComboBox ||
                                element is RListBox || element is AutoCompleteBox || element is DatePicker)
                        {
                            childList.Add(element);
                            REnvironment.Current.Protocol.PutDebugMessage(String.Format("RUserSettingAdapter Добавлен контрол {0} ", element.GetType().Name));
                        }
                    }
                    
                }

                var objectChildren = LogicalTreeHelper.GetChildren(parent);
                foreach (var childObject in objectChildren)
                {
                    var childObjectElement = childObject as FrameworkElement;
                    if (childObjectElement != null)
                    {
                        var tabItem = childObject as TabItem;
                        if (tabItem != null)
                        {
                            // Each tab visited gets a GotFocus handler that rescans it later.
                            // Every CheckBox found under the tab is added whether or not it opted
                            // in.
                            tabItem.GotFocus += new RoutedEventHandler(tabItem_Loaded);
                            List<CheckBox> controlList = Helper.GetAllVisualChildrenList<CheckBox>(tabItem, false);
                            foreach (var cntrol in controlList)
                            {
                                if (!childList.Contains(cntrol as T))
                                {
                                    childList.Add(cntrol as T);
                                }
                            }
                        }
                        // A child already in the list is not descended into again.
                        if (!childList.Contains(childObjectElement as T))
                            childList.AddRange(this.GetAllVisualChildrenWhereUseSaveSettingOn<T>(childObjectElement, UseSave));
                    }
                }
            }

            return childList;
        }

        /// <summary>
        /// Once the tab is selected, the handler is removed and a 100 ms background-priority timer
        /// is started. The rescan then runs after higher-priority dispatcher work such as layout.
        /// </summary>
        void tabItem_Loaded(object sender, EventArgs e)
        {
            var tabItem = sender as TabItem;
            if (tabItem.IsSelected)
            {
                tabItem.GotFocus -= this.tabItem_Loaded;

                DispatcherTimer dispatcherTimer = new DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background);
                dispatcherTimer.Tag = tabItem;
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                dispatcherTimer.Tick += dispatcherTimer_Tick;
                dispatcherTimer.Start();
            }
        }


        /// <summary>
        /// Stops the timer and rescans the tab, using the tab's own UseSetting as the inherited
        /// flag. The controls found are appended to _controls. Controls added this way after the
        /// private Init ran are not in the InitSetting snapshot.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (_controls == null)
            {
                return;
            }
            var dispatcherTimer = sender as DispatcherTimer;
            dispatcherTimer.Stop();
            var tabItem = dispatcherTimer.Tag as TabItem;
            if (tabItem != null)
            {
                bool? UseSave = tabItem.GetValue(UserSettingAttached.UseSettingProperty) as bool?;
                var newControlList = GetAllVisualChildrenWhereUseSaveSettingOn<FrameworkElement>(tabItem, UseSave);
                _controls.AddRange(newControlList);
            }
        }

    }
}
