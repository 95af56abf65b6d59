/*
 * A WPF view model around an ROverloader that shows its items, its selection and its conflicts,
 * and moves those items between XML files and the data store. ActionCommand sends string
 * parameters such as "SaveToFile" or "AutoResolveAll" to private handlers, and CanActionCommand
 * enables each one only in the ObjectFile or Setup mode. When System.Windows.Application.Current
 * is null, the FileName and DirectoryName properties replace the file and folder dialogs; Auto
 * mode also uses FileName. In Auto mode, OnInitialize loads the file, saves the objects to the
 * base and terminates the activity. Deleting an item only flags it, and a filter on the collection
 * view hides flagged items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Win32;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml.SpecialControls;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Overloader;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using Enumerable = System.Linq.Enumerable;

namespace QUARATOR.SpecialControls.Overloader
{
    public class ROverloaderModel : RBaseEditableViewModel
    {
        /// <summary>
        /// Built on first use of Protocol and cached afterwards, so a LogFileName set later does
        /// not replace a protocol that already exists.
        /// </summary>
        private IProtocol _protocol;
        public IProtocol Protocol
        {
            get
            {
                // A non-blank log file name produces an RFileProtocol for that file; otherwise the
                // environment's shared protocol is used.
                if (_protocol == null)
                {
                    if (!string.IsNullOrWhiteSpace(_logFileName))
                    {
                        _protocol = new RFileProtocol(LogFileName, false);
                    }
                    else
                    {
                        _protocol = REnvironment.Current.Protocol;
                    }
                }
                return _protocol;
            }
        }

        /// <summary>
        /// Режим работы загрузчика
        /// </summary>
        public OverloaderMode Mode
        {
            // Mode has no backing field here: it reads and writes the overloader's Mode, so
            // getting it may create a new overloader through the Overloader getter.
            get { return this.Overloader.Mode; }
            set
            {
                this.Overloader.Mode = value;
                RaisePropertyChanged(() => Mode);
            }
        }

        /// <summary>
        /// Способы разрешения конфликтов по Id 
        /// </summary>
        public List<NamedValue> IdConflictResolve
        {
            get
            {
                // A new list is built on every read, so bindings get a fresh copy each time.
                var result = new List<NamedValue>();
                NamedValue item;
                // Change and Reload are excluded from the choices offered; every other enum
                // value is listed with the converter's display text.
                foreach (IdentifierConflictResolveMethods aValue in Enum.GetValues(typeof(IdentifierConflictResolveMethods)))
                {
                    item = new NamedValue((int)aValue, _ac.Convert(aValue).ToString());
                    if (aValue != IdentifierConflictResolveMethods.Change && aValue != IdentifierConflictResolveMethods.Reload)
                            result.Add(item);
                }
                return result;    
            }
        }

        /// <summary>
        /// Used as the file path instead of a dialog when Application.Current is null or the mode
        /// is Auto, and updated after a successful SaveToFile.
        /// </summary>
        public string FileName
        {
            get;
            set;
        }
       
        /// <summary>
        /// Target folder for SaveToSeparateFile, read only when Application.Current is null.
        /// </summary>
        public string DirectoryName
        {
            get; 
            set;
        }

        private string _logFileName;
        public string LogFileName
        {
            get { return _logFileName; }
            set
            {
                _logFileName = value;
                // Giving the overloader the Protocol here means its messages go to the file
                // protocol when that protocol is created at this point.
                if (!string.IsNullOrWhiteSpace(_logFileName))
                {
                    Overloader.Protocol = Protocol;
                    REnvironment.Current.Protocol.PutDebugMessage("Создали еще один протокол");
                }
            }
        }

        /// <summary>
        /// Default view of the overloader's ItemCollection, assigned through the UI dispatcher in
        /// InitOverloader; Delete refreshes it so that the filter is applied again.
        /// </summary>
        private ICollectionView _view;

        /// <summary>
        /// Авторы
        /// </summary>

        public List<string> Autors
        {
            // Comes straight from the static ROverloadList.Authors.
            get { return ROverloadList.Authors; }
        }

        private ROverloader _overloader;
        /// <summary>
        /// Задание
        /// </summary>
        public ROverloader Overloader
        {
            get
            {
                // A lazily created overloader is flagged New, and InitOverloader attaches the view
                // filter and the Mode change handler to it.
                if (_overloader == null)
                {
                    _overloader = new ROverloader();
                    _overloader.New = true;
                    InitOverloader(_overloader);
                }
                return _overloader;
            }
            set 
            {
                // The field is assigned before InitOverloader runs, so the handler that
                // InitOverloader removes is the one on the new object.
                _overloader = value;
                InitOverloader(_overloader);
                RaisePropertyChanged(() => this.Overloader);
            }
        }

        private void InitOverloader(ROverloader value)
        {
            // The handler is removed before it is added, so calling InitOverloader twice on the
            // same object leaves only one subscription.
            if (_overloader != null)
            {
                this.Overloader.PropertyChanged -= OverloaderOnPropertyChanged;
            }
            _overloader = value;
            if (_overloader != null)
            {
                // The view is fetched through BeginInvoke, so _view stays unset until the
                // dispatcher runs the delegate; without an Application, _view is never assigned.
                var uiDispatcher = System.Windows.Application.Current != null ? System.Windows.Application.Current.Dispatcher : null;
                if (uiDispatcher != null)
                {
                    uiDispatcher.BeginInvoke((ThreadStart)delegate()
                    {
                        _view = CollectionViewSource.GetDefaultView(_overloader.ItemCollection);
                        _view.Filter = DeletedFilter;
                    });
                }
                _overloader.PropertyChanged += OverloaderOnPropertyChanged;
            }
        }

        /// <summary>
        /// Passes a "Mode" change raised inside the overloader on to the view model's Mode binding;
        /// other property names are ignored.
        /// </summary>
        private void OverloaderOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Mode")
            {
                RaisePropertyChanged(() => Mode);
            }
        }

        /// <summary>
        /// Фильтр для отображения данных в таблице
        /// </summary>
        private bool DeletedFilter(object del)
        {
            // Objects that are not IObject always pass; IObject instances pass only while Deleted
            // is false.
            bool isOk = true;
            var obj = del as IObject;
            if (obj != null)
                isOk = !obj.Deleted;
            return isOk;
        }

        /// <summary>
        /// Текущий выбранный объект
        /// </summary>
        public ROverloaderItem SelectedItem
        {
            get { return _selectedOveraderItem; }
            set
            {
                _selectedOveraderItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        private ROverloaderItem _selectedOveraderItem;

        public ROverloaderTreeNode SelectedTreeNode
        {
            get { return _selectedTreeNode; }
            set
            {
                // Picking a tree node also selects its Item through the backing field and raises
                // SelectedItem. A null node leaves SelectedItem as it was.
                _selectedTreeNode = value;
                if (_selectedTreeNode != null)
                {
                    _selectedOveraderItem = _selectedTreeNode.Item;
                    RaisePropertyChanged(() => SelectedItem);
                }
                RaisePropertyChanged(() => SelectedTreeNode);
            }
        }

        private ROverloaderTreeNode _selectedTreeNode;

        /// <summary>
        /// Команда сравнения объектов
        /// </summary>
        public ICommand CompareCommand
        {
            get
            {
                // Created once on first access; its can-execute check is CanCompareCommand.
                if (_compareCommand == null)
                    _compareCommand = new RDelegateCommand(p => OnCompareCommand(p), p => CanCompareCommand(p));
                return _compareCommand;
            }
        }

        /// <summary>
        /// Условие вызова команды сравнения объектов
        /// </summary>
        private bool CanCompareCommand(object p)
        {
            // Comparison needs both a selected item and its loaded ItemObject, because the
            // selected object is one side of the visual comparison.
            return SelectedItem != null && SelectedItem.ItemObject != null;
        }


        /// <summary>
        /// Обработка команды сравнения объектов
        /// </summary>
        private void OnCompareCommand(object p)
        {
            // The command parameter is the conflict row; the visual comparison runs only when that
            // row has a ConflictObject.
            var o = p as RConflictMember;
            IComparableObject conflictObject = o.ConflictObject;
            IComparableObject selectedObject = SelectedItem.ItemObject;
            if (conflictObject != null)
            {
                CompareExt.CompateVisual(selectedObject, conflictObject);
            }
        }

        private ICommand _compareCommand;

        private ICommand _actionCommand;

        /// <summary>
        /// Команды
        /// </summary>
        public ICommand ActionCommand
        {
            get
            {
                if (_actionCommand == null)
                  _actionCommand = new RDelegateCommand(p => OnActionCommand(p), p => CanActionCommand(p));
                return _actionCommand;
            }
        }

        /// <summary>
        /// Условие вызова команд
        /// </summary>
        private bool CanActionCommand(object p)
        {
            // The result starts at false, so any mode other than ObjectFile or Setup, and any
            // parameter not listed for the current mode, disables the command.
            bool result = false;
            if (p != null)
            {
                switch (Mode)
                {
                    case OverloaderMode.ObjectFile:
                        switch (p.ToString())
                        {
                            // In ObjectFile mode "Add" leaves the result false, so the command
                            // stays disabled.
                            case "Add":
                                break;
                            case "Delete":
                                result = SelectedItem != null;
                                break;
                            case "SaveToFile":
                            case "SaveToSeparateFile":
                                result = Overloader.ItemCollection.Count > 0;
                                break;
                        }
                        break;
                    case OverloaderMode.Setup:
                        switch (p.ToString())
                        {
                            case "FindConflicts":
                                result = SelectedItem != null;
                                break; 
                            case "AutoResolve":
                                // Auto-resolve is enabled only when the selected item already has
                                // at least one conflict in its ConflictList.
                                result = SelectedItem !=null ? SelectedItem.ConflictList.Count>0 : false;
                                break;
                            case "AutoResolveAll":
                                result = false;
                                // Enabled if any needed item has Resolved == false; items whose
                                // Resolved is null are not counted. For example, items with
                                // Resolved values true, null and false enable it because of the
                                // third item.
                                foreach (ROverloaderItem item in Overloader.ItemCollection)
                                {
                                    if (item.INeed)
                                    {
                                        bool? r = item.Resolved;
                                        if (r.HasValue? r != true:false)
                                        {
                                            result = true;
                                            break;
                                        }
                                    }
                                }
                                break; 
                            case "LoadFromFile":
                                result = true;
                                break;
                            case "SaveToBase":
                                result = Overloader.ItemCollection.Count > 0;
                                break;
                        }
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Выполнение команд
        /// </summary>
        private void OnActionCommand(object p)
        {
            // Each action is chosen only by the parameter text. Availability per mode is decided
            // in CanActionCommand, not here.
            if (p != null)
            {
                switch (p.ToString())
                {
                    case "Add":
                        Add();
                        break;
                    case "Delete":
                        Delete();
                        break;
                    case "FindConflicts":
                        FindConflicts();
                        break;
                    case "AutoResolve":
                        SelectedItem.FindConflictsAndAutoResolve();
                        break;
                    case "AutoResolveAll":
                        foreach (ROverloaderItem item in Overloader.ItemCollection)
                        {
                            // The same rule as in CanActionCommand: only items with INeed set and
                            // Resolved exactly false are resolved, because a null Resolved does
                            // not equal false.
                            if (item.INeed && item.Resolved == false)
                                item.FindConflictsAndAutoResolve();
                        }
                        break;
                    case "SaveToFile":
                        SaveToFile();
                        break;
                    case "SaveToSeparateFile":
                        SaveToSeparateFile();
                        break;
                    case "LoadFromFile":
                        LoadFromFile();
                        break;
                    case "SaveToBase":
                        SaveObject();
                        break;
                }
            }
        }

        private void SaveToSeparateFile()
        {
            string directoryName = null;
            // When an Application exists, DirectoryName is ignored and the folder dialog is always
            // shown.
            if (System.Windows.Application.Current == null)
                directoryName = DirectoryName;
            if (String.IsNullOrWhiteSpace(directoryName))
            {
                using (var folderBrowserDialog = new FolderBrowserDialog())
                {
                    folderBrowserDialog.Description = "Выберите директорию для выгрузки файлов";
                    folderBrowserDialog.ShowNewFolderButton = false;
                    var result = folderBrowserDialog.ShowDialog();
                    // Yes and OK both count as a confirmed choice; any other result leaves the
                    // directory empty and nothing is written.
                    if (result == DialogResult.Yes || result == DialogResult.OK)
                    {
                        directoryName = folderBrowserDialog.SelectedPath;
                    }
                }
            }
            if (!String.IsNullOrWhiteSpace(directoryName))
            {
                if (!System.IO.Directory.Exists(directoryName))
                    System.IO.Directory.CreateDirectory(directoryName);
                foreach (ROverloaderItem item in Overloader.ItemCollection)
                {
                    // Disabled items are skipped. Items flagged Deleted are not excluded by this
                    // check.
                    if (!item.Disabled)
                    {
                        RObjectStandardTypes objectTypeCode = (RObjectStandardTypes)item.LoadedObjectTypeId;
                        string fileName = item.ItemObjectName;
                        // For a LoadedObjectTypeId of 616, the file is named after the item's
                        // short name rather than its full name.
                        if (item.LoadedObjectTypeId == 616)
                        {
                            fileName = item.ItemObjectShortName;
                        }
                        fileName = FileHelper.GetCorrectFileName(fileName);
                        // Each object type gets its own subfolder named after the enum value. For
                        // folder D, type T and name N, the file is D\T\N.TXML, because the
                        // extension is the type name joined directly to "XML".
                        string objectTypeFolder = String.Concat(directoryName, Path.DirectorySeparatorChar,
                            objectTypeCode);
                        if (!System.IO.Directory.Exists(objectTypeFolder))
                            System.IO.Directory.CreateDirectory(objectTypeFolder);
                        string filePath = String.Concat(
                            objectTypeFolder,
                            Path.DirectorySeparatorChar,
                            fileName,
                            ".",
                            objectTypeCode,
                            "XML");
                        XmlDocument xmlEditor = new XmlDocument();
                        // The root element is named after the object type, and
                        // XMLHelper.AppendXmlWrapper writes the item object beneath it before the
                        // result is saved as UTF-8.
                        xmlEditor.LoadXml("<" + objectTypeCode + "/>");
                        XMLHelper.AppendXmlWrapper(item.ItemObject, xmlEditor.DocumentElement, Protocol);
                        File.WriteAllText(filePath, xmlEditor.OuterXml, Encoding.UTF8);
                    }
                }
            }
        }

        /// <summary>
        /// Set to true and raised after SaveObject, so the view can react when a save to the base
        /// has finished.
        /// </summary>
        public bool LoadComplete { get; set; }

        /// <summary>
        /// Сохранение
        /// </summary>
        private void SaveObject()
        {
            var provider = REnvironment.Current.SaveProviderPool.GetProvider();
            // The model is passed to SaveObjects together with the provider taken from the pool.
            Overloader.SaveObjects(provider, this);
            // A transaction still open after SaveObjects is rolled back, so uncommitted work is
            // not left on the pooled provider.
            if (provider.IsTransactionActive)
                provider.Rollback();
            LoadComplete = true;
            RaisePropertyChanged(() => LoadComplete);
        }

        private void FindConflicts()
        {
            SelectedItem.FindConflicts();
        }

        /// <summary>
        /// Добавление
        /// </summary>
        private void Add()
        {

        }

        internal void LoadFromFile()
        {
            bool done = false;
            string fileName = null;
            // In Auto mode, or with no Application, the FileName property is used; the open dialog
            // appears only if that name is blank.
            if (System.Windows.Application.Current == null || this.Overloader.Mode == OverloaderMode.Auto)
                fileName = FileName;

            if (string.IsNullOrWhiteSpace(fileName))
            {
                var dlg = new OpenFileDialog();
                dlg.Filter = "QUARATOR.XML |*.QUARATOR.XML";
                dlg.DefaultExt = "QUARATOR.XML";
                if (dlg.ShowDialog() == true)
                {
                    fileName = dlg.FileName;
                }
            }
            if (!String.IsNullOrWhiteSpace(fileName))
            {
                if (File.Exists(fileName))
                {
                    var xmlDoc = new XmlDocument();
                    try
                    {
                        xmlDoc.Load(fileName);
                        // The document root is passed to the overloader, which fills its items
                        // from it.
                        Overloader.LoadFromXML(xmlDoc.DocumentElement);
                        // In Auto mode a successful load is followed at once by a save to the base
                        // and a completion message, and the activity is terminated at the end.
                        if (this.Overloader.Mode == OverloaderMode.Auto)
                        {
                            SaveObject();
                            Overloader.SendProtocolMessage(@"Работа загрузчика завершена" + Environment.NewLine);
                            done = true;
                        }
                    }
                    catch (Exception e)
                    {
                        SetErrors(@"Ошибка загрузки из файла", e);
                    }
                }
                else
                {
                    SetErrors(@"Файл " + fileName + " не существует", null);
                }
            }
            // done is set only on the Auto success path; failures reach Terminate through
            // SetErrors in Auto mode.
            if (done)
                Activity.Terminate();
        }

        /// <summary>
        /// The message wraps the original exception, if any, as the inner exception and is always
        /// written to Protocol. In Auto mode the activity is then terminated; otherwise the error
        /// is shown to the user.
        /// </summary>
        private void SetErrors(string error, Exception ex)
        {
            Exception exLog = new Exception(error, ex);
            Protocol.PutExceptionMessage(exLog);
            if (Overloader.Mode == OverloaderMode.Auto)
                Activity.Terminate();
            else
                REnvironment.Current.ShowExceptionMessage(exLog);
        }

        /// <summary>
        /// Удаление
        /// </summary>
        private void Delete()
        {
            // The item stays in ItemCollection with Deleted set; refreshing the view makes
            // DeletedFilter hide it from the table.
            SelectedItem.Deleted = true;
            _view.Refresh();
        }

        /// <summary>
        /// Сохранение в файл
        /// </summary>
        private void SaveToFile()
        {
            string fileName = null;
            // As in SaveToSeparateFile, FileName is used only when there is no Application;
            // otherwise the save dialog opens with the overloader's Name as the suggested name.
            if (System.Windows.Application.Current == null)
                fileName = FileName;
            if (String.IsNullOrWhiteSpace(fileName))
            {
                var dlg = new SaveFileDialog();
                dlg.FileName = this.Overloader.Name;
                dlg.Filter = "QUARATOR.XML |*.QUARATOR.XML";
                dlg.DefaultExt = "QUARATOR.XML";
                if (dlg.ShowDialog() == true)
                {
                    fileName= dlg.FileName;
                }
            }
            if (!String.IsNullOrWhiteSpace(fileName))
            {
                string dir = Path.GetDirectoryName(fileName);
                // Only the file-name part passes through FileHelper.GetCorrectFileName; the chosen
                // directory is kept as it is.
                fileName = String.Concat(dir, Path.DirectorySeparatorChar, FileHelper.GetCorrectFileName(Path.GetFileName(fileName)));
                string result = Overloader.GetResultXML();
                string error;
                // The overloader's XML is formatted before it is written as UTF-8; the error text
                // from FormatXml is not examined.
                result = XMLHelper.FormatXml(result, out error);
                File.WriteAllText(fileName, result, System.Text.Encoding.UTF8);
                // Storing the final path lets a later call with no Application write to the same
                // file.
                FileName = fileName;
            }
        }

        public ROverloaderModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// The new overloader is assigned through the Overloader property, so handlers and the view
        /// filter are attached before Load fills it for the given id.
        /// </summary>
        public ROverloaderModel(IActivity activity, long id)
            : base(activity)
        {
            ROverloader overloader = new ROverloader();
            overloader.ID = id;
            this.Overloader = overloader;
            this.Overloader.ID = id;
            this.Overloader.Load();
        }

        private EnumAtributeConverter _ac = new EnumAtributeConverter();

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Auto mode starts loading as soon as the model is initialized, without any user
            // action.
            if (Mode == OverloaderMode.Auto)
            {
                LoadFromFile();
            }
        }

        protected override bool OnCanOkCommand()
        {
            // OK is enabled only in ObjectFile mode, and only while the overloader reports unsaved
            // changes.
            return Mode == OverloaderMode.ObjectFile && Overloader.NeedToSave;
        }

        protected override void OnOkCommand()
        {
            var provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                // A transaction left open on the pooled provider is rolled back first, so
                // BeginTransaction starts clean.
                if (provider.IsTransactionActive)
                    provider.Rollback();
                provider.BeginTransaction(null);
                Overloader.Save(provider);
                provider.Commit();
            }
            catch (Exception e)
            {
                // A failure is only shown in a message box; the finally block then rolls back
                // whatever the failed save left open.
                MessageBox.Show(e.Message);
            }
            finally
            {
                if (provider.IsTransactionActive)
                    provider.Rollback();
            }
        }

        /// <summary>
        /// Действие при закрытии формы
        /// </summary>
        protected override void OnClose()
        {
            // The user is asked about saving only in ObjectFile mode when there are changes. OK
            // saves through OnOkCommand, Cancel skips the save, and the form closes either way.
            if (Mode == OverloaderMode.ObjectFile &&
               Overloader.NeedToSave && MessageBox.Show("Сохранить изменения?", "Были изменения", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                OnOkCommand();
            }
            base.OnClose();
        }
    }
}
