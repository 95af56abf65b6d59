/*
 * Wraps one report as a read-only system component that takes its ID, name and standard flag from
 * the report and uses the report's version as its description. It has no subcomponents. Its
 * dependency links point at report template file components whose names match the template file
 * names of the report's template forms. While building those links it subscribes to change
 * notifications on the subcomponent collections of pool groups of the listed dependency types, and
 * any change there sets DependsOnLinks to null.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Collections.Specialized;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Системный компонент, отображающий отчет
    /// </summary>
    internal class RReportComponent : RTypicalSystemComponent
    {
        /// <summary>
        /// Инициализирует новый экземпляр <see cref="RReportComponent"/>
        /// </summary>
        /// <param name="report">Экземпляр отчета</param>
        protected internal RReportComponent(IReport report)
            : base(true)
        {
            // Keeps the report so Report can expose it and VirtGetDependsOnLinks can read its
            // forms.
            m_Report = report;
            this.SetID(report.ID);
            this.Name = report.Name;
            this.Description = report.Version;
            this.IsStandard = report.IsStandard;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Sets _IsLoad to true, then fixes the type ID to Report whatever the report itself
            // holds.
            this._IsLoad = true;

            this.SetTypeID(RObjectStandardTypes.Report);
        }

        private IReport m_Report;
        /// <summary>
        /// Возвращает отчет
        /// </summary>
        public IReport Report { get { return m_Report; } }

        protected override ICollection<RObjectStandardTypes> DependsOnTypesCollection
        {
            get
            {
                // A new list is built on each read. All four types choose which pool groups are
                // watched for changes, but link targets below are taken only from
                // ReportTemplateFile groups.
                return new List<RObjectStandardTypes>() { RObjectStandardTypes.ReportTemplateFiles, RObjectStandardTypes.Form, RObjectStandardTypes.UserProfile_, RObjectStandardTypes.ReportTemplateFile };
            }
        }

        public override bool IsReadOnly { get { return true; } }

        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            return new RTypicalSystemComponentCollection();
        }

        protected override RTypicalSystemComponentLinkCollection VirtGetDependsOnLinks(ICollection<ITypicalSystemComponent> componentsPool)
        {
			// Holds template file names already handled, compared ignoring case, so two forms
			// naming the same file in different case are looked up only once.
			HashSet<string> checkDuplicateObjectsSet = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            RTypicalSystemComponentLinkCollection col_ret = new RTypicalSystemComponentLinkCollection();

            foreach (var dept in this.DependsOnTypesCollection)
            {
                foreach (var dependsFrom in componentsPool)
                {
                    if ((decimal)dependsFrom.TypeID == (decimal)dept)
                    {
                        INotifyCollectionChanged collctionNotification = dependsFrom.SubComponents as INotifyCollectionChanged;
                        if (collctionNotification != null)
                        {
                            collctionNotification.CollectionChanged -= NotifyCollectionChanged_CollectionChanged;
                            collctionNotification.CollectionChanged += NotifyCollectionChanged_CollectionChanged;
                        }
                    }
                }
            }

			// The cast expects the report to be a CydaLixReport, the type RReportGroup creates for
			// each row.
			var report = (CydaLixReport)this.Report;

            foreach (var frm in report.Forms)
            {
                RReportTemplateForm templateFrm = frm as RReportTemplateForm;

                if (templateFrm != null)
				{
					RObjectStandardTypes templateRefType = RObjectStandardTypes.ReportTemplateFile;

					// Add returns false for a name already seen, so each distinct file name is
					// searched for only once.
					if (checkDuplicateObjectsSet.Add(templateFrm.TemplateFileName))
					{
						foreach (var compGroup in componentsPool)
						{
							if ((decimal)compGroup.TypeID == (decimal)templateRefType)
							{
								foreach (var templateRef in compGroup.SubComponents)
								{
									// string.Compare here is case-sensitive, so a template named
									// "Rep.frx" matches only a component named exactly "Rep.frx".
									if (string.Compare(templateFrm.TemplateFileName, templateRef.Name) == 0)
									{
										// Each link is marked existing, not deleted and disabled,
										// and takes this component's edit mode and standard flag.
										RTypicalSystemComponentLink link = new RTypicalSystemComponentLink(this, templateRef, this.IsEditMode);
										link.New = false;
										link.Deleted = false;
										link.IsStandard = this.IsStandard;
										link.IsEnabled = false;
										col_ret.Add(link);
									}
								}
							}
						}
					}
                }
            }
            return col_ret;
        }

        private void NotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset in a watched collection lands here and sets DependsOnLinks
            // to null.
            this.DependsOnLinks = null;
        }
    }
}
