using PelmeTec.QUARATOR.Base.Applications.Activities;
using QUARATOR.Core.Presentation;
using QUARATOR.View.Core.Presentation;
using QUARATOR.Core;
using QUARATOR.Business.CardFile;
using QUARATOR.Business.ReportUnits;
using QUARATOR.DataExport.DALDAVEL;
using QUARATOR.Business.Client;
using QUARATOR.DataExport.Word;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Интерфейс активности печати авизовок для карточки А4
    /// </summary>
    public interface ICardSetDistributionDepartmentByReportActivity
    {
        /// <summary>
        /// Наименование файла с шаблоном для печати
        /// </summary>
        StringWrapper DistributionDepartmentReportName
        {
            // All three members are get-only, so callers read the wrapper objects but cannot
            // replace them.
            get;
        }

        /// <summary>
        /// Параметры печати отчета
        /// </summary>
        StringWrapper DistributionDepartmentReportParameters
        {
            get;
        }

        /// <summary>
        /// Если <c>true</c> устанавливает распорядителя документа в значение <c>Unknown</c>.
        /// </summary>
        BoolWrapper NullDistributionDepartment
        {
            get;
        }
    }
}
