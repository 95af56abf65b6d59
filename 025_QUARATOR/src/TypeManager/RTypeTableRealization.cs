/*
 * Represents a type's realization as a database table, whose table name is the realization's Name
 * and whose Mandatory bit lives in the shared flags. Most of the code turns the type's attributes
 * and their table-field realizations into SQL text. This covers a SELECT of one object from this
 * table and from the tables the attribute expressions bring in, optionally reading H_-prefixed
 * history tables. It also covers UPDATE, INSERT, DELETE and a uniqueness-check fragment for this
 * table alone. Each SQL property rebuilds its text on every read from the current metadata. The
 * statements use named parameters: :nObjectID, :nHistoryID and :nObjectTypeID in the select, and
 * :id, :typeid plus one parameter per column in the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Сохраняемое свойство "Описание" класса реализации типа
    /// </summary>
    [RSavedClassProperty("P13NAME", "Name")]
    [RSavedProcedure("DUMMY")]
    class RTypeTableRealization : RTypeRealization, ITypeTableRealization
    {
        #region конструкторы 

        /// <summary>
        /// Конструктор класса реализации типа
        /// </summary>
        /// <param name="typeDecl"></param>
        public RTypeTableRealization(RMetadataType typeDecl, bool editMode)
            : base(typeDecl, editMode)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Runs after the base has reset the flags and the parent ID, so the standard type ID
            // tags the object as a table realization.
            SetTypeID(RObjectStandardTypes.RTypeTableRealization);
        }

        #endregion

        #region свойства RTypeTableRealization

        /// <summary>
        /// Обязательная к заполнению таблица
        /// </summary>
        public bool IsMandatory
        {
            get
            {
                // Kept as a bit in Flags, so it is saved and merged together with the other
                // realization flags.
                return Flags.BitGet(RTypeRealizationFlags.Mandatory);
            }
            set
            {
                Flags = Flags.SetFlag(RTypeRealizationFlags.Mandatory, value);
                this.NotifyPropertyChanged(()=>IsMandatory);
            }
        }

        [XmlIgnore]
        public string TableName
        {
            // The realization's Name is the physical table name used in every generated statement.
            get { return this.Name; }
        }

        /// <summary>
        /// SQL-запрос, возвращает значения для атрибутов одной таблицы
        /// </summary>
        private string GetSQLSelect(bool historyMode)
        {
            // nColumnIndex numbers only the columns actually written; IsFirst records whether an
            // item has been appended, so commas go only between items.
            int nColumnIndex = 0;
            bool IsFirst = false;
            string sExpression;

            //------------------------------
            //Бежим по всем таблицам и полям и составляем запрос: поля, таблицы.
            //------------------------------

            //список реализаций типов
            var tables = new HashSet<ITypeTableRealization>();
            // The set starts with this table and is passed to every GetExpandedExpression call
            // below; the FROM clause is later written from whatever the set holds at that point.
            tables.Add(this);

            StringBuilder select = new StringBuilder(1000);
            foreach (RField field in this.TypeDeclaration.AllAttributes)
            {
                foreach (IAttributeRealization attributeRealization in field.Realizations)
                {
                    RAttributeTableFieldRealization tableFieldRealization = attributeRealization as RAttributeTableFieldRealization;

                    // Only realizations that belong to this table and have an expression become
                    // columns; other realizations of the same attribute are ignored.
                    if (tableFieldRealization != null && tableFieldRealization.TypeRealization.Equals(this))
                    {
                        if (String.IsNullOrWhiteSpace(tableFieldRealization.Expression))
                        {
                            continue;
                        }

                        if (IsFirst)
                        {
                            select.Append(',');
                            select.AppendLine(String.Empty);
                        }
                        else
                        {
                            // The select keyword is written together with the first column, so it
                            // appears only when at least one column qualifies.
                            select.AppendLine("select");
                        }

                        // Column positions follow output order: if fields 101 and 205 are the only
                        // ones with expressions here, they get ColumnIndex 0 and 1 and the aliases
                        // A101 and A205.
                        field.ColumnIndex = nColumnIndex;
                        nColumnIndex++;
                        
                        sExpression = tableFieldRealization.GetExpandedExpression(tables);
                        select.Append("\t"+sExpression + " as A" + Convert.ToString(Convert.ToInt64(field.ID)));

                        IsFirst = true;
                    }
                }
            }
           
            IsFirst = false;
            foreach (ITypeTableRealization tableRealization in tables)
            {
                if (IsFirst)
                {
                    select.AppendLine(",");
                }
                else
                {
                    select.AppendLine(String.Empty);
                    select.AppendLine("from");
                }

                // In history mode each table is read from its H_ counterpart, so T_DOC becomes
                // H_T_DOC.
                select.Append(String.Format("\t{0}{1}", historyMode?"H_":String.Empty,tableRealization.TableName));
                IsFirst = true;
            }

            //------------------------------
            //BEGIN. создаем where
            //------------------------------

            //------------------------------
            //Секция идентификатора объекта
            //------------------------------
            IAttribute identAttribute = this.TypeDeclaration.ObjectIDAttribute;
            if (identAttribute == null)
            {
                // A type without an identifier attribute cannot be queried by object ID, so
                // generation stops with an exception.
                throw new InvalidOperationException(String.Format("В типе '{0}' не найден атрибут с ролью 'Идентификатор'", this.TypeDeclaration.Name));
            }

            RAttributeRealization identAttrRealiz;
            List<ITypeTableRealization> tablesList = new List<ITypeTableRealization>(tables);

            // The first table in the set's enumeration is the anchor: its identifier expression is
            // compared with :nObjectID, and the other tables are joined to it.
            ITypeTableRealization tableIdentRealization = tablesList[0];

            identAttrRealiz = identAttribute.Realizations.FindByTypeRealization(tableIdentRealization) as RAttributeRealization;

            select.AppendLine(String.Empty);
            select.AppendLine("where");
            sExpression = identAttrRealiz.GetExpandedExpression(tables);
            select.Append("\t" + sExpression + " = :nObjectID");

            if (historyMode)
            {
                select.AppendLine(" and");
                // The history key column is the table name followed by HTID, without the H_
                // prefix: for T_DOC the condition is T_DOCHTID = :nHistoryID.
                select.Append(String.Format("\t{0}HTID = :nHistoryID", tableIdentRealization.TableName));
            }

            // Every further table is joined on identifier equality with the anchor, and in history
            // mode also on equal HTID columns. Joined rows therefore describe the same object, and
            // in history mode the same version.
            for (int iTableIdent = 1; iTableIdent < tablesList.Count; iTableIdent++)
            {
                select.AppendLine(" and");

                var tableAttrRealiz = identAttribute.Realizations.FindByTypeRealization(tablesList[iTableIdent]) as RAttributeRealization;
                sExpression = identAttrRealiz.GetExpandedExpression(tables);
                select.Append("\t" + sExpression);
                select.Append(" = ");

                sExpression = tableAttrRealiz.GetExpandedExpression(tables);
                select.Append(sExpression);

                if (historyMode)
                {
                    select.AppendLine(" and");
                    select.Append(String.Format("\t{0}HTID = {1}HTID", tableIdentRealization.TableName, tablesList[iTableIdent].TableName));
                }
            }

            //------------------------------
            //Секция идентификатора типа объекта
            //------------------------------
            IAttribute identUserTypeAttribute = this.TypeDeclaration.ObjectTypeIDAttribute;
            // The type-identifier condition is optional and is added only when the type declares
            // such an attribute.
            if (identUserTypeAttribute != null)
            {
                //нужно найти все реализации с TypeRealization в которых участвуют обсчитываемые таблицы
                tablesList = new List<ITypeTableRealization>();
                foreach (IAttributeRealization attributeRealization in identUserTypeAttribute.Realizations)
                {
                    RAttributeTableFieldRealization tafr = attributeRealization as RAttributeTableFieldRealization;
                    // Only tables already in the set that store the type identifier with a
                    // non-blank expression are considered; the other tables get no type condition.
                    if (tafr == null || String.IsNullOrWhiteSpace(tafr.Expression))
                    {
                        continue;
                    }
                    //есть одна из нужных таблиц
                    if (tables.Contains<ITypeRealization>(tafr.TypeRealization))
                    {
                        tablesList.Add((ITypeTableRealization)tafr.TypeRealization);
                    }
                }

                if (tablesList.Count > 0)
                {
                    tableIdentRealization = tablesList[0];

                    identAttrRealiz = identUserTypeAttribute.Realizations.FindByTypeRealization(tableIdentRealization) as RAttributeRealization;

                    sExpression = identAttrRealiz.GetExpandedExpression(tables);
                    select.AppendLine(" and");
                    // The first matching table's type identifier must equal :nObjectTypeID, and
                    // any further matching tables are chained to it by equality.
                    select.Append("\t" + sExpression + " = :nObjectTypeID");

                    for (int iTableIdent = 1; iTableIdent < tablesList.Count; iTableIdent++)
                    {

                        select.AppendLine(" and");

                        var retributeRealiz = identUserTypeAttribute.Realizations.FindByTypeRealization(tablesList[iTableIdent]) as RAttributeRealization;
                        sExpression = identAttrRealiz.GetExpandedExpression(tables);
                        select.Append("\t" + sExpression);
                        select.Append(" = ");

                        sExpression = retributeRealiz.GetExpandedExpression(tables);
                        select.Append(sExpression);
                    }
                }
            }

            //------------------------------
            //END. создаем where
            //------------------------------
            return select.ToString();
        }

        [XmlIgnore]
        public string SQLSelect
        {
            get
            {
                // Each read regenerates the text and reassigns the ColumnIndex values of the
                // fields it outputs.
                return GetSQLSelect(false);
            }
        }

        [XmlIgnore]
        public string SQLSelectFromHistory
        {
            get
            {
                return GetSQLSelect(true);
            }
        }

        [XmlIgnore]
        public string SQLUpdate
        {
            get
            {
                return GetSQLUpdate();
            }
        }

        [XmlIgnore]
        public string SQLInsert
        {
            get
            {
                return GetSQLInsert();
            }
        }

        [XmlIgnore]
        public string SQLDelete
        {
            get
            {
                return GetSQLDelete();
            }
        }

        #region Генерация SQL запросов для Save/Update/Insert/Delete

        private void ValidateForSQLGeneration()
        {
            // Three preconditions, each raising InvalidOperationException with the type name: an
            // identifier attribute must exist, the table name must not be blank, and the
            // identifier must have a realization with an expression on this table.
            IAttribute idAttribute = TypeDeclaration.ObjectIDAttribute;
            if (idAttribute == null)
            {
                throw new InvalidOperationException(String.Format("В типе '{0}' не найден атрибут с ролью 'Идентификатор'", TypeDeclaration.Name));
            }

            if (String.IsNullOrWhiteSpace(Name))
            {
                throw new InvalidOperationException(String.Format("В типе '{0}' найдена реализация без имени таблицы", TypeDeclaration.Name));
            }

            IAttributeRealization idRealize = idAttribute.Realizations.FindByTypeRealization(this);
            if (idRealize == null || String.IsNullOrWhiteSpace(idRealize.Expression))
            {
                throw new InvalidOperationException(String.Format("В типе '{0}' для атрибута {1} не найдена реализация для таблицы {2}",
                    TypeDeclaration.Name, idAttribute.ShortestName, Name));
            }
        }

        private string GetSQLUpdate()
        {
            // Attributes is the type's full attribute list narrowed to this realization.
            return GetSQLUpdate(Attributes);
        }

        internal string GetSQLUpdate(IAttributeCollection attributes)
        {
            string sql = null;

            IAttribute IDAttr = TypeDeclaration.ObjectIDAttribute;
            IAttribute typeAttr = TypeDeclaration.ObjectTypeIDAttribute;

            IAttributeRealization IDattrTableRealization = IDAttr.Realizations.FindByTypeRealization(this);
            IAttributeRealization typeattrTableRealization = null;
            if (typeAttr != null)
            {
                typeattrTableRealization = typeAttr.Realizations.FindByTypeRealization(this);
            }

            bool IsFirst = false;
            StringBuilder sqlSet = new StringBuilder(500);
            foreach (IAttribute attribute in attributes)
            {
                // Read-only attributes and the identifier and type attributes are never assigned;
                // the latter two appear only in the WHERE clause.
                if (attribute.IsReadOnly==false && IDAttr != attribute && typeAttr != attribute)
                {
                    IAttributeRealization attrTableRealization = attribute.Realizations.FindByTypeRealization(this);

                    if (attrTableRealization != null &&
                        String.IsNullOrWhiteSpace(attrTableRealization.Expression) == false)
                    {
                        // Each assignment binds a parameter named after its own column, so columns
                        // NAME and CODE give NAME = :NAME, then CODE = :CODE on the next line.
                        if (IsFirst)
                        {
                            sqlSet.AppendLine(",");
                        }
                        sqlSet.Append("\t");
                        sqlSet.Append(attrTableRealization.Expression);
                        sqlSet.Append(" = :");
                        sqlSet.Append(attrTableRealization.Expression);

                        IsFirst = true;
                    }
                }
            }

            // With no assignable column the method returns an empty string instead of an UPDATE
            // without SET items.
            if (sqlSet.Length > 0)
            {
                StringBuilder res = new StringBuilder(sqlSet.Length + 100);
                res.AppendLine("\tUPDATE");
                res.AppendLine(String.Format("\t\t{0}", Name));
                res.AppendLine("\tSET");
                res.Append("\t");
                res.AppendLine(sqlSet.ToString());

                res.AppendLine("\tWHERE");
                // The row is located by identifier = :id, narrowed by type identifier = :typeid
                // when this table stores that attribute with an expression.
                res.Append(String.Format("\t\t{0} = :id",
                    IDattrTableRealization.Expression));

                if (typeattrTableRealization != null &&
                    String.IsNullOrWhiteSpace(typeattrTableRealization.Expression) == false)
                {
                    res.Append(String.Format(" AND {0} = :typeid",
                        typeattrTableRealization.Expression));
                }
                sql = res.ToString();
            }

            return sql == null ? String.Empty : sql;
        }

        private string GetSQLInsert()
        {
            return GetSQLInsert(Attributes);
        }

        internal string GetSQLInsert(IAttributeCollection attributes)
        {
            string sql = null;
            bool IsFirst = false;
            StringBuilder sqlValues = new StringBuilder(200);
            StringBuilder sqlColumns = new StringBuilder(200);

            IAttribute IDAttr = TypeDeclaration.ObjectIDAttribute;
            IAttribute typeAttr = TypeDeclaration.ObjectTypeIDAttribute;

            // The identifier and type attributes are added when absent from the given collection,
            // so an inserted row gets its keys even if the caller passed only data attributes.
            // Read-only or unrealized ones are still skipped below.
            RFieldCollection attrs = new RFieldCollection(attributes);
            if (IDAttr != null && attrs.Contains(IDAttr) == false)
            {
                attrs.Add(IDAttr);
            }
            if (typeAttr != null && attrs.Contains(typeAttr) == false)
            {
                attrs.Add(typeAttr);
            }

            foreach (IAttribute attribute in attrs)
            {
                if (attribute.IsReadOnly == false)
                {
                    IAttributeRealization attrTableRealization = attribute.Realizations.FindByTypeRealization(this);
                    if (attrTableRealization != null &&
                        String.IsNullOrWhiteSpace(attrTableRealization.Expression) == false)
                    {
                        if (IsFirst)
                        {
                            sqlColumns.Append(',');
                            sqlValues.Append(',');
                        }

                        sqlColumns.Append(attrTableRealization.Expression);

                        sqlValues.Append(':');
                        // Key attributes bind the fixed parameters :id and :typeid; every other
                        // column binds a parameter named after its expression.
                        if (attribute == IDAttr)
                        {
                            sqlValues.Append("id");
                        }
                        else if (attribute == typeAttr)
                        {
                            sqlValues.Append("typeid");
                        }
                        else
                        {
                            sqlValues.Append(attrTableRealization.Expression);
                        }

                        IsFirst = true;
                    }
                }
            }

            if (sqlColumns.Length > 0)
            {
                // The column list is upper-cased and the value list lower-cased: columns OBJ_ID
                // and Name give INSERT INTO T (OBJ_ID,NAME) VALUES(:id,:name). With no column an
                // empty string is returned.
                sql = String.Format("\t\tINSERT INTO {0} ({1}) \n\t\tVALUES({2})",
                    Name,
                    sqlColumns.ToString().ToUpper(),
                    sqlValues.ToString().ToLower());
            }

            return sql == null ? String.Empty : sql;
        }

        private string GetSQLDelete()
        {
            string sql = null;
            // Validation comes first, so a missing identifier attribute, table name or identifier
            // realization raises an exception here rather than producing a partial DELETE.
            ValidateForSQLGeneration();

            IAttribute IDAttr = TypeDeclaration.ObjectIDAttribute;
            IAttribute typeAttr = TypeDeclaration.ObjectTypeIDAttribute;

            IAttributeRealization IDattrTableRealization = IDAttr.Realizations.FindByTypeRealization(this);
            IAttributeRealization typeattrTableRealization = null;
            if (typeAttr != null)
            {
                typeattrTableRealization = typeAttr.Realizations.FindByTypeRealization(this);
            }

            StringBuilder sqlCondition = new StringBuilder(100);
            // Deletes by :id and, when this table stores the type identifier with an expression,
            // also by :typeid.
            sqlCondition.Append(String.Format("DELETE FROM {0} WHERE {1} = :id",
                Name,
                IDattrTableRealization.Expression));

            if (typeattrTableRealization != null &&
                String.IsNullOrWhiteSpace(typeattrTableRealization.Expression) == false)
            {
                sqlCondition.Append(String.Format(" AND {0} = :typeid",
                    typeattrTableRealization.Expression));
            }

            sql = sqlCondition.ToString();

            // In a debug environment the generated statement is also written to the protocol as a
            // debug message.
            if (QUARATOR.Common.REnvironment.Current.IsDebug == true)
            {
                QUARATOR.Common.REnvironment.Current.Protocol.PutDebugMessage(String.Format(
                    "Метаданные: Автоматически создан SQL-запрос на удаление объекта типа '{0}'\n{1}",
                    TypeDeclaration.Name, sql));
            }

            return sql;
        }

        private string GetSQLCheckUnique(IAttribute attribute)
        {
            string sql = null;
            // Returns an empty string when the attribute has no realization with an expression on
            // this table.
            IAttributeRealization attrRealize = attribute.Realizations.FindByTypeRealization(this);
            if (attrRealize != null &&
                String.IsNullOrWhiteSpace(attrRealize.Expression) == false)
            {
                IAttribute IDAttr = TypeDeclaration.ObjectIDAttribute;
                IAttribute typeAttr = TypeDeclaration.ObjectTypeIDAttribute;

                IAttributeRealization IDattrRealization = IDAttr.Realizations.FindByTypeRealization(this);
                IAttributeRealization typeattrRealization = null;
                if (typeAttr != null)
                {
                    typeattrRealization = typeAttr.Realizations.FindByTypeRealization(this);
                }
                StringBuilder sqlCondition = new StringBuilder(100);
                // Counts rows of other objects (identifier <> :id) that have the same value, and
                // the same type when the type identifier is stored here. ROWNUM = 1 stops at the
                // first match, and the count goes into RC, which the enclosing PL/SQL block has to
                // provide.
                sqlCondition.Append(String.Format("\tSELECT COUNT(*) INTO RC FROM {0} WHERE {1} <> :id",
                    Name,
                    IDattrRealization.Expression));
                if (typeattrRealization != null &&
                    String.IsNullOrWhiteSpace(typeattrRealization.Expression) == false)
                {
                    sqlCondition.Append(String.Format(" AND {0} = :typeid",
                        typeattrRealization.Expression));
                }

                // The value parameter is the lower-cased column expression, so for column CODE the
                // condition is CODE = :code.
                sqlCondition.AppendLine(String.Format(" AND {0} = :{1} AND ROWNUM = 1;",
                    attrRealize.Expression,
                    attrRealize.Expression.ToLower()));

                // A match raises error TP076 through ERROR.SetError, passing the attribute's
                // ShortestName and the value that is not unique.
                sqlCondition.AppendLine("\tIF RC > 0 THEN");
				sqlCondition.AppendLine(String.Format("\t\tERROR.SetError('TP076', SERV.TOSTRING128('^', '{0}', :{1}));",
                    attribute.ShortestName, attrRealize.Expression.ToLower()));
                sqlCondition.AppendLine("\tEND IF;");

                sql = sqlCondition.ToString();
            }

            return sql == null ? String.Empty : sql;
        }

        private string GetSQLSave()
        {
            return GetSQLSave(Attributes);
        }

        public string GetSQLSave(IAttributeCollection attributes)
        {
            return null;
        }

        [XmlIgnore]
        public string SQLSave
        {
            get
            {
                return GetSQLSave();
            }
        }

        #endregion

        #endregion
    }
}
