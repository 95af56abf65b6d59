/*
 * Exports a mixed set of database objects to one XML file. The constructor parses the ID list,
 * labels each object by its type, builds a suggested file name and asks the user where to save
 * through a shared, lazily created save dialog. A cancelled dialog clears the _ok flag. onStarting
 * then runs the export query for the same ID list and writes the returned text to FileName through
 * the base class. It terminates the owning activity whether or not anything was exported. The
 * forTest flag skips the dialogs so the constructor can run without a UI.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using QUARATOR.Business.ActionManager;
using QUARATOR.Business.TypeManager;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Context.Core.Reports;
using QUARATOR.Interfaces.PhaseInterfaces;
using QUARATOR.Interfaces.TypicalInterfaces;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Report;
using QUARATOR.View.Core;


namespace QUARATOR.Activity.TypeManager
{
    public class ObjectToXmlModel : ObjectToFile
    {
        /// <summary>
        /// Created on first use and kept in a static field, so every instance shares one dialog and
        /// its last selected folder.
        /// </summary>
        public static FolderBrowserDialog FolderDialog
        {
            get
            {
                if (_folderDialog == null)
                {
                    _folderDialog = new FolderBrowserDialog();
                    _folderDialog.Description = "Выберите директорию сохранения файлов";
                }
                return _folderDialog;

            }
        }

        /// <summary>
        /// Shared by all instances like the folder dialog; the filter and default extension are set
        /// once from _defaultExt, while FileName is overwritten by each constructor before the
        /// dialog is shown.
        /// </summary>
        public static Microsoft.Win32.SaveFileDialog SaveFileDialog
        {
            get
            {
                if (_saveFileDialog == null)
                {
                    _saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                    _saveFileDialog.Filter = _defaultExt + " |*." + _defaultExt;
                    _saveFileDialog.DefaultExt = _defaultExt;
                }

                return _saveFileDialog;

            }
        }

        /// <summary>
        /// Raw ID list, kept so onStarting can pass it unchanged to the export query.
        /// </summary>
        string _param;
        private static FolderBrowserDialog _folderDialog;

        private static Microsoft.Win32.SaveFileDialog _saveFileDialog;

        /// <summary>
        /// Cleared when the user cancels the save dialog; onStarting then skips the export but
        /// still terminates the activity.
        /// </summary>
        bool _ok = true;
        List<CutObject> _objectCutList = new List<CutObject>();

        public ObjectToXmlModel(IActivity activity, string param, bool forTest = false)
            : base(activity, null)
        {
            _param = param;

            // Entries have the form ID:TypeID separated by semicolons, for example
            // "15:907;16:616". An empty string still yields one empty entry, and Convert.ToDecimal
            // throws FormatException on it; an entry without a colon throws on ss[1].
            var strings = param.Split(';');

            MaxValue = strings.Count();

            string e = string.Empty;

            foreach (string s in strings)
            {
                var ss = s.Split(':');
                decimal id = Convert.ToDecimal(ss[0]);
                long idType = Convert.ToInt64(ss[1]);

                var cutObject = new CutObject() { ID = id, TypeID = idType };
                _objectCutList.Add(cutObject);
                string typeName;
                // Four type IDs get a readable label and a name looked up in their own list; any
                // other type uses its number as the label and leaves Name null.
                switch (idType.ToString())
                {
                    case "907":
                        {
                            typeName = "Action.";
                            cutObject.Name = RActionList.GetName(cutObject.ID);
                            break;
                        }
                    case "616":
                        {
                            typeName = "Report.";
                            cutObject.Name = RReportsList.GetShortName(cutObject.ID);
                            break;
                        }
                    case "102":
                        {
                            typeName = "Operation.";
                            cutObject.Name = ROperationList.GetName(cutObject.ID);
                            break;
                        }
                    case "103":
                        {
                            typeName = "Phase.";
                            cutObject.Name = RPhaseList.GetName(cutObject.ID);
                            break;
                        }
                    default:
                        {
                            typeName = idType.ToString();
                            break;
                        }
                }
                // Labels are joined with hyphens and skipped if already present as a substring.
                // For "15:907;16:616", e goes from "-Action." to "-Action.-Report.", and the Trim
                // below gives "Action.-Report.".
                if (!e.Contains(typeName))
                {
                    e = e + "-" + typeName;
                }
            }

            e = e.Trim('-');
            Title = "Процесс выгрузки объектов в Файл";

            // With one object, the default name starts from that object's name passed through
            // GetCorrectFileName, followed by the type labels and the extension.
            if (_objectCutList.Count == 1)
            {
                SaveFileDialog.FileName = FileHelper.GetCorrectFileName(_objectCutList[0].Name) + "."+e + _defaultExt;
                if (!forTest)
                {
                    bool? dialogResult = SaveFileDialog.ShowDialog();
                   
                    if (dialogResult == true)
                    {
                        FileName = SaveFileDialog.FileName;
                    }
                    else
                    {
                        _ok = false;
                    }
                }
                else
                {
                    FileName = SaveFileDialog.FileName;

                }
            }
            else
            {
                if (!forTest)
                {
                    SaveFileDialog.FileName = FormFileName() +"." + e + _defaultExt;
                    bool? result = SaveFileDialog.ShowDialog();
                    if (result == true)
                    {
                        FileName = SaveFileDialog.FileName;
                    }
                    else
                    {
                        _ok = false;
                    }

                }
                else
                {
                    // In test mode with several objects, a fixed name is used instead of the built
                    // one.
                    FileName = "tst.tmp";
                }
            }
        }

        /// <summary>
        /// Joins object IDs with commas. Once eleven IDs are written (i runs 0 to 10), the twelfth
        /// object appends a total-count marker and the loop stops, so a list of 15 objects gives
        /// the first 11 IDs followed by the marker.
        /// </summary>
        protected override string FormFileName()
        {
            var i = 0;
            var sb = new StringBuilder(50);
            foreach (var o in _objectCutList)
            {
                if (i > 10)
                {
                    sb.Append($"... (всего {items.Count})");
                    break;
                }

                sb.Append($"{o.ID},");
                i++;
            }

            return sb.ToString().TrimEnd(',')+"."+defaultExt;
        }

        private static string _defaultExt = "Quarator.Xml";

        public override void onStarting()
        {
            base.onStarting();

            if (_ok)
            {
                try
                {
                    // If building the export object throws, the exception is logged and
                    // construction is tried once more; a second failure falls through to the outer
                    // catch, which shows a message.
                    GetObjectAsString objectAsString;
                    try
                    {
                        objectAsString =
                            new GetObjectAsString(
                                _param,
                                sql);
                    }
                    catch (Exception ex)
                    {
                        REnvironment.Current.Protocol.PutExceptionMessage(ex);

                        objectAsString =
                            new GetObjectAsString(
                                _param,
                                sql);
                    }

                    var content = new StringBuilder(objectAsString.Content);
                    {
                        FileWrite(FileName, content);
                    }
                }
                catch (Exception e)
                {
                    REnvironment.Current.ShowExceptionMessage("Не удалось выгрузить операции", e);
                }
            }


            // Runs whether or not anything was exported, so a cancelled dialog still ends the
            // activity.
            if (Activity != null)
            {
                Activity.Terminate();
            }
        }

        /// <summary>
        /// Oracle-style query: the XML result for :ID is read back as a CLOB, and GetObjectAsString
        /// receives it together with the raw ID list.
        /// </summary>
        static string sql =
                    "select export_object_xml.Get_Object_List_XML(:ID).GetClobVal() from dual";
    }
}
