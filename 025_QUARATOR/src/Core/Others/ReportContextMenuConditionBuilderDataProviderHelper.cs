/*
 * Feeds the condition builder of a report's context menu with variables and objects on top of the
 * base lists. Variables gain the non-binary attributes of the report's metadata object; objects
 * gain two pseudo-menu entries and the main menu of each of the report's context menus.
 */
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.Others
{
    internal class ReportContextMenuConditionBuilderDataProviderHelper : OperationConditionBuilderDataProviderHelper
    {
        private IReport m_Report;

        public ReportContextMenuConditionBuilderDataProviderHelper(IReport report)
        {
            this.Report = report;
            // Sets the base's MaxObjectCount to 1 for every helper built this way.
            this.MaxObjectCount = 1;
        }
        private IReport Report { get { return m_Report; } set { m_Report = value; } }

        protected override ICollection<IVariableDescription> VirtGetAvailableVariables()
        {
            var coll = base.VirtGetAvailableVariables();
            foreach (IAttribute attr in this.Report.MetadataObject.Attributes)
            {
                if (!attr.IsBinary)
                {
                    #region Выставляем группы отображения по множественному атрибуту
                    // Attributes without a group are given their type declaration's name. The
                    // change is written on the attribute itself, so it persists after this call.
                    if (string.IsNullOrEmpty(attr.GroupName ))
                    {
                        (attr as RField).GroupName = attr.TypeDeclaration.Name;;
                    }
                    #endregion

                    coll.Add(attr);
                }
            }

            return coll;
        }

        private static IBDObjectReference AutoMenu
        {
            get
            {
                // Each access builds a new RObject, so two reads return distinct instances.
                return new RObject(-1M, 0, "<Автоматическое>", true) { };
            }
        }

        private static IBDObjectReference EmptyMenu
        {
            get
            {
                return new RObject(-2M, 0, "<Пустое>", true) { };
            }
        }
        protected override ICollection<IBDObjectReference> VirtGetAvailableObjects()
        {
            var coll = base.VirtGetAvailableObjects();
            // The two pseudo-entries follow the base objects and come before the report's own
            // menus; they are added even when the report has no context menus.
            coll.Add(AutoMenu);
            coll.Add(EmptyMenu);
            if (this.Report.ReportContextMenues != null)
            {
                foreach (IRObjectContextMenu menu in this.Report.ReportContextMenues)
                {
                    coll.Add(menu.MainMenu);
                }
            }

            return coll;
        }
    }
}
