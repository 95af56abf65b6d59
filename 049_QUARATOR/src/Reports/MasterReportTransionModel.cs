/*
 * Edits the settings of a master report-to-report transition and keeps them as text in the
 * transition's OperParam. The constructor parses OperParam into each property marked
 * RSavedProperty. After that, any PropertyChanged writes all of them back as Name=value; pairs.
 * Picking a form builds a ReportTemplateView, whose export tool offers directions; a direction
 * offers export formats, and a format offers encodings. Each setter therefore narrows the next
 * choice and falls back to the first entry when nothing saved matches. SavePath and FileDivision
 * are validated against the direction and the target report through AddError and RemoveError.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUARATOR.ExternalSystem;
using System.ComponentModel;
using QUARATOR.Common;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Reports
{
    public class MasterReportTransionModel: RBaseEditableViewModel
    {
        //переход отчетов, типа master, отжает часть свойств у Application Binder
        private RReport2ReportTransition _transion;

        /// <summary>
        /// The setter is private, so the transition is fixed by the constructor, and saved changes
        /// go into its OperParam.
        /// </summary>
        public RReport2ReportTransition Transition {
            get { return _transion; }
            private set{ _transion=value; }
        }        

        private ReportTemplateView _reportTemplate;
        public ReportTemplateView ReportTemplate {
            // Built lazily from the selected form, and only when that form is an RReportForm; any
            // other selection leaves it null. The field is assigned before TrySetDirection runs,
            // so that method's own read of ReportTemplate returns this instance instead of
            // building another.
            get {
                RReportForm selectedRReportForm = _selectedForm as RReportForm;
                if (_reportTemplate == null && selectedRReportForm != null) {
                    //на время конвертации форм данные передаем как пустую строку
                    this._reportTemplate = new ReportTemplateView(selectedRReportForm, "");
                    TrySetDirection();
                }
                return _reportTemplate;
            }
        }

        private string _templateFormName;
        [RSavedProperty("", "TemplateFormName")]
        public string TemplateFormName {
            get { return _templateFormName; }
            // Writes _selectedForm directly rather than through SelectedForm, because that setter
            // assigns TemplateFormName again and the two would call each other endlessly. The
            // first form with a matching Name wins; with no match the previous selection stays.
            set {
                _templateFormName = value;
                this.RaisePropertyChanged(() => TemplateFormName);
                foreach (IObject form in AvaiableForms) {
                    if (form.Name == _templateFormName) {
                        _selectedForm = form;
                        this.RaisePropertyChanged(() => ReportTemplate);
                        this.RaisePropertyChanged(() => SelectedForm);
                        break;
                    }
                }
            }
        }

        private IObject _selectedForm;
        public IObject SelectedForm
        {
            get { return _selectedForm; }
            // Clears the cached template so the next read of ReportTemplate builds one for the new
            // form. It then mirrors the name into TemplateFormName so the choice is saved; a null
            // selection stores an empty name.
            set
            {
                _selectedForm = value;
                _reportTemplate = null;
                this.RaisePropertyChanged(() => ReportTemplate);
                this.RaisePropertyChanged(() => SelectedForm);
                if (_selectedForm!=null)
                    TemplateFormName = _selectedForm.Name;
                else
                    TemplateFormName = string.Empty;                

            }
        }


        private List<IObject> _avaiableForms;
        public List<IObject> AvaiableForms
        {
            get
            {
                // Built once; if the target report is missing, the empty list is cached and never
                // refilled.
                if (_avaiableForms == null) {
                    _avaiableForms = new List<IObject>();
                    if (Transition.TargetReport != null) {
                        // Leads the list with an entry of id 0 named "<нет>", marked
                        // DisableAutoLoad, ahead of the report's enabled forms.
                        _avaiableForms.Add(new RObject(0.0M, "<нет>") { DisableAutoLoad = true });
                        var forms = Transition.TargetReport.GetFormsEnabled(null, true, RReportFormFlags.NotSpecificForm | RReportFormFlags.MasterReportMustAgregate | RReportFormFlags.MasterReportAdd);
                        foreach (var item in forms) {                            
                            _avaiableForms.Add(item);
                        }
                    }
                }
                return _avaiableForms;
            }
        }



        /// <summary>
        /// Not saved; EncodingString is the saved setting, and nothing in this model links the two.
        /// </summary>
        private Encoding _faileEncoding;
        public Encoding FileEncoding
        {
            get { return _faileEncoding; }
            set
            {
                _faileEncoding = value;
                this.RaisePropertyChanged(() => FileEncoding);
            }
        }


        // нужно добавить отдельный проп, для отображения в листбоске
        
        // так боли меньше (иначе листбокс перестает выделять пункты (меняет только дату выделения), потом биндится на себя)
        private ExportFormatType _exportFormatType;
        /// <summary>
        /// Fills FileEncoding with the format's first encoding only when none is chosen yet, so an
        /// earlier encoding survives a change of format. Setting this property does not update
        /// ExportFormatString, which is what gets saved.
        /// </summary>
        public ExportFormatType _ExportFormatType
        {
            get { return _exportFormatType; }
            set {
                _exportFormatType = value;
                if (_exportFormatType != null && value.EncodingCollection.Count > 0 && FileEncoding == null) {
                    FileEncoding = value.EncodingCollection[0];
                }
                this.RaisePropertyChanged(() => this._ExportFormatType);
            }
        }

        //потому что такой грабильный листбокс
        private string _exportFormatString;
        [RSavedProperty("", "ExportFormatString")]
        public string ExportFormatString
        {
            get { return _exportFormatString; }
            // Stores the text even when no format matches. The match ignores case, and without a
            // direction the format type stays as it was.
            set
            {
                _exportFormatString = value;
                this.RaisePropertyChanged(() => ExportFormatString);
                //Запись найдена в списке и устанавливаем
                // Matched by card id, as the Direction setter and the report run look it up.
                if (Direction != null) {
                    foreach (ExportFormatType item in Direction.ExportFormatTypeCollection) {
                        if (string.Equals(item.TreeCardRId, _exportFormatString, StringComparison.OrdinalIgnoreCase)) {
                            _ExportFormatType = item;
                            break;
                        }
                    }
                }
            }
        }


        private ExportDirection _direction;
        public ExportDirection Direction
        {
            get { return _direction; }
            // Every change ends with TestSavePath, because a save path is required only for File
            // directions.
            set
            {
                _direction = value;
                this.RaisePropertyChanged(() => Direction);
                if (_direction != null) {
                    if (_direction.TypeName == ExportDirection.DirectionType.File && !string.IsNullOrEmpty(_exportFormatString)) {

                        // Looks the saved string up by FindBy3CardRId, the card id that the
                        // ExportFormatString setter matches too.
                        _ExportFormatType = _direction.ExportFormatTypeCollection.FindBy3CardRId(_exportFormatString);

                        // When the saved format is not found, the message names the export tool
                        // and lists each supported TreeCardRId on its own line.
                        if (_ExportFormatType == null) {
                            string supportExportFormats = string.Empty;
                            foreach (ExportFormatType efrom in _direction.ExportFormatTypeCollection) {
                                supportExportFormats += efrom.TreeCardRId + "\n";
                            }
                            REnvironment.Current.ShowExceptionMessage("Для инструмента вывода \"" + this._reportTemplate.ExportTool.Name + "\" вывод в файл с типом \"" + _exportFormatString + "\" не поддерживается!" 
                                + "\n" + "Поддерживаемые форматы" + "\n" + supportExportFormats, null);
                        }
                    }

                    // Falls back to the direction's first format only when no format is set. For
                    // example, a saved string that matches nothing shows the message and then
                    // takes item 0.
                    if (_direction.ExportFormatTypeCollection.Count > 0 && _ExportFormatType == null) {
                        _ExportFormatType = _direction.ExportFormatTypeCollection[0];
                    }
                }

                TestSavePath();
            }
        }

        private string _reportDir;
        [RSavedProperty("", "ReportDir")]
        public string ReportDir
        {
            // Returns the chosen direction's name once one is set, so Serialaze saves the live
            // choice; the stored text is returned only while no direction has been found.
            get
            {
                if (Direction != null)
                    return Direction.Name;
                else
                    return _reportDir;
            }
            // During DeSerialaze the template may not exist yet, so TrySetDirection can do nothing
            // here. The ReportTemplate getter retries the match when the template is first built.
            set {
                _reportDir = value;
                TrySetDirection();
            }
        }

        //а может быть уже не указывали, когда создавали
        private void TrySetDirection()
        {
            // Compares every direction's Name with the saved text without stopping, so the last
            // match is assigned; no match leaves Direction unchanged.
            if (ReportTemplate != null && ReportTemplate.ExportTool!=null) {
                foreach (ExportDirection item in ReportTemplate.ExportTool.ExportDirectionCollection) {
                    if (item.Name == _reportDir) {
                        Direction = item;
                    }
                }
            }
        }

        private string _savePath;
        [RSavedProperty("", "SavePath")]
        public string SavePath
        {
            get { return _savePath; }
            set {
                _savePath = value;
                TestSavePath();
                this.RaisePropertyChanged(() => SavePath);
            }
        }

        /// <summary>
        /// Example: a File direction with SavePath "  " and FileDivision false adds the SavePath
        /// error. Turning FileDivision on removes it, so a path is required only when output is not
        /// split into files.
        /// </summary>
        private void TestSavePath()
        {
            if (Direction != null && Direction.TypeName == ExportDirection.DirectionType.File &&  string.IsNullOrWhiteSpace(_savePath) && !FileDivision) {
                this.AddError("SavePath", "Не задан путь для сохранения");
            }
            else {
                this.RemoveError("SavePath");
            }
        }

        private string encodingString;
        [RSavedProperty("", "EncodingString")]
        public string EncodingString
        {
            get { return encodingString; }
            set
            {
                encodingString = value;
                this.RaisePropertyChanged(() => EncodingString);
            }
        }

        private bool _fileDivision=false;
        [RSavedProperty("", "FileDivision")]
        public bool FileDivision
        {
            get { return _fileDivision; }
            // Splitting is rejected when the target report's FileDivisionEnabled is false; the
            // message says no column is marked as the file name. TestSavePath runs afterwards
            // because division changes whether SavePath may be blank.
            set {
                _fileDivision = value;
                if (Transition.TargetReport != null && !Transition.TargetReport.FileDivisionEnabled && _fileDivision) {
                    this.AddError("FileDivision", "В отчете \"" + Transition.TargetReport.ShortName + "\" нет колонки, промеченной как <Имя файла>");
                }
                else {
                    this.RemoveError("FileDivision");
                }
                TestSavePath();
                this.RaisePropertyChanged(() => FileDivision);
            }
        }



        //горячие клавиши
        private string showFilter;
        [RSavedProperty("", "ShowFilter")]
        public string ShowFilter
        {
            get { return showFilter; }
            set
            {
                showFilter = value;
                this.RaisePropertyChanged(() => ShowFilter);
            }
        }

        private bool closeMasterWindowIfOk;
        [RSavedProperty("", "CloseMasterWindowIfOk")]
        public bool CloseMasterWindowIfOk
        {
            get { return closeMasterWindowIfOk; }
            set
            {
                closeMasterWindowIfOk = value;
                this.RaisePropertyChanged(() => CloseMasterWindowIfOk);
            }
        }

        //Добавляем конструктор

        public MasterReportTransionModel(RReport2ReportTransition transion): 
            base(null)
        {

            // OperParam is parsed before the handler is attached, so the setters run while loading
            // do not write a partly applied OperParam back.
            _transion = transion;
            DeSerialaze(transion.OperParam);
            this.PropertyChanged += new PropertyChangedEventHandler(MasterReportTransionModel_PropertyChanged);
        }

        void MasterReportTransionModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change, saved or not, rewrites the whole OperParam string.
            Transition.OperParam=Serialaze();
        }


        /// <summary>
        /// Takes only public instance properties carrying RSavedPropertyAttribute, skips null
        /// values and writes each value through ToString. For example, FileDivision false gives
        /// FileDivision=False; and a form F1 gives TemplateFormName=F1;.
        /// </summary>
        public string Serialaze()
        {
            StringBuilder output = new StringBuilder();
            PropertyInfo[] members = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo item in members) {
                object[] attrs = item.GetCustomAttributes(typeof(RSavedPropertyAttribute), false);
                if (attrs.Length > 0) {
                    object obj = item.GetValue(this, null);                    
                    if (obj != null) {
                        output.AppendFormat("{0}={1};", item.Name, obj);
                    }
                }
            }
            return output.ToString();
        }

        /// <summary>
        /// For each saved property, the lazy pattern Name=(.*?); takes the text up to the first
        /// semicolon after the name's first occurrence. Convert.ChangeType then turns it into the
        /// property's type, so FileDivision=True; sets true. Missing or empty values leave the
        /// property untouched, and found values go through the normal setters, so their checks run.
        /// </summary>
        public void DeSerialaze(string vals)
        {
            PropertyInfo[] members = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo item in members) {
                object[] attrs = item.GetCustomAttributes(typeof(RSavedPropertyAttribute), false);
                if (attrs.Length > 0) {
                    Match match = Regex.Match(vals, string.Format("{0}=(.*?);", item.Name));
                    if (match.Success) {
                        string value = match.Groups[1].Value;
                        if (!string.IsNullOrEmpty(value)) {
                            object obj = Convert.ChangeType(value, item.PropertyType);
                            item.SetValue(this, obj, null);
                        }
                    }
                }
            }
        }
        

    }
}
