/*
 * Implements a validation rule whose condition tree is evaluated against a report named by
 * DummyExpression. GetReport looks the report up through IReportHelper from the service locator
 * and caches it in m_Report until OnRefresh clears the cache. CheckObject runs the report through
 * RExecuteTreeConditionReportBasedService, turns each result row into a light object reference and
 * hands them to FillErrorCollection. Assigning Report resets the condition tree and available
 * variables, and can queue the old tree for deletion. VirtSave deletes queued trees before the
 * base save, and NeedToSave reports pending deletions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Core.Utils;
using QUARATOR.Unity.Core;

namespace QUARATOR.Core.Metadata.ValidationRule
{
    /// <summary>
    /// Базирующийся на дереве условий правило, выполнение которого базируется на отчете
    /// </summary>
    internal class TreeCondtionReportBasedValidationRule : TreeConditionValidationRule, IReportBasedValidationRule
    {
        /// <summary>
        /// Calls the base initialization first, then gives this rule its own standard type ID.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.TreeConditionReportBasedValidationRuleStandardType);
        }

        internal TreeCondtionReportBasedValidationRule(IType typeDecl, bool editMode)
            : base(typeDecl, editMode)
        {
        }

        internal TreeCondtionReportBasedValidationRule(IAttribute attribute, bool editMode)
            : base(attribute, editMode)
        {
        }

        internal TreeCondtionReportBasedValidationRule(decimal id, bool editMode)
            : base(id, editMode)
        {
        }

        /// <summary>
        /// Динамическая проверка перед сохранением
        /// </summary>
        public override bool IsCheckBeforeSavingDynamic
        {
            // Dynamic checking is turned off before saving; only the after-save check below is
            // dynamic.
            get { return false; }
        }

        /// <summary>
        /// Динамическая проверка после сохранения
        /// </summary>
        public override bool IsCheckAfterSavingDynamic
        {
            get { return true; }
        }

        /// <summary>
        /// Удаляенные деревья условий
        /// </summary>
        private List<IConditionTree> m_DeletedTrees;

        /// <summary>
        /// Удаленные деревья условий
        /// </summary>
        private List<IConditionTree> DeletedTrees
        {
            get
            {
                // The list is created on first use; NeedToSave and VirtSave read m_DeletedTrees
                // directly, so they do not allocate a list when nothing was deleted.
                if (this.m_DeletedTrees == null)
                    this.m_DeletedTrees = new List<IConditionTree>();
                return this.m_DeletedTrees;
            }
        }

        private IReport m_Report;

        /// <summary>
        /// Сбрасывает кеширование внтренних данных ценного объекта
        /// </summary>
        protected override void OnRefresh()
        {
            base.OnRefresh();
            // Dropping the cached report makes the next GetReport call look it up again from
            // DummyExpression.
            m_Report = null;
        }

        /// <summary>
        /// Отчет
        /// </summary>
        private IReport GetReport()
        {
            IReport report = this.m_Report;
            // A lookup happens only when nothing is cached and a short name is present. With an
            // empty or whitespace DummyExpression this returns null and caches nothing; a null
            // result from the helper is also not cached, so a later call tries again.
            if (report == null && !string.IsNullOrWhiteSpace(this.DummyExpression))
            {
                IReportHelper mdHelper = ServiceLocator.Instance.Resolve<IReportHelper>();
                report = mdHelper.GetReport(this.DummyExpression);
                this.m_Report = report;
            }
            return report;
        }
         
        /// <summary>
        /// Правило основано на отчете?
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override bool IsReportRule
        {
            get { return true; }
        }


        /// <summary>
        /// Сформировать xml
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlDocument ownerDocument = parent.OwnerDocument;

            XmlNode node = base.VirtAppendToXML(parent);

            // The Report element is written only when a short name is set. For the name "R1" it
            // appends <Report><ShortName>R1</ShortName></Report> under the node built by the base
            // class.
            if (!string.IsNullOrWhiteSpace(this.DummyExpression))
            {
                XmlElement report = ownerDocument.CreateElement("Report");
                node.AppendChild(report);

                XmlElement shortName = ownerDocument.CreateElement("ShortName");
                report.AppendChild(shortName);

                XmlText t = ownerDocument.CreateTextNode(this.DummyExpression);
                shortName.AppendChild(t);
            }

            return node;
        }

        /// <summary>
        /// Проверка
        /// </summary>
        public override IErrorCollection CheckObject(IObjectReference obj, IRSaveProvider provider)
        {
            IErrorCollection result = null;

            // Reading Report here can trigger the lazy lookup. When ExternalObjectID is 0 or no
            // report resolves, the method returns null rather than an empty collection.
            if (this.ExternalObjectID != 0 && this.Report != null)
            {
                // SingleOrDefault throws if more than one parameter has IsObjectID; if there is
                // none, the error below is returned instead.
                IReportParameter objectParameter = this.Report.Parameters.SingleOrDefault(delegate(IReportParameter p) { return p.IsObjectID; });
                if (objectParameter == null)
                {
                    result = new RErrorCollection(new RError(null, "В отчете " + this.Report.ShortName + " не найден параметр с ролью 'Идентификатор объекта'"));
                }
                else
                {
                    List<IBDObjectReference> referred = new List<IBDObjectReference>();
                    RExecuteTreeConditionReportBasedService service = new RExecuteTreeConditionReportBasedService(this.ExternalObjectID, obj, this.Report.ShortName);
                    // The using block disposes the reader even if a row conversion throws. Column
                    // 0 of each row becomes a decimal and column 1 a long.
                    using (IRDataReader reader = service.GetDataReader(provider))
                    {
                        while (reader.Read())
                        {
                            RLightWeightObjectRefernce item = new RLightWeightObjectRefernce(System.Convert.ToDecimal(reader[0]), System.Convert.ToInt64(reader[1]));
                            referred.Add(item);
                        }
                    }

                    // The collected references, possibly none, are turned into the result together
                    // with the checked object.
                    result = this.FillErrorCollection(obj, referred);
                }
            }

            return result;
        }


        /// <summary>
        /// Доступные переменные
        /// </summary>
        protected override System.Collections.Generic.ICollection<IVariableDescription> Virt_GetAvailableVariables()
        {
            // The variables are the report's columns, each cast to IVariableDescription; the cast
            // throws if a column does not implement it. With no report the collection is empty.
            System.Collections.Generic.ICollection<IVariableDescription> r = new System.Collections.ObjectModel.ObservableCollection<IVariableDescription>();

            if (this.Report != null)
            {
                foreach (var c in this.Report.Columns)
                    r.Add((IVariableDescription)c);
            }

            return r;
        }

        /// <summary>
        /// Отчет
        /// </summary>
        public IReport Report
        {
            get { return this.GetReport(); }
            set
            {
                // The old tree is queued only when a report was already cached in m_Report. If the
                // report was never loaded, the tree is simply dropped below.
                if (this.m_Report != null)
                {
                    IConditionTree tree = this.ConditionTree;
                    if (tree != null)
                        this.DeletedTrees.Add(tree);
                }
                this.m_Report = value;
                // DummyExpression follows the new report's short name, or becomes empty for null,
                // so GetReport and the XML output use the new value.
                this.DummyExpression = (this.m_Report != null) ? this.m_Report.ShortName : string.Empty;
                // The tree and available variables are reset because they were built from the
                // previous report's columns.
                this.ConditionTree = null;
                this.ResetAvailableVariables();
                this.NotifyPropertyChanged(() => this.Report);
            }
        }

        /// <summary>
        /// Правило требует сохранения?
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override bool NeedToSave
        {
            get
            {
                bool result = base.NeedToSave;
                // Reading the field first avoids creating the list just to count it.
                if (!result && this.m_DeletedTrees != null)
                {
                    result = (this.DeletedTrees.Count > 0);
                }
                return result;
            }
        }

        /// <summary>
        /// Сохранение объекта
        /// </summary>
        /// <param name="pConnection"></param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Queued trees are deleted before the base save. The list is cleared afterwards so a
            // later save does not delete them again; if a Delete throws, the list stays as it is.
            if (this.m_DeletedTrees != null)
            {
                foreach (var c in this.DeletedTrees)
                {
                    c.Delete(pConnection);
                }
                this.m_DeletedTrees.Clear();
            }
            base.VirtSave(pConnection);
        }
    }
}
