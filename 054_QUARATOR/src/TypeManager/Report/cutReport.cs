using System.Linq;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Краткие сведения об отчете из списка всех отчетов системы (RReportsList): идентификатор,
    /// имена, автор, группа и тип. Ссылается на отчет как на объект типа 616.
    /// </summary>
    public class cutReport : CutObject
    {
        /// <summary>
        /// Тип объекта "отчет"
        /// </summary>
        public const long ReportTypeID = 616;

        public cutReport()
        {
            TypeID = ReportTypeID;
        }

        /// <summary>
        /// Идентификатор отчета (то же, что ID)
        /// </summary>
        public decimal Id
        {
            get { return ID; }
            set { ID = value; }
        }

        /// <summary>
        /// Короткое имя отчета, уникальный ключ для поиска
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// Автор
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// Группа
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Тип отчета
        /// </summary>
        public RReportType Type { get; set; }

        /// <summary>
        /// Форма отчета с указанным именем; null, если у отчета нет такой неудаленной формы
        /// </summary>
        public RReportForm GetFormByName(string name)
        {
            return CydaLixReport.GetReport(ShortName).Forms.FirstOrDefault(f => f.Name == name);
        }
    }
}
