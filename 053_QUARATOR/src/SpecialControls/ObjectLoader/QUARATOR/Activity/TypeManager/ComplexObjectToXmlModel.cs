/*
 * Exports the selected business objects through ComplexUpLoader into one zip archive of XML
 * entries, reporting progress as it goes. The constructor settles the target file: it derives the
 * archive extension from the first type's name and suggests a file name. It then shows a save
 * dialog unless a file name was passed in. onStarting queues Start, which asks about dependent
 * standard objects, runs the uploader and writes the archive. Start then reports errors,
 * terminates the activity and sets _ended.
 */
using Ionic.Zip;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Protocol.Core;
using QUARATOR.View.Core;
using QUARATOR.TypeManager.Overloader;
using QUARATOR.Activity.OperationEngine;

namespace QUARATOR.SpecialControls.ObjectLoader.QUARATOR.Activity.TypeManager
{
    public class ComplexObjectToXmlModel : RProgressBarModel
    {
        private IScriptState _scriptState;
        private List<IBDObjectReference> _items;
        internal bool _ended;

        /// <summary>
        /// Cleared when the constructor finds no items, a missing object or a cancelled dialog;
        /// Start then skips the export but still terminates the activity.
        /// </summary>
        private bool _ok = true;
        private Microsoft.Win32.SaveFileDialog _saveFileDialog = new Microsoft.Win32.SaveFileDialog();
        protected FolderBrowserDialog _folderDialog = new FolderBrowserDialog();
        private string _defaultExt;
        /// <summary>
        /// When set, FileWrite stops adding entries and returns without saving the archive.
        /// </summary>
        internal bool interputed;

        private string FileName;
        private string _directory;
        private ComplexUpLoader complexUpLoader = new ComplexUpLoader();
        private List<long> _typeList;
       

        /// <summary>
        /// Null makes Start ask whether to include dependent standard objects; a preset value skips
        /// the question.
        /// </summary>
        internal bool? _loadStandart = null;

        /// <summary>
        /// Holds the distinct type IDs of the items in first-seen order, built once; for example,
        /// items of types 5, 7 and 5 give [5, 7]. It stays null while there are no items.
        /// </summary>
        private List<long> TypeList
        {
            get
            {
                if (this._typeList == null && _items!= null)
                {
                    this._typeList = new List<long>();
                    foreach (var item in _items)
                    {
                        if (!this._typeList.Contains(item.TypeID))
                        {
                            this._typeList.Add(item.TypeID);
                        }
                    }
                }

                return this._typeList;
            }
        }

