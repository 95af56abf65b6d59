/*
 * Implements a value restriction whose allowed values come from an SQL query stored on the owning
 * attribute. Possible values are read by building a CydaLixQueryExpression from the SQL text and
 * running it through a CYDALIXCollection. The expression carries one token for each dependency
 * token in DependsFrom, plus one parameter for each attribute in the owner's
 * DependsFromAttributes_PossibleValues. Checking entered values wraps the same query in an outer
 * "select 1 ... in ($ATTRVAL)" query, builds it once and runs it for each value. The XML methods
 * write and read the query, the flags and the dependency list in matching shapes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;
using QUARATOR.TypeManager;

using IErrorCollection = QUARATOR.Core.IErrorCollection;

namespace QUARATOR.Core.Metadata.ValueRestriction
{
    /// <summary>
    /// The list of possible values can be cached for the restriction's lifetime, but only when
    /// IsCacheable is set and there are no dependencies. The check query is always cached after its
    /// first use.
    /// </summary>
    internal class SQLRestriction: MultiValueRestriction, ISQLRestriction
    {
        #region Поля
        /// <summary>
        /// Null until SQL is first assigned; after that it is never null, because the setter turns
        /// a blank value into an empty string.
        /// </summary>
        private String m_SQL;

        private Boolean m_IsCacheable;
        /// <summary>
        /// Starts as true in the constructor, and VirtAppendToXML writes it only when it is false.
        /// </summary>
        private Boolean m_IsDefaultSort;

        /// <summary>
        /// Created on first read of DependsFrom, so even a Count check allocates the empty
        /// collection.
        /// </summary>
        private IParameterAttributeCollection m_DependsFromAttributes;

        /// <summary>
        /// Built by CheckValuesExpression on the first TryCheckValue call and reused by every later
        /// call on this instance.
        /// </summary>
        private IExpression m_CheckValueExpression;
        #endregion Поля

        #region Конструкторы

        //-------------------------------------------------------------------------
        internal SQLRestriction(IAttribute attribute)
            : base(attribute)
        {
            // A true default lets a missing IsDefaultSort XML attribute mean the default sort when
            // VirtLoadFromXML runs.
            m_IsDefaultSort = true;
        }

        #endregion Конструкторы

        #region Свойства
        public String SQL
        {
            get { return m_SQL; }
            set
            {
                // Null, empty and whitespace-only input is all stored as String.Empty. The change
                // notification is raised on every assignment, even when the text does not change.
                m_SQL = String.IsNullOrWhiteSpace(value) ? String.Empty : value;
                NotifyPropertyChanged(() => SQL);
            }
        }

        //-------------------------------------------------------------------------
        public Boolean IsCacheable
        {
            get { return m_IsCacheable; }
            set
            {
                // Unlike SQL and IsDefaultSort, this setter raises a notification only when the
                // value actually changes.
                if (m_IsCacheable != value)
                {
                    m_IsCacheable = value;
                    NotifyPropertyChanged(() => IsCacheable);
                }
            }
        }

        //-------------------------------------------------------------------------
        public Boolean IsDefaultSort
        {
            get { return m_IsDefaultSort; }
            set
            {
                m_IsDefaultSort = value;
                NotifyPropertyChanged(() => IsDefaultSort);
            }
        }

        //-------------------------------------------------------------------------
        public IParameterAttributeCollection DependsFrom
        {
            get
            {
                if (m_DependsFromAttributes == null) 
                    m_DependsFromAttributes = new ParameterAttributeCollection();
                return m_DependsFromAttributes;
            }
        }
        #endregion Свойства

        #region Методы

        //-------------------------------------------------------------------------
        private IExpression GetPossibleValuesExpression()
        {
            // A new expression is built on every call, so edits to SQL or DependsFrom show up in
            // the next possible-values query.
            CydaLixQueryExpression sqlExpression = new CydaLixQueryExpression(SQL);
            AddTokensAndParameters(sqlExpression);
            return sqlExpression;
        }
        /// <summary>
        /// Each non-blank token in every DependsFrom entry becomes an RToken. A blank token name
        /// skips the entry entirely, so that placeholder is left without an expression.
        /// </summary>
        private void AddTokensAndParameters(CydaLixQueryExpression sqlExpression)
        {
            foreach (IParameterAttribute parameterAttribute in DependsFrom)
                foreach (IParameterAttributeToken parameterAttributeToken in parameterAttribute.Tokens)
                    if (!String.IsNullOrWhiteSpace(parameterAttributeToken.Token))
                    {
                        RToken token = new RToken();
                        token.Name = parameterAttributeToken.Token;
                        // When either the compare condition or the SQL expression is blank, the
                        // token stands for the bare parameter. It uses "NULL" as the second
                        // argument, or an empty string when the attribute name does not resolve.
                        if (String.IsNullOrWhiteSpace(parameterAttributeToken.CompareCondition) || String.IsNullOrWhiteSpace(parameterAttributeToken.SQLExpression))
                        {
                            // Attribute resolves the stored name lazily and returns null when no
                            // attribute of the owner's type matches.
                            if (parameterAttribute.Attribute != null)
                                token.Expression = new RParameterExpression(parameterAttribute.Attribute.Name, "NULL");
                            else
                                token.Expression = new RStringExpression(String.Empty);
                        }
                        else
                        {
                            // Example: SQLExpression "t.kind", compare "=" and attribute Kind give
                            // a condition with left "t.kind", compare "=" and right the Kind
                            // parameter, wrapped by the union strings set below.
                            RConditionExpression conditionExpression = new RConditionExpression();
                            conditionExpression.LeftExpression = new RStringExpression(parameterAttributeToken.SQLExpression);
                            conditionExpression.CompareExpression = new RStringExpression(parameterAttributeToken.CompareCondition);
                            
                            if (parameterAttribute.Attribute != null)
                                conditionExpression.RightExpression = new RParameterExpression(parameterAttribute.Attribute.Name);
                            else
                                conditionExpression.RightExpression = new RStringExpression(String.Empty);

                            // The "(" and ") and" strings surround the condition, so the SQL text
                            // must supply whatever follows the trailing "and".
                            conditionExpression.LeftUnionString = "(";
                            conditionExpression.RightUnionString = ") and";
                            token.Expression = conditionExpression;
                        }
                        sqlExpression.Tokens.Add(token);
                    }

            // Query parameters are declared separately from the tokens, from the owning
            // attribute's dependency list. Each attribute there is cast to IParameterMetaData, so
            // one that does not implement it throws InvalidCastException.
            IAttributeCollection dependsFromAttributes = Attribute.DependsFromAttributes_PossibleValues;
            if (dependsFromAttributes != null)
                foreach (IAttribute attribute in dependsFromAttributes)
                {
                    CydaLixParameterMetaData parameterMetadata = new CydaLixParameterMetaData(attribute.Name);
                    parameterMetadata.ParameterType = ((IParameterMetaData)attribute).ParameterType;
                    sqlExpression.Parameters.Add(parameterMetadata);
                }
        }
        /// <summary>
        /// Calls GetPossibleValuesExpression on every read, so each access returns a new
        /// expression.
        /// </summary>
        private IExpression SQLPossibleValuesExpression
        {
            get
            {
                return GetPossibleValuesExpression();
            }
        }
        /// <summary>
        /// Double-checked initialisation under SyncObject. The second read inside the lock stops
        /// two threads from both building the expression, and each caller returns the instance that
        /// was stored.
        /// </summary>
        private IExpression CheckValuesExpression
        {
            get
            {
                var localVar = m_CheckValueExpression;
                if (localVar == null)
                {
                    lock (SyncObject)
                    {
                        localVar = m_CheckValueExpression;
                        if (localVar == null)
                        {
                            localVar = GetCheckValuesExpression();
                            m_CheckValueExpression = localVar;
                        }
                    }
                }
                return localVar;
            }
        }

        //---------------------------------------------------------------------
        public override IErrorCollection TryCheckValue(IObjectReference contextObject, ICollection<INamedValue> possibleValues, IList value, IAttributeValue attrVal)
        {
            // Returns null when value is null. Otherwise it returns a collection that stays empty
            // when every non-null value is found.
            IErrorCollection errorCollection = null;
            if (value != null)
            {
                errorCollection = new RErrorCollection();
                List<INamedValue> parameters = new List<INamedValue>();
                // The dependent parameter values are fetched once and then shared by every value
                // checked below.
                ICollection<INamedValue> dependedParams = Attribute.GetValuesDependsFromAttributes_PossibleValues(contextObject, attrVal);
                if (dependedParams != null)
                    parameters.AddRange(dependedParams);
                // Each entered value is checked by its own query: CURVAL carries that one value
                // and is bound to the $ATTRVAL token in the check query, so a value that is not
                // allowed is reported even when the others are. Null elements are never reported.
                foreach (Object val in value)
                    if (val != null)
                    {
                        // Each value gets a fresh copy of the list, so the CURVAL of an earlier
                        // value is not carried into the next query.
                        List<INamedValue> valueParameters = new List<INamedValue>(parameters);
                        valueParameters.Add(new NamedValue(new List<Object> { val }, "CURVAL"));

                        // The collection is disposed after each single-value query.
                        using (CYDALIXCollection possibleValuesCollection = new CYDALIXCollection(CheckValuesExpression, valueParameters))
                        {
                            possibleValuesCollection.Fill();
                            // A query that returns no rows marks the value as not allowed. This is
                            // reported as an RWarning, not an error, and checking carries on with
                            // the remaining values.
                            if (possibleValuesCollection.Count == 0)
                                errorCollection.Add(new RWarning("TEXT", String.Format("Значение '{0}' не найдено среди допустимых значений для '{1}' типа '{2}'", val, Attribute.Name, Attribute.TypeDeclaration.Name)));
                        }
                    }
            }
            return errorCollection;
        }

        //---------------------------------------------------------------------
        private IExpression GetCheckValuesExpression()
        {
            // The plain possible-values query is filled once, with no parameters, only to learn
            // ObjectIDColumnName, which the outer query filters on.
            CYDALIXCollection possibleValuesCollection = new CYDALIXCollection(SQLPossibleValuesExpression, null);
            // The extra Fill arguments are passed to CYDALIXCollection as they stand; their meaning
            // is defined by CYDALIXCollection.
            possibleValuesCollection.Fill(false, true);
            String objectIDColumnName = possibleValuesCollection.ObjectIDColumnName;

            // Leading and trailing whitespace and trailing semicolons are removed so the text can
            // be nested as a subquery. For example, "select id, name from t;  " becomes "select
            // id, name from t".
            String sql = SQL ?? String.Empty;
            sql = sql.Trim().TrimEnd(';');

            // The resulting text is "select 1 from (", a newline, the inner SQL, a newline, then
            // ") where <id column> in ($ATTRVAL)".
            RToken token = new RToken();
            token.Name = "$ATTRVAL";

            StringBuilder sqlBuilder = new StringBuilder(200);
            sqlBuilder.AppendLine("select 1 from (");
            sqlBuilder.AppendLine(sql);
            sqlBuilder.Append(") where ");
            sqlBuilder.Append(objectIDColumnName);
            sqlBuilder.Append(" in (");
            sqlBuilder.Append(token.Name);
            sqlBuilder.Append(')');
            CydaLixQueryExpression sqlExpression = new CydaLixQueryExpression(sqlBuilder.ToString());
            // The outer query gets the same tokens and dependent parameters as the possible-values
            // query, so placeholders inside the nested SQL are resolved in the same way.
            AddTokensAndParameters(sqlExpression);

            // CURVAL takes the owning attribute's parameter type and single-value flag. The
            // $ATTRVAL token is bound to it with the same "NULL" argument used for bare dependency
            // tokens.
            CydaLixParameterMetaData parameterMetaData = new CydaLixParameterMetaData("CURVAL");
            parameterMetaData.ParameterType = (Attribute as IParameterMetaData).ParameterType;
            parameterMetaData.OnlyOneValue = Attribute.IsOnlyOneValue;
            token.Expression = new RParameterExpression(parameterMetaData.Name, "NULL");

            sqlExpression.Tokens.Add(token);
            sqlExpression.Parameters.Add(parameterMetaData);
            return sqlExpression;
        }

        //-------------------------------------------------------------------------
        private INamedValueCollection GetPossibleValuesInternal(ICollection<INamedValue> parameters)
        {
            INamedValueCollection possibleValues = new NamedValueCollection();
            // With no SQL text, a protocol warning is written and an empty NamedValueCollection is
            // returned, so callers never receive null from this path.
            if (String.IsNullOrWhiteSpace(SQL))
            {
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Warning, "Метаданные: Невозможно получить список допустимых значений для ограничения: SQL-запрос не задан");
            }
            else
            {
                CYDALIXCollection possibleValuesCollection = new CYDALIXCollection(SQLPossibleValuesExpression, parameters);
                possibleValuesCollection.Fill();
                // The filled CYDALIXCollection is itself the returned collection.
                possibleValues = possibleValuesCollection;
            }
            return possibleValues;
        }

        //-------------------------------------------------------------------------
        internal override IAttributeCollection GetDependsFromAttributes()
        {
            // Returns null, not an empty collection, when nothing qualifies.
            IAttributeCollection attributeCollection = null;
            
            HashSet<IAttribute> attributes = new HashSet<IAttribute>();
            // Only entries whose attribute resolves, and which are not the owning attribute
            // itself, are collected. The HashSet drops entries that point at the same attribute
            // twice.
            foreach (IParameterAttribute parameterAttribute in DependsFrom)
                if (parameterAttribute.Attribute != null && !Attribute.Equals(parameterAttribute.Attribute))
                    attributes.Add(parameterAttribute.Attribute);

            if (attributes.Count>0)
                attributeCollection = new QUARATOR.TypeManager.RFieldCollection(attributes);
            return attributeCollection;
        }

        //-------------------------------------------------------------------------
        public override INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
        {
            INamedValueCollection possibleValues = null;

            // Results are shared only when nothing can vary between calls. The parameters passed
            // on the first call decide what is cached, and later calls receive that same
            // collection whatever parameters they pass.
            if (IsCacheable && DependsFrom.Count == 0)
            {
                possibleValues = m_PossibleValues;
                if (possibleValues == null)
                    using (Lock())
                    {
                        // The re-read inside the lock stops a second thread from running the query
                        // again once the first has stored its result.
                        possibleValues = m_PossibleValues;
                        if (possibleValues == null)
                        {
                            possibleValues = GetPossibleValuesInternal(parameters);
                            m_PossibleValues = possibleValues;
                        }
                    }
            }
            else 
                possibleValues = GetPossibleValuesInternal(parameters);
            
            return possibleValues;
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            // IsCacheable is always written. IsDefaultSort is written only when false, the SQL
            // goes into a CDATA section under an SQL element, and DependsFromList is added only
            // when there are dependencies.
            XmlNode valueRestrictionNode = base.VirtAppendToXML(parent);
            XmlDocument doc = parent.OwnerDocument;
            XmlAttribute attribute = null;

            attribute = doc.CreateAttribute("IsCacheable");
            attribute.Value = IsCacheable.ToString();
            valueRestrictionNode.Attributes.Append(attribute);

            if (!m_IsDefaultSort) //Мы не храним в базе данных лишние аттрибуты, ведь по умолчанию true
            {
                attribute = doc.CreateAttribute("IsDefaultSort");
                attribute.Value = m_IsDefaultSort.ToString();
                valueRestrictionNode.Attributes.Append(attribute);
            }

            XmlElement xmlSQLElement = doc.CreateElement("SQL");
            valueRestrictionNode.AppendChild(xmlSQLElement);

            XmlCDataSection xmlCDataSQL = doc.CreateCDataSection(SQL);
            xmlSQLElement.AppendChild(xmlCDataSQL);

            if (DependsFrom.Count > 0)
            {
                XmlElement dependsListNode = doc.CreateElement("DependsFromList");
                valueRestrictionNode.AppendChild(dependsListNode);
                // The loop variable is the concrete ParameterAttribute, so any other
                // IParameterAttribute implementation in DependsFrom would throw
                // InvalidCastException here.
                foreach (ParameterAttribute parameterAttribute in DependsFrom)
                {
                    XmlElement parameterAttributeNode = doc.CreateElement("ParameterAttribute");
                    dependsListNode.AppendChild(parameterAttributeNode);

                    // AttributeName prefers the resolved attribute's ShortestName, so the name
                    // saved here can differ from the one that was loaded.
                    if (!String.IsNullOrEmpty(parameterAttribute.AttributeName))
                    {
                        attribute = doc.CreateAttribute("attribute");
                        attribute.Value = parameterAttribute.AttributeName;
                        parameterAttributeNode.Attributes.Append(attribute);
                    }

                    XmlElement attribTokenListNode = doc.CreateElement("Tokens");
                    parameterAttributeNode.AppendChild(attribTokenListNode);

                    foreach (IParameterAttributeToken parameterAttributeToken in parameterAttribute.Tokens)
                    {
                        XmlElement tokenNode = doc.CreateElement("ParameterAttributeToken");
                        attribTokenListNode.AppendChild(tokenNode);

                        // The token attribute is always written. Compare and SQLExpression are
                        // written only when non-blank, and VirtLoadFromXML leaves them null when
                        // they are absent.
                        attribute = doc.CreateAttribute("token");
                        attribute.Value = parameterAttributeToken.Token;
                        tokenNode.Attributes.Append(attribute);

                        if (!String.IsNullOrWhiteSpace(parameterAttributeToken.CompareCondition))
                        {
                            attribute = doc.CreateAttribute("compare");
                            attribute.Value = parameterAttributeToken.CompareCondition;
                            tokenNode.Attributes.Append(attribute);
                        }
                        if (!String.IsNullOrWhiteSpace(parameterAttributeToken.SQLExpression))
                        {
                            xmlSQLElement = doc.CreateElement("SQLExpression");
                            tokenNode.AppendChild(xmlSQLElement);

                            xmlCDataSQL = doc.CreateCDataSection(parameterAttributeToken.SQLExpression);
                            xmlSQLElement.AppendChild(xmlCDataSQL);
                        }
                    }
                }
            }
            return valueRestrictionNode;
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            // IsCacheable goes through its setter and raises a notification. IsDefaultSort is
            // written straight to the field, so loading it raises none.
            base.VirtLoadFromXML(node);

            XmlAttribute attribute = node.Attributes["IsCacheable"];
            if (attribute != null)
                IsCacheable = bool.Parse(attribute.Value);

            attribute = node.Attributes["IsDefaultSort"];
            if (attribute != null)
                m_IsDefaultSort = bool.Parse(attribute.Value);

            XmlNamespaceManager xmlns = new XmlNamespaceManager(node.OwnerDocument.NameTable);
            // The SQL element is required. Its first child, normally the CDATA section written by
            // VirtAppendToXML, supplies the text, which the SQL setter then normalises.
            XmlNode sqlNode = node.SelectSingleNode("SQL", xmlns);

            XmlNode cada = sqlNode.FirstChild;
            SQL = cada.Value;

            // Each ParameterAttribute node becomes a ParameterAttribute owned by this restriction.
            // Only the attribute name is stored, and it is resolved later by the Attribute getter.
            XmlNodeList dependsListNode = node.SelectNodes("DependsFromList/ParameterAttribute", xmlns);
            if (dependsListNode.Count > 0)
            {
                IType typeDeclaration = Attribute.TypeDeclaration;
                foreach (XmlNode parameterAttributeNode in dependsListNode)
                {
                    ParameterAttribute parameterAttribute = new ParameterAttribute(this);
                    foreach (XmlAttribute parameterAttributeAttribute in parameterAttributeNode.Attributes)
                    {
                        // The name match ignores case, so the lower-case "attribute" written on
                        // save is recognised.
                        if (String.Compare(parameterAttributeAttribute.Name, "ATTRIBUTE", true) == 0)
                        {
                            string attributeName = parameterAttributeAttribute.Value;
                            if (!String.IsNullOrWhiteSpace(attributeName))
                            {
                                parameterAttribute.AttributeName = attributeName;
                            }
                        }
                    }

                    XmlNodeList attribTokensListNode = parameterAttributeNode.SelectNodes("Tokens/ParameterAttributeToken", xmlns);
                    foreach (XmlNode tokenNode in attribTokensListNode)
                    {
                        ParameterAttributeToken parameterAttributeToken = new ParameterAttributeToken(parameterAttribute);

                        foreach (XmlAttribute parameterAttributeTokenAttribute in tokenNode.Attributes)
                        {
                            // Both "token" and "compare" are matched without regard to case, and
                            // any other XML attribute on the token node is ignored.
                            if (String.Compare(parameterAttributeTokenAttribute.Name, "TOKEN", true) == 0)
                            {
                                parameterAttributeToken.Token = parameterAttributeTokenAttribute.Value;
                            }
                            else if (String.Compare(parameterAttributeTokenAttribute.Name, "COMPARE", true) == 0)
                            {
                                parameterAttributeToken.CompareCondition = parameterAttributeTokenAttribute.Value;
                            }
                        }

                        // The optional SQLExpression child takes its text from the first child,
                        // the CDATA section.
                        sqlNode = tokenNode.SelectSingleNode("SQLExpression", xmlns);
                        if (sqlNode != null)
                        {
                            cada = sqlNode.FirstChild;
                            parameterAttributeToken.SQLExpression = cada.Value;
                        }

                        parameterAttribute.Tokens.Add(parameterAttributeToken);
                    }
                    // The entry is added to DependsFrom only after all of its tokens are in place.
                    DependsFrom.Add(parameterAttribute);
                }
            }
        }


        #endregion Методы

        #region Вложенные типы
        /// <summary>
        /// One placeholder in the SQL. It pairs a token name with an optional compare condition and
        /// SQL fragment, which AddTokensAndParameters turns into either a bare parameter or a
        /// condition. Each setter raises a change notification on every assignment, and the owning
        /// ParameterAttribute is fixed at construction.
        /// </summary>
        internal class ParameterAttributeToken : ObservableObject, IParameterAttributeToken, INotifyPropertyChanged
        {
            private IParameterAttribute m_ParameterAttribute;

            private String m_CompareCondition;
            private String m_Token;
            private String m_SQLExpression;

            public ParameterAttributeToken(IParameterAttribute parameterAttribute)
            {
                m_ParameterAttribute = parameterAttribute;
            }

            public IParameterAttribute ParameterAttribute 
            {
                get { return m_ParameterAttribute; }
            }

            public String CompareCondition
            {
                get { return m_CompareCondition; }
                set
                {
                    m_CompareCondition = value;
                    RaisePropertyChanged(() => CompareCondition);
                }
            }
            public String Token
            {
                get { return m_Token; }
                set
                {
                    m_Token = value;
                    RaisePropertyChanged(() => Token);
                }
            }
            public String SQLExpression
            {
                get { return m_SQLExpression; }
                set
                {
                    m_SQLExpression = value;
                    RaisePropertyChanged(() => SQLExpression);
                }
            }
        }

        /// <summary>
        /// Links a dependency to an attribute of the owner's type, either by direct reference or by
        /// a name resolved on demand, and holds that dependency's tokens. The owning restriction is
        /// fixed at construction.
        /// </summary>
        internal class ParameterAttribute : RBaseObject, IParameterAttribute
        {
            private IValueRestriction m_OwnerRestriction;

            private IAttribute m_Attribute;
            private String m_AttributeName;

            private ObservableCollection<IParameterAttributeToken> m_Tokens;

            internal ParameterAttribute(IValueRestriction ownerRestriction)
            {
                _IsLoad = true;
                m_OwnerRestriction = ownerRestriction;
            }

            public IValueRestriction OwnerRestriction
            {
                get { return m_OwnerRestriction; }
            }

            public IList<IParameterAttributeToken> Tokens
            {
                get
                {
                    // Tokens are created lazily, like DependsFrom, so reading them always returns
                    // the same observable list.
                    if (m_Tokens == null)
                        m_Tokens = new ObservableCollection<IParameterAttributeToken>();
                    return m_Tokens;
                }
            }

            public IAttribute Attribute
            {
                get
                {
                    // Looks the name up in the owner's type through FindByAnyName and caches a
                    // match. An unmatched name leaves the field null, so the lookup is repeated on
                    // the next read.
                    if (m_Attribute == null && !String.IsNullOrEmpty(m_AttributeName))
                    {
                        IType typeDeclaration = OwnerRestriction.Attribute.TypeDeclaration;
                        IAttributeCollection attrs = typeDeclaration.AllAttributes;
                        m_Attribute = attrs.FindByAnyName(m_AttributeName);
                    }
                    return m_Attribute;
                }
                set
                {
                    m_Attribute = value;
                    NotifyPropertyChanged(() => Attribute);
                }
            }
            public String AttributeName
            {
                get
                {
                    // Once an attribute is resolved or assigned, its ShortestName wins over the
                    // stored name. Setting AttributeName does not clear m_Attribute, so a resolved
                    // attribute keeps priority.
                    if (m_Attribute != null)
                        return m_Attribute.ShortestName;
                    return m_AttributeName;
                }
                set
                {
                    m_AttributeName = value;
                    NotifyPropertyChanged(() => Attribute);
                }
            }    
        }

        /// <summary>
        /// An observable list that only adds the IParameterAttributeCollection interface, and it
        /// backs DependsFrom.
        /// </summary>
        private class ParameterAttributeCollection : ObservableCollection<IParameterAttribute>, IParameterAttributeCollection
        {

        }
        #endregion Вложенные типы

    }
}
