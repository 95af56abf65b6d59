/*
 * Imports condition trees from one or more files the user picks, checking each against the
 * database. The constructor sets up and shows a static multi-select file dialog, and onStarting
 * reads the files still selected in it. Every ConditionTreeList element from all files is copied
 * into one in-memory document. Each ConditionTree node then goes through LoadConditionTreeFromXml
 * on the UI dispatcher, which passes each node's conflict answer and repeat flag on to the next.
 * Messages from every node are collected and shown once at the end.
 */
using System;
using System.Xml;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using QUARATOR.TypeManager;
using QUARATOR.Common;
using QUARATOR.TypeManager.ConditionTree.View;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Модель заполнения диалога окна LoadConditionTreeFromXml
    /// </summary>
    class LoadConditionTreeFromXmlModel : RProgressBarModel
    {
        /// <summary>
        /// Static, so the dialog, its settings and its last selection carry over between imports.
        /// </summary>
        private static OpenFileDialog _openFileDialog = new OpenFileDialog();
        /// <summary>
        /// Set when the file dialog is cancelled; onStarting checks it before reading files.
        /// </summary>
        private bool _terminate = false;
        private bool interputed = false;

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="Activity">Активити, из которого вызвана модель.</param>
        public LoadConditionTreeFromXmlModel(IActivity Activity)
            : base(Activity)
        {
            this.Title = "Процесс загрузки деревьев из файла";

            // The field is initialised at declaration, so these options are set here on first use.
            if (!_openFileDialog.Multiselect)
            {
                _openFileDialog.RestoreDirectory = true;
                _openFileDialog.Multiselect = true;
            }

            _openFileDialog.Filter = "ConditionTreeXML |*.ConditionTreeXML";
            _openFileDialog.DefaultExt = "ConditionTreeXML";

            string _directory = string.Empty;
            try
            {
                // A missing DirOPERATIONS setting is reported, but the dialog still opens with an
                // empty start directory.
                Helper.GetConfigFileDirectory("DirOPERATIONS", out _directory);
            }
            catch
            {
                REnvironment.Current.ShowExceptionMessage(new Exception("В конфигурационном файле не определен праметр DirOPERATIONS"));
            }
            if (!string.IsNullOrEmpty(_directory))
            {
                // A configured directory that does not exist is reported and cleared to empty.
                if (!System.IO.Directory.Exists(_directory))
                {
                    REnvironment.Current.ShowExceptionMessage(new Exception("В конфигурационном файле в параметре  DirOPERATIONS определена не существующая директория " + _directory));
                    _directory = string.Empty;
                }
            }
            _openFileDialog.InitialDirectory = _directory;

            // ShowDialog returns bool?, so both cancel and null mark the import as terminated.
            if (_openFileDialog.ShowDialog() != true)
            {
                _terminate = true;
                return;
            }
        }

        public override void onStarting()
        {
            // onStarting runs inside OnStarted, where Terminate throws, so nothing is imported from
            // files left in the static dialog.
            if (this._terminate)
                base.Activity.Terminate();
            // A single "root" element gathers nodes from all files, so one XPath query finds every
            // tree.
            XmlDocument saveDocument = new XmlDocument();
            XmlNode temp_saveDocument_root = saveDocument.CreateElement("root");
            saveDocument.AppendChild(temp_saveDocument_root);
            string Error = string.Empty;
            // MaxValue is 100 while files are read and is reset to the real node count further
            // down.
            this.MaxValue = 100;

            foreach (string fileName in _openFileDialog.FileNames)
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, Load does not fetch external resources that a file references.
                doc.XmlResolver = null;
                try
                {
                    // Only XmlException is caught: a malformed file is reported and skipped, and
                    // other load errors leave onStarting.
                    doc.Load(fileName);
                }
                catch (XmlException e)
                {
                    MessageBox.Show("Ошибка чтения XML из файла \"" + fileName + "\"" + e.Message);
                    continue;
                }
                // "//" searches the whole document, so nested lists are found too. Two files with
                // one list of three trees each give two copied lists and six ConditionTree nodes.
                foreach (XmlNode node in doc.DocumentElement.SelectNodes(@"//ConditionTreeList"))
                {
                    try
                    {
                        XmlNode temp_node = saveDocument.CreateElement(node.Name);
                        temp_node.InnerXml = node.InnerXml;
                        temp_saveDocument_root.AppendChild(temp_node);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.ToString());
                    }
                }
            }


            // Matches only elements named exactly ConditionTree, not the ConditionTreeList
            // wrappers.
            XmlNodeList OperList = saveDocument.DocumentElement.SelectNodes(@"//ConditionTree");

            this.MaxValue = OperList.Count;
            int i = 0;

            // The loop runs on the UI thread because LoadConditionTreeFromXml can open a WPF
            // dialog; Invoke blocks until every node is done.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate()
            {
                try
                {
                    ConflictResult resultConflict = ConflictResult.Cancel;
                    // The first node starts with repeat false, so the first conflict always asks
                    // the user.
                    bool _repeat = false;
                    foreach (XmlNode node in OperList)
                    {
                        LoadConditionTreeFromXml res = new LoadConditionTreeFromXml(node, _repeat, resultConflict);
                        // Cancel with repeat stops the whole import; Cancel without repeat only
                        // skips this node.
                        if (res.ConflictResult == ConflictResult.Cancel)
                        {
                            if(_repeat)
                                break;
                        }
                        resultConflict = res.ConflictResult;
                        _repeat = res.Repeat;
                        if (!string.IsNullOrEmpty(res.ErrorLog))
                        {
                            Error = Error + res.ErrorLog + "\n";
                        }


                        // i is shown before the increment, so the first node reads "0 из N".
                        this.Text1 = " " + i + " из " + this.MaxValue;
                        if (res.ConditionTree != null)
                            this.Text2 = "\"" + res.ConditionTree.Name + "\" (" + res.LoadedId + ")";
                        else
                            this.Text2 = "";
                        this.Progress = i;
                        i++;
                    }

                }
                catch (Exception ex)
                {
                    // An exception ends the loop, and its message joins the collected log.
                    Error += ex.Message;
                }
            }));

            if (!string.IsNullOrEmpty(Error))
            {
                MessageBox.Show(Error);
            }
            base.Activity.Terminate();
        }

        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();
            interputed = true;
        }
    }
}
