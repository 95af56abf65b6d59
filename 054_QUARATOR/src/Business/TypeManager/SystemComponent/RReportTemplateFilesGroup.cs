/*
 * The "Шаблоны отчета" node for report template files. Its children load as root components of the
 * ReportTemplateFile type. It can be auto-filled from a semicolon-separated list of file names,
 * and it can create a placeholder component.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
	/// <summary>
	/// Шаблоны
	/// </summary>
	internal class RReportTemplateFilesGroup : RTypicalSystemComponentGroup
    {
        internal RReportTemplateFilesGroup()
            : base(false) { }

        protected override void Initialize()
        {
            base.Initialize();

            this.SetTypeID(RObjectStandardTypes.ReportTemplateFile);
            this.Name = "Шаблоны отчета";
        }

        public override bool CanAutoFilling { get { return true; } }

        protected override RCollectionServiceAdapter VirtGetChildrenLoadServiceAdapter()
        {
            return new RRootComponentsLoadService(RObjectStandardTypes.ReportTemplateFile);
        }

        /// <summary>
        /// Splits the list on ';' and adds a new standard component only for names that FindByName
        /// does not find. For example, "a.frx;b.frx" with "a.frx" already present adds just
        /// "b.frx".
        /// </summary>
        protected override void VirtAutoFillSubComponets(IRSaveProvider provider, string serializedFileNames)
        {
            string[] fileNames = serializedFileNames.Split(';');
            var curr_components = this.SubComponents;

            foreach (string f in fileNames)
            {
                ITypicalSystemComponent existComp = this.SubComponents.FindByName(f);

                if (existComp == null)
                {
                    var systemChild = new RReportTemplateFileComponent() { New = true, IsStandard = true };
                    systemChild.Name = f;
                    curr_components.Add(systemChild);
                }
            }
        }

        protected override ITypicalSystemComponent VirtCreateNewComponent()
        {
            // The placeholder is marked New and IsStandard and is added to SubComponents before
            // being returned, so the caller receives a component already in the tree.
            var systemChild = new RReportTemplateFileComponent() { New = true, IsStandard = true };
            systemChild.Name = "<Новый>";

            this.SubComponents.Add(systemChild);
            return systemChild;
        }
    }
}
