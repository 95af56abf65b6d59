/*
 * Models an analytical sign defined by an expression text, with a data type and an optional lookup
 * query that supplies its allowed values. Loading maps the stored type code to DataType and reads
 * the expression and lookup ID; saving maps them back and sends them through the insert or update
 * routine. Allowed values are built lazily: the lookup text becomes a query expression with tokens
 * bound to parameters, and that query is filled. Each row either names another sign in
 * FinancialAccountingSxema's sign collection, which is collected as comparable, or is converted to
 * this sign's type and kept as a grouped value. Assigning a new lookup query discards that cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq.Expressions;
using QUARATOR.AddInfo;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    [DebuggerDisplay("SignAsExpression  {Name}  «{Expression}» ")]
    internal class RTypicalAnalyticalSignAsExpression : RTypicalAnalyticalSign
    {
        #region Properties

        #region Properties with query

        /// <summary>
        /// Saved to N07_SQL and sent as the routine's SQL parameter; it is not used to build the
        /// lookup query.
        /// </summary>
        private string m_Expression;

        [RSavedProperty("N07_SQL")]
        public string Expression
        {
            get
            {
                CheckLoad();
                return this.m_Expression;
            }
            set
            {
                this.m_Expression = value;
                RaisePropertyChanged(() => this.Expression);
            }
        }

        #endregion

        #region Lookup query

        /// <summary>
        /// Never null once Initialize has run, because Empty stands for no lookup and the setter
        /// rejects null.
        /// </summary>
        private SetOfValues m_PossibleValuesQuery;
        /// <summary>
        /// Null means not built yet. It is rebuilt together with m_ComparableAnalyticalSigns by
        /// PreparePossibleValuesAndComparableAnalyticalSigns.
        /// </summary>
        private INamedValueCollection m_PossibleValues;
        private HashSet<RTypicalAnalyticalSign> m_ComparableAnalyticalSigns;

        /// <summary>
        /// Raw ID from the last assignment; the getter only returns it while no query object is
        /// held.
        /// </summary>
        private decimal _possibleValuesQueryID;
        [RSavedProperty("N07IDLS")]
        private decimal PossibleValuesQueryID
        {
            get
            {
                // A held query reports its own ID, with 0 turned into -1. ID 17 gives 17 and ID 0
                // gives -1, and this is the value VirtSave sends as IDLS.
                if (this.m_PossibleValuesQuery != null)
                    return (this.PossibleValuesQuery.ID == 0) ? -1 : this.PossibleValuesQuery.ID;
                else
                    return this._possibleValuesQueryID;
            }
            set
            {
                this._possibleValuesQueryID = value;
                // Only positive IDs are looked up, while zero or negative values just store the
                // raw number. A hit assigns the query, which also clears the value cache, and
                // removes the property error. A miss records an error under PossibleValuesQuery
                // and leaves the previous query in place.
                if (value > 0)
                {
                    SetOfValues query = ReportColumnPossibleValuesList.Find(value);
                    if (query != null)
                    {
                        this.PossibleValuesQuery = query;
                        this.RemoveError("PossibleValuesQuery");
                    }
                    else
                        this.AddError("PossibleValuesQuery", "В таблице T93 отсутствует запрос с ID=" + this._possibleValuesQueryID);
                }
            }
        }

        [RValidateProperty()]
        public SetOfValues PossibleValuesQuery
        {
            get
            {
                CheckLoad();
                return this.m_PossibleValuesQuery;
            }
            set
            {
                // Null is rejected; use ReportColumnPossibleValuesList.Empty for a sign without a
                // lookup.
                if (value == null)
                    throw new ArgumentNullException();

                this.m_PossibleValuesQuery = value;
                // Dropping the cache makes the next read of possible or comparable values run the
                // new query.
                m_PossibleValues = null;
                this.RaisePropertyChanged(() => this.PossibleValuesQuery);
                this.RaisePropertyChanged(() => this.HasPossibleValues);
                this.RaisePropertyChanged(() => this.PossibleValues);
            }
        }

        #endregion

        #endregion

        #region RTypicalAnalyticalSign overrides

        public RTypicalAnalyticalSignAsExpression(RFinancialAccountingSxema typicalOperationDocument)
            : base(typicalOperationDocument)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Starts at Empty so that IsHasPossibleValues and GetSqlQueryExpression can
            // dereference the query without null checks.
            this.m_PossibleValuesQuery = ReportColumnPossibleValuesList.Empty;
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            base.VirtLoad(reader);
            // Column code mapping: 2 is Date, 3 is Number, anything else is String. VirtSave
            // writes the same codes back, with 1 for String, so both places must change
            // together.
            int otype = Convert.ToInt32(reader["N07OTYP"]);
            if (otype == 2)
                this.DataType = CydaLixType.Date;
            else if (otype == 3)
                this.DataType = CydaLixType.Number;
            else
                this.DataType = CydaLixType.String;

            this.Expression = Convert.ToString(reader["N07_SQL"]);
            // Reset before reading N07IDLS so that a row with a null or non-positive ID does not
            // keep the query from earlier data; the assignment also clears the value cache.
            this.PossibleValuesQuery = ReportColumnPossibleValuesList.Empty;
            object value = reader["N07IDLS"];
            // Checked first because Convert.ToDecimal throws InvalidCastException on DBNull.
            if (value != DBNull.Value)
            {
                decimal idls = Convert.ToDecimal(value);
                if (idls > 0)
                    this.PossibleValuesQueryID = idls;
            }

            if (this.IsEditMode)
                this.SavedPropColl.SetDinProp(this);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // Inherited signs are not written at all, not even by the base save.
            if (this.IsInherited)
                return;

            base.VirtSave(provider);
            if (this.New || this.Changed || this.IsLoadedFromXmlInternal)
            {
                RTypicalUserAnalyticalSignInsertService service = null;
                // New, renamed and XML-loaded signs go to the insert routine. Only a changed
                // existing sign that keeps its name uses update.
                if (this.New || this.OldName != this.Name || this.IsLoadedFromXmlInternal)
                    service = new RTypicalUserAnalyticalSignInsertService();
                else
                    service = new RTypicalUserAnalyticalSignUpdateService();

                // Inverse of the load mapping, with String and any other type written as 1. For
                // example, Number saves as 3 and loads back as Number, while code 1 loads back as
                // String.
                int otype = 0;
                switch (this.DataType)
                {
                    case CydaLixType.Date:
                        otype = 2;
                        break;
                    case CydaLixType.Number:
                        otype = 3;
                        break;
                    default:
                        otype = 1;
                        break;
                }

                service.Code = this.Name;
                service.Name = this.Comment;
                service.OTYP = otype;
                service.TypicalDocumentID = this.FinancialAccountingSxema.TypicalOperationDocument.ID;
                service.IDLS = this.PossibleValuesQueryID;
                service.SQL = this.Expression;

                service.Execute(provider);
            }
        }

        protected override bool IsHasPossibleValues
        {
            get
            {
                // True only when a lookup other than the Empty sentinel is assigned, whether or
                // not its query text is blank.
                return this.PossibleValuesQuery != ReportColumnPossibleValuesList.Empty;
            }
        }

        /// <summary>
        /// Returns null when the lookup text is blank. Otherwise it returns a new expression with
        /// six tokens, each bound to a same-named parameter: %FHTP% to TypicalDocumentID, %CODE% to
        /// Code, %PDOC% to ParentTypicalDocumentID, %MBST% to MemberType, %MBID% to MemberID and
        /// %JPID% to JPID. These names must match the keys
        /// PreparePossibleValuesAndComparableAnalyticalSigns uses to fill values, and that method
        /// fills only TypicalDocumentID, ParentTypicalDocumentID and Code.
        /// </summary>
        private QUARATOR.Collection.Builder.CydaLixQueryExpression GetSqlQueryExpression()
        {
            QUARATOR.Collection.Builder.CydaLixQueryExpression result = null;
            if (!string.IsNullOrWhiteSpace(this.PossibleValuesQuery.Query))
            {
                result = new QUARATOR.Collection.Builder.CydaLixQueryExpression(this.PossibleValuesQuery.Query);

                //Токен текущей ТОД (сеанса).
                //ВАЖНО - параметры создаются динамически, так как там используются 
                //уникальные таргеты в Centura
                string name = "TypicalDocumentID";
                RToken token = new RToken("%FHTP%");
                token.Expression = new RParameterExpression(name);
                result.Tokens.Add(token);
                var tdparam = new CydaLixParameterMetaData(name, RPrimitiveTypes.Number);
                result.Parameters.Add(tdparam);

                //Вычисляемый код
                name = "Code";
                token = new RToken("%CODE%");
                token.Expression = new RParameterExpression(name);
                result.Tokens.Add(token);
                var codeparam = new CydaLixParameterMetaData(name, RPrimitiveTypes.String);
                result.Parameters.Add(codeparam);

                //Токен родительской ТОД (сеанса типа)
                name = "ParentTypicalDocumentID";
                token = new RToken("%PDOC%");
                token.Expression = new RParameterExpression(name);
                result.Tokens.Add(token);
                var pdparam = new CydaLixParameterMetaData(name, RPrimitiveTypes.Number);
                result.Parameters.Add(pdparam);

                //Типа объекта для заполняемого счета
                name = "MemberType";
                token = new RToken("%MBST%");
                token.Expression = new RParameterExpression(name);
                result.Tokens.Add(token);
                var mbstparam = new CydaLixParameterMetaData(name, RPrimitiveTypes.Number);
                result.Parameters.Add(mbstparam);

                //ID заполняемого счета
                name = "MemberID";
                token = new RToken("%MBID%");
                token.Expression = new RParameterExpression(name);
                result.Tokens.Add(token);
                var mbidparam = new CydaLixParameterMetaData(name, RPrimitiveTypes.Number);
                result.Parameters.Add(mbidparam);

                //ID заполняемой проводки
                name = "JPID";
                token = new RToken("%JPID%");
                token.Expression = new RParameterExpression(name);
                result.Tokens.Add(token);
                var jpidparam = new CydaLixParameterMetaData(name, RPrimitiveTypes.Number);
                result.Parameters.Add(jpidparam);
            }
            return result;
        }

        protected override IDomain VirtGetDomain()
        {
            return base.VirtGetDomain();
        }

        /// <summary>
        /// Builds both caches at most once per assigned lookup, using double-checked locking on
        /// SyncObject. The parameters only matter during the build itself; later calls get the
        /// cached result whatever they pass.
        /// </summary>
        private void PreparePossibleValuesAndComparableAnalyticalSigns(ICollection<INamedValue> parameters)
        {
            if (m_PossibleValues == null)
            {
                lock (this.SyncObject)
                {
                    if (m_PossibleValues == null)
                    {
                        NamedValueCollection possibleValues = new NamedValueCollection();
                        HashSet<RTypicalAnalyticalSign> comparableAnalyticalSigns = new HashSet<RTypicalAnalyticalSign>();

                        CYDALIXCollection sqlCollection = null;
                        QUARATOR.Collection.Builder.CydaLixQueryExpression query = GetSqlQueryExpression();
                        // Without query text, both caches end up as empty collections rather than
                        // null.
                        if (query != null)
                        {
                            ITypicalOperationDocument typicalDocument = FinancialAccountingSxema.TypicalOperationDocument;
                            sqlCollection = new CYDALIXCollection(query, parameters);
                            sqlCollection.Parameters["TypicalDocumentID"].Values.Add(this.FinancialAccountingSxema.TypicalOperationDocument.ID);
                            ITypicalOperationDocument parenttypicalDocument = typicalDocument.ParentTypicalOperationDocument;
                            // A document without a parent supplies its own ID as the parent ID, so
                            // %PDOC% always has a value.
                            if (parenttypicalDocument != null)
                                sqlCollection.Parameters["ParentTypicalDocumentID"].Values.Add(parenttypicalDocument.ID);
                            else
                                sqlCollection.Parameters["ParentTypicalDocumentID"].Values.Add(typicalDocument.ID);
                            sqlCollection.Parameters["Code"].Values.Add(this.Name);
                            // Every parameter is enabled, including MemberType, MemberID and JPID,
                            // which received no value here.
                            foreach (CydaLixParameter rule in sqlCollection.Parameters)
                            {
                                rule.IsEnabled = true;
                            }

                            sqlCollection.Fill();

                            // Every kept value is labelled with this group, which includes the
                            // sign's name.
                            string group = string.Format("Допустимые значения для '{0}'", this.Name);
                            foreach (INamedValue namedValue in sqlCollection)
                            {
                                RTypicalAnalyticalSign anSign = null;
                                string val = string.Empty;
                                if (namedValue.Value != null)
                                {
                                    val = Convert.ToString(namedValue.Value);
                                    // Non-blank text is tried as the name of another sign, except
                                    // that a number sign keeps anything that parses as Int64 as a
                                    // value. For a number sign, '42' stays a value, while 'ACC'
                                    // becomes comparable if FindByName matches a sign ignoring
                                    // case. A string sign tries every text as a name.
                                    if (!string.IsNullOrWhiteSpace(val))
                                    {
                                        bool isval = false;
                                        if (this.IsNumber)
                                            isval = Int64.TryParse(val, out long value);

                                        if (!isval)
                                            anSign = this.FinancialAccountingSxema.AnalyticalSignCollection.FindByName(val);
                                    }
                                }

                                if (anSign != null)
                                    comparableAnalyticalSigns.Add(anSign);
                                else
                                {
                                    // Rows that match no sign are converted to this sign's type.
                                    // Number strings go through decimal.TryParse and keep the text
                                    // on failure, other number values go through
                                    // Convert.ToDecimal, and dates go through Convert.ToDateTime.
                                    // Any exception leaves the raw value.
                                    object outVal = namedValue.Value;
                                    try
                                    {
                                        if (this.IsNumber)
                                        {
                                            if (namedValue.Value is string)
                                            {
                                                if (decimal.TryParse((string)namedValue.Value, out decimal value))
                                                    outVal = value;
                                            }
                                            else
                                                outVal = Convert.ToDecimal(namedValue.Value);
                                        }
                                        else if (this.IsDate)
                                            outVal = Convert.ToDateTime(namedValue.Value);
                                    }
                                    catch (Exception)
                                    {
                                        ;
                                    }

                                    string name = namedValue.Name;
                                    GroupNamedValue namedVMod = new GroupNamedValue(outVal, name, group);
                                    possibleValues.Add(namedVMod);
                                }
                            }
                        }

                        this.m_ComparableAnalyticalSigns = comparableAnalyticalSigns;
                        this.m_PossibleValues = possibleValues;
                    }
                }
            }
        }

        protected override INamedValueCollection VirtGetPossibleValues(ICollection<INamedValue> parameters)
        {
            PreparePossibleValuesAndComparableAnalyticalSigns(parameters);
            return this.m_PossibleValues;
        }

        public ICollection<RTypicalAnalyticalSign> ComparableAnalyticalSigns
        {
            get
            {
                // Passes null parameters, so if this is read before VirtGetPossibleValues, the
                // shared cache is built without caller parameters.
                PreparePossibleValuesAndComparableAnalyticalSigns(null);
                return this.m_ComparableAnalyticalSigns;
            }
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection result = base.VirtCheckValue(propName, propValue);

            // Turns the text that the IDataErrorInfo indexer reports for PossibleValuesQuery into
            // a warning tagged with the class name and this ID.
            if (propName == "PossibleValuesQuery")
            {
                IDataErrorInfo dataError = (IDataErrorInfo)this;
                if (!string.IsNullOrEmpty(dataError[propName]))
                    result.Add(new RWarning("TEXT", this.GetType().Name + " id=" + this.ID + "  " + dataError[propName]));
            }
            return result;
        }
        #endregion
    }
}
