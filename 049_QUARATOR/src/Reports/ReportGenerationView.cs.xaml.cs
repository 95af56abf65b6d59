using System;
using System.Linq;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager.Report;


namespace QUARATOR.Reports
{
    /// <summary>
    /// Представление для списка представлений отчетов
    /// </summary>
    public class ReportTemplateViewCollection : System.Collections.ObjectModel.ObservableCollection<ReportTemplateView>
    {
        /// <summary>
        /// Exposes ToString() as a bindable property, because WPF bindings cannot call methods.
        /// </summary>
        public string asString
        {
            get
            {
                return ToString();
            }
        }
        /// <summary>
        /// Найти в списке представлений по имени отчета
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public ReportTemplateView FindByName(string Name)
        {
            try
            {

                // First throws when nothing matches; the catch turns that into null. A null
                // ReportForm in any item also lands here and gives null.
                return this.First(p => p.ReportForm.Name == Name);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Найти в списке представлений по имени файла шаблона
        /// </summary>
        /// <param name="templName"></param>
        /// <returns></returns>
        public ReportTemplateView FindByTemplName(string templName)
        {
            // Returns the first match in collection order, so duplicate template file names
            // resolve to the earliest item.
            foreach (var item in this)
            {
                if (item.ReportForm.TemplateFileName == templName)
                {
                    return item;
                }
                
            }
            return null;
        }


        /// <summary>
        /// Builds "Name (file)" entries separated by commas, e.g. "A (a.rpt),B (b.doc)". Returns an
        /// empty string for an empty collection.
        /// </summary>
        public override string ToString()
        {
            string retVal = string.Empty;
            foreach (var item in this)
            {
                retVal = retVal + item.ReportForm.Name + " (" + item.TemplateFileName + "),";
            }
            // Drops the trailing comma added after the last item. The empty check keeps Remove
            // from getting an index of -1.
            if (!string.IsNullOrEmpty(retVal)) retVal = retVal.Remove(retVal.Length - 1);
            return retVal;
        }
    }

    /// <summary>
    /// Представление для таблицы отчетов (хранится в базе)
    /// Содержит информацию о форме шаблона, файле шаблона, экспортере
    /// </summary>

    public class ReportTemplateView : RBaseViewModel
    {
        /// <summary>
        /// Проверка на существование файла шаблона
        /// </summary>
        public bool Exist
        {
            get
            {
                // Forms that are not template forms, such as XAML forms, have no file and always
                // count as existing. _path is joined to the file name with no separator, so it
                // must end with one.
                return (_templateForm == null) || System.IO.File.Exists((_path) + this._templateForm.TemplateFileName);
            }
        }
        #region Member and properties

        /// <summary>
        /// Форма шаблона для построения отчета по ней
        /// </summary>
        RReportTemplateForm _templateForm;

        /// <summary>
        /// Путь к шаблону
        /// </summary>
        string _path;

        /// <summary>
        /// Форма отчета для для предварительного просмотра и вывода (хранится в базе)
        /// </summary>
        public RReportForm ReportForm
        {
            get
            {
                return _reportForm;
            }
            set
            {
                _reportForm = value;
                RaisePropertyChanged(() => ReportForm);
            }
        }
        /// <summary>
        /// Имя файла шаблона
        /// </summary>
        public string TemplateFileName
        {
            get
            {
                // Throws NullReferenceException while ReportForm is null.
                return ReportForm.TemplateFileName;
            }
        }
        #endregion
        #region Update Properties
        RReportForm _reportForm;

        /// <summary>
        /// Экспортер шаблона
        /// </summary>
        ReportExportTool _exportTool;

        /// <summary>
        /// Экспортер шаблона
        /// </summary>
        public ReportExportTool ExportTool
        {
            get
            {
                return _exportTool;
            }
            set
            {
                _exportTool = value;
                RaisePropertyChanged(() => ExportTool);
            }
        }
        #endregion


        /// <summary>
        /// Флаг, используемый для загрузки шаблонов отчетов в дерево из скриптов (выделенный)
        /// </summary>
        bool _enabledByTree;

        /// <summary>
        /// Флаг, используемый для загрузки шаблонов отчетов в дерево из скриптов (выделенный)
        /// </summary>
        public bool EnabledByTree
        {
            get
            {
                return _enabledByTree;
            }
            set
            {
                _enabledByTree = value;
                NotifyPropertyChanged(() => EnabledByTree);
            }
        }

        #region Constructors

        /// <summary>
        /// конструктор для версий из базы
        /// </summary>
        public ReportTemplateView(RReportForm form, string path)
            : base(null)
        {

            // Passing a null form throws below, at form.GetType(), after no export tool has
            // matched.
            ReportForm = form;
            _path = path;
            // Normalises null to an empty string so the Exist concatenation uses only the file
            // name.
            if (string.IsNullOrEmpty(_path)) _path = string.Empty;


            // The order matters if the form types inherit from one another: the first matching
            // branch picks the exporter.
            if (form is RReportXamlForm)
            {
                ExportTool = new ReportExportTool(ReportExportTool.ExportToolType.ЗCardR);
            }
            else if (form is RReportCrystalTemplateForm)
            {
                ExportTool = new ReportExportTool(ReportExportTool.ExportToolType.Crystal);
            }
            else if (form is RReportWordTemplateForm)
            {
                ExportTool = new ReportExportTool(ReportExportTool.ExportToolType.Word);
            }
            else if (form is RReportExcelTemplateForm)
            {
                ExportTool = new ReportExportTool(ReportExportTool.ExportToolType.Excel);
            }
            else if (form is RReportGuptaTemplateForm)
            {
                ExportTool = new ReportExportTool(ReportExportTool.ExportToolType.Gypta);
            }
            else if (form is RReportOpenOfficeTemplateForm)
            {
                ExportTool = new ReportExportTool(ReportExportTool.ExportToolType.OpenOffice);
            }

            // Each form type must map to an exporter. A new form type has to be added above, or
            // construction fails.
            if (ExportTool == null)
            {
                throw new Exception("Не определился тип шаблона вывода " + form.GetType().Name);
            }

            // Stays null for forms that are not RReportTemplateForm. Exist relies on that.
            _templateForm = form as RReportTemplateForm;

        }


        #endregion //Constructors
        public override string ToString()
        {
            // Joins name, tree flag, file existence and type with no separators. This reads the
            // disk through Exist.
            if (this.ReportForm != null)
                return string.Format("{0}{1}{2}{3}", ReportForm.Name, EnabledByTree, Exist, ReportForm.GetType());
            else
                return base.ToString();
        }
    }

}