        public ComplexObjectToXmlModel(IActivity activity, List<IBDObjectReference> items, string fileName = null) : base(activity)
        {
            IPhaseActivity ac = activity as IPhaseActivity;
            if (ac != null)
            {
                _scriptState = ac.ScriptState;
            }

            // An empty list leaves _items null, so TypeList stays null and Start reports that
            // nothing is selected.
            if (items.Count == 0)
            {
                _ok = false;
                return;
            }

            _items = items;

            // Only the first item's type sets the extension: for a type name T the default
            // extension is T.ZIP and the filter reads "T.ZIP |*.T.ZIP".
            string ext = TypeList[0].GetTypeName(true);

            _defaultExt = ext + ".ZIP";

            _saveFileDialog.Filter = _defaultExt + " |*." + _defaultExt;
            _saveFileDialog.DefaultExt = _defaultExt;


            this.Title = "Процесс выгрузки объектов типа " + TypeList[0].GetTypeName(true) + " в файл";

            // For one item, the suggested name comes from the loaded object: ShortName for type
            // 616, otherwise its Name, or the type name and ID when Name is blank.
            if (items.Count == 1)
            {
                string name = null;
                try
                {
                    var o = RBusinessObjectFactory.Current.CreateObject(items[0].ID, items[0].TypeID);
                    if (items[0].TypeID == 616L)
                    {
                        name = (o as global::QUARATOR.Business.TypeManager.Report.CydaLixReport).ShortName;
                    }
                    else 
                        if (string.IsNullOrWhiteSpace( o.Name))
                        {
                            name = ext+" ID = "+o.ID;
                        }
                        else
                        {
                            name = o.Name;
                        }
                }
                catch (Exception)
                {
                    // Any failure to load or read the object, including a null result from the
                    // cast, is reported as a missing object and stops setup.
                    REnvironment.Current.ShowExceptionMessage(new Exception("Не найден объект ="+items[0]));
                    _ok = false;
                    return;
                }
                _saveFileDialog.FileName = global::QUARATOR.Common.FileHelper.GetCorrectFileName(name) + "." + _defaultExt;

                // A file name passed in bypasses the dialog, and cancelling the dialog marks the
                // model as not ok.
                if (string.IsNullOrEmpty(fileName))
                {
                    if (_saveFileDialog.ShowDialog() == true)
                    {
                        FileName = _saveFileDialog.FileName;
                    }
                    else
                    {
                        _ok = false;
                        return;
                    }
                }
                else
                {
                    FileName = fileName;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(fileName))
                { 
                    // For several items, the suggestion lists their IDs instead.
                    _saveFileDialog.FileName = FormFileName();
                    if (_saveFileDialog.ShowDialog() == true)
                    {
                        FileName = _saveFileDialog.FileName;
                    }
                    else
                    {
                        _ok = false;
                        return;
                    }
                }
                else
                {
                    FileName = fileName;
                }
            }
        }

        public override void onStarting()
        {
            // Start is queued as a task rather than run inline.
            Task.Factory.StartNew(Start);
        }

