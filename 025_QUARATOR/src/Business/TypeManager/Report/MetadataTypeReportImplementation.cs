using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using System.Data;
using QUARATOR.ObjectFactory;
using QUARATOR.Business.DataSource;
using QUARATOR.Core;
using QUARATOR.Interactive;
using QUARATOR.DataSource.Reports;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Реализация интерфейса для автомотов отчетов по типу метаданных
    /// </summary>
    internal class MetadataTypeReportImplementation : MultiThreadCompatibleObject
    {
        /// <summary>
        /// Shared cache keyed by metadata type. It is null until the first lookup or after Reset,
        /// and it is only touched while holding the lock on the class type.
        /// </summary>
        private static IDictionary<IMetadataType, MetadataTypeReportImplementation> g_ImplementationCache;

        /// <summary>
        /// Lets the next lookup build new instances. Instances that callers already hold keep their
        /// computed parameter lists.
        /// </summary>
        internal static void Reset()
        {
            lock(typeof(MetadataTypeReportImplementation))
            {
                g_ImplementationCache = null;
            }
        }
        /// <summary>
        /// Returns the cached instance for a metadata type and creates and stores it on the first
        /// request, so two calls with the same type get the same object and share its parameter
        /// cache.
        /// </summary>
        internal static MetadataTypeReportImplementation GetReportImplementation(IMetadataType metadataType)
        {
            MetadataTypeReportImplementation result = null;
            if (metadataType == null)
            {
                throw new ArgumentNullException();
            }
            IDictionary<IMetadataType, MetadataTypeReportImplementation> cache;
            // The null check, the lookup and the Add all run inside one lock, so concurrent
            // callers cannot insert the same key twice, which would make Dictionary.Add throw.
            lock(typeof(MetadataTypeReportImplementation))
            {
                if (g_ImplementationCache == null)
                {
                    g_ImplementationCache = new Dictionary<IMetadataType, MetadataTypeReportImplementation>();
                }
                cache = g_ImplementationCache;
                if (!cache.TryGetValue(metadataType, out result))
                {
                    result = new MetadataTypeReportImplementation(metadataType);
                    cache.Add(metadataType, result);
                }
            }
            return result;
        }
        IMetadataType m_MetadataType;
        private MetadataTypeReportImplementation(IMetadataType metadataType)
        {
            m_MetadataType = metadataType;
        }

        #region IReportImplementation Members

        public QUARATOR.Business.TypeManager.IMetadataType MetadataType
        {
            get { return m_MetadataType; }
        }
        /// <summary>
        /// Рекурсивная выборка аттрибутов с добавлением их в коллекцию отчетных параметров
        /// </summary>
        /// <param name="parentAttribute">Корневой аттрибут (в начале выборки бывает null)</param>
        /// <param name="reportParameters">Коллекция параметров</param>
        /// <param name="orderNumber">Порядковый номер параметра в коллекции</param>
        private void GetAttributes(IAttribute parentAttribute, ICollection<IReportParameter> reportParameters, ref int orderNumber)
        {
            // An attribute becomes a parameter only if it is visible, the user has the access-tag
            // right, it has a dop-info realization, it is not binary and it has a domain. Its
            // children are walked either way, so a skipped attribute can still contribute
            // descendants that qualify.
            if (parentAttribute.IsVisible && parentAttribute.IsHasRightOnAccessTag && parentAttribute.IsHasDopInfoRealization &&
                !parentAttribute.IsBinary && parentAttribute.IsHasDomain
                )
            {
                // orderNumber is shared by ref across the whole recursion, so numbers run
                // consecutively in depth-first order. For example, a qualifying attribute with two
                // possible-value dependents gets 1, the dependents get 2 and 3, and the next
                // qualifying child gets 4.
                orderNumber++;
                QUARATOR.TypeManager.RField field = parentAttribute as QUARATOR.TypeManager.RField;
                field.ReportSortOrderNumber = orderNumber;
                // Caption is rebuilt as the name followed by the dop-info category in parentheses,
                // e.g. name "Color" with category 12 gives "Color (12)".
                StringBuilder sb = new StringBuilder(field.Name);
                if (field.DopInfoRealization != null)
                {
                    sb.AppendFormat(" ({0})", field.DopInfoRealization.CategoryID);
                }
                field.Caption = sb.ToString();
                reportParameters.Add((IReportParameter)parentAttribute);
                // Attributes whose possible values depend on this one are added right after it,
                // without the checks applied to the parent. The caller passes a HashSet, so an
                // attribute reached twice is kept once but still consumes an order number.
                IAttributeCollection possibleAttrs = parentAttribute.DependsFromAttributes_PossibleValues;
                if (possibleAttrs != null)
                {
                    foreach (IAttribute possibleAttr in possibleAttrs)
                    {
                        orderNumber++;
                        (possibleAttr as QUARATOR.TypeManager.RField).ReportSortOrderNumber = orderNumber;
                        reportParameters.Add((IReportParameter)possibleAttr);
                    }
                }
            }
            // Children are visited by SortOrderNumber, then by Name, which is the same order used
            // for the top-level attributes.
            if (parentAttribute.ChildrenAttributes.Count > 0)
            {
                foreach (IAttribute attr in parentAttribute.ChildrenAttributes.OrderBy(p => p.SortOrderNumber).ThenBy(p => p.Name))
                {
                    GetAttributes(attr, reportParameters, ref orderNumber);
                }
            }
        }
        private IList<IReportParameter> GetAttributes()
        {
            // Double-checked locking. The unlocked check skips the lock once the list exists, and
            // the second check inside the lock stops two threads that both saw null from building
            // the list twice.
            if (m_ReportParameters == null)
            {
                lock (SyncObject)
                {
                    if (m_ReportParameters == null)
                    {
                        Int32 startOrderNumber = 0;
                        // The set removes duplicate parameters. The list built from it follows the
                        // set's enumeration order, while each parameter's ReportSortOrderNumber
                        // holds the depth-first numbering.
                        HashSet<IReportParameter> attrSet = new HashSet<IReportParameter>();
                        foreach (QUARATOR.Business.TypeManager.IAttribute attr in MetadataType.Attributes.OrderBy(p => p.SortOrderNumber).ThenBy(p => p.Name))
                        {
                            GetAttributes(attr, attrSet, ref startOrderNumber);
                        }
                        List<IReportParameter> paramList = new List<IReportParameter>(attrSet);
                        // The two logical-condition parameters are appended only when at least one
                        // attribute parameter exists. A type with none yields an empty list, and
                        // GetExpression then emits no group-count token.
                        if (paramList.Count > 0)
                        {
                            // This is a mandatory, single-value string parameter. Its choices come
                            // from a cacheable SQL restriction that returns the values 'and' and
                            // 'or', and its default is "or".
                            RGroupParameterMetaData groupParamMeta = new RGroupParameterMetaData(MetadataType);
                            groupParamMeta.Name = "$$LogicalCondition$$";
                            groupParamMeta.Caption = "Условие выборки по доп.информации";
                            groupParamMeta.Description = groupParamMeta.Caption;
                            groupParamMeta.Domain = QUARATOR.TypeManager.RDomainPull.StringDomain;
                            groupParamMeta.Restriction = new QUARATOR.Core.Metadata.ValueRestriction.SQLRestriction(groupParamMeta) { 
                                SQL = "select 'and' as Value, 'И' as Name from dual union all select 'or' as Value, 'ИЛИ' as Name from dual", 
                                IsCacheable = true};
                            groupParamMeta.IsVisible = true;
                            groupParamMeta.DefaultValueExpression = "or";
                            groupParamMeta.IsMandatory = true;
                            groupParamMeta.IsOnlyOneValue = true;
                            paramList.Add(groupParamMeta);

                            // Companion parameter that GetExpression recognises by its type, not
                            // by its name, and binds into the having clause.
                            RGroupCountParameterMetaData groupCountParamMetaData = new RGroupCountParameterMetaData(MetadataType);
                            groupCountParamMetaData.Name = "$$LogicalConditionCount$$";
                            paramList.Add(groupCountParamMetaData);

                        }
                        // The field is assigned only after the list is complete, so a thread that
                        // passes the outer unlocked check never sees a half-filled list.
                        m_ReportParameters = paramList;
                    }
                }
            }
            return m_ReportParameters;
        }
        public String ShortName
        {
            // The type ID is written as an integer, e.g. ID 42 gives "metadataType42".
            get { return String.Format("metadataType{0}", Convert.ToInt64(MetadataType.ID)); }
        }
        private IList<IReportParameter> m_ReportParameters = null;
        public IList<IReportParameter> Parameters
        {
            get { return GetAttributes(); }
        }
        /// <summary>
        /// The report has no transitions or columns. Callers receive null, not empty collections.
        /// </summary>
        public ICollection<IReportTransition> Transitions
        {
            get { return null; }
        }
        public ICollection<IReportColumn> Columns
        {
            get { return null; }
        }
        private IParameterMetaData GetSqlParameterMetaData(IAttribute attr)
        {
            return attr as IParameterMetaData;
        }
        /// <summary>
        /// Builds a new query on every call from three parts: a dop-info condition block
        /// substituted for "$METADATA", a type filter on B88MBST, and an optional "$GROUPCOUNT"
        /// clause. The result also records the base type ID and the names of the ID and type
        /// columns.
        /// </summary>
        private ISqlQueryExpression GetExpression()
        {
            IParameterMetaData sqlParamMetaData = null;
            RDopInfoSqlQueryExpression queryExpression = new RDopInfoSqlQueryExpression(String.Empty);
            StringBuilder sbDopInfoCondition = new StringBuilder(1000);
            RTokenExpression dopInfoConditionTokens = new RTokenExpression();
            RToken token;
            IList<IReportParameter> reportParameters = this.Parameters;
            RTokenExpression groupCountTokenExprresion = null;
            // If any parameter has the Foundation role, the condition block starts with "1 = 0".
            // Only the first such parameter is added to the query parameters, because the loop
            // stops there.
            foreach (IReportParameter param in reportParameters)
            {
                if (((IParameterMetaData)param).Role == CydaLixParameterRole.Foundation)
                {
                    sbDopInfoCondition.AppendLine("1 = 0");
                    queryExpression.Parameters.Add((IParameterMetaData)param);
                    break;
                }
            }
            foreach (IReportParameter param in reportParameters)
            {
                IAttribute attr = param as IAttribute;

                // Foundation parameters are skipped here because the first one was already added
                // above. The group-count parameter is not an IAttribute, so it reaches only the
                // type check further down.
                if (attr != null && ((IParameterMetaData)param).Role != CydaLixParameterRole.Foundation)
                {
                    IAttributeRealizationDopInfo dopInfo = attr.DopInfoRealization;
                    if (dopInfo != null)
                    {
                        String alias = String.Empty;

                        // Each attribute with dop-info adds one line "\t$INCD_<category>" to the
                        // condition text and one token of that name; e.g. category 7 gives
                        // "$INCD_7".
                        token = new RToken();
                        token.Name = String.Format("$INCD_{0}", dopInfo.CategoryID);
                        sbDopInfoCondition.Append("\t");
                        sbDopInfoCondition.AppendLine(token.Name);
                        RConditionExpression conditionExpression = new RConditionExpression();
                        // Multi-selection attributes match through an exists subquery on B94,
                        // while single ones compare B88INFO directly. Both forms leave a
                        // parenthesis open, which is closed after the value expression is
                        // appended.
                        if (attr.IsMultiSelection)
                        {
                            alias = String.Format("B88INCD = {0} and exists (select 1 from B94 where B94MBST = 18 and B94INCD = B88MCOD and B94INFO = ", dopInfo.CategoryID);
                        }
                        else
                        {
                            alias = String.Format("(B88INCD = {0} and B88INFO = ", dopInfo.CategoryID);
                        }
                        // Values are compared as text. Dates go through to_char with "dd.MM.yyyy",
                        // numbers through plain to_char, and other types use $PARAM unchanged. For
                        // example, a single-value numeric attribute with category 5 yields
                        // "(B88INCD = 5 and B88INFO = to_char($PARAM))".
                        if (attr.IsDate)
                        {
                            alias += String.Format("to_char($PARAM, '{0}')", "dd.MM.yyyy");
                        }
                        else if (attr.IsNumber)
                        {
                            alias += String.Format("to_char($PARAM)");
                        }
                        else
                        {
                            alias += "$PARAM";
                        }
                        alias += ")";
                        conditionExpression.LeftExpression = new RStringExpression(alias);
                        // The comparison already sits inside the left string, so CompareExpression
                        // is empty and the right side is the parameter itself. LeftUnionString
                        // "or" is the connector set on each condition.
                        conditionExpression.CompareExpression = RExpression.Empty;
                        conditionExpression.RightExpression = new RParameterExpression(param.Name);
                        conditionExpression.LeftUnionString = "or";
                        token.Expression = conditionExpression;
                        dopInfoConditionTokens.Tokens.Add(token);
                    }

                    sqlParamMetaData = GetSqlParameterMetaData(attr); ;
                    // Any exception from adding the parameter is caught and logged to the
                    // environment protocol as a duplicate name, including the short name and the
                    // parameter name. Building then continues.
                    try
                    {
                        queryExpression.Parameters.Add(sqlParamMetaData);
                    }
                    catch
                    {
                        QUARATOR.Common.REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Дублирование имени параметра в метаданных " + this.ShortName + "  " + sqlParamMetaData.Name));
                    }
                }
                // The group-count parameter produces "group by B88MBST, b88mbid having count(*) >=
                // <value>". Its value is marked AsIs rather than bound as a normal parameter.
                if (param is RGroupCountParameterMetaData)
                {
                    queryExpression.GroupCountConditionParameterName = param.Name;
                    groupCountTokenExprresion = new RTokenExpression("$LOGCONDCOUNT");
                    RToken groupCountToken = new RToken("$LOGCONDCOUNT");
                    RConditionExpression consition = new RConditionExpression();
                    consition.LeftExpression = new RStringExpression("group by B88MBST, b88mbid having count(*)");
                    consition.CompareExpression = new RStringExpression(">=");
                    consition.RightExpression = new RParameterExpression(param.Name) { 
                        AsIs = true
                    };
                    groupCountToken.Expression = consition;
                    groupCountTokenExprresion.Tokens.Add(groupCountToken);
                }
            }

            // The block's union strings "(" and ") and" frame it ahead of the B88MBST filter,
            // which follows "$METADATA" in the query text.
            dopInfoConditionTokens.Text = sbDopInfoCondition.ToString();
            dopInfoConditionTokens.LeftUnionString = "(";
            dopInfoConditionTokens.RightUnionString = ") and";



            StringBuilder sb = new StringBuilder(1000);
            sb.AppendLine("select B88MBID, B88MBST");
            sb.AppendLine("from B88");
            sb.AppendLine("where");
            sb.AppendLine("\t$METADATA");
            sb.Append("\tB88MBST in (");
            List<IMetadataType> allTypes = new List<IMetadataType>(this.MetadataType.AllChildrenTypes);
            Boolean isFirst = true;
            for (Int32 i = 0; i < allTypes.Count; i++)
            {
                if (allTypes[i].IsAutoGenerated)
                {
                    continue;
                }

                if (!isFirst)
                {
                    sb.Append(',');
                }
                else
                {
                    isFirst = false;
                }
                sb.Append(Convert.ToInt64(allTypes[i].ID));
            }
            if (isFirst)
            {
                sb.Append("NULL");
            }
            sb.AppendLine(")");

            // The "$GROUPCOUNT" placeholder line is written into the text only when the
            // group-count parameter was found.
            if (groupCountTokenExprresion != null)
            {
                sb.AppendLine("\t$GROUPCOUNT");
                token = new RToken();
                token.Name = "$GROUPCOUNT";
                token.Expression = groupCountTokenExprresion;
                queryExpression.Tokens.Add(token);
            }



            // Text is set after all placeholder lines are appended. The "$METADATA" token is added
            // after any "$GROUPCOUNT" token.
            queryExpression.Text = sb.ToString();
            token = new RToken();
            token.Name = "$METADATA";
            token.Expression = dopInfoConditionTokens;
            queryExpression.Tokens.Add(token);
            queryExpression.BaseTypeID = Convert.ToInt64(this.MetadataType.ID);

            queryExpression.ObjectIDColumnName = "B88MBID";
            queryExpression.TypeIDColumnName = "B88MBST";
            queryExpression.Name = String.Format("Автоотчет по типу метаданных: '{0}'", this.MetadataType.Name);
            return queryExpression;

        }

        /// <summary>
        /// Not cached: each read builds a new expression and re-reads Parameters.
        /// </summary>
        public ISqlQueryExpression SqlExpression
        {
            get { return GetExpression(); }
        }
        public String AnyFilterXAML
        {
            get
            {
                // A helper is created on each read. The filter variant passes true and the form
                // variant passes false, with the same parameter list.
                IReportHelper reportHelper = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(typeof(IReportHelper)) as IReportHelper;
                return reportHelper.XamlFilterContent(this.Parameters, true);
            }
        }

        public String AnyFormXAML
        {
            get
            {
                IReportHelper reportHelper = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(typeof(IReportHelper)) as IReportHelper;
                return reportHelper.XamlFilterContent(this.Parameters, false);
            }
        }

        /// <summary>
        /// Always empty for this report kind.
        /// </summary>
        public String AnyTableFormXAML
        {
            get
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Author and GroupName are fixed text.
        /// </summary>
        public String Author
        {
            get { return "Метаданные"; }
        }

        public String GroupName
        {
            get { return "Метаданные"; }
        }

        /// <summary>
        /// Taken from the metadata type.
        /// </summary>
        public Boolean IsStandard
        {
            get { return MetadataType.IsStandard; }
        }

        public String Version
        {
            get { return String.Format(@"2.08.0001"); }
        }

        public RReportType ReportType
        {
            get
            {
                // Fixed report type for every instance.
                return RReportType.MetaDataPresentation;
            }
        }

        #endregion
    }
}
