/*
 * Describes one report or query parameter and keeps a name-keyed collection of such descriptions.
 * CydaLixParameterMetaData holds the parameter's name, caption, type, mask and flags. It loads its
 * default and possible values lazily, taking a lock on SyncObject so that each cache is built only
 * once. Default values come either from a query expression, which is run and read one column per
 * row, or from a comma-separated string parsed according to ParameterType.
 * ParameterMetaDataDependencyDiscription records one dependency link between parameters.
 * CydaLixParameterMetaDataCollection rejects names that differ only by case.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.TypeManager;
using System.Globalization;
using QUARATOR.Collection.Builder;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.ORM.Data;

namespace QUARATOR.Collection.Builder
{
    public class RParameterValidateException : ApplicationException
    {
        public RParameterValidateException(string message)
            : base(message)
        { }
    }

    public class CydaLixParameterMetaData : MultiThreadCompatibleObject, IParameterMetaData
    {
        public bool IsMandatory(IList<ICheckedNamedValue> parameters)
        {
            return false;
        }

        public string MandatoryCondition
        {
            get
            {
                return null;
            }
        }

        public bool IsEditable(IList<ICheckedNamedValue> parameters)
        {
            return true;
        }

        public string EditableCondition
        {
            get
            {
                return null;
            }
        }

    
        RParameterMetaDataCollection m_ChildParameters;
        RExpression m_PossibleValuesExpression;
        RExpression m_DefaultValueExpression;
        /// <summary>
        /// Cache for the filled possible-values collection. Only GetPossibleValues writes it, under
        /// SyncObject, and no member here clears it, so the query runs at most once per instance
        /// once it has produced a collection.
        /// </summary>
        CYDALIXCollection m_PossibleValues;
        /// <summary>
        /// GetDefaultValues sets this to true after every load attempt, including one whose error
        /// was caught and reported.
        /// </summary>
        bool _isLoaded;
        string _name;
        string _depName;
        string _caption;
        string _mask;
        RPrimitiveTypes _parameterType;
        /// <summary>
        /// Cached result of resolving _reportId. Setting ParamReportId clears it, so the next
        /// ParamReport read resolves the report again.
        /// </summary>
        IReport _report;
        bool _hidden;
        bool _isCacheable;
        bool _onlyOneValue;
        bool _mandatory;
        CydaLixParameterRole _parameterRole;

        public bool IsLoaded { get { return _isLoaded; } set { _isLoaded = value; } }

        /// <summary>
        /// Имя параметра
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Зависимое имя параметра
        /// </summary>
        public string DepName
        {
            get { return _depName; }
            set { _depName = value; }
        }

        /// <summary>
        /// Бизнес-имя параметра
        /// </summary>
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        /// <summary>
        /// Маска параметра
        /// </summary>
        public string Mask
        {
            get { return _mask; }
            set { _mask = value; }
        }

        /// <summary>
        /// Тип параметра
        /// </summary>
        public RPrimitiveTypes ParameterType
        {
            get { return _parameterType; }
            set { _parameterType = value; }
        }

        private string _reportId;
        public string ParamReportId
        {
            get { return _reportId; }
            set { _reportId = value; _report = null; }
        }
        /// <summary>
        /// Отчет для полей родительских (Dipper2) и подчиненных (Dipper1) таблиц выпадающих списков.
        /// </summary>
        public IReport ParamReport
        {
            get
            {
                // Lookup runs only while nothing is cached. A null result from either branch is
                // not remembered, so every later read tries to resolve it again.
                if (_report == null)
                {
                    if (!string.IsNullOrWhiteSpace(_reportId))
                    {
                        decimal reportId;
                        // Ids that parse as a decimal (under the current culture), such as "42",
                        // are looked up in RTypePull; a null or empty _reportId skips lookup and
                        // returns null.
                        if (decimal.TryParse(_reportId, out reportId))
                        {
                            _report = (QUARATOR.TypeManager.RTypePull.GetMetadataType(reportId) as IReport);
                            // If GetMetadataType returns no IReport, the cast gives null and
                            // ParamReport returns null.
                            if (_report != null && _report.Parameters.Count == 0)
                                REnvironment.Current.Protocol.PutDebugMessage(string.Format("У типа {0} нет параметров нах такой нужен", _report));
                        }
                        else
                        {
                            // Any id that is not a decimal is handed to the IReportHelper
                            // registered with ServiceLocator.
                            IReportHelper reportHelper = ServiceLocator.Instance.Resolve<IReportHelper>();
                            _report = reportHelper.GetReport(_reportId);
                        }
                    }
                }
                return _report;
            }
            set { _report = value; }
        }
        /// <summary>
        /// Является ли данный параметр временным (скрытным).
        /// </summary>
        public bool Hidden
        {
            get { return _hidden; }
            set { _hidden = value; }
        }

        public bool IsCacheable
        {
            get { return _isCacheable; }
            set { _isCacheable = value; }
        }
        /// <summary>
        /// Может ли данный параметр быть отображен в таблице выбора
        /// </summary>
        public bool OnlyOneValue
        {
            get { return _onlyOneValue; }
            set { _onlyOneValue = value; }
        }

        public bool GetVisibility(IList<ICheckedNamedValue> list)
        {
            return false;
        }

        /// <summary>
        /// Является ли данный параметр обязательным?
        /// </summary>
        public bool Mandatory
        {
            get { return _mandatory; }
            set { _mandatory = value; }
        }

        /// <summary>
        /// Назначение параметра SQL запроса.
        /// Берется из атрибута role SQL-запроса.
        /// </summary>
        public CydaLixParameterRole Role
        {
            get { return _parameterRole; }
            set { _parameterRole = value; }
        }

        /// <summary>
        /// Both dependency lists are created empty on first read.
        /// DependsFromParameters_PossibleValues and DependentParametersPossibleValues copy the
        /// ParameterMetaData of their entries into metadata collections.
        /// </summary>
        List<ParameterMetaDataDependencyDiscription> dependsOnParameters;
        List<ParameterMetaDataDependencyDiscription> dependentParameters;

        public List<ParameterMetaDataDependencyDiscription> DependsOnParameters
        {
            get
            {
                if (dependsOnParameters == null)
                    dependsOnParameters = new List<ParameterMetaDataDependencyDiscription>();
                return dependsOnParameters;
            }
        }

        public List<ParameterMetaDataDependencyDiscription> DependentParameters
        {
            get
            {
                if (dependentParameters == null)
                    dependentParameters = new List<ParameterMetaDataDependencyDiscription>();
                return dependentParameters;
            }
        }

        IParameterMetaDataCollection _minDependsOnParameters;
        public IParameterMetaDataCollection MinDependentFromParameters
        {
            get
            {
                if (_minDependsOnParameters == null)
                {
                    // Each of these min/max/default dependency properties creates an empty
                    // RParameterMetaDataCollection on first read. That collection refuses a second
                    // item with the same case-sensitive name, so adding the same parameter twice
                    // throws ArgumentException.
                    _minDependsOnParameters = new RParameterMetaDataCollection();
                }
                return _minDependsOnParameters;
            }
        }

        IParameterMetaDataCollection _minDependentParameters;
        public IParameterMetaDataCollection MinDependentParameters
        {
            get
            {
                if (_minDependentParameters == null)
                {
                    _minDependentParameters = new RParameterMetaDataCollection();
                }
                return _minDependentParameters;
            }
        }

        IParameterMetaDataCollection _maxDependOnParameters;
        public IParameterMetaDataCollection MaxDependentFromParameters
        {
            get
            {
                if (_maxDependOnParameters == null)
                {
                    _maxDependOnParameters = new RParameterMetaDataCollection();
                }
                return _maxDependOnParameters;
            }
        }

        IParameterMetaDataCollection _maxDependentParameters;
        public IParameterMetaDataCollection MaxDependentParameters
        {
            get
            {
                if (_maxDependentParameters == null)
                {
                    _maxDependentParameters = new RParameterMetaDataCollection();
                }
                return _maxDependentParameters;
            }
        }


        /// <summary>
        /// Параметры от которых зависит значение по умолчанию
        /// </summary>
        IParameterMetaDataCollection _defaultDependsOnParameters;
        public IParameterMetaDataCollection DefaultDependsFromParameters
        {
            get
            {
                if (_defaultDependsOnParameters == null)
                {
                    _defaultDependsOnParameters = new RParameterMetaDataCollection();
                }
                return _defaultDependsOnParameters;
            }
        }

        /// <summary>
        /// Параметры, зависимые от значения по умолчанию данного параметра
        /// </summary>
        IParameterMetaDataCollection _defaultDependentParameters;
        public IParameterMetaDataCollection DefaultDependentParameters
        {
            get
            {
                if (_defaultDependentParameters == null)
                {
                    _defaultDependentParameters = new RParameterMetaDataCollection();
                }
                return _defaultDependentParameters;
            }
        }

        /// <summary>
        /// Возвращает выражение, определяющее умолчательные значения параметра.
        /// </summary>
        public RExpression DefaultValueExpression
        {
            get { return this.m_DefaultValueExpression; }
            set
            {
                // Null is refused. Use RExpression.Empty to mean "no default", as the constructors
                // do. Changing the expression does not drop values that are already cached; call
                // ResetDefaultValues so that the new expression is used.
                if (value == null)
                    throw new ArgumentNullException();

                m_DefaultValueExpression = value;

            }
        }

        public RValueCollection DefaultValues
        {
            get
            {
                // Double-checked load. The outer test avoids the lock once values exist. The inner
                // test stops a second thread, which was waiting on the lock, from running
                // GetDefaultValues again.
                if (_defaultValues == null)
                {
                    lock (SyncObject)
                    {
                        if (_defaultValues == null)
                        {
                            _defaultValues = GetDefaultValues();
                        }
                    }
                }
                return _defaultValues;
            }
        }

        /// <summary>
        /// Пересоздать переменную, содержащую значения по-умолчанию.
        /// </summary>
        public void ResetDefaultValues()
        {
            // The next DefaultValues read rebuilds the values, which runs the default-value query
            // again when there is one.
            _defaultValues = null;
        }

        RValueCollection _defaultValues;

        private RValueCollection GetDefaultValues()
        {
            // The collection is typed by ParameterType. Any exception below is caught, so callers
            // receive whatever values were added before the failure. For example, "1,x" on a
            // Number parameter leaves only 1.
            RValueCollection result = new RValueCollection(this.ParameterType);
            try
            {
                RExpression expr = this.DefaultValueExpression;
                // With an Empty expression the result is an empty collection that is still marked
                // loaded.
                if (expr != RExpression.Empty)
                {
                    if (expr is CydaLixQueryExpression)
                    {
                        CydaLixQueryExpression selectStatement = expr as CydaLixQueryExpression;
					    if (selectStatement != null)
					    {
						    //!
						    //! populate RValueCollection with QueryResult
						    //! 

						    CYDALIXCollection cydalix = new CYDALIXCollection(selectStatement);
						    // Fill executes the query. SetDefaultValue then copies one column from
						    // each returned row into result.
						    cydalix.Fill();

						    SetDefaultValue(this.ParameterType, result, cydalix);
					    }
					    else
						    throw new Exception("пока сюда не могу попасть ни как");
                    }
                    else // Значит простой StringExpression, хоша типы менеджер должен гарантировать
                    {
                        // If the expression is neither a query nor an RStringExpression, the cast
                        // yields null and reading Text throws. The catch below reports that error
                        // and an empty result is returned.
                        string defValueString = (expr as RStringExpression).Text;
                        // Each comma-separated piece becomes one value. For "1.5, 2" the pieces
                        // are "1.5" and " 2"; blank pieces such as the middle of "a,,b" are
                        // skipped.
                        string[] allValues = defValueString.Split(new char[] { ',' });
                        object value;
                        foreach (string onlyValue in allValues)
                        {
                            if (!string.IsNullOrWhiteSpace(onlyValue))
                            {
                                switch (this.ParameterType)
                                {
                                    case RPrimitiveTypes.Number:
                                        {
                                            // A fixed '.' decimal separator keeps number parsing
                                            // independent of the current culture. NumberStyles.Any
                                            // also accepts surrounding whitespace, so " 2" parses
                                            // to 2.
                                            NumberFormatInfo nfi = new NumberFormatInfo();
                                            nfi.NumberDecimalSeparator = ".";

                                            decimal d;
                                            if (decimal.TryParse(onlyValue, NumberStyles.Any, nfi, out d))
                                                value = d;
                                            else
                                                throw new Exception(string.Format("Невозможно разобрать выражение '{0}' для получения значения по умолчанию у параметра {1} ", defValueString, this.Caption));
                                        }
                                        break;
                                    case RPrimitiveTypes.Date:
                                        DateTime date;

                                        // Dates, unlike numbers, are parsed with the current
                                        // culture's formats.
                                        if (DateTime.TryParse(onlyValue, out date))
                                            value = date;
                                        else
                                            throw new Exception(string.Format("Невозможно разобрать выражение '{0}' для получения значения по умолчанию у параметра {1} тип дата", defValueString, this.Caption));
                                        break;
                                    case RPrimitiveTypes.String:
                                    default:
                                        // String and any other type keep the piece exactly as
                                        // split, spaces included, so "a, b" gives "a" and " b".
                                        value = onlyValue;
                                        break;
                                }
                                result.Add(value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is shown to the user, wrapped with this parameter's Name, and is not
                // rethrown.
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка начитки значений по умолчанию параметра \"" + Name + "\"", ex));

            }

            // The flag is set even when loading failed above.
            IsLoaded = true;

            return result;



        }

        /// <summary>
        /// Adds one value per row that is not DBNull. Types other than Number, String and Date add
        /// nothing. A conversion error, such as text in a Number column, propagates to the caller.
        /// </summary>
        internal static void SetDefaultValue(RPrimitiveTypes parameterType, RValueCollection defaultValues, CYDALIXCollection sqlColl)
        {
            object value = null;
            foreach (CYDALIXDataRowWrapper row in sqlColl)
            {
                value = null;
                // With no ObjectID column configured, the first column of each row is used.
                if (sqlColl.ObjectIDColumnName == string.Empty)
                {
                    value = row.Row[0];
                }
                else
                {
                    value = row.Row[sqlColl.ObjectIDColumnName];
                }

                if (value != DBNull.Value)
                {
                    switch (parameterType)
                    {
                        case RPrimitiveTypes.Number:
                            defaultValues.Add(Convert.ToDecimal(value));
                            break;
                        case RPrimitiveTypes.String:
                            defaultValues.Add(value);
                            break;
                        case RPrimitiveTypes.Date:
                            defaultValues.Add(Convert.ToDateTime(value));
                            break;
                    }
                }
            }
        }

        public RExpression PossibleValuesExpression
        {
            get { return this.m_PossibleValuesExpression; }
            set
            {
                // Same rule as DefaultValueExpression: RExpression.Empty, not null, means "no
                // possible values".
                if (value == null)
                    throw new ArgumentNullException();

                m_PossibleValuesExpression = value;

            }
        }

        /// <summary>
        /// Есть ли у данного параметра возможные значения.
        /// </summary>
        public bool HasPossibleValues
        {
            get
            {
                // For a query expression the first test short-circuits, so the query is not run.
                // For any other expression PossibleValues yields null, so the result is false.
                return this.PossibleValuesExpression is CydaLixQueryExpression || (this.PossibleValues != null && this.PossibleValues.Count > 0);
            }
        }

        public CYDALIXCollection PossibleValues
        {
            get
            {
                // Returns the shared, filled collection, or null when the expression is not a
                // query.
                return GetPossibleValues();
            }
        }

        public CYDALIXCollection PossibleValuesNotFilled
        {
            get
            {
                // Builds a new collection on every read without running it and without touching
                // the cache; the caller must call Fill itself.
                return GetNotFilledValues(null, this.PossibleValuesExpression);
            }
        }

        private CYDALIXCollection GetPossibleValues()
        {
            // Works on a local copy so that the value returned is the one this call checked, even
            // if another thread publishes the cache at the same time.
            var result = m_PossibleValues;
            if (result == null)
            {
                lock (SyncObject)
                {
                    result = m_PossibleValues;
                    if (result == null)
                    {
                        result = GetNotFilledValues(null, this.PossibleValuesExpression);
                        if (result != null)
                        { 
                            // The collection is filled before it is stored in m_PossibleValues, so
                            // threads that read the field without the lock never see an unfilled
                            // cache.
                            result.Fill();
                        }
                        m_PossibleValues = result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null unless the expression is an CydaLixQueryExpression; ownerQuery is not used.
        /// </summary>
        internal static CYDALIXCollection GetNotFilledValues(CydaLixQuery ownerQuery, RExpression possibleValuesExpression)
        {
            CYDALIXCollection sqlColl = null;
            // A null or Empty expression, or one that is not a query, yields null.
            if (possibleValuesExpression != null && possibleValuesExpression != RExpression.Empty)
            {
                CydaLixQueryExpression selectStatement = possibleValuesExpression as CydaLixQueryExpression;
                if (selectStatement != null)
                {
                    CYDALIXCollection coll = new CYDALIXCollection(selectStatement);
                    sqlColl = coll;
                }
            }

            return sqlColl;
        }

        /// <summary>
        ///  определяет использование диапазона
        /// </summary>
        bool useRange;
        public bool UseRange
        {
            get { return useRange; }
            set { useRange = value; }
        }
        /// <summary>
        ///  выражения для определения минимального и максимального 
        ///  возможного значения параметра. DSLT_SMALLEST, DSLT_GREATEST, DSLT_MIN_VALUE_EXPRESSION,
        ///  DSLT_MAX_VALUE_EXPRESSION
        /// </summary>
        RExpression minValuesExpression;
        public RExpression MinValuesExpression
        {
            get { return minValuesExpression; }
            set { minValuesExpression = value; }
        }


        RExpression maxValuesExpression;
        public RExpression MaxValuesExpression
        {
            get { return maxValuesExpression; }
            set { maxValuesExpression = value; }
        }
        
        /// <summary>
        /// Проверяет наличие выражения мин возможного значения
        /// </summary>
        public bool HasMinValue
        {
            // Only null counts as absent here; RExpression.Empty would count as present. No
            // constructor sets these expressions, so they start as null.
            get { return (MinValuesExpression != null); }
        }
        /// <summary>
        /// Проверяет наличие выражения макс.возможного значения
        /// </summary>
        public bool HasMaxValue
        {
            get { return (MaxValuesExpression != null); }
        }

        /// <summary>
        /// Chains to the parameterless constructor so that its defaults (String type, Empty
        /// expressions, role None) apply before the name is set.
        /// </summary>
        public CydaLixParameterMetaData(string paramName): this() 
        {
            this._name = paramName;
        }
        public CydaLixParameterMetaData(string paramName, RPrimitiveTypes type)
            : this()
        {
            this._name = paramName;
            this._parameterType = type;
        }

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public CydaLixParameterMetaData()
        {
            // Задаем значения по умолчанию
            this._name = string.Empty;
            this._caption = string.Empty;
            this._parameterType = RPrimitiveTypes.String;
            this.m_PossibleValuesExpression = RExpression.Empty;
            this.m_DefaultValueExpression = RExpression.Empty;
            this._onlyOneValue = false;
            this._mandatory = false;
            this._hidden = false;
            this._parameterRole = CydaLixParameterRole.None;
        }
        /// <summary>
        /// Конструктор, задающий значения наиболее важных атрибутов
        /// </summary>
        /// <param name="name">имя параметра</param>
        /// <param name="type">тип параметра</param>
        /// <param name="onlyOneValue">множественный выбор</param>
        /// <param name="mandatory">обязательность параметра?</param>
        /// <param name="hidden">является данный параметр является временным (скрытным)?</param>

        public CydaLixParameterMetaData(string name, string caption, RPrimitiveTypes type,
            bool onlyOneValue, bool mandatory, bool hidden, string mask)
        {
            // This constructor does not chain to this(), so it repeats those defaults itself. It
            // is the only constructor that takes a caption and a mask.
            this._name = name;
            this._caption = caption;
            this._mask = mask;
            this._parameterType = type;
            this.m_PossibleValuesExpression = RExpression.Empty;
            this.m_DefaultValueExpression = RExpression.Empty;
            this._onlyOneValue = onlyOneValue;
            this._mandatory = mandatory;
            this._hidden = hidden;
            this._parameterRole = CydaLixParameterRole.None;
        }
        /// <summary>
        /// Возвращает строковое представление параметра.
        /// </summary>
        /// <returns>Строка бизнес-имени параметра с отметкой, что этот тип - параметр.</returns>
        public override string ToString()
        {
            // The caption is preferred over the name, and the marker is appended with no
            // separator. Name "p1" with an empty caption gives "p1ParameterMetaData "; caption
            // "Date" gives "DateParameterMetaData ".
            string result = Name;
            string paramMark = "ParameterMetaData ";
            if (!string.IsNullOrEmpty(Caption))
                result = Caption;
            return result + paramMark;
        }

	
        public IParameterMetaDataCollection ChildParameters
        {
            get
            {
                // Same double-checked lazy creation as the other caches, so all threads share one
                // child collection.
                RParameterMetaDataCollection result = m_ChildParameters;
                if (result == null)
                {
                    lock (SyncObject)
                    {
                        result = m_ChildParameters;
                        if (result == null)
                        {
                            result = new RParameterMetaDataCollection();
                            m_ChildParameters = result;
                        }
                    }
                }
                return result;

            }
        }

        #region IHavePossibleValues Members

        bool QUARATOR.Business.TypeManager.IHavePossibleValues.HasPossibleValues
        {
            get { return HasPossibleValues; }
        }

        INamedValueCollection QUARATOR.Business.TypeManager.IHavePossibleValues.PossibleValues
        {
            get { return PossibleValues; }
        }

        INamedValueCollection QUARATOR.Business.TypeManager.IHavePossibleValues.GetPossibleValues(ICollection<INamedValue> parameters)
        {
            // The parameters argument is ignored; this returns the same cached possible values as
            // the PossibleValues property.
            return PossibleValues;
        }

        #endregion

        INamedValueCollection QUARATOR.Business.TypeManager.Report.IParameterMetaData.GetPossibleValues(object context, ICollection<INamedValue> parameters)
        {
            // The context is ignored, and the call is forwarded to the IHavePossibleValues
            // implementation.
            return ((IHavePossibleValues)this).GetPossibleValues(parameters);
        }

        public bool GetVisibility(IList<INamedValue> list)
        {
            return false;
        }

        IParameterMetaDataCollection QUARATOR.Business.TypeManager.Report.IParameterMetaData.DependsFromParameters_PossibleValues
        {
            get 
            {
                // A new collection is built on each read. Two dependency entries whose metadata
                // share a name make Add throw ArgumentException.
                RParameterMetaDataCollection result = new RParameterMetaDataCollection();

                foreach (ParameterMetaDataDependencyDiscription des in this.DependsOnParameters)
                {
                    result.Add(des.ParameterMetaData);
                }
                return result;
            }
        }

        ICollection<object> QUARATOR.Business.TypeManager.Report.IParameterMetaData.DefaultValues
        {
            // Exposes the lazily loaded RValueCollection, so the first read can run the
            // default-value query.
            get { return DefaultValues; }
        }

        public ICollection<object> GetDefaultValues(ICollection<INamedValue> parameters)
        {
            return null;
        }

        public object GetMaxValue(ICollection<INamedValue> parameters)
        {
            return null;
        }

        public object GetMinValue(ICollection<INamedValue> parameters)
        {
            return null;
        }

        public void SetConstantForChaildParameters(IsqlParameter sqlParameter)
        {
            
        }

        IParameterMetaDataCollection _dependentParametersPossibleValues;

        public IParameterMetaDataCollection DependentParametersPossibleValues
        {
            get
            {
                // Built only on the first read. Entries added to DependentParameters later do not
                // appear here, and duplicate names throw while it is being built.
                if (_dependentParametersPossibleValues == null)
                {
                    _dependentParametersPossibleValues = new RParameterMetaDataCollection();

                    foreach(var depPar in DependentParameters)
                        _dependentParametersPossibleValues.Add(depPar.ParameterMetaData);
                }
                return _dependentParametersPossibleValues;
            }
        }

        #region IsqlParameter Members


        public IParameterMetaDataCollection SlaveParametersCollection
        {
            get { return null;  }
        }

        #endregion

        #region IsqlParameter Members


        public IReport Report
        {
            get { return null; }
        }

        #endregion
    }

    /// <summary>
    /// One dependency link. Every property has a private setter, so the values given to the
    /// constructor cannot change afterwards.
    /// </summary>
    public class ParameterMetaDataDependencyDiscription
    {
        IParameterMetaData _parameterMetaData;
        public IParameterMetaData ParameterMetaData
        {
            get { return _parameterMetaData; }
            private set { _parameterMetaData = value; }
        }

        bool _isSqlDependency;
        public bool IsSqlDependency
        {
            get { return _isSqlDependency; }
            private set { _isSqlDependency = value; }
        }

        string _condition = string.Empty;
        public string Condition
        {
            get { return _condition; }
            private set { _condition = value; }
        }

        string fieldName = string.Empty;
        public string FieldName
        {
            get { return fieldName; }
            private set { fieldName = value; }
        }
        

       
        public ParameterMetaDataDependencyDiscription(IParameterMetaData parameterMetaData,
            bool IsSqlDependency, string Condition, string fieldName)
        {
            this.IsSqlDependency = IsSqlDependency;
            this.ParameterMetaData = parameterMetaData;

            this.Condition = Condition;
            this.FieldName = fieldName;
        }

        public override string ToString()
        {
            // The result has the form name + " IsSql =" + flag, with the condition and field added
            // only for non-SQL links. "A" with true gives "A IsSql =True"; with false, condition
            // "x" and field "f" it gives "A IsSql =False x f". A null metadata makes this throw.
            String result = this._parameterMetaData.Name;

            String cond = " IsSql =" + this.IsSqlDependency;
            if (!this.IsSqlDependency)
                cond += " " + this.Condition + " " + this.FieldName;

            return result + cond;
        }
    }

    /// <summary>
    /// Коллекция описаний параметров запросов с поиском по имени без учета регистра.
    /// </summary>
    public class CydaLixParameterMetaDataCollection : ObservableCollection<CydaLixParameterMetaData>
    {
        public CydaLixParameterMetaDataCollection()
        {
        }

        /// <summary>
        /// Доступ к параметрам через [] по имени
        /// </summary>
        /// <param name="paramName">Имя параметра = Name</param>
        /// <returns>параметр который мы ищем</returns>
        public CydaLixParameterMetaData this[string paramName]
        {
            get
            {
                // A missing name throws KeyNotFoundException and a null name throws
                // ArgumentNullException; FindByName returns null for a missing name instead.
                return GetByName(paramName);
            }
        }

        /// <summary>
        /// Names are unique without regard to case here, unlike CydaLixParameterCollection.
        /// </summary>
        protected override void InsertItem(int index, CydaLixParameterMetaData item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            CydaLixParameterMetaData param = null;
            // The duplicate check ignores case, so inserting "Code" when "CODE" is present throws.
            // An item with a null Name throws ArgumentNullException from TryGetByName.
            if (TryGetByName(item.Name, out param))
                throw new ArgumentException(string.Format("Параметр с именем '{0}' уже существует", item.Name));

            base.InsertItem(index, item);
        }

        private CydaLixParameterMetaData GetByName(string paramName)
        {
            CydaLixParameterMetaData parameter = null;
            if (!this.TryGetByName(paramName, out parameter))
                throw new System.Collections.Generic.KeyNotFoundException();

            return parameter;
        }

        private bool TryGetByName(string paramName, out CydaLixParameterMetaData parameter)
        {
            bool result = false;
            parameter = null;

            if (paramName == null)
                throw new ArgumentNullException("paramName");

            int count = this.Count;
            for (int i = 0; i < count; i++)
            {
                CydaLixParameterMetaData param = this[i];
                // The comparison ignores case using the current culture, and the scan stops at the
                // first match.
                if (string.Compare(param.Name, paramName, true) == 0)
                {
                    parameter = param;
                    result = true;
                    break;
                }
            }

            return result;
        }

        public CydaLixParameterMetaData FindByName(string paramName)
        {
            CydaLixParameterMetaData value = null;
            this.TryGetByName(paramName, out value);
            return value;
        }
    }
}