        private void Start()
        {
            if (this.TypeList == null)
            {
                REnvironment.Current.ShowMessage("Нет выделенных объектов", "", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
            }
            else
            {
                if (this._loadStandart == null)
                {
                    if (REnvironment.Current.ShowMessage("Выгружать  зависимые стандартные объекты ", "Может быть долго",MessageBoxServiceButton.YesNo,MessageBoxServiceImage.Error) == MessageBoxServiceResult.Yes)
                    {
                        _loadStandart = true;
                    }
                    else
                    {
                        _loadStandart = false;
                    }
                }
                string type = TypeList[0].GetTypeName(true) + "s";
                type = type.Replace(" ", "_");
                base.onStarting();

                if (_ok)
                {
                    // The maximum starts at the item count and is later replaced by the uploader's
                    // ItemsCount.
                    base.MaxValue = _items.Count;

                    List<IProtocolMessage> protocolMessages = new List<IProtocolMessage>();

                    try
                    {
                        // The handler is attached before Run, so the progress events raised during
                        // the run reach it.
                        complexUpLoader.PropertyChanged += this.ComplexUpLoaderOnPropertyChanged;
                        // Only an explicit yes includes dependent standard objects.
                        complexUpLoader.Run(_items, _loadStandart == true);

                        //запись
                        if (!string.IsNullOrEmpty(FileName))
                        {
                            this.FileWrite(FileName, complexUpLoader.Files, protocolMessages);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception from the run or the write becomes one general error
                        // message instead of leaving Start early, so the activity is still
                        // terminated.
                        protocolMessages.Add(new RProtocolMessage(RProtocolMessageTypes.Error, "Общая ошибка " + e.Message));
                    }

                    StringBuilder errors = new StringBuilder();
                    // Every message goes to the script state when there is one, but only errors
                    // are collected for the message box.
                    foreach (IProtocolMessage message in protocolMessages)
                    {
                        if (message.MessageType == RProtocolMessageTypes.Error)
                        {
                            errors.AppendLine(message.Message);
                        }
                        if (_scriptState != null)
                        {
                            _scriptState.PutMessage(message);
                        }
                    }

                    if (errors.Length > 0)
                    {
                        // The error box is shown only for activities derived from RBaseActivity.
                        if (this.Activity is RBaseActivity)
                        {
                            REnvironment.Current.ShowMessage(errors.ToString(), "Не удалось выгрузить объекты", MessageBoxServiceButton.OK,
                                MessageBoxServiceImage.Error);
                        }
                    }
                }
            }




            // Termination happens on every path, including when nothing was selected or setup
            // failed.
            if (this.Activity != null)
            {
                this.Activity.Terminate();
            }

            _ended = true;
        }

        private void ComplexUpLoaderOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Each added object shows its name and advances progress by one.
            if (propertyChangedEventArgs.PropertyName == "AddedObjectName")
            {
                this.Text1 = this.complexUpLoader.AddedObjectName;
                Progress++;

            }
            if (propertyChangedEventArgs.PropertyName == "ItemsCount")
            {
                // When the uploader reports a new total, progress resets to 0 if it has already
                // reached that total; for example, progress 10 against a new ItemsCount of 8
                // restarts at 0 with a maximum of 8.
                if (base.Progress >= this.complexUpLoader.Overloader.ItemsCount)
                {
                    base.Progress = 0;
                }
                base.MaxValue = this.complexUpLoader.Overloader.ItemsCount;
            }
        }

        private void FileWrite(string fileName, List<ComplexUpLoaderFile> files, List<IProtocolMessage> protocolMessages)
        {
            try
            {
                string path = Path.GetFullPath(fileName);
                if (System.IO.Directory.Exists(path))
                {

                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
                else
                {
                    // Creates the parent folder of the full path; CreateDirectory does nothing
                    // when the folder already exists.
                    System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
                }

                using (ZipFile WorkFile = new ZipFile())
                {
                    // UTF-8 is used for both entry names and contents, and each file becomes an
                    // entry named after it with an .Xml suffix.
                    WorkFile.ProvisionalAlternateEncoding = System.Text.Encoding.UTF8;

                    foreach (var file in files)
                    {
                        if (interputed)
                        {
                            return;
                        }
                        WorkFile.AddEntry(file.Name+".Xml", file.Content, System.Text.Encoding.UTF8);
                    }
                    WorkFile.Save(fileName);

                    REnvironment.Current.ShowMessage("Создан файл " + fileName, "Объектов в файле " + files.Count, MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);

                }

            }
            catch (Exception e)
            {
                // A failure while building or saving the archive is logged with the full exception
                // text, shown in a window, and ends the method before the success message is
                // added.
                protocolMessages.Add(new RProtocolMessage(RProtocolMessageTypes.Error, "Ошибка создания файлa " + fileName + Environment.NewLine + e));

                ShowMessageWindow(e, "Ошибка создания файлa " + fileName);
                return;
            }
            try
            {
                protocolMessages.Add(new RProtocolMessage(RProtocolMessageTypes.Information, "Создан файл " + fileName));
            }
            catch (Exception e)
            {
                protocolMessages.Add(new RProtocolMessage(RProtocolMessageTypes.Error, "Не удалось записать файл " + fileName));

                ShowMessageWindow(e, "Не удалось записать файл " + fileName);
            }
        }

        /// <summary>
        /// Joins up to eleven item IDs with commas and then appends a total. For example, 15 items
        /// with IDs 1 to 15 give "1,2,3,4,5,6,7,8,9,10,11,... (всего 15)" plus "." and the default
        /// extension; with eleven or fewer items, the trailing comma is trimmed.
        /// </summary>
        private string FormFileName()
        {
            int i = 0;
            StringBuilder stringBuilder = new StringBuilder(50);
            foreach (IBDObjectReference item in _items)
            {
                if(i>10)
                {
                    stringBuilder.Append("... (всего "+_items.Count +")");
                    break;
                }

                stringBuilder.Append(item.ID + ",");
                i++;
            }

            return stringBuilder.ToString().TrimEnd(',') + "."+_defaultExt;
        }

        /// <summary>
        /// Closing is always allowed and terminates the activity.
        /// </summary>
        protected override bool OnCanCloseCommand()
        {
            return true;
        }

        protected override void OnCloseCommand()
        {
            base.Activity.Terminate();
        }
    }
}
