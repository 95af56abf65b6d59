/*
 * Runs the typical-phase import as a progress-bar activity. onStarting lets the user pick one or
 * more files and splits them by file name into two groups. For each group, madeXml gathers the
 * phase nodes into one shared document, and newLoad feeds them one at a time to a loader class on
 * the UI thread. Text collected from the loaders and from caught exceptions is shown in a single
 * message box at the end, after which the activity terminates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;
using System.Xml;
using System.IO;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using System.Windows.Threading;
using System.Windows;
using Microsoft.Win32;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.TypeManager.OperationInXML;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Factory.TypeManager;
using System.Windows.Forms;
using QUARATOR.Controls.OpenFileExplorer;
using QUARATOR.TypeManager.OperationInXML.Common;
using QUARATOR.Business.BankPromoAction;

namespace QUARATOR.Activity.TypeManager
{
    class LoadTypicalPhaseFromXmlActivity : RProgressBarActivity
    {
        public LoadTypicalPhaseFromXmlActivity(IScriptState ScriptState) : base(ScriptState)
        {
        }
        protected override IView OnGetView()
        {

            return base.OnGetView();
        }
        /// <summary>
        /// The view model is created inside Dispatcher.Invoke so that it is built on the UI thread.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            IViewModel wm = null;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                wm = new LoadTypicalPhaseFromXmlModel(this);
            }));

            return wm;
        }

    }
    class LoadTypicalPhaseFromXmlModel : RProgressBarModel
    {
        private Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
        public LoadTypicalPhaseFromXmlModel(IActivity Activity) : base(Activity)
        {
            this.Title = "Процесс загрузки операций из файла";

            dlg.RestoreDirectory = true;
            // The first entry matches any name containing Phase and ending in XML, so it shows
            // both formats at once.
            dlg.Filter = "Файл типового этапа |*Phase*XML|старый формат TypicalPhaseXML |*.TypicalPhaseXML|новый формат Phases.XML|*.Phases.XML";

            dlg.DefaultExt = "Phases.XML";
            dlg.Multiselect = true;
        }
        public override void onStarting()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
            {

                // The dialog runs synchronously on the UI thread. On cancel the activity is
                // terminated, but the method does not return; it carries on with the dialog's
                // FileNames.
                bool? result = dlg.ShowDialog();


                if (result != true)
                {
                    if(Activity!=null)
                        Activity.Terminate();
                }
            }));

            XmlDocument rootDocument = new XmlDocument();
            XmlNode root = rootDocument.CreateElement("root");
            rootDocument.AppendChild(root);

            MaxValue = 100;
            List<string> oldPrList = new List<string>();
            List<string> newPrList = new List<string>();
            // Grouping is an ordinal, case-sensitive substring test: x.Phases.XML and x.PhasesXML
            // go to newPrList, while x.TypicalPhaseXML goes to oldPrList, and so does x.phases.xml
            // because of its lower case.
            foreach (string fileName in dlg.FileNames)
            {
                if (fileName.Contains(".Phases.XML") || fileName.Contains(".PhasesXML"))
                {
                    newPrList.Add(fileName);
                }
                else
                {
                    oldPrList.Add(fileName);
                }
            }

            {
                // Both calls share one root document; each call clears the nodes left by the
                // previous one.
                string error = newLoad(oldPrList, rootDocument, root, false);
                // The flag picks both the XPath and the loader: oldPrList is read as TypicalPhases
                // nodes with the _old loader, and newPrList as TypicalPhase nodes with
                // LoadTypicalPhaseFromXml.
                error += newLoad(newPrList, rootDocument, root, true);


                if (!string.IsNullOrEmpty(error))
                {
                    System.Windows.MessageBox.Show(error);
                }
                if (Activity != null)
                {
                    Activity.Terminate();
                }
            }
        }

        /// <summary>
        /// Empties root, copies under it the nodes matching path from every listed file, then
        /// returns every TypicalPhase element in the shared document. For path TypicalPhases, the
        /// results are the TypicalPhase elements nested in the copied containers; for path
        /// TypicalPhase, the copies themselves match. Only the element name and inner XML are
        /// copied, so attributes on a matched element itself are dropped, while those on its
        /// descendants remain.
        /// </summary>
        static private XmlNodeList madeXml(List<string> oldPrList, XmlDocument document, XmlNode root, string path)
        {
            root.RemoveAll();
            foreach (string fileName in oldPrList)
            {
                XmlDocument doc = new XmlDocument();
                // With XmlResolver null, external resources referenced by the file are not fetched
                // while loading.
                doc.XmlResolver = null;
                try
                {
                    try
                    {
                        // Any failure of the normal load is retried by reading the file as
                        // Windows-1251 text. Only an XmlException from either attempt is caught
                        // below, and that file is reported and skipped; other exceptions from the
                        // retry, such as I/O errors, leave this method.
                        doc.Load(fileName);
                    }
                    catch (Exception)
                    {
                        string contents = File.ReadAllText(fileName, System.Text.Encoding.GetEncoding(1251));
                        doc.LoadXml(contents);
                    }
                }
                catch (XmlException readError)
                {
                    System.Windows.MessageBox.Show("Ошибка чтения XML из файла \"" + fileName + "\"" + readError.Message);
                    continue;
                }

                XmlNodeList phaseXMLList = doc.DocumentElement.SelectNodes(path);

                foreach (XmlNode phase in phaseXMLList)
                {
                    try
                    {
                        // A failure to copy one node is shown, and the remaining nodes of the same
                        // file are still copied.
                        XmlNode node = document.CreateElement(phase.Name);
                        node.InnerXml = phase.InnerXml;
                        root.AppendChild(node);
                    }
                    catch (Exception error)
                    {
                        REnvironment.Current.ShowExceptionMessage(error);
                    }
                }
            }
            {
                // The query runs over the whole shared document, which holds only the nodes added
                // by this call.
                return document.DocumentElement.SelectNodes("//TypicalPhase");
            }

        }
        /// <summary>
        /// Imports one group of files and returns the collected text, or an empty string for an
        /// empty list. Progress is scaled to the number of phase nodes found. The whole loop runs
        /// inside a single Dispatcher.Invoke, so each loader's conflict dialog is shown from the UI
        /// thread and the loop blocks the caller until it ends.
        /// </summary>
        private string newLoad(List<string> oldPrList, XmlDocument document, XmlNode root, bool old)
        {
            string error = string.Empty;

            if (oldPrList.Count == 0)
            {
                return string.Empty;
            }

            string path;
            if (old)
            {
                path = "//TypicalPhase";
            }
            else
            {
                path = "//TypicalPhases";
            }

            XmlNodeList phaseXMLList = madeXml(oldPrList, document, root, path);

            MaxValue = phaseXMLList.Count;
            int i = 0;
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
            {
                try
                {
                    // Each loader receives the ConflictResult and Repeat left by the previous one
                    // and exposes them back; both loaders here return them unchanged. The loop
                    // stops early only when a loader reports definit with Repeat set.
                    QUARATOR.TypeManager.ConflictResult _conflict = ConflictResult.definit;
                    bool repeat = false;
                    foreach (XmlNode xmlPhase in phaseXMLList)
                    {
                        ILoadTypicalPhase load = null;
                        if (old)
                        {
                            load = new LoadTypicalPhaseFromXml(this, xmlPhase, _conflict, repeat);
                        }
                        else
                        {
                            load = new LoadTypicalPhaseFromXml_old(this, xmlPhase, _conflict, repeat);
                        }
                        if (load.ConflictResult == QUARATOR.TypeManager.ConflictResult.definit)
                        {
                            if (load.Repeat)
                            {
                                break;
                            }
                        }


                        _conflict = load.ConflictResult;
                        repeat = load.Repeat;

                        // ErrorLog carries the saved-phase lines written by save, so the final
                        // message lists saved phases as well as errors.
                        if (!string.IsNullOrEmpty(load.ErrorLog))
                        {
                            error = error + load.ErrorLog + "\n";
                        }

                        // The counter is shown before it is incremented, so with N phases the
                        // first reads 0 из N and the last N-1 из N.
                        Text1 = " " + i + " из " + MaxValue;
                        Progress = i;
                        i++;
                        // Set by OnCloseCommand and checked after each phase, so the phase in
                        // progress finishes before the loop stops.
                        if (interputed)
                        {
                            break;
                        }
                    }
                }
                catch (Exception x)
                {
                    // An exception escaping the loop ends this group: its message is appended, and
                    // the phases after it are skipped.
                    error += x.Message;
                }
            }));


            return error;
        }
        private bool interputed = false;
        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();
            interputed = true;
        }
    }
}
