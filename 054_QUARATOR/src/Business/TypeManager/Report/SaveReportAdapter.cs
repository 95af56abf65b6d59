/*
 * Maps a CydaLixReport onto the parameters of the REPORT_MANAGER.Save_Report service. The
 * constructor copies the report's state into properties. Each property's RServiceProperty
 * attribute names the service parameter and, where set, its direction or database type. ReportID
 * is the only parameter declared InputOutput, so it is the one value the service can write back.
 * The error parameter is added automatically.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Report
{
    [RServiceName("REPORT_MANAGER.Save_Report", AutoAddErrorParam = true)]
    internal class SaveReportAdapter : RExecServiceAdapter
    {
        public SaveReportAdapter(CydaLixReport report)
        {
            New = report.New;
            Deleted = report.Deleted;
            ReportID = report.ID;
            Name = report.Name;
            ShortName = report.ShortName;
            GroupName = report.GroupName;
            // The query and its addition travel as one value joined by '¤', and C# line breaks are
            // replaced by the Centura form before sending. For example, query "A" with addition
            // "B" becomes "A¤B".
            ExtentionQuery = (report.Query + '¤' + report.queryAddition).Replace(CydaLixReport.CSharpNewLine, CydaLixReport.CenturaNewLine);

            Author = report.Author;
            Version = report.Version;
            Tag = report.Tag;
            Flags = report.Flags;
            ReportType = report.ReportType;
            BaseTypeID = report.BaseTypeID;
            FormTREE = report.FormTreeID;
            FetchCount = report.FetchCount;
            Description = report.Description;
        }

        #region Параметры

        /// <summary>
        /// Новый или нет
        /// </summary>
        [RServiceProperty("New")]
        public bool New
        {
            // Set only by the constructor from report.New.
            get;
            private set;
        }
        /// <summary>
        /// Идентификатор записи в базе
        /// </summary>
        [RServiceProperty("ReportID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal ReportID
        {
            // Starts as report.ID; being InputOutput, it can be replaced by what the service
            // returns.
            get;
            set;
        }
        /// <summary>
        /// Признак удалён он или нет
        /// </summary>
        [RServiceProperty("Deleted")]
        public bool Deleted
        {
            // Copied from report.Deleted and sent under the Deleted parameter.
            get;
            set;
        }
        /// <summary>
        /// Полное имя
        /// </summary>
        [RServiceProperty("FullName")]
        public string Name
        {
            // The report's Name goes out under the parameter name FullName, not Name.
            get;
            set;
        }
        /// <summary>
        /// Сокращенное имя
        /// </summary>
        [RServiceProperty("ShortName")]
        public string ShortName
        {
            // Copied from report.ShortName.
            get;
            set;
        }
        /// <summary>
        /// Группа
        /// </summary>
        [RServiceProperty("GroupName")]
        public string GroupName
        {
            get;
            set;
        }
        /// <summary>
        /// SQL запрос
        /// </summary>
        [RServiceProperty("ReportQuery", OutDbType = DbParameterType.Clob)]
        public string ExtentionQuery { get; set; }
        /// <summary>
        /// Автор
        /// </summary>
        [RServiceProperty("Creator")]
        public string Author
        {
            // The report's Author is sent under the parameter name Creator.
            get;
            set;
        }
        /// <summary>
        /// Версия
        /// </summary>
        [RServiceProperty("Version")]
        public string Version
        {
            get;
            set;
        }
        /// <summary>
        /// Тэг
        /// </summary>
        [RServiceProperty("Tag")]
        public long Tag
        {
            get;
            set;
        }
        /// <summary>
        /// Флаги отчета
        /// </summary>
        [RServiceProperty("Flags", OutDbType = DbParameterType.Integer)]
        public RReportFlags Flags
        {
            // The flags enum is sent as an integer, as OutDbType declares, and only the
            // constructor can set it.
            get;
            private set;
        }
        /// <summary>
        /// Тип отчета
        /// </summary>
        [RServiceProperty("ReportType", OutDbType = DbParameterType.Integer)]
        public RReportType ReportType
        {
            // The report type enum is likewise sent as an integer.
            get;
            set;
        }
        /// <summary>
        /// Идентификатор типа
        /// </summary>
        [RServiceProperty("BaseTypeID")]
        public decimal BaseTypeID
        {
            get;
            set;
        }
        /// <summary>
        /// Идентификатор дерева форм
        /// </summary>
        [RServiceProperty("FormTreeID")]
        public decimal FormTREE
        {
            // Copied from report.FormTreeID and sent under the parameter name FormTreeID.
            get;
            set;
        }
        /// <summary>
        /// Устрвновить ограничение количества выборки результата фильтрации (для специальных случаев)
        /// </summary>
        [RServiceProperty("FetchCount")]
        public long? FetchCount
        {
            // Nullable, so the report's value, including null, is passed through unchanged.
            get;
            set;
        }

        /// <summary>
        /// Declared as a Clob, like the query text, rather than an ordinary string parameter.
        /// </summary>
        [RServiceProperty("Description",OutDbType = DbParameterType.Clob)]
        public string Description { get; set; }

        #endregion

    }
}
