/*
 * Backs the object export view: it reads the objects tied to the selected "id:type" list from the
 * database, lets the user choose which to export and writes their XML to one file.
 * AllLoadedObjects loads all rows once through export_object_xml.Get_Object_List and links each
 * row to the shared list so it can find its children. RootLoadedObjects filters out the top-level
 * rows for display. onStarting does nothing, so work starts only when ExportCommand runs. That
 * command builds the file name and asks for the path in FormFile_Name, sends the chosen pairs to
 * Get_Object_List_XML and writes the result, then terminates the activity. The dialogs are static
 * and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Data.RDBMS;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Business.OperationTopology;
using QUARATOR.Business.TableStructure;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Windows.Controls;

namespace QUARATOR.TypeManager.OperationInXML.Save
{
    /// <summary>
    /// Модель для активности записи объекта в файл.
    /// </summary>
    public class SaveObjectsToFileModel:QUARATOR.Activity.TypeManager.ObjectToFile
    {
        /// <summary>
        /// When set, FormFile_Name keeps the proposed file name and shows no dialog.
        /// </summary>
        bool _forTest;

        /// <summary>
        /// Массив загруженных объектов
        /// </summary>
        List<SimpleLoadedObject> _allLoadedObject;
        /// <summary>
        /// Массив загруженных объектов
        /// </summary>
        public List<SimpleLoadedObject> AllLoadedObjects
        {
            get 
            {
                // The database is queried on the first read only; later reads return the cached
                // list.
                if (_allLoadedObject == null)
                    _allLoadedObject=GetAddLoadedObjects();
                return _allLoadedObject;
            }
        }
        /// <summary>
        /// Метод фузозки панели объекта 
        /// </summary>
        /// <returns></returns>
        private List<SimpleLoadedObject> GetAddLoadedObjects()
        {
            List<SimpleLoadedObject> resObjects = new List<SimpleLoadedObject>();
            // _param, the '¤'-joined "id:type" list, is passed as the :ID parameter.
            var cmd = new RBaseCommand("select * from table( export_object_xml.Get_Object_List(:ID) )");
            cmd.Parameters.Add("ID", _param);
            using (var reader = REnvironment.Current.SaveProviderPool.GetProvider().ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                while (reader.Read())
                {
                    var so = new SimpleLoadedObject();
                    // The shared list is attached before the row is added, so a child lookup made
                    // after loading sees every row.
                    so.AllLoadedObject = resObjects;
                    so.Load(reader);
                    resObjects.Add(so);
                }
            }
            return resObjects;
        }
        /// <summary>
        /// Загруженые корневые объекты
        /// </summary>
        ObservableCollectionAdv<SimpleLoadedObject> _rootLoadedObjects;
        /// <summary>
        /// Загруженые корневые объекты
        /// </summary>
        public ObservableCollectionAdv<SimpleLoadedObject> RootLoadedObjects
        {
            get 
            {
                // Only rows whose RefType is Root are collected, and only once; the other rows
                // stay reachable through ChaildObjects.
                if (_rootLoadedObjects == null && AllLoadedObjects!=null)
                {
                    _rootLoadedObjects = new ObservableCollectionAdv<SimpleLoadedObject>();
                    foreach (SimpleLoadedObject so in AllLoadedObjects)
                    {
                        if (so.RefType == RefObjectType.Root)
                            _rootLoadedObjects.Add(so);
                    }
                }
                return _rootLoadedObjects;
            }
        }
        /// <summary>
        /// Список выбранных объектов (id:тип)
        /// </summary>
        private string _param;
        /// <summary>
        /// Диалоговое окно
        /// </summary>
        private static FolderBrowserDialog _folderDialog;

        private static Microsoft.Win32.SaveFileDialog _saveFileDialog;
        /// <summary>
        /// Диалоговое окно  в виде формы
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
        /// Диалоговое окно  в виде файла
        /// </summary>
        public static Microsoft.Win32.SaveFileDialog SaveFileDialog
        {
            get
            {
                if (_saveFileDialog == null)
                {
                    _saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                    // Filter has the form "Quarator.Xml |*.Quarator.Xml".
                    _saveFileDialog.Filter = _defaultExt + " |*." + _defaultExt;
                    _saveFileDialog.DefaultExt = _defaultExt;
                }
                return _saveFileDialog;
            }
        }
        private bool _ok = true;
        /// <summary>
        /// Filled by FormFile_Name with one entry per non-empty pair in _param; FormFileName lists
        /// the IDs of these entries.
        /// </summary>
        private List<CutObject> _objectCutList = new List<CutObject>();
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">активность</param>
        /// <param name="param">список выбранных объектов (id:тип)</param>
        public SaveObjectsToFileModel(IActivity activity,string param, bool forTest = false):base(activity, null)
        {
            // The base class gets no item list; the selection arrives only as the param string.
            _forTest = forTest;
            _param = param;
        }
        /// <summary>
        /// Формирование имени файла с списком +расширения
        /// </summary>
        private void FormFile_Name()
        {
            // MaxValue counts every segment, empty ones included, while empty segments are skipped
            // below.
            string[] result = _param.Split('¤');
            MaxValue = result.Count();
            string typeName = string.Empty;
            foreach (var row in result)
            {
                if (!string.IsNullOrEmpty(row))
                {
                    string[] sl = row.Split(':');
                    // Each pair must have the form "id:type" with numeric parts; any other text
                    // makes Convert throw.
                    decimal id = Convert.ToDecimal(sl[0]);
                    long typeid = Convert.ToInt64(sl[1]);
                    CutObject cig = new CutObject() { ID = id, TypeID = typeid };
                    _objectCutList.Add(cig);
                    string typeString;
                    // Known type IDs give a label and look up the object's name. Any other type
                    // uses its number as the label and leaves Name unset.
                    switch (Convert.ToString(typeid))
                    {
                        case "907":
                            typeString = "Action.";
                            cig.Name = RActionList.GetName(cig.ID);
                            break;
                        case "616":
                            typeString = "Report.";
                            cig.Name = RReportsList.GetShortName(cig.ID);
                            break;
                        case "102":
                            typeString = "Operation.";
                            cig.Name = ROperationList.GetName(cig.ID);
                            break;
                        case "103":
                            typeString = "Phase.";
                            cig.Name = RPhaseList.GetName(cig.ID);
                            break;
                        default:
                            typeString = Convert.ToString(typeid);
                            break;
                    }
                    // Each label is added once, joined by '-': "5:102¤6:102¤9:616" yields
                    // "-Operation.-Report.", which is trimmed below to "Operation.-Report.".
                    if (!typeName.Contains(typeString))
                        typeName = typeName + "-" + typeString;
                }
            }
            typeName = typeName.Trim('-');
            Title = "Процесс выгрузки объектов в Файл";
            if (_objectCutList.Count == 1)
            {
                // One object gives its name, the labels and the extension. For example, a name
                // Main left unchanged by GetCorrectFileName, with the label Operation., gives
                // "Main.Operation.Quarator.Xml".
                SaveFileDialog.FileName = FileHelper.GetCorrectFileName(_objectCutList[0].Name) + "." + typeName +_defaultExt;
            }
            else SaveFileDialog.FileName = FormFileName() + "." + typeName +_defaultExt;
            
            if (!_forTest)
            {
                // Closing the dialog without a choice clears _ok, so the data is not written.
                if (SaveFileDialog.ShowDialog() == true)
                {
                    FileName = SaveFileDialog.FileName;
                }
                else _ok = false;
            }
            else
                FileName = SaveFileDialog.FileName;
        }
        /// <summary>
        /// Команда записи листа в файл
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                // Created once. The can-execute delegate reruns CanExport, which reads
                // AllLoadedObjects and so triggers the database load on its first call.
                if (_exportCommand == null)
                    _exportCommand = new RDelegateCommand((X) => { Export(X); }, (X) => { return CanExport(X); });
                return _exportCommand;
            }
        }
        /// <summary>
        /// Метод проверки доступности команды
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        bool CanExport(object x)
        {
            // Export is possible only when some object is both marked for export and not disabled
            // by an unmarked ancestor.
            bool ok = false;
            foreach (SimpleLoadedObject item in AllLoadedObjects)
            {
                if (item.Export && item.Enabled)
                {
                    ok = true;
                    break;
                }
            }
            return ok;
        }

        ICommand _exportCommand;
        /// <summary>
        /// метод который вызывается при вызове команды
        /// </summary>
        /// <param name="param"></param>
        void Export(object param)
        {
            // The command argument is ignored. The file name is fixed only now, after the user's
            // choices, and the activity ends whether or not the dialog was confirmed.
            FormFile_Name();
            if (_ok)
                Export();
            Activity.Terminate();
        }
        /// <summary>
        /// работа активности
        /// </summary>
        public override void onStarting()
        {
        }
        /// <summary>
        /// загрузка имени файла в класе объекта
        /// </summary>
        /// <returns></returns>
        protected override string FormFileName()
        {
            // The check runs before each append, so up to eleven IDs are listed. With fifteen
            // objects the name is the first eleven IDs, each followed by a comma, then "... (всего
            // 15)". Without the cut, TrimEnd drops the last comma.
            int count = 0;
            StringBuilder sb = new StringBuilder(50);
                foreach (var item in _objectCutList)
                {
                    if (count > 10)
                    {
                        sb.Append("... (всего " + _objectCutList.Count + ")");
                        break;
                    }
                    sb.Append(item.ID + ",");
                    count++;
                }
            return sb.ToString().TrimEnd(',') + "." + defaultExt;
        }
        /// <summary>
        /// Метод формирующий выборку из даных
        /// </summary>
        void Export()
        {
            StringBuilder sb = new StringBuilder();
            // Selected objects are joined in the same '¤'-separated "id:type" format as _param;
            // for example, objects 5 (type 3) and 8 (type 4) give "5:3¤8:4".
            foreach (SimpleLoadedObject item in AllLoadedObjects)
                if (item.Export && item.Enabled)
                {
                    if (sb.Length > 0)
                        sb.Append('¤');
                    sb.AppendFormat("{0}:{1}", item.ID, item.TypeID);
                }
            string sql = "Select export_object_xml.Get_Object_List_XML(:ID).getClobVal() as  xml from dual";
            try
            {
                GetObjectAsString dr;
                // The first failure is logged to the protocol and the call is repeated once. A
                // second failure reaches the outer catch and is shown to the user.
                try
                {
                    dr = new GetObjectAsString(
                        sb,
                        sql);
                }
                catch (Exception innerEx)
                {
                    REnvironment.Current.Protocol.PutExceptionMessage(innerEx);
                    dr = new GetObjectAsString(
                        sb,
                        sql);
                }
                // The XML returned by the database is written without an added root element.
                FileWrite(FileName, new StringBuilder(dr.Content));
            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage("Не удалось выгрузить операции", ex);
            }
        }
        /// <summary>
        /// This field is static, so it is set before the static SaveFileDialog property reads it.
        /// </summary>
        static string _defaultExt = "Quarator.Xml";
    }
}
