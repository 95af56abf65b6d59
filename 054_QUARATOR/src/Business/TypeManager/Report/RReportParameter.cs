/*
 * Defines one report parameter as an editable, persisted object and keeps a
 * CydaLixParameterMetaData instance in step with it for use when the report runs. Property setters
 * write either to private fields or straight into that metadata, and the Flags bit set is the
 * source from which Mandatory, Hidden, OnlyOneValue, UseRange, IsCacheable and the object role are
 * copied into the metadata. Possible, default and range values are kept as text and turned into
 * query or string expressions by SetParameterMetadata, which VirtLoad calls last; the value
 * methods then either run those queries through CYDALIXCollection or parse the text as literals.
 * Validation compares the parameter with its siblings in Report.Parameters and records results
 * through AddError and RemoveError, while loading comes from a database row, a packed query string
 * split by SetQuery, or XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager.Attributes;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Basic;
using QUARATOR.Core.QueryProvider;
using QUARATOR.Core.QueryProvider.AdoNet;
using QUARATOR.TypeManager;
using QUARATOR.Unity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// A parameter of a CydaLixReport that serves both the designer (validation, change
    /// notification, saving) and the runtime (possible, default and range values through
    /// IParameterMetaData). Most runtime facts live in _parameterMetaData, so the designer-side
    /// properties and the metadata must be kept consistent through the setters below and through
    /// SetParameterMetadata.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("RReportParameter «{Name}»")]
    public class RReportParameter : RReportChildObject, IReportParameter, IParameterMetaData, IHavePossibleValues, IOrderedObject
    {
        /// <summary>
        /// Backing field for SignParameter; it is only written through the internal setter, which
        /// checks the role of the assigned parameter.
        /// </summary>
        private RReportParameter _signParameter;

        /// <summary>
        /// Link from this parameter to a parameter in the sign role. The setter accepts null to
        /// clear the link, but any non-null value whose IsSign is false is rejected with an
        /// exception before the field is touched, so the field holds either null or a sign
        /// parameter.
        /// </summary>
        public RReportParameter SignParameter
        {
            get { return _signParameter; }
            internal set
            {
                if (value != null && !value.IsSign)
                {
                    throw new Exception("параметр Sign должен быть типа Sign");
                }
                _signParameter = value;
            }
        }

        /// <summary>
        /// Reads and writes the sign role through ParameterRole. Because the ParameterRole setter
        /// returns at once when the current role is already SignParameter, assigning false here to
        /// a sign parameter leaves it a sign parameter; the role can be entered this way but not
        /// left.
        /// </summary>
        public bool IsSign
        {
            get
            {
                return ParameterRole == CydaLixParameterRole.SignParameter;
            }
            set
            {
                if (value)
                {
                    ParameterRole = CydaLixParameterRole.SignParameter;
                }
                else
                {
                    ParameterRole = CydaLixParameterRole.NormalParameter;
                }
            }
        }

        /// <summary>
        /// Explicit interface member that returns the same CydaLixReport as the public Report
        /// property, typed as IReport.
        /// </summary>
        IReport IReportParameter.Report
        {
            get { return Report; }
        }

        public CydaLixReport Report
        {
            get { return _report; }
        }

        /// <summary>
        /// Runtime description of this parameter, created in the constructor and not replaced by
        /// the code shown here. Caption, Mandatory, Hidden, OnlyOneValue and the role are read
        /// straight from it, and SetParameterMetadata writes the compiled expressions, mask,
        /// primitive type and child parameters into it.
        /// </summary>
        private CydaLixParameterMetaData _parameterMetaData;

        public CydaLixParameterMetaData ParameterMetaData
        {
            get { return _parameterMetaData; }
        }

        /// <summary>
        /// Lazily created on first read; each of the four DependsLabelCollection fields is built
        /// with this parameter as its owner.
        /// </summary>
        private DependsLabelCollection _dependsOnParameters;

        /// <summary>
        /// Labels that tie the possible values of this parameter to other parameters.
        /// GetPossibleValues reads HasSelfDependency and HasNotSqlDependency from it, UseRange set
        /// to true marks all of its labels deleted, and DependsFromParameters_PossibleValues
        /// derives the parent list from it.
        /// </summary>
        [LoadedCollection("$this")]
        public DependsLabelCollection DependsOnParametersCollection
        {
            get
            {
                if (_dependsOnParameters == null)
                {
                    _dependsOnParameters = new DependsLabelCollection(this);
                }
                return _dependsOnParameters;
            }
        }

        /// <summary>
        /// Lazily created collection of labels describing which parameters the default value
        /// depends on.
        /// </summary>
        private DependsLabelCollection _defaultDependsOnParameters;

        /// <summary>
        /// Dependency labels for the default value; saved with the others through NeedToSave and
        /// VirtDelete, and cleaned up when a parent parameter is deleted.
        /// </summary>
        [LoadedCollection]
        public DependsLabelCollection DefaultDependsOnParametersCollection
        {
            get
            {
                if (_defaultDependsOnParameters == null)
                {
                    _defaultDependsOnParameters = new DependsLabelCollection(this);
                }
                return _defaultDependsOnParameters;
            }
        }

        /// <summary>
        /// Lazily created collection of labels for the minimum value expression.
        /// </summary>
        private DependsLabelCollection _minDependsOnParametersCollection;

        /// <summary>
        /// Dependency labels for the minimum value; UseRange set to false marks every label here
        /// deleted, since the range expressions are then not compiled by SetParameterMetadata.
        /// </summary>
        [LoadedCollection]
        public DependsLabelCollection MinDependsOnParametersCollection
        {
            get
            {
                if (_minDependsOnParametersCollection == null)
                {
                    _minDependsOnParametersCollection = new DependsLabelCollection(this);
                }
                return _minDependsOnParametersCollection;
            }
        }

        /// <summary>
        /// Pass-through to the metadata's list of parameters depending on this one's minimum;
        /// returns null only if the metadata object is absent.
        /// </summary>
        public IParameterMetaDataCollection MinDependentParameters
        {
            get
            {
                if (ParameterMetaData != null)
                {
                    return ParameterMetaData.MinDependentParameters;
                }
                return null;
            }
        }
        /// <summary>
        /// Pass-through to the metadata's list of parameters this one's minimum depends on, or null
        /// without metadata.
        /// </summary>
        public IParameterMetaDataCollection MinDependentFromParameters
        {
            get
            {
                if (ParameterMetaData != null)
                {
                    return ParameterMetaData.MinDependentFromParameters;
                }
                return null;
            }
        }

        /// <summary>
        /// Lazily created collection of labels for the maximum value expression.
        /// </summary>
        private DependsLabelCollection _maxDependsOnParametersCollection;

        /// <summary>
        /// Dependency labels for the maximum value; like the minimum labels they are marked deleted
        /// when UseRange is switched off.
        /// </summary>
        [LoadedCollection]
        public DependsLabelCollection MaxDependsOnParametersCollection
        {
            get
            {
                if (_maxDependsOnParametersCollection == null)
                {
                    _maxDependsOnParametersCollection = new DependsLabelCollection(this);
                }
                return _maxDependsOnParametersCollection;
            }
        }

        /// <summary>
        /// Pass-through to the metadata's list of parameters depending on this one's maximum, or
        /// null without metadata.
        /// </summary>
        public IParameterMetaDataCollection MaxDependentParameters
        {
            get
            {
                if (ParameterMetaData != null)
                {
                    return ParameterMetaData.MaxDependentParameters;
                }
                return null;
            }
        }
        /// <summary>
        /// Pass-through to the metadata's list of parameters this one's maximum depends on, or null
        /// without metadata.
        /// </summary>
        public IParameterMetaDataCollection MaxDependentFromParameters
        {
            get
            {
                if (ParameterMetaData != null)
                {
                    return ParameterMetaData.MaxDependentFromParameters;
                }
                return null;
            }
        }

        /// <summary>
        /// Labels of this parameter in the main query, created eagerly so the property never
        /// returns null unless a caller assigns null; VirtSave saves it every time, and SetNodes
        /// clears and refills it from a Tokens node.
        /// </summary>
        private RBaseViewObjCollection<RReportParameterRelatation> _parameterLabelCollection =
            new RBaseViewObjCollection<RReportParameterRelatation>();

        [LoadedCollection]
        public RBaseViewObjCollection<RReportParameterRelatation> ParameterLabelCollection
        {
            get
            {
                return _parameterLabelCollection;
            }
            set
            {
                _parameterLabelCollection = value;
            }
        }

        /// <summary>
        /// The base constructor must have set the report before Report.Parameters is read here.
        /// Subscribing to the parameter collection lets the mandatory and visible checkers receive
        /// a fresh variable list whenever parameters are added or removed; New marks the object as
        /// not yet stored.
        /// </summary>
        public RReportParameter(CydaLixReport report)
            : base(report)
        {
            _parameterMetaData = new CydaLixParameterMetaData();
            this.Report.Parameters.CollectionChanged += ParametersOnCollectionChanged;
            New = true;
        }

        /// <summary>
        /// Besides setting the base name, the setter copies the name into the metadata and re-runs
        /// the name checks, passing the report's parameters, checkOther true and 30 to TestField.
        /// Both steps are skipped while the parameter has no report.
        /// </summary>
        [RSavedProperty()]
        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                if (_report != null)
                {
                    this.ParameterMetaData.Name = value;
                    TestField("Name", _report.Parameters, true, 30);
                }
            }
        }
        /// <summary>
        /// Name checks for the designer, run only in edit mode and skipped entirely while the
        /// report is loading. Checks run in order: empty name, the base check, forbidden ';' or
        /// '.', then leading or trailing whitespace; a later check is reached only when the earlier
        /// one passed. For example "a.b" gets "Incorrect symbols" and " ab" gets "Space outside".
        /// testBindName runs after any of these outcomes.
        /// </summary>
        public override void TestField<RBaseObject>(string fieldName,
            RBaseViewObjCollection<RBaseObject> collection, bool checkOther, int len)
        {
            if (_report != null && _report.IsLoading)
            {
                return;
            }
            if (ForEdit)
            {
                if (string.IsNullOrEmpty(this.Name))
                {
                    AddError("Name", "Empty", true, "Имя пустое");
                }
                else
                {
                    RemoveError("Name", "Empty");
                    base.TestField<RBaseObject>(fieldName, collection, checkOther, len);
                    // Matches any semicolon or dot anywhere in the name.
                    var reName = new Regex(";|\\.");
                    if (reName.IsMatch(this.Name))
                    {
                        AddError(fieldName, "Incorrect symbols", true,
                            "В имени не допускаются символы ; и . ");
                    }
                    else
                    {
                        RemoveError(fieldName, "Incorrect symbols");
                        // Matches whitespace at the very start or very end of the name; whitespace
                        // inside the name is allowed.
                        var re = new Regex(@"^[\s]+|[\s]+$", RegexOptions.None);
                        if (re.IsMatch(this.Name))
                        {
                            AddError(fieldName, "Space outside", true,
                                "Имя параметра не может начинаться или заканчиваться пробелом");
                        }
                        else
                        {
                            RemoveError(fieldName, "Space outside");
                        }
                    }
                }
                // Also re-checks the other parameters so that a bind clash cleared by renaming
                // this one is removed from them too.
                testBindName(true);
            }
        }

        /// <summary>
        /// Reports a clash when two non-deleted parameters of the report turn into the same name
        /// after GetValidName. The own "bind" error is removed first, and the comparison runs only
        /// when no other error is recorded, so a parameter that already fails another check gets no
        /// bind error. Any exception inside is caught and ignored, leaving the bind error removed.
        /// </summary>
        private void testBindName(bool z)
        {
            try
            {
                RemoveError("Name", "bind");
                if (ErrorsDictionry.Count == 0)
                {
                    string nn = this.Name.GetValidName();
                    foreach (RReportParameter param in _report.Parameters)
                    {
                        if (!param.Equals(this) && !param.Deleted)
                        {
                            if (param.Name.GetValidName() == nn)
                            {
                                AddError("Name", "bind", true,
                                    "Имя параметра  для биндинга \"" + this.Name + "-->" + nn +
                                    "\" совпало с именем для биндинга праметра \"" + param.Name + "\"-->" +
                                    param.Name.GetValidName());
                            }
                            // With z true each other parameter repeats the check with z false, so
                            // the recursion goes one level deep and every parameter's bind error
                            // is refreshed after one rename.
                            if (z)
                            {
                                param.testBindName(false);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Holds the order number as loaded by VirtLoad, so it can be compared with OrderNumber
        /// after the user reorders parameters; it is not marked as a saved property.
        /// </summary>
        public int InitialOrderNumber { get; set; }

        private int _orderNumber;

        /// <summary>
        /// Saved position of the parameter; the setter also raises "Changed" so bound views refresh
        /// their dirty state.
        /// </summary>
        [RSavedProperty()]
        public int OrderNumber
        {
            get
            {
                return _orderNumber;
            }
            set
            {
                _orderNumber = value;
                NotifyPropertyChanged("OrderNumber");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Display caption stored in the metadata rather than in a field; VirtLoad falls back to
        /// the name when the database caption is null.
        /// </summary>
        [RSavedProperty()]
        public string Caption
        {
            get
            {
                return _parameterMetaData.Caption;
            }
            set
            {
                _parameterMetaData.Caption = value;
                NotifyPropertyChanged(() => Caption);
            }
        }

        /// <summary>
        /// Backing field for ParameterType.
        /// </summary>
        private CYDALIXParameterType _parameterType;

        /// <summary>
        /// Changing the type clears ParamReport through its setter, which sets the referenced
        /// report id to null. FindOnlyUpperCaseEnabled is notified as well because it is derived
        /// from the type.
        /// </summary>
        [RSavedProperty()]
        public CYDALIXParameterType ParameterType
        {
            get
            {
                return _parameterType;
            }
            set
            {
                _parameterType = value;
                this.ParamReport = null;
                NotifyPropertyChanged(() => ParameterType);
                NotifyPropertyChanged(() => FindOnlyUpperCaseEnabled);
            }
        }

        /// <summary>
        /// Maps the stored type onto the type shown in the designer. The stored Report type is
        /// shown as Type when the TypeAsParameter flag is set and as Report otherwise; types
        /// without a case are shown as String. The setter writes IsTypeAsParameter before the type
        /// for Report and Type, and leaves the flag as it is for the other types.
        /// </summary>
        public RReportParameterType ParameterTypeForPrecentation
        {
            get
            {
                switch (ParameterType)
                {
                    case CYDALIXParameterType.Bool:
                        return RReportParameterType.Bool;
                    case CYDALIXParameterType.Date:
                        return RReportParameterType.Date;
                    case CYDALIXParameterType.Number:
                        return RReportParameterType.Number;
                    case CYDALIXParameterType.String:
                        return RReportParameterType.String;
                    case CYDALIXParameterType.Report:
                        if (IsTypeAsParameter)
                        {
                            return RReportParameterType.Type;
                        }
                        else
                        {
                            return RReportParameterType.Report;
                        }
                    default:
                        return RReportParameterType.String;
                }
            }
            set
            {
                switch (value)
                {
                    case RReportParameterType.Bool:
                        this.ParameterType = CYDALIXParameterType.Bool;
                        break;
                    case RReportParameterType.Date:
                        this.ParameterType = CYDALIXParameterType.Date;
                        break;
                    case RReportParameterType.Number:
                        this.ParameterType = CYDALIXParameterType.Number;
                        break;
                    case RReportParameterType.String:
                        this.ParameterType = CYDALIXParameterType.String;
                        break;
                    case RReportParameterType.Report:
                        this.IsTypeAsParameter = false;
                        this.ParameterType = CYDALIXParameterType.Report;
                        break;
                    case RReportParameterType.Type:
                        this.IsTypeAsParameter = true;
                        this.ParameterType = CYDALIXParameterType.Report;
                        break;
                    default:
                        throw new Exception();
                }
            }
        }

        /// <summary>
        /// Primitive type seen through IParameterMetaData; Report and any other type without a
        /// primitive counterpart come out as Undefined.
        /// </summary>
        RPrimitiveTypes IParameterMetaData.ParameterType
        {
            get
            {
                return ConvertTypeParameterType(this.ParameterType);
            }
        }

        /// <summary>
        /// Translates the stored type into RPrimitiveTypes; only Number, String, Date and Bool have
        /// counterparts, everything else, including Report, gives Undefined.
        /// </summary>
        private RPrimitiveTypes ConvertTypeParameterType(CYDALIXParameterType t)
        {
            RPrimitiveTypes ret = RPrimitiveTypes.Undefined;
            switch (t)
            {
                case CYDALIXParameterType.Number:
                    ret = RPrimitiveTypes.Number;
                    break;
                case CYDALIXParameterType.String:
                    ret = RPrimitiveTypes.String;
                    break;
                case CYDALIXParameterType.Date:
                    ret = RPrimitiveTypes.Date;
                    break;
                case CYDALIXParameterType.Bool:
                    ret = RPrimitiveTypes.Bool;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Backing field for CenturaPresentation; VirtLoad fills it from column R02DEFV and
        /// LoadFromXmlNode from the shared definition row.
        /// </summary>
        private string centuraPresentation;

        [RSavedProperty()]
        public string CenturaPresentation
        {
            get
            {
                return centuraPresentation;
            }
            set
            {
                centuraPresentation = value;
                NotifyPropertyChanged("CentuuraPresentation");
                NotifyPropertyChanged("Changed");
            }
        }

        private string parameterGroup;

        /// <summary>
        /// Group the parameter is shown under. Every assignment, including those made while
        /// loading, asks the report to rebuild its group collection.
        /// </summary>
        [RSavedProperty("", "Group")]
        public string ParameterGroup
        {
            get
            {
                return parameterGroup;
            }
            set
            {
                parameterGroup = value;
                NotifyPropertyChanged(() => ParameterGroup);
                this.Report.RefrechParameterGroupCollection();
            }
        }

        /// <summary>
        /// Input mask, empty by default; SetParameterMetadata copies it into the metadata.
        /// </summary>
        private string _mask = string.Empty;

        [RSavedProperty()]
        public string Mask
        {
            get
            {
                return _mask;
            }
            set
            {
                _mask = value;
                NotifyPropertyChanged("Mask");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Name of the shared definition this parameter refers to, saved under
        /// "CommonParameterName"; LoadFromXmlNode uses it together with GeneralId to find the
        /// shared row.
        /// </summary>
        private string _generalParamName;

        [RSavedProperty("", "CommonParameterName")]
        public string GeneralParamName
        {
            get
            {
                return _generalParamName;
            }
            set
            {
                _generalParamName = value;
            }
        }

        /// <summary>
        /// Identifier of the shared definition; any non-zero value marks the parameter as general
        /// through the setter. VirtLoad writes the field directly and sets IsGeneral itself.
        /// </summary>
        private decimal _generalId;

        [RSavedProperty()]
        public decimal GeneralId
        {
            get
            {
                return _generalId;
            }
            set
            {
                _generalId = value;
                IsGeneral = (_generalId != 0);
            }
        }

        private bool _isGeneral;

        /// <summary>
        /// Set from GeneralId; when true NeedToSave returns true and VirtSave saves the parameter
        /// even if nothing changed, and LoadFromXmlNode reloads the query text from the shared row.
        /// </summary>
        public bool IsGeneral
        {
            get
            {
                return _isGeneral;
            }
            set
            {
                _isGeneral = value;
                RaisePropertyChanged(() => IsGeneral);
            }
        }

        /// <summary>
        /// Read from the metadata but written through Flags, because the Flags setter is what
        /// copies the Mandatory bit into the metadata; writing the metadata directly would be
        /// overwritten by the next Flags assignment.
        /// </summary>
        public bool Mandatory
        {
            get
            {
                return _parameterMetaData.Mandatory;
            }
            set
            {
                this.Flags = flags.SetFlag(RReportParameterFlags.Mandatory,
                    value);
                NotifyPropertyChanged(() => Mandatory);
            }
        }

        /// <summary>
        /// Text of the condition that decides IsMandatory; pushed into the checker when one exists,
        /// otherwise used when the checker is first created.
        /// </summary>
        private string _mandatoryCondition;

        [RSavedProperty()]
        public string MandatoryCondition
        {
            get
            {
                return _mandatoryCondition;
            }
            set
            {
                _mandatoryCondition = value;
                if (_mandatoryChecker != null)
                {
                    _mandatoryChecker.Condition = _mandatoryCondition;
                }
                RaisePropertyChanged(() => MandatoryCondition);
            }
        }

        /// <summary>
        /// Lazily created evaluator for the mandatory condition; kept in step with
        /// _mandatoryCondition in both directions.
        /// </summary>
        private IPredicateChecker _mandatoryChecker;

        /// <summary>
        /// On first read the checker is resolved from the service locator, initialised with the
        /// report's parameters as variables and the current condition text, and subscribed to so
        /// later edits of its condition flow back. The setter unsubscribes the old checker and, for
        /// a non-null value, takes its condition text; assigning null keeps the old text and lets
        /// the next read build a new checker.
        /// </summary>
        public IPredicateChecker MandatoryChecker
        {
            get
            {
                if (_mandatoryChecker == null)
                {
                    _mandatoryChecker = ServiceLocator.Instance.Resolve<IPredicateChecker>();
                    _mandatoryChecker.Init(this.Report.Parameters.ToNamedValueDescription(),
                        _mandatoryCondition);
                    _mandatoryChecker.PropertyChanged += MandatoryCheckerOnPropertyChanged;
                }
                return _mandatoryChecker;
            }
            set
            {
                if (_mandatoryChecker != null)
                {
                    _mandatoryChecker.PropertyChanged -= MandatoryCheckerOnPropertyChanged;
                }
                _mandatoryChecker = value;
                if (value != null)
                {
                    _mandatoryCondition = _mandatoryChecker.Condition;
                }
                RaisePropertyChanged(() => MandatoryCondition);
            }
        }

        /// <summary>
        /// Gives the mandatory and visible checkers, if they have already been created, the current
        /// parameter list as their variable descriptions whenever the report's parameter collection
        /// changes.
        /// </summary>
        private void ParametersOnCollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs
            notifyCollectionChangedEventArgs)
        {
            if (_mandatoryChecker != null)
            {
                this._mandatoryChecker.VariableDescriptionList =
                    this.Report.Parameters.ToNamedValueDescription();
            }
            if (_visibleChecker != null)
            {
                this._visibleChecker.VariableDescriptionList =
                    this.Report.Parameters.ToNamedValueDescription();
            }
        }

        /// <summary>
        /// Copies the checker's edited condition back into the field without raising a
        /// notification, so a later save uses the edited text.
        /// </summary>
        private void MandatoryCheckerOnPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "Condition")
            {
                _mandatoryCondition = (sender as RTransionChecker).Condition;
            }
        }

        /// <summary>
        /// Evaluates the mandatory condition against the given values. A blank condition yields
        /// false without creating the checker; this is separate from the Mandatory flag.
        /// </summary>
        public bool IsMandatory(IList<ICheckedNamedValue> parameters)
        {
            bool ret = false;
            if (!string.IsNullOrWhiteSpace(_mandatoryCondition))
            {
                ret = MandatoryChecker.Calculate(parameters);
            }
            return ret;
        }

        /// <summary>
        /// Read from the metadata and written through Flags, for the same reason as Mandatory.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return _parameterMetaData.Hidden;
            }
            set
            {
                this.Flags = flags.SetFlag(RReportParameterFlags.Hidden, value);
                NotifyPropertyChanged(() => Hidden);
            }
        }

        /// <summary>
        /// Text of the visibility condition; assigned to an existing checker, otherwise used when
        /// the checker is created.
        /// </summary>
        private string _visibleCondition;

        [RSavedProperty("VisibleCondition")]
        public string VisibleCondition
        {
            get
            {
                return _visibleCondition;
            }
            set
            {
                _visibleCondition = value;
                if (_visibleChecker != null)
                {
                    _visibleChecker.Condition = _visibleCondition;
                }
                RaisePropertyChanged(() => VisibleCondition);
            }
        }

        /// <summary>
        /// Lazily created evaluator for the visibility condition.
        /// </summary>
        private IPredicateChecker _visibleChecker;

        /// <summary>
        /// Built on first read like MandatoryChecker. Assigning any value, including a checker,
        /// only drops the cached one, so the next read builds a new checker from _visibleCondition.
        /// </summary>
        public IPredicateChecker VisibleChecker
        {
            get
            {
                if (_visibleChecker == null)
                {
                    _visibleChecker = ServiceLocator.Instance.Resolve<IPredicateChecker>();
                    _visibleChecker.Init(this.Report.Parameters.ToNamedValueDescription(),
                        _visibleCondition);
                    _visibleChecker.PropertyChanged += VisibleCheckerOnPropertyChanged;
                }
                return _visibleChecker;
            }
            set
            {
                _visibleChecker = null;
                RaisePropertyChanged(() => VisibleCondition);
            }
        }

        /// <summary>
        /// Copies an edited condition from the checker back into the field without notification.
        /// </summary>
        private void VisibleCheckerOnPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "Condition")
            {
                _visibleCondition = (sender as RTransionChecker).Condition;
            }
        }

        /// <summary>
        /// A blank visibility condition means visible (true); otherwise the checker decides from
        /// the given values.
        /// </summary>
        public bool GetVisibility(IList<ICheckedNamedValue> parameters)
        {
            bool ret = true;
            if (!string.IsNullOrWhiteSpace(_visibleCondition))
            {
                ret = VisibleChecker.Calculate(parameters);
            }
            return ret;
        }

        /// <summary>
        /// Text of the editability condition; assigned to an existing checker, otherwise used when
        /// the checker is created.
        /// </summary>
        private string _editableCondition;

        [RSavedProperty("EditableCondition")]
        public string EditableCondition
        {
            get
            {
                return _editableCondition;
            }
            set
            {
                _editableCondition = value;
                if (_editableChecker != null)
                {
                    _editableChecker.Condition = _editableCondition;
                }
                RaisePropertyChanged(() => EditableCondition);
            }
        }

        /// <summary>
        /// Lazily created evaluator for the editability condition.
        /// </summary>
        private IPredicateChecker _editableChecker;

        /// <summary>
        /// Built on first read like the other checkers; assigning any value only drops the cached
        /// checker so the next read rebuilds it from _editableCondition.
        /// </summary>
        public IPredicateChecker EditableChecker
        {
            get
            {
                if (_editableChecker == null)
                {
                    _editableChecker = ServiceLocator.Instance.Resolve<IPredicateChecker>();
                    _editableChecker.Init(this.Report.Parameters.ToNamedValueDescription(),
                        _editableCondition);
                    _editableChecker.PropertyChanged += EditableCheckerOnPropertyChanged;
                }
                return _editableChecker;
            }
            set
            {
                _editableChecker = null;
                RaisePropertyChanged(() => EditableCondition);
            }
        }

        /// <summary>
        /// Copies an edited condition from the checker back into the field without notification.
        /// </summary>
        private void EditableCheckerOnPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "Condition")
            {
                _editableCondition = (sender as RTransionChecker).Condition;
            }
        }

        /// <summary>
        /// A blank editability condition means editable (true); otherwise the checker decides from
        /// the given values.
        /// </summary>
        public bool IsEditable(IList<ICheckedNamedValue> parameters)
        {
            bool ret = true;
            if (!string.IsNullOrWhiteSpace(_editableCondition))
            {
                ret = EditableChecker.Calculate(parameters);
            }
            return ret;
        }

        /// <summary>
        /// Writes the metadata directly and then through Flags; the Flags setter copies the same
        /// bit again, so both routes agree.
        /// </summary>
        public bool OnlyOneValue
        {
            get
            {
                return _parameterMetaData.OnlyOneValue;
            }
            set
            {
                _parameterMetaData.OnlyOneValue = value;
                this.Flags = flags.SetFlag(RReportParameterFlags.OnlyOneValue, value);
                NotifyPropertyChanged(() => OnlyOneValue);
            }
        }

        /// <summary>
        /// Stored only as a bit in Flags; the Flags setter does not copy it into the metadata.
        /// </summary>
        public bool IsDevelopers
        {
            get
            {
                return flags.BitGet(RReportParameterFlags.IsDevelopers);
            }
            set
            {
                Flags = flags.SetFlag(RReportParameterFlags.IsDevelopers, value);
                NotifyPropertyChanged(() => IsDevelopers);
            }
        }

        /// <summary>
        /// Role of the parameter, kept in the metadata. A sign role is sticky: once set, every
        /// later assignment returns at once. Assigning SignParameter writes the role and returns
        /// before the flag update, so the ObjectID and ObjectType bits keep their old state and no
        /// validation or notification happens. Other roles set the two bits so at most one is on,
        /// for example ObjectID sets ObjectID and clears ObjectType; the Flags setter then derives
        /// the same role again, and ValidateFlag checks uniqueness across the report.
        /// </summary>
        public CydaLixParameterRole ParameterRole
        {
            get
            {
                return _parameterMetaData.Role;
            }
            set
            {
                if (_parameterMetaData.Role == CydaLixParameterRole.SignParameter)
                {
                    return;
                }
                _parameterMetaData.Role = value;
                if (_parameterMetaData.Role == CydaLixParameterRole.SignParameter)
                {
                    return;
                }
                this.Flags = flags.SetFlag(RReportParameterFlags.ObjectType,
                    value == CydaLixParameterRole.ObjectType);
                this.Flags = flags.SetFlag(RReportParameterFlags.ObjectID,
                    value == CydaLixParameterRole.ObjectID);
                ValidateFlag(true);
                NotifyPropertyChanged(() => ParameterRole);
            }
        }

        /// <summary>
        /// Role exposed through IParameterMetaData; the same value as ParameterRole.
        /// </summary>
        CydaLixParameterRole IParameterMetaData.Role
        {
            get
            {
                return ParameterRole;
            }
        }

        /// <summary>
        /// True only for the ObjectID role; derived from the metadata role.
        /// </summary>
        public bool IsObjectID
        {
            get
            {
                return (this.ParameterRole == CydaLixParameterRole.ObjectID);
            }
        }

        /// <summary>
        /// True only for the ObjectType role; derived from the metadata role.
        /// </summary>
        public bool IsObjectType
        {
            get
            {
                return (this.ParameterRole == CydaLixParameterRole.ObjectType);
            }
        }

        /// <summary>
        /// Case-insensitive search settings apply only to String parameters without a list of
        /// possible values; notified from the ParameterType setter.
        /// </summary>
        public bool FindOnlyUpperCaseEnabled
        {
            get
            {
                return (this.ParameterType == CYDALIXParameterType.String) && (!HasPossibleValues);
            }
        }

        /// <summary>
        /// The setter writes the backing field instead of going through Flags, so no Flags
        /// notification is raised and no metadata copy is made; this bit is not among those the
        /// Flags setter copies.
        /// </summary>
        public bool FindOnlyUpperCase
        {
            get
            {
                return flags.BitGet(RReportParameterFlags.FindOnlyUpperCase);
            }
            set
            {
                flags = flags.SetFlag(RReportParameterFlags.FindOnlyUpperCase, value);
                NotifyPropertyChanged(() => FindOnlyUpperCase);
            }
        }

        /// <summary>
        /// Range mode and the possible-values mode exclude each other: switching range on marks
        /// every possible-values dependency label deleted, and switching it off marks every min and
        /// max label deleted. SetParameterMetadata follows the same split, compiling min and max
        /// expressions only when this flag is set, and GetPossibleValues returns null while it is
        /// set.
        /// </summary>
        public bool UseRange
        {
            get
            {
                return flags.BitGet(RReportParameterFlags.UseRange);
            }
            set
            {
                if (value)
                {
                    foreach (RDependedParameterLabel label in this.DependsOnParametersCollection)
                    {
                        label.Deleted = true;
                    }
                }
                else
                {
                    foreach (RDependedParameterLabel label in this.MinDependsOnParametersCollection)
                    {
                        label.Deleted = true;
                    }
                    foreach (RDependedParameterLabel label in this.MaxDependsOnParametersCollection)
                    {
                        label.Deleted = true;
                    }
                }
                Flags = flags.SetFlag(RReportParameterFlags.UseRange, value);
                NotifyPropertyChanged("UseRange");
            }
        }

        /// <summary>
        /// When set, default values and the possible-values collection are shared between calls
        /// instead of being rebuilt per caller.
        /// </summary>
        public bool IsCacheable
        {
            get
            {
                return flags.BitGet(RReportParameterFlags.IsCacheable);
            }
            set
            {
                Flags = flags.SetFlag(RReportParameterFlags.IsCacheable, value);
                NotifyPropertyChanged("IsCacheable");
            }
        }

        public bool UseAutoComplitBox
        {
            get
            {
                return flags.BitGet(RReportParameterFlags.UseAutoComplitBox);
            }
            set
            {
                Flags = flags.SetFlag(RReportParameterFlags.UseAutoComplitBox, value);
                NotifyPropertyChanged(() => UseAutoComplitBox);
            }
        }
        /// <summary>
        /// Distinguishes the Type presentation from the Report presentation of a Report-typed
        /// parameter.
        /// </summary>
        public bool IsTypeAsParameter
        {
            get
            {
                return flags.BitGet(RReportParameterFlags.TypeAsParameter);
            }
            set
            {
                Flags = flags.SetFlag(RReportParameterFlags.TypeAsParameter, value);
                NotifyPropertyChanged(() => IsTypeAsParameter);
            }
        }

        public bool EnableUserSign
        {
            get
            {
                return flags.BitGet(RReportParameterFlags.EnableUserSign);
            }
            set
            {
                Flags = flags.SetFlag(RReportParameterFlags.EnableUserSign, value);
                NotifyPropertyChanged(() => EnableUserSign);
            }
        }

        /// <summary>
        /// Stored inverted as the NotCanSaveUserSetting bit, so a flag value of zero means user
        /// settings can be saved.
        /// </summary>
        public bool CanSaveUserSetting
        {
            get
            {
                return (!flags.BitGet(RReportParameterFlags.NotCanSaveUserSetting));
            }
            set
            {
                Flags = flags.SetFlag(RReportParameterFlags.NotCanSaveUserSetting, !value);
                NotifyPropertyChanged(() => CanSaveUserSetting);
            }
        }
        /// <summary>
        /// Switching late loading off deletes the labels that make the parameter depend on itself,
        /// since the self-dependency is only used together with late loading in GetPossibleValues.
        /// In both directions every dependency label is told to reset its available parameters.
        /// </summary>
        public bool LateLoadPossibleValues
        {
            get
            {
                return flags.BitGet(RReportParameterFlags.LateLoadPossibleValues);
            }
            set
            {
                Flags = flags.SetFlag(RReportParameterFlags.LateLoadPossibleValues, value);
                if (!value)
                {
                    foreach (RDependedParameterLabel l in this.DependsOnParametersCollection)
                    {
                        if (l.IsSelf)
                        {
                            l.Deleted = true;
                        }
                    }
                }
                foreach (RDependedParameterLabel label in this.DependsOnParametersCollection)
                {
                    label.ResetAvaiableParameters();
                }
                NotifyPropertyChanged(() => LateLoadPossibleValues);
            }
        }

        /// <summary>
        /// Bit set saved as one value; VirtLoad fills it from column R02VSBL.
        /// </summary>
        private RReportParameterFlags flags;

        /// <summary>
        /// The setter is the single place that copies the Mandatory, OnlyOneValue, Hidden, UseRange
        /// and IsCacheable bits into the metadata and, unless the role is already SignParameter,
        /// derives the role from the bits. ObjectID takes precedence over ObjectType: a value with
        /// both bits set gives the ObjectID role, and a value with neither gives NormalParameter.
        /// </summary>
        [RSavedProperty()]
        public RReportParameterFlags Flags
        {
            get
            {
                return flags;
            }
            set
            {
                flags = value;
                _parameterMetaData.Mandatory = flags.BitGet(RReportParameterFlags.Mandatory);
                _parameterMetaData.OnlyOneValue = flags.BitGet(
                    RReportParameterFlags.OnlyOneValue);
                _parameterMetaData.Hidden = flags.BitGet(RReportParameterFlags.Hidden);
                _parameterMetaData.UseRange = flags.BitGet(RReportParameterFlags.UseRange);
                _parameterMetaData.IsCacheable = flags.BitGet(
                    RReportParameterFlags.IsCacheable);
                if (_parameterMetaData.Role != CydaLixParameterRole.SignParameter)
                {
                    if ((flags & RReportParameterFlags.ObjectID) == RReportParameterFlags.ObjectID)
                    {
                        _parameterMetaData.Role = CydaLixParameterRole.ObjectID;
                    }
                    else if ((flags & RReportParameterFlags.ObjectType) ==
                             RReportParameterFlags.ObjectType)
                    {
                        _parameterMetaData.Role = CydaLixParameterRole.ObjectType;
                    }
                    else
                    {
                        _parameterMetaData.Role = CydaLixParameterRole.NormalParameter;
                    }
                }
                NotifyPropertyChanged(() => Flags);
            }
        }

        /// <summary>
        /// Cached report used to pick values from; cleared when SelectValuesReportName changes.
        /// </summary>
        private CydaLixReport _selectValuesReport;

        /// <summary>
        /// Loads the report by name on first read while a non-blank name is set. A failed lookup
        /// records an error under SelectValuesReportName and returns null, and because the cache
        /// stays null the lookup is retried on each later read.
        /// </summary>
        public CydaLixReport SelectValuesReport
        {
            get
            {
                if ((_selectValuesReport == null) &&
                    (!string.IsNullOrWhiteSpace(_selectValuesReportName)))
                {
                    try
                    {
                        this._selectValuesReport = CydaLixReport.GetReport(SelectValuesReportName);
                        RemoveError("SelectValuesReportName", "");
                    }
                    catch (Exception)
                    {
                        AddError("SelectValuesReportName", "", true,
                            "Не найден отчет " + SelectValuesReportName);
                    }
                }
                return _selectValuesReport;
            }
        }

        /// <summary>
        /// Backing field for SelectValuesReportParameterString; SetQuery fills it from the eighth
        /// packed field.
        /// </summary>
        private string _selectValuesReportParameterString;

        /// <summary>
        /// Parameter string passed to the value selection report; every assignment re-runs its
        /// validation.
        /// </summary>
        [RSavedProperty("", "SelectValuesReportName")]
        public string SelectValuesReportParameterString
        {
            get
            {
                return _selectValuesReportParameterString;
            }
            set
            {
                _selectValuesReportParameterString = value;
                ValidateSelectValuesReportParameterString();
                RaisePropertyChanged(() => SelectValuesReportParameterString);
            }
        }

        /// <summary>
        /// Works only in edit mode and only when both a selection report and a non-blank string
        /// exist; otherwise the error is removed. Each "$name$" placeholder for this report's
        /// parameters, with the name passed through GetValidName, is removed first, so a parameter
        /// named Date removes "$Date$", and the rest is parsed against the selection report. A
        /// parse failure is stored with the exception text. The returned collection is new and
        /// nothing is added to it here.
        /// </summary>
        public IErrorCollection ValidateSelectValuesReportParameterString()
        {
            IErrorCollection ret = new RErrorCollection();
            if (this.ForEdit)
            {
                if ((SelectValuesReport != null) && !string.IsNullOrWhiteSpace(
                         _selectValuesReportParameterString))
                {
                    string s = _selectValuesReportParameterString;
                    foreach (RReportParameter parameter in Report.Parameters)
                    {
                        string i = "$" + parameter.Name.GetValidName() + "$";
                        s = s.Replace(i, "");
                    }
                    CYDALIXCollection collection = new CYDALIXCollection(SelectValuesReport);
                    try
                    {
                        collection.ParseParametersString(s, false);
                        RemoveError("SelectValuesReportParameterString", "");
                    }
                    catch (Exception e)
                    {
                        AddError("SelectValuesReportParameterString", "", false,
                            e.Message);
                    }
                }
                else
                {
                    RemoveError("SelectValuesReportParameterString", "");
                }
                RaisePropertyChanged(() => SelectValuesReportParameterString);
            }
            return ret;
        }

        /// <summary>
        /// Columns of the selection report, or null when no selection report can be loaded.
        /// </summary>
        public RBaseViewObjCollection<RReportColumn> SelectValuesReportColumns
        {
            get
            {
                if (SelectValuesReport != null)
                {
                    return SelectValuesReport.Columns;
                }
                return null;
            }
        }

        /// <summary>
        /// Backing field for SelectValuesReportName.
        /// </summary>
        private string _selectValuesReportName;

        /// <summary>
        /// Clearing the cached report makes the next read of SelectValuesReport look the new name
        /// up; the column check then runs against that report.
        /// </summary>
        [RSavedProperty()]
        public string SelectValuesReportName
        {
            get
            {
                return _selectValuesReportName;
            }
            set
            {
                _selectValuesReportName = value;
                _selectValuesReport = null;
                TestSelectedValuesReportColumnName();
                RaisePropertyChanged(() => SelectValuesReportName);
                RaisePropertyChanged(() => SelectValuesReport);
                RaisePropertyChanged(() => SelectValuesReportColumns);
            }
        }

        /// <summary>
        /// Backing field for SelectValuesReportColumnName.
        /// </summary>
        private string _selectValuesReportColumnName;

        /// <summary>
        /// Column of the selection report whose value becomes the parameter value; re-checked on
        /// each assignment.
        /// </summary>
        [RSavedProperty()]
        public string SelectValuesReportColumnName
        {
            get
            {
                return _selectValuesReportColumnName;
            }
            set
            {
                _selectValuesReportColumnName = value;
                TestSelectedValuesReportColumnName();
            }
        }

        /// <summary>
        /// Runs only in edit mode. With a selection report the column name must be non-blank and
        /// equal, by exact case-sensitive comparison, to the Name of one of its columns; without a
        /// report both column errors are removed. Reading SelectValuesReport here can itself
        /// trigger the report lookup and its error.
        /// </summary>
        private void TestSelectedValuesReportColumnName()
        {
            if (!ForEdit)
            {
                return;
            }
            if (SelectValuesReport != null)
            {
                if (string.IsNullOrWhiteSpace(_selectValuesReportColumnName))
                {
                    AddError("SelectValuesReportColumnName", "Empty", true,
                        "Должна быть задана колонка значение которой будет установлено как значение параметра");
                    return;
                }
                RemoveError("SelectValuesReportColumnName", "Empty");

                bool findCol = false;
                foreach (RReportColumn col in SelectValuesReport.Columns)
                {
                    if (col.Name == _selectValuesReportColumnName)
                    {
                        findCol = true;
                        break;
                    }
                }
                if (!findCol)
                {
                    AddError("SelectValuesReportColumnName", "NotFind", true,
                        "В отчете " + SelectValuesReportName + " не найдена  колонка " +
                        _selectValuesReportColumnName);
                }
                else
                {
                    RemoveError("SelectValuesReportColumnName", "NotFind");
                }
            }
            else
            {
                RemoveError("SelectValuesReportColumnName", "Empty");
                RemoveError("SelectValuesReportColumnName", "NotFind");
            }
            RaisePropertyChanged(() => SelectValuesReportColumnName);
        }

        /// <summary>
        /// Stored upper-case and never null; SetParameterMetadata copies it into the query
        /// expression of the possible values.
        /// </summary>
        private string _objectIDColumnName = string.Empty;

        [RSavedProperty()]
        public string ObjectIDColumnName
        {
            get
            {
                return this._objectIDColumnName;
            }
            set
            {
                if (value != null)
                {
                    this._objectIDColumnName = value.ToUpper();
                }
                else
                {
                    this._objectIDColumnName = string.Empty;
                }
                this.NotifyPropertyChanged("ObjectIDColumnName");
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// True when the possible-values text is non-blank after SQL comments are removed, or when
        /// the type's domain offers possible values; a Report-typed parameter has no domain, so
        /// only the text counts for it.
        /// </summary>
        public bool HasPossibleValues
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(PossibleValuesExpression.RemoveSqlComment()))
                {
                    return true;
                }
                if ((Domain != null) && Domain.HasPossibleValues)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Raw text of the possible values, either a query or a literal list; SetParameterMetadata
        /// compiles it for runtime use.
        /// </summary>
        private string _possibleValuesExpression = string.Empty;

        [RSavedProperty()]
        public string PossibleValuesExpression
        {
            get
            {
                return _possibleValuesExpression;
            }
            set
            {
                _possibleValuesExpression = value;
                NotifyPropertyChanged(() => PossibleValuesExpression);
                NotifyPropertyChanged(() => HasPossibleValues);
            }
        }

        /// <summary>
        /// Raw text of the minimum; compiled by SetParameterMetadata only in range mode.
        /// </summary>
        private string _minValueExpression = string.Empty;

        [RSavedProperty()]
        public string MinValueExpression
        {
            get
            {
                return _minValueExpression;
            }
            set
            {
                _minValueExpression = value;
                NotifyPropertyChanged("MinValueExpression");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Saved alongside the minimum expression; GetRangeValue decides between query and literal
        /// from the text itself and does not read this flag.
        /// </summary>
        private bool _minValueDependensIsSql;

        [RSavedProperty()]
        public bool MinValueDependensIsSql
        {
            get
            {
                return _minValueDependensIsSql;
            }
            set
            {
                _minValueDependensIsSql = value;
                NotifyPropertyChanged("MinValueDependensIsSql");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Raw text of the maximum; compiled by SetParameterMetadata only in range mode.
        /// </summary>
        private string _maxValueExpression = string.Empty;

        [RSavedProperty()]
        public string MaxValueExpression
        {
            get
            {
                return _maxValueExpression;
            }
            set
            {
                _maxValueExpression = value;
                NotifyPropertyChanged("MaxValueExpression");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Saved alongside the maximum expression; GetRangeValue does not read it.
        /// </summary>
        private bool _maxValueDependensIsSql;

        [RSavedProperty()]
        public bool MaxValueDependensIsSql
        {
            get
            {
                return _maxValueDependensIsSql;
            }
            set
            {
                _maxValueDependensIsSql = value;
                NotifyPropertyChanged("MaxValueDependensIsSql");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Upper bound of the range for the given parameter values; see GetRangeValue.
        /// </summary>
        public object GetMaxValue(ICollection<INamedValue> parameters)
        {
            return GetRangeValue(true, parameters);
        }

        /// <summary>
        /// Lower bound of the range for the given parameter values; see GetRangeValue.
        /// </summary>
        public object GetMinValue(ICollection<INamedValue> parameters)
        {
            return GetRangeValue(false, parameters);
        }
        /// <summary>
        /// dir true selects the maximum, false the minimum. Blank text after comment removal gives
        /// DBNull.Value. Text containing SELECT, in any case, runs the compiled expression from the
        /// metadata with the given parameters and returns the first column of the first row, or
        /// null with no rows. Other text is parsed as a literal in the current culture for Number
        /// and Date, so "100" on a Number parameter gives 100m; other types return null.
        /// </summary>
        private object GetRangeValue(bool dir, ICollection<INamedValue> parameters)
        {
            string s;
            if (dir)
            {
                s = this.MaxValueExpression;
            }
            else
            {
                s = this.MinValueExpression;
            }
            object value = null;
            s = s.RemoveSqlComment();
            if (string.IsNullOrEmpty(s))
            {
                return DBNull.Value;
            }
            if (s.ToUpper().Contains("SELECT"))
            {
                CydaLixQueryExpression QE;
                if (dir)
                {
                    // The query path uses the expression compiled by SetParameterMetadata, not the
                    // text just read, so that method must have run since the text last changed.
                    QE = this._parameterMetaData.MaxValuesExpression as CydaLixQueryExpression;
                }
                else
                {
                    QE = this._parameterMetaData.MinValuesExpression as CydaLixQueryExpression;
                }
                var col = new CYDALIXCollection(QE, parameters);
                col.Fill();
                if (col.Count > 0)
                {
                    value = col[0][0];
                }
            }
            else
            {
                switch (this.ParameterType)
                {
                    case (CYDALIXParameterType.Number):
                    {
                        decimal d;
                        if (decimal.TryParse(s, out d))
                        {
                            value = d;
                        }
                        else
                        {
                            string disc = Disc(dir);
                            throw new Exception(string.Format(
                                        "Невозможно разобрать выражение для получения {2} значения {0} у параметра {1}",
                                        s, this.Caption, disc));
                        }
                    }
                        break;
                    case (CYDALIXParameterType.Date):
                    {
                        DateTime d;
                        if (DateTime.TryParse(s, out d))
                        {
                            value = d;
                        }
                        else
                        {
                            string disc = Disc(dir);
                            throw new Exception(string.Format(
                                        "Невозможно разобрать выражение для получения {2} значения {0} у параметра {1}",
                                        s, this.Caption, disc));
                        }
                    }
                        break;
                }
            }
            return value;
        }

        /// <summary>
        /// Supplies the word inserted into the parse error message for the maximum or minimum.
        /// </summary>
        private static string Disc(bool dir)
        {
            string disc;
            if (dir)
            {
                disc = "максимального";
            }
            else
            {
                disc = "минимального";
            }
            return disc;
        }

        /// <summary>
        /// Raw text of the default value, either a query or a literal list; compiled into the
        /// metadata by SetParameterMetadata.
        /// </summary>
        private string _defaultValueExpression = string.Empty;
        [RSavedProperty()]
        public string DefaultValueExpression
        {
            get
            {
                return _defaultValueExpression;
            }
            set
            {
                _defaultValueExpression = value;
                NotifyPropertyChanged(()=>this.DefaultValueExpression);
            }
        }

        /// <summary>
        /// Shared default values, filled only for cacheable parameters outside edit mode and
        /// cleared by SetParameterMetadata.
        /// </summary>
        private ICollection<Object> _defaultValues;

        // IParameterMetaData.DefaultValues
        ICollection<object> IParameterMetaData.DefaultValues
        {
            // Cacheable parameters outside edit mode compute the values once, with a check inside
            // the lock on SyncObject so concurrent first readers compute them only once; all other
            // cases recompute on every read.
            get
            {
                ICollection<object> ret=null;
                if (this.IsCacheable && !ForEdit)
                {
                    ret = _defaultValues;
                    if (ret == null)
                    {
                        lock (SyncObject)
                        {
                            ret = _defaultValues;
                            if (ret == null)
                            {
                                ret = GetDefaultValues();
                                _defaultValues = ret;
                            }
                        }
                    }
                }
                else
                {
                    ret=GetDefaultValues();
                }
                return ret;
            }
        }
        /// <summary>
        /// With default-value dependencies, each parent's own DefaultValues becomes a named value
        /// under the parent's name and the dependent query runs with them; a failure there is
        /// rethrown wrapped with this parameter's name. Without dependencies the plain defaults are
        /// computed, and a failure is logged to the protocol and null is returned.
        /// </summary>
        private ICollection<object> GetDefaultValues()
        {
            ICollection<object> ret = null;
            if (ParameterMetaData.DefaultDependsFromParameters.Count > 0)
            {
                try
                {
                   ICollection<INamedValue> parameters = new Collection<INamedValue>();
                    foreach (IParameterMetaData parameter in this.ParameterMetaData.DefaultDependsFromParameters)
                    {
                        INamedValue value = new NamedValue(parameter.DefaultValues, parameter.Name);
                        parameters.Add(value);
                    }
                    ret = GetDefaultValues(parameters);
                }
                catch (Exception e)
                {
                    throw new Exception("Oшибка начитки зависимых значений по умолчанию параметра " + this.Name, e);
                }
            }
            else
            {
                try
                {
                    ret = GetSimpleDefaultValues();
                }
                catch (System.Exception ex)
                {
                    REnvironment.Current.Protocol.PutExceptionMessage(
                        new System.Exception("Ошибка начитки значений по умолчанию параметра \""
                                                                          + this.Name+"\"",ex));
                }
            }
            return ret;
        }

        /// <summary>
        /// Compiles DefaultValueExpression afresh instead of using the metadata copy. A query fills
        /// a collection and adds every value from it. A literal is split on commas unless
        /// OnlyOneValue is set, blank pieces are skipped and each piece is converted by getValue;
        /// for a Number parameter "1, 2.5,,3" gives 1, 2.5 and 3. An empty expression gives an
        /// empty collection.
        /// </summary>
        private RValueCollection GetSimpleDefaultValues()
        {
            var ret = new RValueCollection(((IParameterMetaData) this).ParameterType);
            ret.OnlyOneValue = this.OnlyOneValue;
            RExpression e = MakeExpression(DefaultValueExpression);
            if (!object.ReferenceEquals(e, RExpression.Empty))
            {
                if (e is CydaLixQueryExpression)
                {
                    CydaLixQueryExpression qe = e as CydaLixQueryExpression;
                    if (qe != null)
                    {
                        var col = new CYDALIXCollection(qe);
                        col.Fill();
                        INamedValueCollection dataList = col;
                        foreach (INamedValue v in dataList)
                        {
                            ret.Add(v.Value);
                        }
                    }
                    else
                    {
                        throw new Exception("пока сюда не могу попасть ни как");
                    }
                }
                else
                {
                    string sValue = ((RStringExpression) e).Text;
                    string[] vs;
                    if (!this.OnlyOneValue)
                    {
                        vs = sValue.Split(',');
                    }
                    else
                    {
                        vs = new string[] {sValue};
                    }
                    foreach (string valueText in vs)
                    {
                        if (string.IsNullOrWhiteSpace(valueText))
                        {
                            continue;
                        }
                        object v = getValue(valueText, sValue,
                            "Невозможно разобрать выражение '{0}' для получения значения по умолчанию у параметра {1}");
                        ret.Add(v);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Converts one literal according to ParameterType. Numbers use '.' as decimal separator
        /// whatever the culture, with NumberStyles.Any so surrounding spaces pass, so "3.5" gives
        /// 3.5m; dates use the current culture; booleans accept the texts bool.TryParse accepts;
        /// any other type returns the text unchanged. Failures throw with errText formatted from
        /// the whole expression and the caption.
        /// </summary>
        private object getValue(string s, string sValue, string errText)
        {
            object ret;
            switch (ParameterType)
            {
                case CYDALIXParameterType.Number:
                    decimal d;
                    var nfi = new NumberFormatInfo();
                    nfi.NumberDecimalSeparator = ".";
                    if (decimal.TryParse(s, NumberStyles.Any, nfi, out d))
                    {
                        ret = d;
                    }
                    else
                    {
                        throw new Exception(string.Format(errText, sValue, Caption));
                    }
                    break;
                case CYDALIXParameterType.Date:
                    DateTime ss;
                    if (DateTime.TryParse(s, out ss))
                    {
                        ret = ss;
                    }
                    else
                    {
                        throw new Exception(string.Format(errText + " тип дата", sValue, Caption));
                    }
                    break;
                case CYDALIXParameterType.Bool:
                    bool bb;
                    if (bool.TryParse(s, out bb))
                    {
                        ret = bb;
                    }
                    else
                    {
                        throw new Exception(
                            string.Format(errText + " тип Boolean", sValue, Caption));
                    }
                break;
                default:
                    ret = s;
                    break;
            }
            return ret;

        }

        /// <summary>
        /// Runs the compiled default expression with the given parameter values, but only when it
        /// is a query; otherwise the returned collection is empty. Conversion of the fetched rows
        /// is left to CydaLixParameterMetaData.SetDefaultValue.
        /// </summary>
        public ICollection<object> GetDefaultValues(ICollection<INamedValue> parameters)
        {
            var ret = new RValueCollection(ConvertTypeParameterType(_parameterType));
            ret.OnlyOneValue = OnlyOneValue;
            var expr = _parameterMetaData.DefaultValueExpression as CydaLixQueryExpression;
            if (expr != null)
            {
                var col = new CYDALIXCollection(expr, parameters);
                col.Fill();
                CydaLixParameterMetaData.SetDefaultValue(ConvertTypeParameterType(_parameterType), ret, col);
            }
            return ret;
        }

        /// <summary>
        /// Shared domain object for each primitive type; Report and any other type give null, which
        /// HasPossibleValues and IsComparableWith depend on.
        /// </summary>
        public IDomain Domain
        {
            get
            {
                switch (ParameterType)
                {
                    case CYDALIXParameterType.String:
                        return RDomainPull.StringDomain;
                    case CYDALIXParameterType.Number:
                        return RDomainPull.NumberDomain;
                    case CYDALIXParameterType.Date:
                        return RDomainPull.DateDomain;
                    case CYDALIXParameterType.Bool:
                        return RDomainPull.BooleanDomain;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Possible values need a context through IParameterMetaData.GetPossibleValues, so this
        /// overload always throws; PossibleValues calls it and throws as well.
        /// </summary>
        INamedValueCollection IHavePossibleValues.GetPossibleValues(
            ICollection<INamedValue> parameters)
        {
            throw new NotSupportedException(
                "Call method GetPossibleValues(INamedValueCollection completeCollection, ICollection<INamedValue> parameters) instead");
        }

        /// <summary>
        /// Collection shared by all callers when IsCacheable is set; reset by SetParameterMetadata.
        /// </summary>
        private CYDALIXCollection _sqlColPossibleValuesCached;

        /// <summary>
        /// Weak links from a caller context to the unfiltered values loaded for it, used for
        /// dependencies that are filtered in memory; dead links are pruned on each use.
        /// </summary>
        private List<RWeakLink> linkCollecton;

        /// <summary>
        /// Returns null in range mode. Without a possible-values expression the domain's values are
        /// returned. Otherwise a collection is taken from the context (a CydaLixParameter) or, for
        /// cacheable parameters, from the shared cache, built or given new parameters when needed,
        /// filled depending on the late-loading rules, and finally filtered in memory by non-SQL
        /// dependency labels. A literal list in the expression is parsed and returned directly on
        /// every call.
        /// </summary>
        INamedValueCollection IParameterMetaData.GetPossibleValues(object context,
            ICollection<INamedValue> parameters)
        {
            INamedValueCollection ret=null;

            if (!this.UseRange)
            {
                CYDALIXCollection cache=null;
                var data = context as CydaLixParameter;

                bool dontRefetch = false;
                // With late loading and a self-dependency, the parameter's own current values are
                // passed as an extra named value. Existing values are reused without refetching
                // unless all possible values were requested, otherwise an empty value collection
                // of the same type is passed. This branch runs only when the context is a
                // CydaLixParameter.
                if (data != null && this.LateLoadPossibleValues && this.DependsOnParametersCollection.HasSelfDependency)
                {
                    RValueCollection v = null;
                    if (!data.LoadAllPossibleValues && data.Values.Count > 0)
                    {
                        v = data.Values;
                        dontRefetch = true;
                    }
                    else
                    {
                        v = new RValueCollection(data.Values.ParameterType);
                    }
                    NamedValue nv = new NamedValue(v, this.Name);
                    if (parameters == null)
                    {
                        parameters = new List<INamedValue>();
                    }
                    parameters.Add(nv);
                }
                // For a cacheable parameter the context's collection is replaced by the shared one
                // first, so every context sees the same instance.
                if (data != null)
                {
                   if (this.IsCacheable)
                   {
                     data.NewPossibleValues = _sqlColPossibleValuesCached;
                   }
                    cache = data.NewPossibleValues;
                }
                IParameterMetaData omd = this;
                if (omd.HasPossibleValues)
                {
                    INamedValueCollection contextValues = null;
                    // Looks up values remembered for the same context; with several alive links
                    // for one context the last one wins.
                    if (DependsOnParametersCollection.HasNotSqlDependency)
                    {
                        if (linkCollecton == null)
                        {
                            linkCollecton = new List<RWeakLink>();
                        }
                        else
                        {
                            removeOldLinks();
                        }
                        foreach (RWeakLink link in linkCollecton)
                        {
                            if (
                                link.IsAlive
                                &&
                                link.ContextWeakReference.Target.Equals(context))
                            {
                                contextValues = link.DataWeakReference.Target as INamedValueCollection;
                            }
                        }
                    }
                    // The collection is created or given new parameters when there is none yet, or
                    // when the parameter is not cacheable and either has no in-memory dependencies
                    // or has no values remembered for this context. A cacheable parameter with an
                    // existing collection reuses it without passing the new parameter values.
                    if ((cache== null) || (!this.IsCacheable && (!DependsOnParametersCollection.HasNotSqlDependency || contextValues == null)))
                    {
                        RExpression expression = ParameterMetaData.PossibleValuesExpression;
                        if (expression != null)
                        {
                            // A literal list has items separated by ';', each of the form value,
                            // value and name, or value, name and a third part passed to
                            // RColoredNamedValue. For a Number parameter "1,One;2,Two" gives 1
                            // named "One" and 2 named "Two"; a lone "5" gives 5 named "5".
                            var re = expression as RStringExpression;
                            string sqlFragment = re.Text.RemoveSqlComment();
                            // A possible-values expression that is only comments gives null rather
                            // than an empty list.
                            if (string.IsNullOrWhiteSpace(sqlFragment))
                            {
                                return null;
                            }
                            if (!sqlFragment.Contains("select", StringComparison.InvariantCultureIgnoreCase))
                            {
                                string[] items = sqlFragment.Split(';');
                                var lst = new NamedValueCollection();
                                foreach (string listItem in items)
                                {
                                    string[] values = listItem.Split(',');
                                    object d = getValue(values[0], re.Text,
                                        "Невозможно разобрать выражение '{0}' для получения списка допустимых значений параметра {1}");
                                    string s;
                                    if (values.Length == 1)
                                    {
                                        s = values[0];
                                    }
                                    else
                                    {
                                        s = values[1];
                                    }
                                    INamedValue v;
                                    if (values.Length > 2)
                                    {
                                        v = new RColoredNamedValue(d, s, values[2]);
                                    }
                                    else
                                    {
                                        v = new NamedValue(d, s);
                                    }
                                    lst.Add(v);
                                }
                                return lst;
                            }
                        }
                        // A new collection of a non-cacheable parameter is stored on the context
                        // so the next call can reuse it and only call SetParameters.
                        if (cache == null)
                        {
                            cache = new CYDALIXCollection(expression, parameters);
                            if (!this.IsCacheable && data != null)
                            {
                                data.NewPossibleValues = cache;
                            }
                        }
                        else
                        {
                            cache.SetParameters(parameters);
                        }
                    }
                    // In the first branch, taken when the parameter is neither cacheable nor
                    // filtered in memory or when the collection's state is None, loading is
                    // skipped only when no reuse was decided and late loading or an empty
                    // single-value parameter applies and the context has not asked for all values.
                    // In the other branch the collection is filled only when dontRefetch was set;
                    // for example a cacheable collection not in state None with dontRefetch false
                    // is returned as it stands.
                    bool dontLoad = true;
                    if ((!this.DependsOnParametersCollection.HasNotSqlDependency &&
                         !this.IsCacheable) || (cache.State == RAsyncCollectionState.None))
                    {
                        dontLoad = !dontRefetch && ((LateLoadPossibleValues ||
                            (OnlyOneValue && (data.Values.Count == 0)))) && (data == null || !data.LoadAllPossibleValues);
                    }
                    else
                    {
                        dontLoad = !dontRefetch;
                    }
                    if (!dontLoad)
                    {
                        cache.Fill();
                    }

                    // Keeps the collection for the next caller of a cacheable parameter.
                    if (this.IsCacheable)
                    {
                        _sqlColPossibleValuesCached = cache;
                    }
                    // Each non-SQL label whose parent appears among the passed parameters becomes
                    // one filter; enumerable values are flattened into a list and a label whose
                    // list ends up empty adds no filter.
                    if (DependsOnParametersCollection.HasNotSqlDependency)
                    {
                        List<FilterValue> fv = new List<FilterValue>();
                        foreach (RDependedParameterLabel label in this.DependsOnParametersCollection)
                        {
                            {
                                if (!label.SqlDependence)
                                {
                                    foreach (var par in parameters)
                                    {
                                        if (label.ParentParameterName == par.Name)
                                        {
                                            List<object> lst = new List<object>();
                                            IEnumerable li = par.Value as IEnumerable;
                                            if (li != null)
                                            {
                                                foreach (var o in li)
                                                {
                                                    lst.Add(o);
                                                }
                                            }
                                            else
                                            {
                                                lst.Add(par.Value);
                                            }
                                            if (lst.Count > 0)
                                            {
                                                SetFilterValue(
                                                    fv, this.Name, label.FieldName, label.Condition, lst);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The first call for a context remembers the collection for it through a
                        // weak link, so later calls can filter the same values again.
                        if (contextValues == null)
                        {
                            contextValues = cache;
                            linkCollecton.Add(new RWeakLink(contextValues, context));
                        }
                        // With filters, a new collection holds the values passing all of them; an
                        // exception while filtering is logged and the values collected so far are
                        // returned. Without filters the collection is returned unfiltered.
                        if (fv.Count>0)
                        {
                            var nvc = new NamedValueCollection();
                            try
                            {
                                foreach (var posVal in contextValues)
                                {
                                    if (FilterPossValues(fv, posVal))
                                    {
                                        nvc.Add(posVal);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                REnvironment.Current.Protocol.PutExceptionMessage(e);
                            }
                            return nvc;
                        }
                        return cache;
                    }
                    ret = cache;
                }
                else
                {
                    // Parameters without an expression offer the fixed values of their type's
                    // domain.
                    ret = ((IHavePossibleValues) Domain).GetPossibleValues(parameters);
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Dead links are gathered first and removed afterwards because the list cannot be changed
        /// while it is being enumerated.
        /// </summary>
        private void removeOldLinks()
        {
            var deleteLinks = new List<RWeakLink>(0);
            foreach (RWeakLink link in linkCollecton)
            {
                if (!link.IsAlive)
                {
                    deleteLinks.Add(link);
                }

            }
            foreach (RWeakLink link in deleteLinks)
            {
                linkCollecton.Remove(link);
            }
        }
        
        /// <summary>
        /// One in-memory filter: the field of a possible value, the condition text and the accepted
        /// values. Error is set when the field cannot be read, after which the filter is skipped
        /// for the remaining values in this call.
        /// </summary>
        internal class FilterValue
        {
            internal string ParamName;
            internal string FieldName;
            internal string Condition;
            internal List<object> ValueList;
            internal bool Error;

            internal FilterValue(string paramName,string fieldName, string condition, List<object> valueList)
            {
                ParamName = paramName;
                FieldName = fieldName;
                Condition = condition;
                ValueList = valueList;
            }
        }

        /// <summary>
        /// Appends one filter to the list being built for a single GetPossibleValues call.
        /// </summary>
        internal static void SetFilterValue(List<FilterValue> filterValueList,
            string paramName, string fieldName,string condition, List<object> valueList)
        {
            filterValueList.Add(new FilterValue(paramName,fieldName, condition, valueList));
        }
        /// <summary>
        /// A value passes when it passes every filter, and a filter passes when any of its values
        /// matches. A filter whose field is missing or null does not reject the value. Empty or
        /// LIKE conditions build a case-insensitive unanchored pattern in which '?' and '.' match
        /// one character and '*' and '%' match any run, so "AB%" matches "XABC". '=' compares
        /// strings, numbers or dates; the order and inequality conditions compare numbers and dates
        /// only, and an unknown condition rejects the value.
        /// </summary>
        private bool FilterPossValues(List<FilterValue> filterValueList, object par)
        {
            foreach(FilterValue fv in filterValueList)
            if (!fv.Error)
            {
                bool ret = false;
                object val = null;
                IBindableNamedValue nv = par as IBindableNamedValue;
                try
                {
                    if (nv != null)
                    {
                        val = nv[fv.FieldName.Trim()];
                    }
                }
                catch (Exception ex)
                {
                    fv.Error = true;
                        REnvironment.Current.Protocol.PutExceptionMessage(
                            new Exception(string.Format("Не найдено свойство '{0}' в возможных значениях параметра '{1}'",
                                fv.FieldName, Name), ex));

                }
                // val stays null when the value is not an IBindableNamedValue, the field is
                // missing or its value is null; the filter then lets the value through.
                if (val != null)
                {
                    ret = false;
                    foreach (var filterVal in fv.ValueList)
                    {
                        if (filterVal == null)
                        {
                            continue;
                        }
                        // continue moves on to the next accepted value, so ret only becomes true
                        // if some accepted value matches; null accepted values are skipped.
                        switch (fv.Condition.Trim().ToUpper())
                        {
                            case (""):
                            case ("LIKE"):
                                {
                                    string vv =
                                        Regex.Escape(filterVal.ToString()).ToUpper();
                                    {
                                        vv = vv.Replace("\\?", ".").Replace("\\*", ".*").Replace("%", ".*").Replace(@"\.", ".");

                                        if (!Regex.IsMatch(val.ToString().ToUpper(), vv))
                                        {
                                            continue;
                                        }
                                    }
                                    ret = true;
                                    break;
                                }
                            case ("="):
                                {
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.String) &&
                                        (val.ToString() == filterVal.ToString()))
                                    {
                                        ret = true;
                                    }
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Number) &&
                                        (Convert.ToDecimal(val) == Convert.ToDecimal(filterVal)))
                                    {
                                        ret = true;
                                    }
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Date) &&
                                        (Convert.ToDateTime(val) == Convert.ToDateTime(filterVal)))
                                    {
                                        ret = true;
                                    }
                                    continue;
                                }
                            case ("<"):
                                {
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Number) &&
                                        (Convert.ToDecimal(val) < Convert.ToDecimal(filterVal)))
                                    {
                                        ret = true;
                                    }
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Date) &&
                                        (Convert.ToDateTime(val) < Convert.ToDateTime(filterVal)))
                                    {
                                        ret = true;
                                    }
                                    continue;
                                }
                            case ("<="):
                                {
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Number) &&
                                        (Convert.ToDecimal(val) <= Convert.ToDecimal(filterVal)))
                                    {
                                        ret = true;
                                    }
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Date) &&
                                        (Convert.ToDateTime(val) <= Convert.ToDateTime(filterVal)))
                                    {
                                        ret = true;
                                    }
                                    continue;
                                }
                            case (">"):
                                {
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Number) &&
                                        (Convert.ToDecimal(val) > Convert.ToDecimal(filterVal)))
                                    {
                                        ret = true;
                                    }
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Date) &&
                                        (Convert.ToDateTime(val) > Convert.ToDateTime(filterVal)))
                                    {
                                        ret = true;
                                    }
                                    continue;
                                }
                            case (">="):
                                {
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Number) &&
                                        (Convert.ToDecimal(val) >= Convert.ToDecimal(filterVal)))
                                    {
                                        ret = true;
                                    }
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Date) &&
                                        (Convert.ToDateTime(val) >= Convert.ToDateTime(filterVal)))
                                    {
                                        ret = true;
                                    }
                                    continue;
                                }
                            case ("<>"):
                                {
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Number) &&
                                        (Convert.ToDecimal(val) != Convert.ToDecimal(filterVal)))
                                    {
                                        ret = true;
                                    }
                                    if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Date) &&
                                        (Convert.ToDateTime(val) != Convert.ToDateTime(filterVal)))
                                    {
                                        ret = true;
                                    }
                                    continue;
                                }
                        }
                    }
                    if (!ret)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Goes through the overload that always throws, so reading this property throws
        /// NotSupportedException.
        /// </summary>
        INamedValueCollection IHavePossibleValues.PossibleValues
        {
            get
            {
                return ((IHavePossibleValues) this).GetPossibleValues(null);
            }
        }

        /// <summary>
        /// Parents of the possible-values dependency labels, excluding self-dependencies and
        /// keeping each parent name once; deleted labels are not filtered out here.
        /// </summary>
        IParameterMetaDataCollection IParameterMetaData.DependsFromParameters_PossibleValues
        {
            get
            {
                RParameterMetaDataCollection prms = new RParameterMetaDataCollection();
                foreach (RDependedParameterLabel l in DependsOnParametersCollection)
                {
                        if ((!l.IsSelf) && (!prms.Exists("Name",
                            l.ParentParameter.Name)))
                        {
                            prms.Add(l.ParentParameter);
                        }
                }
                return prms;
            }
        }

        /// <summary>
        /// Pass-through to the metadata's list of parameters whose defaults depend on this one.
        /// </summary>
        public IParameterMetaDataCollection DefaultDependentParameters
        {
            get
            {
                return ParameterMetaData.DefaultDependentParameters;
            }
        }
        
        /// <summary>
        /// Pass-through to the metadata's list of parameters this default depends on;
        /// GetDefaultValues checks its count.
        /// </summary>
        public IParameterMetaDataCollection DefaultDependsFromParameters
        {
            get
            {
                return ParameterMetaData.DefaultDependsFromParameters;
            }
        }

        /// <summary>
        /// Pass-through to the metadata's list of parameters whose possible values depend on this
        /// one.
        /// </summary>
        public IParameterMetaDataCollection DependentParametersPossibleValues
        {
            get
            {
                return ParameterMetaData.DependentParametersPossibleValues;
            }
        }

        public bool HasMaxValue
        {
            get
            {
                return ParameterMetaData.HasMaxValue;
            }
        }
        public bool HasMinValue
        {
            get
            {
                return ParameterMetaData.HasMinValue;
            }
        }

        /// <summary>
        /// Id or short name of the report referenced by a Report-typed parameter. The setter drops
        /// the resolved report and the cached child parameters so both are resolved again from the
        /// new id.
        /// </summary>
        [RSavedProperty("", "ParamReport")]
        public string ParamReportShortNameOrTypeId
        {
            get
            {
                return _parameterMetaData.ParamReportId;
            }
            set
            {
                _parameterMetaData.ParamReportId = value;
                _parameterMetaData.ParamReport = null;
                _childParameters = null;
                NotifyPropertyChanged(() => ParamReport);
                NotifyPropertyChanged(() => ParamReportShortNameOrTypeId);
            }
        }

        /// <summary>
        /// Resolution happens inside the metadata; a failure is recorded as a non-blocking error
        /// and null is returned.
        /// </summary>
        public IReport ParamReport
        {
            get
            {
                IReport ret = null;
                try
                {
                    ret = _parameterMetaData.ParamReport;
                    RemoveError("ParamReport");
                }
                catch (Exception ex)
                {
                    AddError("ParamReport", "", false, ex.Message);
                }
                return ret;
            }
            // A non-null report sets both the id, taken from its ShortName, and the resolved
            // object; null clears only the id.
            set
            {
                if (value != null)
                {
                    _parameterMetaData.ParamReportId = value.ShortName;
                    _parameterMetaData.ParamReport = value;
                }
                else 
                {
                    _parameterMetaData.ParamReportId = null;
                }
                NotifyPropertyChanged(() => ParamReport);
                NotifyPropertyChanged(() => ParamReportShortNameOrTypeId);
            }
        }

        private string _signParameterComment;
        [RSavedProperty()]
        public string SignParameterComment
        {
            get
            {
                return _signParameterComment;
            }
            set
            {
                _signParameterComment = value;
                RaisePropertyChanged(() => SignParameterComment);
            }
        }

        /// <summary>
        /// Cached child parameters of a Report-typed parameter; cleared when the referenced report
        /// id changes.
        /// </summary>
        private IParameterMetaDataCollection _childParameters;

        /// <summary>
        /// Built once, under the lock on SyncObject, from the parameters of the referenced report's
        /// SQL expression; an unresolved report gives an empty collection that stays cached. For
        /// types other than Report the field is returned as it is.
        /// </summary>
        IParameterMetaDataCollection IParameterMetaData.ChildParameters
        {
            get
            {
                if (ParameterType == CYDALIXParameterType.Report
                && _childParameters == null)
                {
                    lock(SyncObject)
                    {
                        if (_childParameters == null)
                        {
                            var r = new RParameterMetaDataCollection();
                            IReport rep = this.ParamReport;
                            if (rep != null)
                            {
                                foreach (var p in rep.SqlExpression.Parameters)
                                {
                                    var rrp = p as RReportParameter;
                                    if (rrp != null)
                                    {
                                        r.Add(rrp);
                                    }
                                    else
                                    {
                                        r.Add(p);
                                    }
                                }
                            }
                            _childParameters = r;
                        }
                    }
                }
                return _childParameters;
            }
        }

        /// <summary>
        /// Lazily created mapping collection; stays null for parameters that are not Report-typed.
        /// </summary>
        private RBaseViewObjCollection<RReportReportMapping> _reportParamMappingCollection;

        /// <summary>
        /// Mappings between this parameter's referenced report and other parameters; null unless
        /// the type is Report, which VirtDelete and OldValidate take into account.
        /// </summary>
        [LoadedCollection]
        public
            RBaseViewObjCollection<RReportReportMapping> ReportParamMappingCollection
        {
            get
            {
                if (_reportParamMappingCollection == null)
                {
                    if (ParameterType == CYDALIXParameterType.Report)
                    {
                        this._reportParamMappingCollection = new RBaseViewObjCollection
                            <RReportReportMapping>();
                    }
                }
                return _reportParamMappingCollection;
            }
        }

        /// <summary>
        /// Cached result of SlaveParametersCollection, computed on first read.
        /// </summary>
        private IParameterMetaDataCollection _slaveParametersCollection;

        /// <summary>
        /// For a parameter that is not Report-typed, collects the distinct targets, by name, of
        /// every parameter-sourced mapping in the report's Report-typed parameters whose source is
        /// this parameter. A Report-typed parameter gets null. The result is computed once and not
        /// rebuilt when mappings change.
        /// </summary>
        public IParameterMetaDataCollection SlaveParametersCollection
        {
            get
            {

                if (_slaveParametersCollection == null)
                {
                    RParameterMetaDataCollection coll = null;
                    if (ParameterType != CYDALIXParameterType.Report)
                    {
                        coll = new RParameterMetaDataCollection();
                        foreach (RReportParameter parent in Report.Parameters)
                        {
                            if (parent.ParameterType == CYDALIXParameterType.Report)
                            {
                                foreach (RReportReportMapping map in parent.ReportParamMappingCollection)
                                {
                                    if (map.SourceType == ReportMappingSourceType.Parameter
                                        && (map.SourceParameter != null)
                                        && (map.SourceParameter.Name == this.Name)
                                        && (map.TargetParameter != null))
                                    {
                                        IParameterMetaData parameter = coll.FindByName(map.TargetParameter.Name);
                                        if (parameter == null)
                                        {
                                            coll.Add(map.TargetParameter);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    _slaveParametersCollection = coll;
                }
                return _slaveParametersCollection;
            }
        }


        /// <summary>
        /// IsGeneral alone forces saving. The '|' operators bind tighter than '||' and do not
        /// short-circuit, so when IsGeneral is false every collection's Changed is read.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                bool ret = IsGeneral
                           || base.NeedToSave
                           | ParameterLabelCollection.Changed
                           | DependsOnParametersCollection.Changed
                           | MinDependsOnParametersCollection.Changed
                           | MaxDependsOnParametersCollection.Changed
                           | DefaultDependsOnParametersCollection.Changed;

                return ret;
            }
        }

        /// <summary>
        /// After the base flag is set, every parameter of the report resets the available
        /// parameters of its four label collections and deletes the labels whose parent is this
        /// parameter. This runs whether the value is true or false; the own main-query labels are
        /// marked deleted only when the value is true.
        /// </summary>
        new public bool Deleted
        {
            get
            {
                return base.Deleted;
            }
            set
            {
                base.Deleted = value;
                foreach (RReportParameter parameter in this.Report.Parameters)
                {
                    foreach (RDependedParameterLabel label in parameter.DependsOnParametersCollection)
                    {
                        label.ResetAvaiableParameters();
                        if (label.ParentParameter != null
                            && label.ParentParameter.Equals(this))
                        {
                            label.Deleted = true;
                        }
                    }
                    foreach (RDependedParameterLabel label in parameter.MinDependsOnParametersCollection)
                    {
                        label.ResetAvaiableParameters();
                        if (label.ParentParameter != null
                            && label.ParentParameter.Equals(this))
                        {
                            label.Deleted = true;
                        }
                    }
                    foreach (RDependedParameterLabel label in parameter.MaxDependsOnParametersCollection)
                    {
                        label.ResetAvaiableParameters();
                        if (label.ParentParameter != null
                            && label.ParentParameter.Equals(this))
                        {
                            label.Deleted = true;
                        }
                    }
                    foreach (RDependedParameterLabel label in parameter.DefaultDependsOnParametersCollection)
                    {
                        label.ResetAvaiableParameters();
                        if (label.ParentParameter != null
                            && label.ParentParameter.Equals(this))
                        {
                            label.Deleted = true;
                        }
                    }
                }
                if (Deleted)
                {
                    ParameterLabelCollection.MarkDeleted();
                }
                NotifyPropertyChanged("Chanded");
            }
        }

        /// <summary>
        /// Compiles the text expressions into the metadata and resets both value caches, so it must
        /// run after those texts change and before runtime values are read. Only the mode in use is
        /// compiled: possible values without range, min and max with range, leaving the other
        /// mode's compiled expressions as they were. The child parameters are copied without
        /// duplicate names.
        /// </summary>
        internal void SetParameterMetadata()
        {
            _sqlColPossibleValuesCached = null;
            _defaultValues = null;
            if (!UseRange)
            {
                string possibleValues = PossibleValuesExpression.RemoveSqlComment();
                if (!string.IsNullOrWhiteSpace(possibleValues))
                {
                    _parameterMetaData.PossibleValuesExpression = MakeExpression(PossibleValuesExpression);
                    var queryExpression = _parameterMetaData.PossibleValuesExpression as CydaLixQueryExpression;
                    if (queryExpression != null)
                    {
                        queryExpression.ObjectIDColumnName = ObjectIDColumnName;
                    }
                }
                else
                {
                    _parameterMetaData.PossibleValuesExpression = RExpression.Empty;
                }
            }
            else
            {
                _parameterMetaData.MinValuesExpression = MakeExpression(MinValueExpression);
                _parameterMetaData.MaxValuesExpression = MakeExpression(MaxValueExpression);
            }
            _parameterMetaData.DefaultValueExpression = MakeExpression(DefaultValueExpression);
            _parameterMetaData.Mask = Mask;
            _parameterMetaData.ParameterType = ConvertTypeParameterType(ParameterType);
            _parameterMetaData.ChildParameters.Clear();
            if (ParameterType == CYDALIXParameterType.Report)
            {
                foreach (IParameterMetaData child in ((IParameterMetaData) this).ChildParameters)
                {
                    if (!_parameterMetaData.ChildParameters.Exists("Name", child.Name))
                    {
                        _parameterMetaData.ChildParameters.Add(child);
                    }
                }
            }
        }

        /// <summary>
        /// Removes SQL comments first; blank text gives the shared RExpression.Empty instance,
        /// which GetSimpleDefaultValues tests by reference. Text containing SELECT in any case
        /// becomes a query expression, anything else a string expression, and each gets a display
        /// name built from the parameter and report names.
        /// </summary>
        private RExpression MakeExpression(string expression)
        {
            RExpression ret = RExpression.Empty;
            expression = expression.RemoveSqlComment();
            if (!string.IsNullOrWhiteSpace(expression))
            {
                if (expression.Contains("SELECT", StringComparison.InvariantCultureIgnoreCase))
                {
                    ret = new CydaLixQueryExpression(expression);
                }
                else
                {
                    ret = new RStringExpression(expression);
                }
                ret.Name = string.Format("Допустимые значения параметра '{0}' в отчете '{1}'",
                    Name, this.Report.ShortName);
            }
            return ret;
        }

        /// <summary>
        /// Deletes the labels of all five collections and any report mappings through the same
        /// provider before the parameter row itself.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            foreach (RReportParameterRelatation label in ParameterLabelCollection)
            {
                label.Delete(provider);
            }
            foreach (RDependedParameterLabel label in DependsOnParametersCollection)
            {
                label.Delete(provider);
            }
            foreach (RDependedParameterLabel label in MaxDependsOnParametersCollection)
            {
                label.Delete(provider);
            }
            foreach (RDependedParameterLabel label in MinDependsOnParametersCollection)
            {
                label.Delete(provider);
            }
            foreach (RDependedParameterLabel label in DefaultDependsOnParametersCollection)
            {
                label.Delete(provider);
            }
            if (ReportParamMappingCollection != null)
            {
                foreach (RReportReportMapping map in ReportParamMappingCollection)
                {
                    map.Delete(provider);
                }
            }
            var adapter = new SaveReportParameterAdapter(this);
            adapter.Deleted = true;
            adapter.Execute(provider);
        }

        /// <summary>
        /// Reads the parameter from a database row. The order matters: Name comes before Caption so
        /// a null caption can fall back to it, the type before R02REPT so the type setter's
        /// clearing of ParamReport does not undo the referenced report, and SetQuery spreads
        /// R02SQLQ over the expression properties. New is cleared before SetParameterMetadata
        /// compiles the loaded texts.
        /// </summary>
        protected override void VirtLoad(IDataRecord row)
        {
            _generalId = Convert.ToDecimal(row["parId"]);
            object value;
            if (_generalId == 0)
            {
                IsGeneral = false;
            }
            else
            {
                IsGeneral = true;
                value = row["GenName"];
                if (value != DBNull.Value)
                {
                    GeneralParamName = value.ToString().Trim();
                }
            }
            this.ID = Convert.ToDecimal(row["R02PRID"]);
            value = row["R02NAME"];
            if (value != DBNull.Value)
            {
                Name = value.ToString().Trim();
            }
            value = row["R02DESC"];
            if (value != DBNull.Value)
            {
                Caption = Convert.ToString(value);
            }
            else
            {
                Caption = Name;
            }
            value = row["R02TYPE"];
            if (value != DBNull.Value)
            {
                short type = Convert.ToInt16(value);
                ParameterType = (CYDALIXParameterType) type;
            }
            value = row["R02ORDN"];
            if (value != DBNull.Value)
            {
                OrderNumber = Convert.ToInt32(value);
                InitialOrderNumber = OrderNumber;
            }
            int visibility = Convert.ToInt32(row["R02VSBL"]);
            // The int is reinterpreted as uint so every bit pattern, including negative values, is
            // kept as flags.
            Flags = (RReportParameterFlags) (uint) visibility;
            value = row["R02GRUP"];
            if (value != DBNull.Value)
            {
                ParameterGroup = value.ToString();
            }
            value = row["R02VFLD"];
            if (value != DBNull.Value)
            {
                ObjectIDColumnName = (value as string).ToUpper();
            }
            else
            {
                ObjectIDColumnName = "";
            }
            value = row["R02MASK"];
            if (value != DBNull.Value)
            {
                Mask = value.ToString();
            }
            value = row["R02REPT"];
            if (value != DBNull.Value && !string.IsNullOrEmpty(value.ToString()))
            {
                ParamReportShortNameOrTypeId = value.ToString();
            }
            value = row["R02SQLQ"];
            if (value != DBNull.Value)
            {
                SetQuery((string) value);
            }
            value = row["R02DEFV"];
            if (value != DBNull.Value)
            {
                CenturaPresentation = value.ToString();
            }
            New = false;
            SetParameterMetadata();
            if (ForEdit)
            {
                SavedPropColl.SetDinProp(this);
            }
        }

        /// <summary>
        /// Saves when new, changed or general, then adopts the id returned by the adapter; the id
        /// is assigned while New is temporarily true and New is restored afterwards. The main-query
        /// labels are saved in every case.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            if (New || Changed || IsGeneral)
            {
                var adapter = new SaveReportParameterAdapter(this);
                adapter.Execute(pConnection);
                if (this.ID != adapter.ID)
                {
                    bool isNew = New;
                    New = true;
                    this.ID = adapter.ID;
                    New = isNew;
                }
            }
            ParameterLabelCollection.Save(pConnection);
        }

        /// <summary>
        /// Name of the filter control to use: a query for possible values gives a combo box for a
        /// single value and a list box otherwise, a Date parameter gives a date picker, everything
        /// else a text box.
        /// </summary>
        private string GetDefaultXAMLFilterControl()
        {
            string control = "RTextBoxFilter";
            if (ParameterMetaData.PossibleValuesExpression is CydaLixQueryExpression)
            {
                if (ParameterMetaData.OnlyOneValue)
                {
                    control = "RComboBoxFilter";
                }
                else
                {
                    control = "RListBoxFilter";
                }
            }
            else if (ParameterType == CYDALIXParameterType.Date)
            {
                control = "RDatePickerFilter";
            }
            return control;
        }

        /// <summary>
        /// Name of the form control, chosen by the same rules as the filter control.
        /// </summary>
        private string GetDefaultXAMLFormControl()
        {
            string control = "TextBox";
            if (ParameterMetaData.PossibleValuesExpression is CydaLixQueryExpression)
            {
                if (ParameterMetaData.OnlyOneValue)
                {
                    control = "ComboBox";
                }
                else
                {
                    control = "xx:RListBox";
                }
            }
            else if (ParameterType == CYDALIXParameterType.Date)
            {
                control = "psit:RDatePicker";
            }
            return control;
        }

        /// <summary>
        /// Backing field for MainLabelsHasError.
        /// </summary>
        private bool _mainLabelsHasError;

        /// <summary>
        /// Setting the flag adds or removes a matching blocking error, so the error list follows
        /// the last validation of the main-query labels.
        /// </summary>
        public bool MainLabelsHasError
        {
            get
            {
                return _mainLabelsHasError;
            }
            set
            {
                this._mainLabelsHasError = value;
                if (_mainLabelsHasError)
                {
                    AddError("MainLabelsHasError", "MainLabelsHasError", true,
                        "Метки параметра для основного запроса содержат ошибку");
                }
                else 
                {
                    RemoveError("MainLabelsHasError", "MainLabelsHasError");
                }
                NotifyPropertyChanged("MainLabelsHasError");
            }
        }

        /// <summary>
        /// Backing field for DependedLabelsHasError.
        /// </summary>
        private bool _dependedLabelsHasError;

        /// <summary>
        /// Adds or removes the blocking error for the possible-values dependency labels.
        /// </summary>
        public bool DependedLabelsHasError
        {
            get
            {
                return _dependedLabelsHasError;
            }
            set
            {
                this._dependedLabelsHasError = value;
                if (_dependedLabelsHasError)
                {
                    AddError("DependedLabelsHasError", "DependedLabelsHasError", true,
                        "Метки зависимости параметра для допустимых значений содержат ошибку");
                }
                else 
                {
                    RemoveError("DependedLabelsHasError", "DependedLabelsHasError");  
                }
                NotifyPropertyChanged("DependedLabelsHasError");
            }
        }

        /// <summary>
        /// Backing field for MinDependedLabelsHasError.
        /// </summary>
        private bool _minMinDependedLabelsHasError;

        /// <summary>
        /// Adds or removes the blocking error for the minimum dependency labels.
        /// </summary>
        public bool MinDependedLabelsHasError
        {
            get
            {
                return _minMinDependedLabelsHasError;
            }
            set
            {
                this._minMinDependedLabelsHasError = value;
                if (_minMinDependedLabelsHasError)
                {
                    AddError("MinDependedLabelsHasError", "MinDependedLabelsHasError", true,
                        "Метки зависимости параметра для минимального значения содержат ошибку");
                }
                else 
                {
                    RemoveError("MinDependedLabelsHasError", "MinDependedLabelsHasError");
                }
                NotifyPropertyChanged("MinDependedLabelsHasError");
            }
        }

        /// <summary>
        /// Backing field for MaxDependedLabelsHasError.
        /// </summary>
        private bool _maxDependedLabelsHasError;

        /// <summary>
        /// Adds or removes the blocking error for the maximum dependency labels.
        /// </summary>
        public bool MaxDependedLabelsHasError
        {
            get
            {
                return _maxDependedLabelsHasError;
            }
            set
            {
                this._maxDependedLabelsHasError = value;
                if (_maxDependedLabelsHasError)
                {
                    AddError("MaxDependedLabelsHasError", "MaxDependedLabelsHasError", true,
                        "Метки зависимости параметра для максимального значения содержат ошибку");
                }
                else 
                {
                    RemoveError("MaxDependedLabelsHasError", "MaxDependedLabelsHasError"); 
                }
                NotifyPropertyChanged("MaxDependedLabelsHasError");
            }
        }

        /// <summary>
        /// Backing field for DefaultDependedLabelsHasError.
        /// </summary>
        private bool _defaultDependedLabelsHasError;

        /// <summary>
        /// Adds or removes the blocking error for the default-value dependency labels.
        /// </summary>
        public bool DefaultDependedLabelsHasError
        {
            get
            {
                return _defaultDependedLabelsHasError;
            }
            set
            {
                this._defaultDependedLabelsHasError = value;
                if (_defaultDependedLabelsHasError)
                {
                    AddError("DefaultDependedLabelsHasError", "DefaultDependedLabelsHasError", true,
                        "Метки зависимости параметра для значения по умолчанию содержат ошибку");
                }
                else 
                {
                    RemoveError("DefaultDependedLabelsHasError", "DefaultDependedLabelsHasError");  
                }
                NotifyPropertyChanged("DefaultDependedLabelsHasError");
            }
        }

        /// <summary>
        /// Every label collection is validated, even after an earlier one failed, so all error
        /// flags are refreshed. The returned value is the AND of the base result and the main,
        /// depended, min and max label checks.
        /// </summary>
        public override bool OldValidate()
        {
            var r = base.OldValidate();
            MainLabelsHasError = !ParameterLabelCollection.Validate();
            if (ParameterType == CYDALIXParameterType.Report)
            {
                ReportParamMappingCollection.Validate();
            }
            DependedLabelsHasError = !DependsOnParametersCollection.Validate();
            MinDependedLabelsHasError = !MinDependsOnParametersCollection.Validate();
            MaxDependedLabelsHasError = !MaxDependsOnParametersCollection.Validate();
            DefaultDependedLabelsHasError =
                !DefaultDependsOnParametersCollection.Validate();
            return r &&
                   !MainLabelsHasError && !DependedLabelsHasError
                   && !MinDependedLabelsHasError && !MaxDependedLabelsHasError;
        }

        /// <summary>
        /// Re-runs the name checks and the role uniqueness check; both need the report to be set.
        /// </summary>
        public override void ValidateProp()
        {
            TestField("Name", _report.Parameters, true, 30);
            ValidateFlag(true);
        }

        /// <summary>
        /// Loads the parameter from the XML string of its export.
        /// </summary>
        public void GetFromXml(string xml)
        {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            document.LoadXml(xml);
            LoadFromXmlNode(document.DocumentElement);
        }

        /// <summary>
        /// After the base load, a general parameter takes its value column, query text and
        /// presentation from the shared definition in table r02, matched by GeneralId or
        /// GeneralParamName with r02rtcd equal to 0. Each returned row overwrites the previous one,
        /// so the last row wins.
        /// </summary>
        public override void LoadFromXmlNode(System.Xml.XmlNode root)
        {
            base.LoadFromXmlNode(root);
            if (IsGeneral)
            {
                var l = SqlHelper.ExecuteSelect(
                    @"select  r02vfld, r02sqlq, r02defv
from  r02 
where r02rtcd = 0 And (r02prid=:GeneralId or r02Name=:GeneralParamName)",
                    new NamedValue(GeneralId, "GeneralId"),
                    new NamedValue(GeneralParamName, "GeneralParamName"));
                foreach (var row in l)
                {
                    ObjectIDColumnName = row["R02VFLD"].ToString();
                    SetQuery(row["R02SQLQ"].ToString());
                    CenturaPresentation = row["R02DEFV"].ToString();
                }
            }
        }

        /// <summary>
        /// Converts enum attributes from their text by Enum.Parse; Flags goes through its setter so
        /// the metadata is updated. Attributes of other types are ignored here.
        /// </summary>
        protected override void SetSpecialAttribute(string name, string TypeName, string val)
        {
            if (TypeName == "RReportParameterFlags")
            {
                Flags=(RReportParameterFlags) Enum.Parse(typeof (RReportParameterFlags), val);
            }
            else
            {
                if (TypeName == "CYDALIXParameterType")
                {
                    ParameterType = (CYDALIXParameterType) Enum.Parse(typeof (CYDALIXParameterType), val);
                }
            }
        }

        /// <summary>
        /// Ensures at most one non-deleted parameter in the report has the ObjectID role and at
        /// most one the ObjectType role. With first true every non-deleted parameter, this one
        /// included, repeats the check with first false, so errors on the others are refreshed too.
        /// When both roles clash, only the ObjectID message is recorded. A deleted parameter is
        /// skipped.
        /// </summary>
        public void ValidateFlag(bool first)
        {
            if(Deleted)
            {
                return;
            }
            bool one = true;
            bool two = true;
            foreach (RReportParameter p in this._report.Parameters)
            {
                if (!p.Deleted)
                {
                    if (first)
                    {
                        p.ValidateFlag(false);
                    }
                    if (!p.Equals(this))
                    {
                        if ((p.ParameterRole == CydaLixParameterRole.ObjectID) 
                            && (this.ParameterRole == CydaLixParameterRole.ObjectID))
                        {
                            one = false;
                        }
                        if ((p.ParameterRole == CydaLixParameterRole.ObjectType)
                                  && (this.ParameterRole == CydaLixParameterRole.ObjectType))
                        {
                            two = false;
                        }
                    }
                }

            }
            if (!one || !two)
            {
                if (!one)
                {
                    this.AddError("ParameterRole", "ParameterRole", true,
                        "Только один параметр может быть помечен как \"Идентификатор объекта\"");
                }
                else
                {
                    this.AddError("ParameterRole", "ParameterRole", true,
                        "Только один параметр может быть помечен как \"Тип объекта\"");
                }
            }
            else
            {
                this.RemoveError("ParameterRole", "ParameterRole");
            }
        }

        /// <summary>
        /// A Query node is split by SetQuery; a Tokens node replaces the main-query labels with
        /// those child nodes whose Type attribute is 1, a missing attribute counting as 0.
        /// </summary>
        protected override void SetNodes(XmlNode Node)
        {
            if (Node.Name == "Query")
            {
                SetQuery(Node.InnerText);
            }
            else if (Node.Name == "Tokens")
            {
                ParameterLabelCollection.Clear();
                foreach (XmlNode n in Node.ChildNodes)
                {
                    int type = (Convert.ToInt32(XMLHelper.GetAttrDecimal(n, "Type", 0)));
                    if (1 == type)
                    {
                        var l = new RReportParameterLabel(this,false);
                        l.LoadFromXmlNode(n);
                        ParameterLabelCollection.Add(l);
                    }
                }
            }
        }

        /// <summary>
        /// Newline markers are converted first, then the text is split on '¤' into up to eleven
        /// positional fields: possible values, default, minimum, maximum, selection report, its
        /// column, sign comment, selection parameter string and the mandatory, visible and editable
        /// conditions. Missing trailing fields leave those properties unchanged, so "select ...¤5"
        /// sets only the possible values and a default of "5". The report name is set before the
        /// column and parameter string so their checks see the new report.
        /// </summary>
        internal void SetQuery(string sQuery)
        {
            sQuery = sQuery.Replace(CydaLixReport.CenturaNewLine, CydaLixReport.CSharpNewLine);
            string[] ss = sQuery.Split('¤');
            PossibleValuesExpression = ss[0].Trim();
            if (ss.Length > 1)
            {
                DefaultValueExpression = ss[1].Trim();
            }
            if (ss.Length > 2)
            {
                MinValueExpression = ss[2].Trim();
            }
            if (ss.Length > 3)
            {
                MaxValueExpression = ss[3].Trim();
            }
            if (ss.Length > 4)
            {
                SelectValuesReportName = ss[4].Trim();
            }
            if (ss.Length > 5)
            {
                SelectValuesReportColumnName = ss[5].Trim();
            }
            if (ss.Length > 6)
            {
                SignParameterComment = ss[6].Trim();
            }
            if (ss.Length > 7)
            {
                SelectValuesReportParameterString = ss[7].Trim();
            }
            if (ss.Length > 8)
            {
                MandatoryCondition = ss[8].Trim();
            }
            if (ss.Length > 9)
            {
                VisibleCondition = ss[9].Trim();
            }
            if (ss.Length > 10)
            {
                EditableCondition = ss[10].Trim();
            }

            
        }

        /// <summary>
        /// For each constant mapping, the child parameter of the runtime parameter whose name
        /// equals the mapping's destination is marked as slave and gets the mapping's source text
        /// as its values; only the first child with that name is updated.
        /// </summary>
        public void SetConstantForChaildParameters(IsqlParameter sqlParameter)
        {
            CydaLixParameter par = sqlParameter as CydaLixParameter;
            foreach (RReportReportMapping map in ReportParamMappingCollection)
            {
                if (map.SourceType == ReportMappingSourceType.Constant)
                {
                    foreach (CydaLixParameter childParameter in par.ChildParameters)
                    {
                        if (childParameter.Name == map.DestinationParameterName)
                        {
                            childParameter.IsSlave = true;
                            childParameter.Values.ValuesStr = map.Source;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Description as seen by the variable list; the same as Caption.
        /// </summary>
        public string Description
        {
            get { return Caption; }
        }

        /// <summary>
        /// Returns a new empty collection on every read.
        /// </summary>
        public ICollection<IExecutingExpression> Expressions
        {
            get { return new Collection<IExecutingExpression>(); }
        }
        public string GroupName
        {
            get { return "Параметр отчета"; }
        }

        /// <summary>
        /// Comparability is decided by the domains of the two descriptions.
        /// </summary>
        public bool IsComparableWith(INamedValueDescription namedValueDescription)
        {
            return Domain.IsComparableWith(namedValueDescription.Domain);
        }



        /// <summary>
        /// Two parameters of the same runtime type count as equal when their names match; otherwise
        /// the base Equals decides.
        /// </summary>
        public override bool SimpleEquals(object obj)
        {
            bool ret = false;
            if (obj != null
                && (this.GetType() == obj.GetType()))
            {
                var op = obj as RReportParameter;
                if (this.Name == op.Name)
                {
                    ret = true;
                }
                else
                {
                    ret = base.Equals(obj);
                }
            }
            return ret;
        }

        /// <summary>
        /// Compares with another object while leaving the ID property out of the comparison.
        /// </summary>
        protected override ICompareResult VirtCompare(IComparableObject obj)
        {
            return base.VirtCompare(obj, new List<string>() { "ID" });
        }

        public override string ToString()
        {
            return base.ToString() + " " + Name;
        }

        /// <summary>
        /// Writes the saved properties and then the five label collections in a fixed order.
        /// </summary>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            this.AppendToXMLVGKProperties(parent);
            parent.AppendCollection(() => this.ParameterLabelCollection);
            parent.AppendCollection(() => this.DependsOnParametersCollection);
            parent.AppendCollection(() => this.DefaultDependsOnParametersCollection);
            parent.AppendCollection(() => this.MinDependsOnParametersCollection);
            parent.AppendCollection(() => this.MaxDependsOnParametersCollection);
            return parent;
        }

        /// <summary>
        /// Reads the properties and then the label collections; the possible-values labels use the
        /// default loading overload, the other four are created as labels owned by this parameter.
        /// </summary>
        protected override void VirtLoadFromXML(XmlNode parent)
        {
            this.LoadPropertiesFromXml(parent);
            parent.LoadCollection(() => this.DependsOnParametersCollection); 
            parent.LoadCollection(() => this.ParameterLabelCollection, typeof(RReportParameterLabel), this, false);
            parent.LoadCollection(() => this.DefaultDependsOnParametersCollection, typeof(RDependedParameterLabel), this, false);
            parent.LoadCollection(() => this.MinDependsOnParametersCollection, typeof(RDependedParameterLabel), this, false);
            parent.LoadCollection(() => this.MaxDependsOnParametersCollection, typeof(RDependedParameterLabel), this, false);
        }
    }
}
