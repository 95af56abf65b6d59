/*
 * Represents one report template file by name, with type ReportTemplateFile.
 * RReportTemplateFilesGroup creates these, and RReportComponent links to them by matching names.
 */
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Компонент отображающий файл шаблона отчета
    /// </summary>
    internal class RReportTemplateFileComponent : RTypicalSystemComponent
    {
        public RReportTemplateFileComponent() : base(false) { }

        protected override void Initialize()
        {
            base.Initialize();

            this.SetTypeID(RObjectStandardTypes.ReportTemplateFile);
        }

        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            // A template file has no children, so an empty collection is returned.
            return new RTypicalSystemComponentCollection();
        }
    }
}
