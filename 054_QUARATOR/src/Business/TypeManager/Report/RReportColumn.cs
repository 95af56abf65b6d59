/*
 * Models one column of a report definition: its name, caption, data type, domain, display flags,
 * width, alignment, format, possible-values reference, order and optional paired column. Values
 * arrive from a database row in VirtLoad or from XML attributes through SetSpecialAttribute. In
 * edit mode the setters raise change notifications and rerun validation. Domain is resolved lazily
 * from ColumnDomainId or built from the column type, and it drives possible values, comparison and
 * the Oracle conversion expressions. Saving and deleting each hand the column to
 * SaveReportColumnAdapter, and ValidateFlag checks marker flags against sibling columns of the
 * same report.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Common.Data;
using QUARATOR.Core;
using QUARATOR.Core.RLogOnProvider;
using QUARATOR.Core.RLogOnProvider.RExecCommandInterface;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Column of a CydaLixReport. The _report reference, assigned in the constructor, is used for
    /// every sibling lookup in the name, flag and pair-column checks.
    /// </summary>
    public class RReportColumn : RReportChildObject, IReportColumn, IOrderedObject
    {
        private string m_sCaption;
        /// <summary>
        /// Column data type. Changing it through ColumnType also resets ColumnDomainId to the
        /// built-in domain id for that type.
        /// </summary>
        private CydaLixType m_Type;
        /// <summary>
        /// Id passed to RDomainPull.GetDomain. When it is 0, or InnerDomain is set, Domain builds a
        /// domain from the column type instead.
        /// </summary>
        private long _columnDomainId;
        /// <summary>
        /// Cached result of the Domain getter, and only assigned there.
        /// </summary>
        private IDomain _domain;
        /// <summary>
        /// Bit set behind the boolean properties. The NotCachePossibleValues and WrapWithOverflow
        /// bits are read inverted by their properties.
        /// </summary>
        private RReportColumnFlags _flags;
        private int m_nWidth;
        private RReportColumnAlignment m_Alignment;
        private string _format;
        /// <summary>
        /// Id of a possible-values list. 0 means none, so possible values then come from the
        /// domain.
        /// </summary>
        private decimal _referenceToThePossibleValues;
        /// <summary>
        /// Reset to null whenever ReferenceToThePossibleValues is assigned.
        /// </summary>
        private SetOfValues _possibleSetOfValues;
        private int _mOrder;
        private string _description;
        /// <summary>
        /// Stored pair link. It holds the pair column's name, or a numeric id read from the row,
        /// which ResetPairColumn resolves.
        /// </summary>
        private string _pairColumnName;
        private IReportColumn _pairColumn;
        /// <summary>
        /// Rebuilt on every read of AvaiablePairColumn.
        /// </summary>
        private ObservableCollection<IReportColumn> _avaiablePairColumn;

        IReport IReportColumn.Report
        {
            get { return _report; }
        }

        [RSavedProperty("Name")]
        public string Name
        {
            get { return base.Name; }
            set
            {
                // Trims surrounding whitespace before storing, so " A " is kept as "A". In edit
                // mode the trimmed name is revalidated at once.
                base.Name = value.Trim();
                if (ForEdit)
                {
                    TestName();
                }
            }
        }
        /// <summary>
        /// Skipped while the report is loading. After the base TestField check against the report's
        /// columns, in edit mode a non-empty name must match a column of the report's SQL query
        /// result, compared by upper-casing both sides; otherwise the "missing in query" error is
        /// added. Every other path removes that error so it cannot linger from an earlier name.
        /// </summary>
        public void TestName()
        {
            if (_report != null && _report.IsLoading)
            {
                return;
            }
            TestField<RReportColumn>("Name", _report.Columns, true, 30);
            if (ForEdit && !string.IsNullOrEmpty(Name))
            {
                if (_report.SqlQueryColumnCollection != null)
                {
                    bool finded = false;
                    // For example, Name "qty" matches a query column "QTY".
                    foreach (DataColumn dc in _report.SqlQueryColumnCollection)
                    {
                        if (dc.ColumnName.ToUpper() == Name.ToUpper())
                        {
                            finded = true;
                            break;
                        }
                    }
                    if (!finded)
                    {
                        AddError("Name", "missing in query", false, "В запросе нет столбца с соответствующим именем");
                    }
                    else
                    {
                        RemoveError("Name", "missing in query");
                    }
                }
                else
                {
                    // With no query columns known, the membership check cannot apply, so any
                    // earlier error is cleared.
                    RemoveError("Name", "missing in query");
                }
            }
            else
            {
                RemoveError("Name", "missing in query");
            }
        }

        [RSavedProperty("Caption")]
        public string Caption
        {
            get { return m_sCaption; }
            set
            {
                m_sCaption = value;
                NotifyPropertyChanged("Caption");
            }
        }

        [RSavedProperty("", "ColumnType", SavedOraType = DbParameterType.Int32)]
        public CydaLixType ColumnType
        {
            get { return m_Type; }
            set
            {
                // Only a real change does anything, so assigning the same type keeps a domain id
                // that was set separately.
                if (m_Type != value)
                {
                    m_Type = value;
                    NotifyPropertyChanged(() => ColumnType);
                    // Bool is stored as Number. After assigning Bool, ColumnType reads back Number
                    // and the domain id becomes 1.
                    if (m_Type == CydaLixType.Bool) // временный хак. Пока не будут добавлены домены число boolean
                    {
                        m_Type = CydaLixType.Number;
                    }
                    // Each built-in type maps to a fixed pooled domain id: Number 1, String 2,
                    // Date 3, anything else 0.
                    switch (m_Type)
                    {
                        case CydaLixType.Number:
                            ColumnDomainId = 1L;
                            break;
                        case CydaLixType.String:
                            ColumnDomainId = 2L;
                            break;
                        case CydaLixType.Date:
                            ColumnDomainId = 3L;
                            break;
                        default:
                            ColumnDomainId = 0;
                            break;
                    }
                }
            }
        }

        [RSavedProperty("", "ColumnDomain")]
        public long ColumnDomainId
        {
            get { return _columnDomainId; }
            set
            {
                _columnDomainId = value;
                NotifyPropertyChanged(() => ColumnDomainId);
            }
        }

        /// <summary>
        /// Resolved once and then cached. When InnerDomain is off and the domain id is positive,
        /// the pooled domain is used; otherwise GetDomain builds one from the column type. The
        /// resolved domain then forces ColumnType to match its kind, and a real type change also
        /// resets ColumnDomainId through the ColumnType setter. A null result leaves _domain null,
        /// so the next read tries again.
        /// </summary>
        public IDomain Domain
        {
            get
            {
                if (_domain == null)
                {
                    if (!InnerDomain && _columnDomainId > 0)
                    {
                        _domain = RDomainPull.GetDomain(_columnDomainId);
                    }
                    else
                    {
                        _domain = GetDomain();
                    }
                    if (_domain != null)
                    {
                        // These checks are sequential rather than else-if, so if a domain reports
                        // several kinds the last matching one decides the type.
                        if (_domain.IsNumber)
                        {
                            ColumnType = CydaLixType.Number;
                        }
                        if (_domain.IsString)
                        {
                            ColumnType = CydaLixType.String;
                        }
                        if (_domain.IsDate)
                        {
                            ColumnType = CydaLixType.Date;
                        }
                    }
                    RaisePropertyChanged(() => Domain);
                }
                return _domain;
            }
        }

        /// <summary>
        /// Builds an AnyDomain named after the column, wrapping the common pooled domain for the
        /// current type and the possible-values reference. Any type other than Number, Bool, String
        /// or Date throws a bare Exception.
        /// </summary>
        private IDomain GetDomain()
        {
            IDomain commonDomain;
            switch (m_Type)
            {
                case CydaLixType.Number:
                    commonDomain = RDomainPull.NumberDomain;
                    break;
                case CydaLixType.Bool:
                    commonDomain = RDomainPull.BooleanDomain;
                    break;
                case CydaLixType.String:
                    commonDomain = RDomainPull.StringDomain;
                    break;
                case CydaLixType.Date:
                    commonDomain = RDomainPull.DateDomain;
                    break;
                default:
                    throw new Exception();
            }
            return new AnyDomain(Name, Description, commonDomain, _referenceToThePossibleValues);
        }

        /// <summary>
        /// Each flag property reads one bit of _flags and writes through Flags, so every toggle
        /// also reruns ValidateFlag.
        /// </summary>
        public bool Visible
        {
            get { return BitUtility.BitGet(_flags, RReportColumnFlags.Visible); }
            set
            {
                Flags = BitUtility.SetFlag(_flags, RReportColumnFlags.Visible, value);
                NotifyPropertyChanged("Visible");
            }
        }

        public bool Editable
        {
            get { return BitUtility.BitGet(_flags, RReportColumnFlags.Editable); }
            set
            {
                Flags = BitUtility.SetFlag(_flags, RReportColumnFlags.Editable, value);
                NotifyPropertyChanged("Editable");
            }
        }

        public bool IsObjectID
        {
            get { return BitUtility.BitGet(_flags, RReportColumnFlags.ObjectID); }
            set
            {
                Flags = BitUtility.SetFlag(_flags, RReportColumnFlags.ObjectID, value);
                NotifyPropertyChanged(() => IsObjectID);
            }
        }

        public bool IsObjectType
        {
            get { return BitUtility.BitGet(_flags, RReportColumnFlags.ObjectType); }
            set
            {
                Flags = BitUtility.SetFlag(_flags, RReportColumnFlags.ObjectType, value);
                NotifyPropertyChanged(() => IsObjectType);
            }
        }
        
        public bool IsFileName
        {
            get { return BitUtility.BitGet(_flags, RReportColumnFlags.FileName); }
            set
            {
                // Clears the old uniqueness error first. Flags then reruns ValidateFlag, which
                // adds the error back if another column still has this bit.
                RemoveError("IsFileName", "IsFileName");
                Flags = BitUtility.SetFlag(_flags, RReportColumnFlags.FileName, value);
                NotifyPropertyChanged(() => IsFileName);
            }
        }

        public bool IsColor
        {
            get { return BitUtility.BitGet(_flags, RReportColumnFlags.Color); }
            set
            {
                Flags = BitUtility.SetFlag(_flags, RReportColumnFlags.Color, value);
                NotifyPropertyChanged(() => IsColor);
            }
        }

        public bool InternalPossibleValues
        {
            get { return BitUtility.BitGet(_flags, RReportColumnFlags.InternalPossibleValues); }
            set
            {
                // Removes this error before changing the bit; ValidateFlag does not add an error
                // under this key.
                RemoveError("InternalPossibleValues", "InternalPossibleValues");
                Flags = BitUtility.SetFlag(_flags, RReportColumnFlags.InternalPossibleValues, value);
                NotifyPropertyChanged("InternalPossibleValues");
            }
        }

        public bool CachePossibleValues
        {
            // Stored inverted: a set NotCachePossibleValues bit means caching is off, so a column
            // with the bit clear caches.
            get { return (!BitUtility.BitGet(_flags, RReportColumnFlags.NotCachePossibleValues)); }
            set
            {
                Flags = BitUtility.SetFlag(_flags, RReportColumnFlags.NotCachePossibleValues, !value);
                NotifyPropertyChanged(() => CachePossibleValues);
            }
        }

        public bool InnerDomain
        {
            get { return BitUtility.BitGet(_flags, RReportColumnFlags.InnerDomain); }
            set
            {
                Flags = BitUtility.SetFlag(_flags, RReportColumnFlags.InnerDomain, value);
                NotifyPropertyChanged("InnerDomain");
            }
        }

        /// <summary>
        /// Only String columns can carry this marker. Other types read false, and a set on a
        /// non-String column is ignored, leaving the bit unchanged.
        /// </summary>
        public bool IsTemplateName
        {
            get { return ColumnType == CydaLixType.String && BitUtility.BitGet(_flags, RReportColumnFlags.TemplateName); }
            set
            {
                if (ColumnType == CydaLixType.String)
                {
                    Flags = BitUtility.SetFlag(_flags, RReportColumnFlags.TemplateName, value);
                    NotifyPropertyChanged(() => IsTemplateName);
                }
            }
        }

        public bool IsImage
        {
            get { return BitUtility.BitGet(_flags, RReportColumnFlags.Image); }
            set
            {
                Flags = BitUtility.SetFlag(_flags, RReportColumnFlags.Image, value);
                NotifyPropertyChanged(() => IsImage);
            }
        }

        public bool WrapWithOverflow
        {
            // Inverted like CachePossibleValues: a set WrapWithOverflow bit makes this property
            // false.
            get { return !BitUtility.BitGet(_flags, RReportColumnFlags.WrapWithOverflow); }
            set
            {
                Flags = BitUtility.SetFlag(_flags, RReportColumnFlags.WrapWithOverflow, !value);
                NotifyPropertyChanged(() => WrapWithOverflow);
            }
        }
        
        /// <summary>
        /// Single write path for all flag properties. Each assignment notifies and reruns the
        /// uniqueness check against sibling columns.
        /// </summary>
        [RSavedProperty("Flags")]
        internal RReportColumnFlags Flags
        {
            get { return _flags; }
            set
            {
                _flags = value;
                NotifyPropertyChanged(() => Flags);
                ValidateFlag(true);
            }
        }

        [RSavedProperty("Width")]
        public int Width
        {
            get { return m_nWidth; }
            set
            {
                m_nWidth = value;
                NotifyPropertyChanged("Width");
            }
        }

        [RSavedProperty("Alignment")]
        public RReportColumnAlignment Alignment
        {
            get { return m_Alignment; }
            set
            {
                m_Alignment = value;
                NotifyPropertyChanged(() => Alignment);
            }
        }

        [RSavedProperty("Format")]
        public string Format
        {
            get { return _format; }
            set
            {
                // Only a changed value is revalidated, by formatting a sample value of the
                // column's type with it.
                if (_format != value)
                {
                    _format = value;
                    ValidateFormat();
                    NotifyPropertyChanged("Format");
                }
            }
        }

        [RSavedProperty("", "ReferenceToThePossibleValues")]
        public decimal ReferenceToThePossibleValues
        {
            get
            {
                return _referenceToThePossibleValues;
            }
            set
            {
                // Dropping the cached set forces a new lookup under the new reference, and
                // PossibleValues listeners are told to read again.
                _referenceToThePossibleValues = value;
                _possibleSetOfValues = null;
                NotifyPropertyChanged("ReferenceToThePossibleValues");
                NotifyPropertyChanged(() => PossibleValues);
            }
        }

        /// <summary>
        /// Columns have no nested elements, so each read returns a new empty list.
        /// </summary>
        ICollection<IVariableDescription> IVariableDescription.StructureElements
        {
            get
            {
                return new List<IVariableDescription>();
            }
        }

        /// <summary>
        /// Passes the cached set, resolved domain, reference and caching choice to the static
        /// lookup. The parameters only reach the domain branch.
        /// </summary>
        public INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
        {
            return GetPossibleValuesSt(_possibleSetOfValues, Domain, ReferenceToThePossibleValues, parameters, CachePossibleValues);
        }

        /// <summary>
        /// Takes the first source that applies: an explicit set; else a set for a non-zero
        /// reference, shared through ReportColumnPossibleValuesList when caching or built fresh
        /// otherwise; else the domain's own values if it has any; else an empty
        /// NamedValueCollection. Example: reference 0 and a domain without possible values give an
        /// empty collection.
        /// </summary>
        internal static INamedValueCollection GetPossibleValuesSt(SetOfValues possibleSetOfValues, IDomain domain, decimal referenceToThePossibleValues, ICollection<INamedValue> parameters, bool cachePossibleValues)
        {
            INamedValueCollection result = new NamedValueCollection();
            if (possibleSetOfValues == null)
            {
                if (referenceToThePossibleValues != 0)
                {
                    if (cachePossibleValues)
                    {
                        possibleSetOfValues = ReportColumnPossibleValuesList.Find(referenceToThePossibleValues);
                    }
                    else
                    {
                        possibleSetOfValues = new SetOfValues(referenceToThePossibleValues);
                    }
                }
            }

            if (possibleSetOfValues != null)
            {
                result = possibleSetOfValues.PossibleValues;
            }
            else if (domain != null && domain.HasPossibleValues)
            {
                result = domain.GetPossibleValues(parameters);
            }
            return result;
        }

        public INamedValueCollection PossibleValues
        {
            get
            {
                return GetPossibleValues(null);
            }
        }

        /// <summary>
        /// Comparable when the other description is this same object. Otherwise its domain, if it
        /// has one, must be comparable with this column's domain. A null argument gives false.
        /// </summary>
        bool INamedValueDescription.IsComparableWith(INamedValueDescription namedValueDescription)
        {
            bool isComparableWith = this == namedValueDescription;
            if (isComparableWith == false && namedValueDescription != null)
            {
                IDomain anotherDomain = ((INamedValueDescriptionBase)namedValueDescription).Domain;
                if (anotherDomain != null)
                {
                    isComparableWith = this.Domain.IsComparableWith(anotherDomain);
                }
            }
            return isComparableWith;
        }

        /// <summary>
        /// Builds one Oracle expression that converts the variable placeholder to the column's
        /// kind: to_date for dates, to_number for numbers and the bare placeholder for anything
        /// else. The expression is marked as needing a value before it is evaluated.
        /// </summary>
        private ICollection<IExecutingExpression> GetExpressions()
        {
            List<IExecutingExpression> expressions = new List<IExecutingExpression>();
            RExecutingExpression expression = null;
            if (Domain.IsDate)
            {
                expression = new RExecutingExpression(LanguagesOfScript.Oracle, "to_date($var;)");
            }
            else if (Domain.IsNumber)
            {
                expression = new RExecutingExpression(LanguagesOfScript.Oracle, "to_number($var;)");
            }
            else //String
            {
                expression = new RExecutingExpression(LanguagesOfScript.Oracle, "$var;");
            }

            expression.IsNeedValueForEvaluate = true;
            expressions.Add(expression);
            return expressions;
        }

        ICollection<IExecutingExpression> INamedValueDescription.Expressions
        {
            get
            {
                return GetExpressions();
            }
        }

        public bool HasPossibleValues
        {
            // True when a values list is referenced even if the domain has none. Reading this
            // resolves Domain.
            get { return ReferenceToThePossibleValues != 0 || Domain.HasPossibleValues; }
        }

        /// <summary>
        /// Copy of OrderNumber taken in VirtLoad when the stored order is present. Later
        /// OrderNumber changes leave it untouched.
        /// </summary>
        public int InitialOrderNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Уникальность флагов-маркеров уже подтверждена: колонка не проверяется повторно
        /// </summary>
        public bool UniqTestSucsess { get; set; }

        [RSavedProperty("OrderNumber")]
        public int OrderNumber
        {
            get { return _mOrder; }
            set
            {
                _mOrder = value;
                NotifyPropertyChanged(() => OrderNumber);
            }
        }

        /// <summary>
        /// Outside edit mode, an empty or whitespace description falls back to Caption and then to
        /// Name; in edit mode the stored value is returned unchanged. Example: with no description
        /// and caption "Qty", a non-edit read gives "Qty".
        /// </summary>
        public string Description
        {
            get
            {
                string result = _description;
                if (ForEdit == false && string.IsNullOrWhiteSpace(result))
                {
                    result = Caption;
                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = Name;
                    }
                }
                return result;
            }
            set
            {
                _description = value;
                NotifyPropertyChanged(() => Description);
            }
        }

        public string GroupName
        {
            get;
            set;
        }

        [RSavedProperty("", "PairColumnName")]
        private string pairColumnName
        {
            get { return _pairColumnName; }
            set { _pairColumnName = value; }
        }

        /// <summary>
        /// Resolves the stored name against the report's columns on first read. In edit mode it
        /// also subscribes to the pair's changes, so a rename of the pair updates the stored name.
        /// </summary>
        public IReportColumn PairColumn
        {
            get
            {
                if (_pairColumn == null && !string.IsNullOrEmpty(pairColumnName))
                {
                    ResetPairColumn(this.Report.Columns);
                    if (ForEdit && _pairColumn != null)
                    {
                        _pairColumn.PropertyChanged += _pairColumn_PropertyChanged;
                    }
                }
                return _pairColumn;
            }
            set
            {
                // Unsubscribes from the old pair before switching, so the previous column no
                // longer rewrites the stored name. Outside edit mode the stored name is left
                // unchanged and no notification is raised.
                if (ForEdit && _pairColumn != null)
                {
                    _pairColumn.PropertyChanged -= _pairColumn_PropertyChanged;
                }

                _pairColumn = value;

                if (ForEdit && _pairColumn != null)
                {
                    _pairColumn.PropertyChanged += _pairColumn_PropertyChanged;
                }
                if (ForEdit)
                {
                    ResetPairColumn();
                    RaisePropertyChanged(() => PairColumn);
                }
            }
        }

        /// <summary>
        /// Looks the pair up by name first, then by ID if the stored text parses as a decimal. For
        /// example, stored "42" with no column named "42" finds the column whose ID is 42. The
        /// final ResetPairColumn rewrites the stored text to the found column's name, or to null
        /// when nothing matched.
        /// </summary>
        internal void ResetPairColumn(RBaseViewObjCollection<RReportColumn> columns)
        {
            _pairColumn = columns.FindByName(pairColumnName);
            decimal id;
            if (_pairColumn == null && decimal.TryParse(pairColumnName, out id))
            {
                _pairColumn = columns.FindByID(id);
            }
            ResetPairColumn();
        }

        /// <summary>
        /// Keeps the stored pair name in step when the paired column is renamed.
        /// </summary>
        private void _pairColumn_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                ResetPairColumn();
            }
        }

        internal void ResetPairColumn()
        {
            if (_pairColumn != null)
            {
                pairColumnName = _pairColumn.Name;
            }
            else
            {
                pairColumnName = null;
            }
        }

        /// <summary>
        /// Rebuilt on every read. It starts with a null entry for "no pair", and only a Number
        /// column gets candidates: the other columns whose domain is numeric. Reading it resolves
        /// the Domain of every column.
        /// </summary>
        public ObservableCollection<IReportColumn> AvaiablePairColumn
        {
            get
            {
                _avaiablePairColumn = new ObservableCollection<IReportColumn>();
                _avaiablePairColumn.Add(null);
                if (ColumnType == CydaLixType.Number)
                {
                    foreach (IReportColumn column in this.Report.Columns)
                    {
                        if (column.Domain.IsNumber && !column.Equals(this))
                        {
                            _avaiablePairColumn.Add(column);
                        }
                    }
                }
                return _avaiablePairColumn;
            }
        }

        /// <summary>
        /// Defaults are String type, no flags, zero width, left alignment, empty caption and
        /// format, and no possible-values reference. ColumnDomainId stays 0 because the fields are
        /// set directly rather than through ColumnType.
        /// </summary>
        internal RReportColumn(CydaLixReport report)
            : base(report)
        {
            _report = report;
            m_sCaption = string.Empty;
            m_Type = CydaLixType.String;
            _flags = RReportColumnFlags.NoBits;
            m_nWidth = 0;
            m_Alignment = RReportColumnAlignment.Left;
            _format = string.Empty;
            _referenceToThePossibleValues = 0;
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Deletion uses the same save adapter, which copies the column's Deleted state along
            // with its other values.
            SaveReportColumnAdapter se = new SaveReportColumnAdapter(this);
            se.Execute(provider);
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Only new or changed columns are sent. For a new column, the ID returned through the
            // adapter's input-output parameter becomes this column's ID.
            if (New || Changed)
            {
                SaveReportColumnAdapter se = new SaveReportColumnAdapter(this);
                se.Execute(pConnection);
                if (New)
                {
                    ID = se.ID;
                }
            }
        }

        /// <summary>
        /// Fills the column from a stored row. A missing caption falls back to the name, and the
        /// type goes through ColumnType, so a stored Bool becomes Number. Flags are written to the
        /// field directly, so no uniqueness check runs during load. In edit mode
        /// SavedPropColl.SetDinProp is called with the column, and the column always ends as not
        /// new.
        /// </summary>
        protected override void VirtLoad(IDataRecord row)
        {
            SetID(Convert.ToDecimal(row["R08FLID"]));
            object val = row["R08NAME"];
            if (val != DBNull.Value)
            {
                // Written to base.Name, which skips the trimming and name validation of this
                // class's setter.
                base.Name = val.ToString();
            }
            val = row["R08CAPT"];
            if (val != DBNull.Value)
            {
                Caption = (string)val;
            }
            else
            {
                Caption = Name;
            }
            short shortVal = Convert.ToInt16(row["R08TYPE"]);
            ColumnType = (CydaLixType)shortVal;

            val = row["R08DMID"];
            if (val != DBNull.Value)
            {
                ColumnDomainId = Convert.ToInt64(val);
            }
            else
            {
                // Needed because the ColumnType setter does nothing when the stored type equals
                // the current one. For example, String on a fresh column would otherwise leave the
                // domain id at 0.
                switch (ColumnType)
                {
                    case CydaLixType.Number:
                        ColumnDomainId = 1L;
                        break;
                    case CydaLixType.String:
                        ColumnDomainId = 2L;
                        break;
                    case CydaLixType.Date:
                        ColumnDomainId = 3L;
                        break;
                    default:
                        ColumnDomainId = 0;
                        break;
                }
            }

            long l_Flags = Convert.ToInt64(row["R08FLAG"]);
            // The cast through uint keeps only the low 32 bits of the stored value in the default
            // unchecked context.
            _flags = (RReportColumnFlags)(uint)l_Flags;

            val = row["R08WDTH"];
            if (val != DBNull.Value)
            {
                Width = Convert.ToInt16(val);
            }

            val = row["R08ALGN"];
            if (val != DBNull.Value)
            {
                shortVal = Convert.ToInt16(val);
                Alignment = (RReportColumnAlignment)shortVal;
            }
            val = row["R08FRMT"];
            if (val != DBNull.Value)
            {
                // Goes through the setter, so the format is validated against the type that was
                // just loaded.
                Format = Convert.ToString(val);
            }
            val = row["R08IDLS"];
            if (val != DBNull.Value)
            {
                // Set on the field, so the possible-values cache and notifications are not touched
                // during load.
                _referenceToThePossibleValues = Convert.ToDecimal(val);
            }
            val = row["R08ORDN"];
            if (val != DBNull.Value)
            {
                OrderNumber = Convert.ToInt32(val);
                InitialOrderNumber = OrderNumber;
            }
            else
            {
                // A missing order is marked -1, and InitialOrderNumber keeps its default.
                OrderNumber = -1;
            }
            val = row["R08PRID"];
            if (val != DBNull.Value)
            {
                // May hold either a name or a numeric id; ResetPairColumn resolves both.
                pairColumnName = val.ToString();
            }
            if (ForEdit)
            {
                SavedPropColl.SetDinProp(this);
            }
            New = false;
        }

        /// <summary>
        /// Checks that each marker (object ID, object type, file name, colour, template name) is
        /// set on at most one live column of the report. Deleted columns and columns marked
        /// UniqTestSucsess are skipped on both sides. With first true, each sibling is revalidated
        /// once with first false, so its own error is added or cleared without deeper recursion.
        /// Example: two columns flagged IsColor both get the IsColor error, and clearing one bit
        /// removes it from both.
        /// </summary>
        public void ValidateFlag(bool first)
        {
            if (Deleted || UniqTestSucsess)
            {
                return;
            }
            bool objectIDUniq = true;
            bool objectTypeUniq = true;
            bool fileNameUniq = true;
            bool colorUniq = true;
            bool templateNameUniq = true;
            foreach (RReportColumn col in _report.Columns)
            {
                if (!col.Equals(this) && !col.Deleted && !col.UniqTestSucsess)
                {
                    if (first)
                    {
                        col.ValidateFlag(false);
                    }
                    if (col.IsObjectID && this.IsObjectID)
                    {
                        objectIDUniq = false;
                    }
                    if (col.IsObjectType && this.IsObjectType)
                    {
                        objectTypeUniq = false;
                    }
                    if (col.IsFileName && this.IsFileName)
                    {
                        fileNameUniq = false;
                    }
                    if (col.IsColor && this.IsColor)
                    {
                        colorUniq = false;
                    }
                    if (col.IsTemplateName && this.IsTemplateName)
                    {
                        templateNameUniq = false;
                    }
                }
            }
            // Each marker's error is added or removed on every call, so the errors always match
            // the current flags.
            if (!objectIDUniq)
            {
                AddError("IsObjectID", "IsObjectID", true, "Только одна колонка может быть помечена как  \"Идентификатор объекта\"");
            }
            else
            {
                RemoveError("IsObjectID", "IsObjectID");
            }
            if (!objectTypeUniq)
            {
                AddError("IsObjectType", "IsObjectType", true, "Только одна колонка может быть помечена как  \"Тип объекта\"");
            }
            else
            {
                RemoveError("IsObjectType", "IsObjectType");
            }
            if (!fileNameUniq)
            {
                AddError("IsFileName", "IsFileName", true, "Только одна колонка может быть помечена как  \"Имя файла \"");
            }
            else
            {
                RemoveError("IsFileName", "IsFileName");
            }
            if (!colorUniq)
            {
                AddError("IsColor", "IsColor", true, "Только одна колонка может быть помечена как  \"Цвет\"");
            }
            else
            {
                RemoveError("IsColor", "IsColor");
            }
            if (!templateNameUniq)
            {
                AddError("IsTemplateName", "IsTemplateName", true, "Только одна колонка может быть помечена как  \"Имя Шаблона\"");
            }
            else
            {
                RemoveError("IsTemplateName", "IsTemplateName");
            }

        }

        /// <summary>
        /// Applies enum-typed XML attributes by parsing their names through the setters, so flags
        /// are checked and a Bool type is stored as Number. Any other type name throws with the
        /// name and value.
        /// </summary>
        protected override void SetSpecialAttribute(string name, string typeName, string val)
        {
            switch (typeName)
            {
                case "RReportColumnFlags":
                    Flags = (RReportColumnFlags)Enum.Parse(typeof(RReportColumnFlags), val);
                    break;
                case "CydaLixType":
                    ColumnType = (CydaLixType)Enum.Parse(typeof(CydaLixType), val);
                    break;
                case "RReportColumnAlignment":
                    Alignment = (RReportColumnAlignment)Enum.Parse(typeof(RReportColumnAlignment), val);
                    break;
                default:
                    throw new Exception(
                        string.Format("При разборе XML встретился неизвестный атрибут {0} Value=\"{1}\""
                        , typeName, val));
            }
        }

        /// <summary>
        /// Full revalidation: name, flag uniqueness including siblings, and format.
        /// </summary>
        public override void ValidateProp()
        {
            TestName();
            ValidateFlag(true);
            ValidateFormat();            
        }

        /// <summary>
        /// Tests the format by applying it to a sample of the column's type: text for String, the
        /// current time for Date, 333.555 for Number, true for Bool, and null otherwise. If
        /// string.Format throws, for example on an unbalanced brace, its message becomes the Format
        /// error; success removes the error. Example: a Number column with format "N2" formats fine
        /// and clears it.
        /// </summary>
        internal void ValidateFormat()
        {
            object testObject = null;
            switch (ColumnType)
            {
                case CydaLixType.String:
                    testObject = "DateTime.Now";
                    break;
                case CydaLixType.Date:
                    testObject = DateTime.Now;
                    break;
                case CydaLixType.Number:
                    testObject = 333.555;
                    break;
                case CydaLixType.Bool:
                    testObject = true;
                    break;
            }
            try
            {
                string s = string.Format("{0:" + Format + "}", testObject);
                RemoveError("Format");
            }
            catch (Exception e)
            {
                AddError("Format", "", true, e.Message);
            }
        }

        /// <summary>
        /// Two columns of the same runtime type are equal when their names match, with null treated
        /// as empty; otherwise the result falls back to Equals. Null or a different type gives
        /// false.
        /// </summary>
        public override bool SimpleEquals(object obj)
        {
            bool result = false;
            if (obj != null && GetType() == obj.GetType())
            {
                RReportColumn col = obj as RReportColumn;
                if ((Name ?? string.Empty) == (col.Name ?? string.Empty))
                {
                    result = true;
                }
                else
                {
                    result = Equals(obj);
                }
            }
            return result;
        }

        protected override ICompareResult VirtCompare(IComparableObject obj)
        {
            // Leaves ID and ColumnDomainId out of the comparison of saved properties.
            return VirtCompare(obj, new List<string>{"ID", "ColumnDomainId"});
        }

        public override string ToString()
        {
            return $"ID={this.ID} Name={Name}";
        }
    }
}
