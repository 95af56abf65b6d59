/*
 * Limits an attribute's values to the rows returned by a report. The report is found lazily by
 * name through the service locator. The values are produced by filling a CYDALIXCollection from
 * the report's SQL, using parameters taken from the caller's named values through
 * attribute-to-parameter mappings. Mappings are reconciled with the report's parameters each time
 * they are read. Results are cached only when IsCacheable is set and no mapping points at an
 * attribute. XML stores the flags, the report name and the mappings by name, and these names are
 * resolved to objects on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Protocol.Core;
using QUARATOR.TypeManager;
using QUARATOR.Unity.Core;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Core.Metadata.ValueRestriction
{
    internal class ReportRestriction : MultiValueRestriction, IReportRestriction
    {
        private IReport m_Report = null;
        /// <summary>
        /// The report name is what gets saved; it is kept even when the report itself cannot be
        /// found.
        /// </summary>
        private string m_ReportName = null;
        /// <summary>
        /// Set after a failed lookup so the Report getter stops retrying until a new report is
        /// assigned.
        /// </summary>
        private bool m_ReportNotFound = false;
        private IReportParameterMappingCollection m_Mappings = null;
        private bool m_IsCacheable = false;
        /// <summary>
        /// Stored and saved here, but not read anywhere else in this class.
        /// </summary>
        private bool m_IsDefaultSort = true;

        internal ReportRestriction(IAttribute attribute)
            : base(attribute)
        {
            this.m_IsDefaultSort = true;
        }

        /// <summary>
        /// When the "Report" property is validated after a failed lookup, an RP002 error carrying
        /// the report name is added to the base errors.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(String propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);
            if (propName == "Report" && this.m_ReportNotFound)
            {
                RError err = new RError("RP002", m_ReportName);
                errors.Add(err);
            }
            return errors;
        }

        [RValidateProperty]
        public IReport Report
        {
            // Resolves the report only when a name is set and no lookup has failed. The lock
            // recheck covers only m_Report. A not-found exception sets the flag, is logged, and
            // raises a change notification so validation can report RP002. Other exceptions
            // propagate to the caller.
            get
            {
                if (this.m_Report == null && !String.IsNullOrWhiteSpace(this.m_ReportName) && !this.m_ReportNotFound)
                {
                    using (Lock())
                    {
                        if (this.m_Report == null)
                        {
                            try
                            {
                                this.m_Report = ServiceLocator.Instance.Resolve<IReportHelper>().GetReport(this.m_ReportName);
                            }
                            catch (RReportNotFoundException e)
                            {
                                this.m_ReportNotFound = true;
                                REnvironment.Current.Protocol.PutExceptionMessage(e);
                                this.NotifyPropertyChanged(() => this.Report);
                            }
                        }
                    }
                }

                return this.m_Report;
            }
            // The name is taken from the report's ShortName. Clearing the failure flag allows a
            // later lookup, and the mappings are reset because they belong to the previous report.
            set
            {
                this.m_Report = value;
                this.m_ReportName = (m_Report != null ? m_Report.ShortName : null);
                this.m_ReportNotFound = false;
                this.NotifyPropertyChanged(() => this.Report);
                ResetMappings();
            }
        }


        /// <summary>
        /// Drops the collection; the next read of Mappings rebuilds one entry per parameter of the
        /// current report.
        /// </summary>
        private void ResetMappings()
        {
            m_Mappings = null;
            this.NotifyPropertyChanged(() => this.Mappings);
        }

        public bool IsCacheable
        {
            get { return this.m_IsCacheable; }
            set
            {
                this.m_IsCacheable = value;
                this.NotifyPropertyChanged(() => this.IsCacheable);
            }
        }

        public bool IsDefaultSort
        {
            get { return this.m_IsDefaultSort; }
            set
            {
                this.m_IsDefaultSort = value;
                this.NotifyPropertyChanged(() => this.IsDefaultSort);
            }
        }

        /// <summary>
        /// Each read works under the lock. It creates the collection if needed, adds a mapping for
        /// every report parameter that has none (matched case-insensitively by name), then removes
        /// mappings whose ReportParameter resolves to null. When Report is null, every mapping
        /// loaded from XML resolves to null and is removed on the first read. Reading this property
        /// may also trigger the report lookup.
        /// </summary>
        public IReportParameterMappingCollection Mappings
        {
            get
            {
                using (Lock())
                {
                    // Создать коллекцию если ее еще нет
                    if (m_Mappings == null)
                        this.m_Mappings = new ReportParameterMappingCollection();

                    #region Связать параметры коллекции с текущим отчетом

                    // Если есть отчет дополняем список параметров которые отсутствуют по каким-то причинам
                    // Может произойти если загрузка уже была, а потом были редактирование и загружены новые данные
                    if (Report != null)
                    {
                        foreach (IReportParameter param in Report.Parameters)
                        {
                            IReportParameterMapping rpm = this.m_Mappings.FindByReportParameterName(param.Name);
                            if (rpm == null)
                            {
                                rpm = new ReportParameterMapping(this, param);
                                this.m_Mappings.Add(rpm);
                            }
                        }
                    }

                    // Удаляем параметры соопоставления которые не имеют определения параметра отчета
                    // или определения которых больше нет в текущем отчете
                    // Данное условие может выполниться когда в словах указан параметр не существующий в отчете 
                    // был или загрузили новый отчет а маппинг от прежнего отчета остался - на это надо было бы 
                    // отреагировать их обязательным обнулением при введении шаблона отчета
                    List<IReportParameterMapping> ForDel = new List<IReportParameterMapping>();
                    // Doomed mappings are collected first, because removing them inside the
                    // foreach would invalidate its enumerator.
                    foreach (IReportParameterMapping rpm in m_Mappings)
                        if (rpm.ReportParameter == null)
                            ForDel.Add(rpm);
                    foreach (IReportParameterMapping rpm in ForDel)
                        m_Mappings.Remove(rpm);

                    #endregion
                }

                return this.m_Mappings;
            }
        }

        /// <summary>
        /// Never returns null: when there is no report, or the result has no object ID column, an
        /// error is logged and an empty collection is returned.
        /// </summary>
        private INamedValueCollection GetPossibleValuesInternal(ICollection<INamedValue> parameters)
        {
            INamedValueCollection retPossibleValues = new NamedValueCollection();

            IReport rt = this.Report;
            if (rt != null)
            {
                #region Создание словаря параметров

                // Словарь параметров отчета
                NamedValueCollection reportParams = new NamedValueCollection();
                // Each incoming value whose name matches a mapped attribute is re-keyed to the
                // report parameter's name. For example, Region=5 mapped to parameter pRegion
                // becomes pRegion=5. Incoming values that have no mapping are dropped.
                if (parameters != null)
                {
                    // Для всех родительских ограничений ...
                    foreach (INamedValue param in parameters)
                    {
                        // ... проверяем есть ли они в мапинге
                        IReportParameterMapping mapping = this.Mappings.FindByAttributeName(param.Name);
                        if (mapping != null)
                        {
                            // ... если есть - добавляем в словарь параметров отчета 
                            // а ключ берем из определения параметра с отчетом
                            reportParams.Add(new NamedValue(param.Value, mapping.ReportParameter.Name));
                        }
                    }
                }

                #endregion

                // The filled collection is itself returned as the possible values when it names an
                // object ID column.
                CYDALIXCollection col = new CYDALIXCollection(rt.SqlExpression, reportParams);
                col.Fill();
                // Если не содержит колонку ID то это коллекция - не может использоваться в качестве значений атрибута
                if (String.IsNullOrWhiteSpace(col.ObjectIDColumnName))
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, String.Format("Метаданные: Невозможно получить список допустимых значений для атрибута: В отчете {0} не указана колонка, содержащая идентификатор объекта", rt.ShortName));
                else
                    retPossibleValues = col;
            }
            else
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, "Метаданные: Невозможно получить список допустимых значений для ограничения: Отчет не задан");

            return retPossibleValues;
        }

        /// <summary>
        /// With caching on, the first call's parameters decide the cached result and later
        /// parameters are ignored. The cache is filled once, under a double-checked lock. Without
        /// caching, the report runs on every call.
        /// </summary>
        public override INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
        {
            INamedValueCollection retPossibleValues = null;
            INamedValueCollection possibleValues;

            if (this.IsCacheable && !this.IsDepends)
            {
                possibleValues = this.m_PossibleValues;
                if (possibleValues == null)
                {
                    using (Lock())
                    {
                        possibleValues = this.m_PossibleValues;
                        if (possibleValues == null)
                        {
                            possibleValues = GetPossibleValuesInternal(parameters);
                            this.m_PossibleValues = possibleValues;
                        }
                    }
                }
            }
            else
                possibleValues = GetPossibleValuesInternal(parameters);


            retPossibleValues = possibleValues;
            return retPossibleValues;
        }

        /// <summary>
        /// True when any mapping resolves to an attribute. Reading Mappings here also reconciles
        /// them with the report.
        /// </summary>
        private bool IsDepends
        {
            get
            {
                bool isDepends = false;
                foreach (IReportParameterMapping mapping in this.Mappings)
                {
                    if (mapping.Attribute != null)
                    {
                        isDepends = true;
                        break;
                    }
                }
                return isDepends;
            }
        }

        /// <summary>
        /// IsCacheable is always written. IsDefaultSort is written only when false, since true is
        /// the default. The Report element appears only when a name is set, and it uses the stored
        /// name, so a name that could not be resolved still round-trips.
        /// </summary>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlNode me = base.VirtAppendToXML(parent);
            XmlDocument doc = parent.OwnerDocument;
            XmlAttribute curAttr = null;

            curAttr = doc.CreateAttribute("IsCacheable");
            curAttr.Value = this.IsCacheable.ToString();
            me.Attributes.Append(curAttr);

            if (!this.m_IsDefaultSort)
            {
                curAttr = doc.CreateAttribute("IsDefaultSort");
                curAttr.Value = this.m_IsDefaultSort.ToString();
                me.Attributes.Append(curAttr);
            }

            if (!String.IsNullOrEmpty(m_ReportName))
            {
                // Создать элемент
                XmlElement ReportList = doc.CreateElement("Report");
                // Создать атрибуты элемента
                curAttr = doc.CreateAttribute("name");
                curAttr.Value = m_ReportName;
                ReportList.Attributes.Append(curAttr);
                // добавить созданный элемент к родителю
                me.AppendChild(ReportList);

                // Маппингов нет, значит это вариант когда пареметры не соответствуют параметрам отчета
                if (this.Mappings.Count > 0)
                {
                    XmlElement MappingList = doc.CreateElement("MappingList");
                    ReportList.AppendChild(MappingList);

                    foreach (ReportParameterMapping ma in Mappings)
                    {
                        if (!String.IsNullOrWhiteSpace(ma.AttributeName))
                        {
                            XmlElement Mapping = doc.CreateElement("Mapping");
                            // Име параметра отчета
                            curAttr = doc.CreateAttribute("paramName");
                            // This is safe to read because the Mappings getter has already removed
                            // mappings whose parameter does not resolve.
                            curAttr.Value = ma.ReportParameter.Name;
                            Mapping.Attributes.Append(curAttr);
                            // Имя удаочного атрибута
                            curAttr = doc.CreateAttribute("attributeName");
                            curAttr.Value = ma.AttributeName;
                            Mapping.Attributes.Append(curAttr);
                            MappingList.AppendChild(Mapping);
                        }
                    }
                }
            }

            return me;
        }

        /// <summary>
        /// Replaces the mappings with a fresh collection built only from names; attributes and
        /// parameters are resolved later, on first use. IsCacheable is set through its property,
        /// which raises a notification, while IsDefaultSort is written straight to the field.
        /// </summary>
        protected override void VirtLoadFromXML(XmlNode node)
        {
            base.VirtLoadFromXML(node);

            this.m_Mappings = new ReportParameterMappingCollection();

            XmlAttribute curAttr;

            curAttr = node.Attributes["IsCacheable"];
            if (curAttr != null)
                this.IsCacheable = Boolean.Parse(curAttr.Value);

            curAttr = node.Attributes["IsDefaultSort"];
            if (curAttr != null)
                this.m_IsDefaultSort = Boolean.Parse(curAttr.Value);


            XmlNode reportList = node.SelectSingleNode("Report");
            if (reportList != null)
            {
                curAttr = reportList.Attributes["name"];
                m_ReportName = curAttr.Value;

                // The ".//" path finds Mapping elements at any depth under Report, including
                // inside the MappingList wrapper that saving writes.
                XmlNodeList mappingList = reportList.SelectNodes(".//Mapping");
                foreach (XmlNode map in mappingList)
                {
                    string atrName = String.Empty;
                    string reportParamName = String.Empty;

                    // Attribute names are matched case-insensitively. A missing attribute leaves
                    // that name as an empty string.
                    foreach (XmlAttribute attr in map.Attributes)
                    {
                        string nam = attr.Name;
                        if (String.Compare(nam, "PARAMNAME", true) == 0)
                            reportParamName = attr.Value;
                        else if (String.Compare(nam, "ATTRIBUTENAME", true) == 0)
                            atrName = attr.Value;
                    }
                    ReportParameterMapping pm = new ReportParameterMapping(this, atrName, reportParamName);
                    m_Mappings.Add(pm);
                }
            }
        }

        /// <summary>
        /// Returns the attributes, other than this restriction's own attribute, that the mappings
        /// point to. The HashSet removes duplicates when several parameters map to the same
        /// attribute. Returns null, not an empty collection, when there are none.
        /// </summary>
        internal override IAttributeCollection GetDependsFromAttributes()
        {
            IAttributeCollection possibleValuesDependent = null;

            HashSet<IAttribute> depends = new HashSet<IAttribute>();

            // Значения параметров SQL
            foreach (IReportParameterMapping mapping in this.Mappings)
                if (mapping.Attribute != null && !this.Attribute.Equals(mapping.Attribute))
                    depends.Add(mapping.Attribute);

            if (depends.Count > 0)
                possibleValuesDependent = new RFieldCollection(depends);

            return possibleValuesDependent;
        }

        /// <summary>
        /// Links one report parameter to one attribute. It is built either from a live parameter,
        /// with no attribute yet, or from saved names that are resolved lazily.
        /// </summary>
        internal class ReportParameterMapping : RBaseObject, QUARATOR.Core.Metadata.IReportParameterMapping
        {
            private IReportRestriction m_ReportRestriction = null;
            private IReportParameter m_ReportParameter = null;
            private IAttribute m_Attribute = null;
            string m_AttributeName = null;
            string m_ReportParameterName = null;

            internal ReportParameterMapping(IReportRestriction reportRestriction, IReportParameter reportParameter)
            {
                this.m_ReportRestriction = reportRestriction;
                this.m_ReportParameter = reportParameter;
            }

            internal ReportParameterMapping(IReportRestriction reportRestriction, string attributeName, string reportParameterName)
            {
                this.m_ReportRestriction = reportRestriction;
                this.m_AttributeName = attributeName;
                this.m_ReportParameterName = reportParameterName;
            }

            public IReportRestriction ReportRestriction
            {
                get { return this.m_ReportRestriction; }
            }

            /// <summary>
            /// Looks the name up case-insensitively among the current report's parameters.
            /// SingleOrDefault throws if two parameters differ only by letter case. A result is
            /// kept once found; while the report is missing it stays null and the lookup is
            /// retried.
            /// </summary>
            public IReportParameter ReportParameter
            {
                get
                {
                    if (this.m_ReportParameter == null && ReportRestriction.Report != null)
                        this.m_ReportParameter = ReportRestriction.Report.Parameters.SingleOrDefault(p => String.Compare(p.Name, m_ReportParameterName, true) == 0);

                    return this.m_ReportParameter;
                }
            }

            // Атрибут может быт не загружен - для первоначального случая когда сохранялось только имя
            // Для с слоучая когда он был(введен вручную) атрибут автоматом преобразуется в имя
            internal string AttributeName { get { return this.m_AttributeName; } }

            /// <summary>
            /// Looks the name up among all attributes of the owning attribute's type declaration. A
            /// null result is not cached, so the lookup repeats on each read.
            /// </summary>
            public IAttribute Attribute
            {
                get
                {
                    if (this.m_Attribute == null)
                        m_Attribute = ReportRestriction.Attribute.TypeDeclaration.AllAttributes.FindByAnyName(m_AttributeName);

                    return this.m_Attribute;
                }
                // Storing ShortestName means saving writes that form of the name; assigning null
                // clears the name as well.
                set
                {
                    m_AttributeName = null;
                    this.m_Attribute = value;
                    if (this.m_Attribute != null)
                        this.m_AttributeName = this.m_Attribute.ShortestName;
                    this.NotifyPropertyChanged(() => this.Attribute);
                }
            }
        }

        internal class ReportParameterMappingCollection : ObservableCollectionWithViewFactory<IReportParameterMapping>, IReportParameterMappingCollection
        {
            /// <summary>
            /// Linear search that returns the first match; mappings whose parameter does not
            /// resolve are skipped.
            /// </summary>
            public IReportParameterMapping FindByReportParameterName(string paramName)
            {
                IReportParameterMapping retParam = null;
                foreach (IReportParameterMapping pm in this)
                {
                    IReportParameter param = pm.ReportParameter;
                    if (param != null && String.Compare(param.Name, paramName, true) == 0)
                    {
                        retParam = pm;
                        break;
                    }
                }
                return retParam;
            }

            /// <summary>
            /// Matches either the full Name or the ShortName, ignoring letter case, and returns the
            /// first hit; mappings without an attribute are skipped.
            /// </summary>
            public IReportParameterMapping FindByAttributeName(string attrName)
            {
                IReportParameterMapping paramMapping = null;
                foreach (IReportParameterMapping pm in this)
                {
                    if (pm.Attribute == null)
                        continue;

                    // Пришел полный ключ
                    if (String.Compare(pm.Attribute.Name, attrName, true) == 0)
                    {
                        paramMapping = pm;
                        break;
                    }

                    // Короткий ключ
                    if (String.Compare(pm.Attribute.ShortName, attrName, true) == 0)
                    {
                        paramMapping = pm;
                        break;
                    }
                }
                return paramMapping;
            }
        }
    }
}
