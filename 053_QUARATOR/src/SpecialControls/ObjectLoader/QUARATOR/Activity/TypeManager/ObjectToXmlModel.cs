/*
 * Exports a list of business object references to XML, either into one file or into one file per
 * object in a directory. The constructor settles the output target: it uses a file or directory
 * name passed in, or asks the user through save, folder and yes/no dialogs. It clears _ok on an
 * empty list, an object that cannot be loaded, or a cancelled dialog. When _ok holds, onStarting
 * fetches each object from the factory and has it append itself under a root element named after
 * the first type. It writes the result through FileWrite and collects protocol messages, which go
 * to the script state and, for errors, to a message box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Win32;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Protocol.Core;
using QUARATOR.View.Core;
using Helper = QUARATOR.View.Core.Helper;
using RProtocolMessage = QUARATOR.Protocol.Core.RProtocolMessage;

namespace QUARATOR.SpecialControls.ObjectLoader.QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// A progress bar model: the export drives the base class's Title, MaxValue, Progress, Text1
    /// and Text2.
    /// </summary>
    public class ObjectToXmlModel : RProgressBarModel
    {
        /// <summary>
        /// Objects of this type ID are named differently: by the report's ShortName in the
        /// constructor and by IdentifierObject in onStarting.
        /// </summary>
        private const long ShortNameTypeID = 616;

        /// <summary>
        /// Set only when the activity is a phase activity; while null, protocol messages are not
        /// forwarded to a script protocol.
        /// </summary>
        private IScriptState _scriptState;
        private List<IBDObjectReference> _items;
        /// <summary>
        /// True when each object goes to its own file under _directory; false means all objects go
        /// under one root into FileName.
        /// </summary>
        private bool each_object_in_a_separate_file;
        /// <summary>
        /// Checked before each object in onStarting; once it is true the loop returns and no
        /// further objects are exported or written.
        /// </summary>
        internal bool interputed;
        /// <summary>
        /// The first item's type name plus "XML", used both as the file extension and as the save
        /// dialog filter.
        /// </summary>
        private string _defaultExt;
        private string FileName;
        private string _directory;
        private List<long> _typeList;
        /// <summary>
        /// Distinct TypeIDs of _items in first-seen order, built on first read and then cached;
        /// null while _items is null. Example: items of types 5, 7, 5 give [5, 7], so TypeList[0]
        /// is the first item's type.
        /// </summary>
        private List<long> TypeList
        {
            get
            {
                if (_typeList == null && _items != null)
                {
                    _typeList = new List<long>();
                    foreach (var item in _items)
                    {
                        if (!_typeList.Contains(item.TypeID))
                            _typeList.Add(item.TypeID);
                    }
                }
                return _typeList;
            }
        }
        /// <summary>
        /// Cleared whenever the constructor cannot settle an output target; onStarting then skips
        /// the export and only terminates the activity.
        /// </summary>
        private bool _ok = true;
        private SaveFileDialog _saveFileDialog = new SaveFileDialog();
        protected System.Windows.Forms.FolderBrowserDialog _folderDialog = new System.Windows.Forms.FolderBrowserDialog();

        public ObjectToXmlModel(global::QUARATOR.Activity.Core.IActivity activity, List<IBDObjectReference> items, string fileName = null, string directoryName = null)
            : base(activity)
        {
            if (activity is global::QUARATOR.Activity.OperationEngine.IPhaseActivity)
                _scriptState = ((global::QUARATOR.Activity.OperationEngine.IPhaseActivity)activity).ScriptState;
            // An empty list leaves _items null, so nothing past this point may run; onStarting
            // skips the export because _ok is false.
            if (items.Count == 0)
            {
                _ok = false;
                return;
            }
            _items = items;
            var t_name = (items[0].TypeID).GetTypeName(true);
            _defaultExt = t_name + "XML";
            // Example: a type named Report gives the extension ReportXML and the filter "ReportXML
            // |*.ReportXML".
            _saveFileDialog.Filter = _defaultExt + " |*." + _defaultExt;
            _saveFileDialog.DefaultExt = _defaultExt;
            Title = "Процесс выгрузки объектов типа " + TypeList[0].GetTypeName(true) + " в файл";
            // A single object takes its file name from its own name, so it is loaded here; if
            // loading fails, the export stops before it starts.
            if (items.Count == 1)
            {
                string _objName;
                try
                {
                    var o = (global::QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(items[0].ID, items[0].TypeID));
                    if (items[0].TypeID == ShortNameTypeID)
                    {
                        _objName = (o as global::QUARATOR.Business.TypeManager.Report.CydaLixReport).ShortName;
                    }
                    else if (String.IsNullOrWhiteSpace(((IName)o).Name))
                        _objName = t_name + " ID = " + ((global::QUARATOR.Business.Core.IBDObjectReference)o).ID;
                    else
                        _objName = ((IName)o).Name;
                }
                catch (Exception)
                {
                    REnvironment.Current.ShowExceptionMessage(new Exception("Не найден объект =" + items[0]));
                    _ok = false;
                    return;
                }
                // The object name passes through GetCorrectFileName before it becomes the
                // suggested name; a fileName passed in bypasses the dialog.
                _saveFileDialog.FileName = Helper.GetCorrectFileName(_objName) + "." + _defaultExt;
                if (string.IsNullOrEmpty(fileName))
                {
                    var dRes = _saveFileDialog.ShowDialog();
                    // ShowDialog returns a nullable bool; only true accepts the chosen name, and
                    // any other result clears _ok.
                    if (dRes != null && dRes == true)
                        FileName = _saveFileDialog.FileName;
                    else
                        _ok = false;
                }
                else
                    FileName = fileName;
            }
            else if (!string.IsNullOrEmpty(directoryName))
            {
                // With several items, a directory passed in selects one file per object with no
                // dialog at all.
                _directory = directoryName;
                each_object_in_a_separate_file = true;
            }
            else if (string.IsNullOrEmpty(fileName))
            {
                // With several items and no file or directory name, the user chooses between one
                // file per object in a folder and a single combined file.
                if (System.Windows.MessageBox.Show("Записывать каждый объект в отдельный файл?", "Выбор способа сохранения", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question)
                    == System.Windows.MessageBoxResult.Yes)
                {
                    _folderDialog.Description = "Выберите директорию сохранения файлов";
                    each_object_in_a_separate_file = true;
                    // _directory is still null in this branch, so the folder dialog opens with no
                    // path preselected.
                    _folderDialog.SelectedPath = _directory;
                    // Any result but OK cancels the whole export.
                    if (_folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        _directory = null;
                        _ok = false;
                        return;
                    }
                    _directory = _folderDialog.SelectedPath;
                    _folderDialog.Dispose();
                }
                else
                {//giving default name
                    each_object_in_a_separate_file = false;
                    // The suggested name for the combined file lists item IDs, built by
                    // FormFileName.
                    _saveFileDialog.FileName = FormFileName();
                    var dRes = _saveFileDialog.ShowDialog();
                    if (dRes != null && dRes == true)
                        FileName = _saveFileDialog.FileName;
                    else
                        _ok = false;
                }
            }
            else
                FileName = fileName;
        }

        /// <summary>
        /// When _ok is false, nothing is exported and the activity is only terminated at the end.
        /// </summary>
        public override void onStarting()
        {
            base.onStarting();
            if (_ok)
            {
                string objName = String.Empty;
                // Progress runs from 1 up to the item count.
                MaxValue = _items.Count;
                int step = 0;

                // Every success and every error is collected here and reported only after the
                // loop, so one failing object does not stop the others.
                var protocolMessages = new List<IProtocolMessage>();
                try
                {
                    // The root name is the first type's name with "s" appended and spaces replaced
                    // by underscores; for example, "Bank report" becomes <Bank_reports/>. Objects
                    // of other types share this root.
                    var topRootName = TypeList[0].GetTypeName(true) + "s";
                    topRootName = topRootName.Replace(" ", "_");

                    var doc = new XmlDocument();
                    var xml = "<" + topRootName + "/>";
                    doc.LoadXml(xml);

                    foreach (var item in _items)
                    {
                        if (interputed)
                            return;
                        // Progress is set before the object is processed, so the bar shows the
                        // item currently being worked on.
                        Progress = step + 1;

                        var type_name = item.TypeID.GetTypeName(true);
                        // objDiscr is the attribute-style description used in every message for
                        // this object; Name and File are added once the object has loaded.
                        var objDiscr = String.Format("Id=\"{0}\" TypeId=\"{1}\" Type=\"{2}\"", item.ID, item.TypeID, type_name);
                        string individualFileName = null;
                        try
                        {
                            // A result that is not an RObject is logged as an error and skipped,
                            // and step is not advanced for it.
                            var innerObj = global::QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(item.ID, item.TypeID) as RObject;
                            if (innerObj == null)
                            {
                                string messageError = "Ошибка  Oбъект   " + objDiscr + "    не создан фабрикой классов ";
                                protocolMessages.Add(new RProtocolMessage(global::QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, messageError));
                                continue;
                            }
                            objName = innerObj.Name;
                            // For ShortNameTypeID, the identifier replaces Name when the file name
                            // is formed.
                            if (innerObj.TypeID == ShortNameTypeID)
                            {
                                objName = innerObj.IdentifierObject.ToString();
                            }

                            string fName;
                            if (each_object_in_a_separate_file)
                            {
                                var directSep = "";
                                // Path.GetDirectoryName returns null for a root path, which
                                // already ends in a separator. Example: "C:\" gives "C:\name.ext",
                                // while "D:\Out" gives "D:\Out\name.ext".
                                var directory = Path.GetDirectoryName(_directory);
                                if (directory != null)
                                    directSep = "\\";
                                individualFileName = fName = _directory + directSep + Helper.GetCorrectFileName(objName) + "." + _defaultExt;
                            }
                            else
                                fName = FileName;

                            objDiscr += " Name=\"" + innerObj.Name + "\" File=\"" + fName + "\" ";
                            // step still counts only the objects finished before this one.
                            Text1 = "Выгружено " + step + " из " + MaxValue;

                            ((IOverloadedObject)innerObj).AppendXmlWrapper(doc.DocumentElement);

                            // Reached only after the object has appended itself to the current
                            // root, so this message marks success.
                            Text2 = "Выгружен  объект " + objDiscr + " ";
                            protocolMessages.Add(new RProtocolMessage(global::QUARATOR.Protocol.Core.RProtocolMessageTypes.Message, Text2));
                        }
                        catch (Exception ex)
                        {

                            // A failure in loading or appending is recorded with the full
                            // exception text, and the object is skipped without advancing step.
                            string messageError = @"Объект """ + objDiscr + @""" " + Environment.NewLine +
                                                  " Ошибка выгрузки " + ex.Message + Environment.NewLine + ex;
                            protocolMessages.Add(new RProtocolMessage(global::QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, messageError));
                            continue;
                        }
                        // step counts exported objects and feeds the next Text1.
                        step++;
                        // In per-object mode the document holds only this object, so it is written
                        // now and then replaced by a fresh empty root for the next one.
                        if (each_object_in_a_separate_file)
                        {
                            // Only an existing file opens a save dialog, letting the user pick
                            // another name or cancel. The synchronous Dispatcher.Invoke runs it on
                            // the application dispatcher, so individualFileName is final before
                            // the write below.
                            if (File.Exists(individualFileName))
                                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                                {
                                    try
                                    {
                                        _saveFileDialog.FileName = individualFileName;
                                        var dRes = _saveFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);
                                        // Cancel (false) clears the name, so the existing file
                                        // is left as it is.
                                        if (dRes == true || dRes == null)
                                            individualFileName = _saveFileDialog.FileName;
                                        else
                                            individualFileName = null;
                                    }
                                    catch (Exception dialogError)
                                    {
                                        string messageError = @"Объект """ + objDiscr + @""" " + Environment.NewLine +
                                                              " Ошибка задания имени файла   " + dialogError.Message + Environment.NewLine + dialogError;
                                        protocolMessages.Add(new RProtocolMessage(global::QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, messageError));

                                        // A dialog error is protocolled and, for an RBaseActivity,
                                        // also shown; individualFileName keeps its value and the
                                        // file is still written.
                                        REnvironment.Current.Protocol.PutExceptionMessage(dialogError);
                                        if (Activity is global::QUARATOR.Activity.Core.RBaseActivity)
                                            REnvironment.Current.ShowExceptionMessage(dialogError);
                                    }
                                }));

                            // A null name means the user cancelled, so only the write is skipped;
                            // the document is still reset.
                            if (individualFileName != null)
                                FileWrite(individualFileName, doc.OuterXml, protocolMessages);

                            doc = new XmlDocument();
                            xml = "<" + topRootName + "/>";
                            doc.LoadXml(xml);
                        }
                    }
                    // In single-file mode, everything gathered under one root is written once
                    // after the loop; an empty FileName writes nothing.
                    if (!each_object_in_a_separate_file)
                    {
                        if (!string.IsNullOrEmpty(FileName))
                            FileWrite(FileName, doc.InnerXml, protocolMessages);
                    }
                }
                catch (Exception ex)
                {
                    // Anything that escapes the per-object handlers ends the loop and becomes one
                    // general error, including a failing root LoadXml or per-object file reset.
                    protocolMessages.Add(new RProtocolMessage(global::QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, "Общая ошибка " + ex.Message));
                }


                {
                    // Error texts are gathered into one summary, and every message, errors
                    // included, is forwarded to the script protocol when there is one.
                    var errorMessages = new StringBuilder();
                    foreach (var protocolMessage in protocolMessages)
                    {
                        if (protocolMessage.MessageType == RProtocolMessageTypes.Error)
                        {
                            errorMessages.AppendLine(protocolMessage.Message);
                        }
                        if (_scriptState != null)
                            ((IProtocol)_scriptState).PutMessage(protocolMessage);
                    }
                    // The summary box is shown only for an RBaseActivity; otherwise errors reach
                    // only the protocol.
                    if (errorMessages.Length > 0 && Activity is global::QUARATOR.Activity.Core.RBaseActivity)
                    {
                        REnvironment.Current.ShowMessage(errorMessages.ToString(), "Не удалось выгрузить объекты",
                                                     MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                    }
                }
            }
            if (Activity != null)
                Activity.Terminate();
        }

        /// <summary>
        /// Deletes any existing file, prefixes the content with a UTF-8 XML declaration, formats it
        /// with XMLHelper.FormatXml and writes it as UTF-8. Each failure adds an error message and
        /// shows a window, and a failed delete skips the write.
        /// </summary>
        private void FileWrite(string fileName, string content, List<IProtocolMessage> protocolMessages)
        {
            try
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
            }
            catch (Exception ex)
            {
                protocolMessages.Add(new RProtocolMessage(global::QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, "Не удалось удалить файл " + fileName));
                ShowMessageWindow(ex, "Не удалось удалить файл " + fileName);
                return;
            }

            try
            {
                string fo;
                // The out value of FormatXml is not used; only the returned text is written.
                var finalConent = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine + XMLHelper.FormatXml(content, out fo);
                File.WriteAllText(fileName, finalConent, Encoding.UTF8);
                protocolMessages.Add(new RProtocolMessage(global::QUARATOR.Protocol.Core.RProtocolMessageTypes.Message, "Создан файл " + fileName));
            }
            catch (Exception ex)
            {
                protocolMessages.Add(new RProtocolMessage(global::QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, "Не удалось записать файл " + fileName));
                ShowMessageWindow(ex, "Не удалось записать файл " + fileName);
            }
        }

        /// <summary>
        /// Builds the suggested combined file name from item IDs, listing at most 11 and then a
        /// total. Example: IDs 5, 7, 9 with extension ReportXML give "5,7,9.ReportXML", and 15
        /// items give the first 11 IDs followed by "... (всего 15)".
        /// </summary>
        private string FormFileName()
        {
            var cnt = 0;
            var name = new StringBuilder(50);
            foreach (var item in _items)
            {
                if (cnt > 10)
                {
                    name.Append("... (всего " + _items.Count + ")");
                    break;
                }
                name.Append(item.ID + ",");
                cnt++;
            }
            // TrimEnd drops the trailing comma left after the last ID when the list was not cut
            // short.
            return name.ToString().TrimEnd(',') + "." + _defaultExt;
        }



    }
}
