/*
 * Links a report-type parameter of a source report to a parameter of the report it opens, and
 * keeps three views of one mapping in step. The first is the parameter matched by Name. The second
 * is the destination parameter named in DestinationParameterName on the target report. The third
 * is the source kind, held both as SourceType and as bits in Flags. TargetReport is derived lazily
 * from the matched parameter's ParamReport, and TargetParameter and SourceParameter are looked up
 * by name on first read and cached; failed lookups are recorded through AddError instead of
 * throwing. SaveReportTransitionAdaprter separately packs a report transition into the parameters
 * of a save service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Маппинг для ReportTransition
    /// </summary>
    public class RReportReportMapping : RReportMapping, IReportReportMapping
    {
        #region Закрытые поля 

        /// <summary>
        /// The matched parameter of the source report, set by the constructor or by the Name
        /// setter; TargetReport is derived from it.
        /// </summary>
        private RReportParameter tParameter;

        /// <summary>
        /// Cached target report, filled either explicitly by the constructor or lazily from
        /// tParameter.ParamReport on first read.
        /// </summary>
        private IReport _targetReport;

        
        #endregion Закрытые поля

        #region Информационные свойства 
        [RSavedProperty("Name")]
        public string Name
        {
            get
            {
                // Null until a parameter has been matched, for example on an object built by the
                // loading constructor before VirtLoad runs.
                if (tParameter != null)
                    return tParameter.Name;
                else
                    return null;
            }
            private set
            {
                // Scans the source report's parameters for an exact, case-sensitive name match and
                // keeps the first one found.
                foreach (RReportParameter p in Report.Parameters)
                {
                    if (p.Name == value)
                    {
                        tParameter = p;
                        break;
                    }
                }
                // A name that matches none of them leaves the parameter as it was and records an error.
                if (tParameter == null || tParameter.Name != value)
                    AddError("Name", "innerParam", true,
                        "в отчете " + Report.ShortName + " не найден целевой параметр " + value);
            }
        }
        /// <summary>The report-type parameter of this report that the mapping belongs to</summary>
        internal RReportParameter Parameter { get { return tParameter; } }

        [RSavedProperty("DestinationParameterName")]
        public override string DestinationParameterName
        {
            // When the target parameter can be resolved its actual name is returned, otherwise the
            // raw stored name; reading TargetParameter here may itself run a lookup and record an
            // error.
            get
            {
                if (TargetReport != null && TargetParameter != null)
                    return TargetParameter.Name;
                else
                    return base.DestinationParameterName;
            }
            set
            {
                // The raw name is stored first so it is kept even when no target report is known
                // yet or the lookup below fails.
                base.DestinationParameterName = value;
                if (!string.IsNullOrEmpty(base.DestinationParameterName) && TargetReport != null)
                {
                    List<object> L = TargetReport.Parameters.Find("Name", base.DestinationParameterName);
                    // Exactly one match is required here; zero matches, or several parameters
                    // sharing the name, record an error and leave TargetParameter unchanged.
                    // Assigning TargetParameter writes the found name back to the base property.
                    if (L.Count == 1)
                    {
                        TargetParameter = L[0] as RReportParameter;
                    }
                    else
                        AddError("DestinationParameterName", "innerParam", true,
                          "в отчете " + TargetReport.ShortName + " не найден целевой параметр " + base.DestinationParameterName);
                }
            }
        }
        /// <summary>
        /// Report
        /// </summary>
        public IReport TargetReport
        {
            get
            {
                // Lazy fallback: a mapping built by the loading constructor gets its target report
                // once Name has matched a parameter.
                if (_targetReport == null && tParameter != null)
                {
                    _targetReport = tParameter.ParamReport;
                }
                return _targetReport;
            }
            private set
            {
                _targetReport = value;
                RaisePropertyChanged(() => TargetReport);
            }
        }


        #endregion


        #region Свойства заполнения маппинга

        /// <summary>
        /// Kept in step with the MapParam and MapColumn bits of Flags: the SourceType setter writes
        /// the bits, and the Flags setter derives this field from them.
        /// </summary>
        private ReportMappingSourceType _sourceType;

        public ReportMappingSourceType SourceType 
        { 
            get
            {
                return _sourceType;
            }
            set
            {
                _sourceType = value;
                // Parameter sets MapParam and clears MapColumn; Column clears MapParam and sets
                // MapColumn; Empty clears both bits.
                if (_sourceType == ReportMappingSourceType.Parameter)
                {
                    base.Flags = (int)QUARATOR.Core.BitUtility.SetFlag((RReportTransitionMappingFlags)base.Flags, RReportTransitionMappingFlags.MapParam, true);
                    base.Flags = (int)QUARATOR.Core.BitUtility.SetFlag((RReportTransitionMappingFlags)base.Flags, RReportTransitionMappingFlags.MapColumn, false);
                }
                else
                {
                    base.Flags = (int)QUARATOR.Core.BitUtility.SetFlag((RReportTransitionMappingFlags)base.Flags, RReportTransitionMappingFlags.MapParam, false);
                    base.Flags = (int)QUARATOR.Core.BitUtility.SetFlag((RReportTransitionMappingFlags)base.Flags, RReportTransitionMappingFlags.MapColumn, _sourceType == ReportMappingSourceType.Column);
                }
                NotifyPropertyChanged(() => SourceType);
            }
        }

        private IReportParameter _targetParameter;
        /// <summary>
        /// Параметр целевого отчета (TargetReport), в который передается значение 
        /// </summary>
        public IReportParameter TargetParameter
        {
            get
            {
                // Resolved on first read only when a target report and a non-blank destination
                // name are both known, taking the first match. A miss is not cached, so every
                // later read repeats the search and records the error again.
                if ((_targetParameter == null) && TargetReport != null && !string.IsNullOrWhiteSpace(base.DestinationParameterName))
                {
                    List<object> L = TargetReport.Parameters.Find("Name", base.DestinationParameterName);
                    if (L.Count > 0)
                    {
                        _targetParameter = L[0] as IReportParameter;
                    }
                    else
                        AddError("target", "", false,
                           "Ошибка описания маппинга в отчете  " + TargetReport.ShortName + " не найден параметр с именем " + base.DestinationParameterName);
                }
                return _targetParameter;
            }
            set
            {
                // Writes the base name directly, bypassing the overridden DestinationParameterName
                // setter, so no second lookup runs; null clears the stored name.
                _targetParameter = value;
                if (value != null)
                    base.DestinationParameterName = _targetParameter.Name;
                else
                    base.DestinationParameterName = null;
            }
        }

        private IReportParameter _sourceParameter;
        /// <summary>
        /// Параметр исходного отчета (Report), из которого берется значение
        /// </summary>
        public IReportParameter SourceParameter
        {
            get
            {
                // Only a mapping whose source is a parameter resolves one; for Column or Empty
                // sources this stays null. The name comes from Source and is searched among the
                // source report's parameters, and a miss is not cached, as with TargetParameter.
                if (_sourceParameter == null && SourceType == ReportMappingSourceType.Parameter)
                {
                    List<object> L = Report.Parameters.Find("Name", Source);
                    if (L.Count > 0)
                    {
                        _sourceParameter = L[0] as IReportParameter;
                    }
                    else
                        AddError("Source", "", false,
                           "Ошибка описания маппинга в отчете  " + Report.ShortName + " не найден параметр с именем " + Source);
                }
                return _sourceParameter;
            }
        }

        #endregion свойства заполнения маппинга

        [RSavedProperty("", "Flags")]
        public override int Flags
        {
            get
            {
                return base.Flags;
            }
            set
            {
                base.Flags = value;
                // MapParam takes precedence, so flags with both bits set give Parameter. The field
                // is written directly rather than through SourceType, so the incoming bits are not
                // rewritten and no change notification is raised.
                if (BitUtility.BitGet((RReportTransitionMappingFlags)base.Flags, RReportTransitionMappingFlags.MapParam))
                {
                    _sourceType = ReportMappingSourceType.Parameter;
                }
                else if (BitUtility.BitGet((RReportTransitionMappingFlags)base.Flags, RReportTransitionMappingFlags.MapColumn))
                {
                    _sourceType = ReportMappingSourceType.Column;
                }
                else
                {
                    _sourceType = ReportMappingSourceType.Empty;
                }
            }
        }

        [RSavedProperty("", "MappingType")]
        internal override int MappingType
        {
            get
            {
                return base.MappingType;
            }
            set
            {
                // The override only forwards to the base and carries the saved-property attribute.
                base.MappingType = value;
            }
        }
        [RSavedProperty("","Source")]
        public override string Source
        {
            get
            {
                return base.Source;
            }
            set
            {
                // Changing the source name drops the cached source parameter, so the next read of
                // SourceParameter looks it up again under the new name.
                base.Source = value;
                _sourceParameter = null;
                NotifyPropertyChanged(() => SourceParameter);
            }
        }

        #region Конструкторы/Деструкторы 
        /// <summary>
        /// Конструктор 
        /// </summary>
        /// <param name="report">Родительский объект</param>
        /// <param name="param">параметр целевого отчета</param>
        public RReportReportMapping(CydaLixReport report, RReportParameter param)
            : base(report)
        {
            // ForEdit is copied first because it decides whether the dynamic saved properties are
            // registered below.
            ForEdit = report.ForEdit;
            tParameter = param;
            if (ForEdit)
                SavedPropColl.SetDinProp(this);
            if (param != null)
            {
                // TargetReport is set before Name. The Name setter searches the source report's
                // parameters, and because tParameter already holds param, no error is recorded
                // even if that search finds nothing.
                TargetReport = param.ParamReport;
                Name = param.Name;
            }
        }
        /// <summary>
        /// Internal конструктор для загрузки объекта.
        /// </summary>
        /// <param name="report"></param>
        internal RReportReportMapping(CydaLixReport report)
            : base(report)
        {
            // Used when loading: tParameter and TargetReport stay empty until VirtLoad matches
            // Name from the record.
            ForEdit = report.ForEdit;
        }

        #endregion Конструкторы/Деструкторы

        #region protected 

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Nothing is written for a mapping that is neither new nor changed; after execution
            // the adapter's ID is copied back into ID.
            if (New || Changed)
            {
                SaveReportPatameterRelatationAdaprter A = new SaveReportPatameterRelatationAdaprter(this);
                A.Execute(pConnection);
                ID = A.ID;
            }
        }
        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Deletion reuses the save adapter with Deleted set, so one adapter class serves both
            // saving and deleting.
            new SaveReportPatameterRelatationAdaprter(this) { Deleted = true }.Execute(provider);
        }
        protected override void VirtLoad(IDataRecord rec)
        {

            // The parameter name column is read before the base load, so the matched parameter,
            // and through it TargetReport, exist by the time the inherited fields are loaded. A
            // DBNull column leaves the mapping without a matched parameter.
            object o = rec["r03tokn"];
            if (o != DBNull.Value)
            {
                Name = o.ToString();
            }
            base.VirtLoad(rec);
            
        }
        
        #endregion
    }

    /// <summary>
    /// Each property maps onto a parameter of the named save service for report transitions;
    /// ReportTransitionId is in-out, so a value can come back through ID.
    /// </summary>
    [RServiceName("REPORT_MANAGER.Save_Report_Transition", AutoAddErrorParam = true)]
    internal class SaveReportTransitionAdaprter : RExecServiceAdapter
    {
        [RServiceProperty("Deleted")]
        public bool Deleted { get; set; }
        [RServiceProperty("New")]
        public bool New { get; private set; }

        /// <summary>
        /// ReportID
        /// </summary>
        [RServiceProperty("ReportID")]
        public decimal ReportID { get; set; }
        /// <summary>
        /// TransitionName
        /// </summary>
        [RServiceProperty("TransitionName")]
        public string TransitionName { get; set; }
        /// <summary>
        /// Picture
        /// </summary>
        [RServiceProperty("Picture")]
        public string Picture { get; set; }

        [RServiceProperty("ReportTransitionId", DbParameterType.Decimal, Direction = ParameterDirection.InputOutput)]
        public decimal ID { get; private set; }
        [RServiceProperty("TransitionType")]
        public int TransitionType { get; private set; }
        [RServiceProperty("Flags")]
        public int Flags { get; private set; }

        [RServiceProperty("Target")]
        public string Target { get; set; }
        [RServiceProperty("TransitionCondition")]
        public string TransitionCondition { get; set; }
        [RServiceProperty("OrderNumber")]
        public int OrderNumber { get; set; }

        public SaveReportTransitionAdaprter(RReportTransition reportTransition)
        {
            TransitionName = reportTransition.Name;
            New = reportTransition.New;
            Deleted = reportTransition.Deleted;
            ReportID = reportTransition.Report.ID;
            ID = reportTransition.ID;
            Flags = reportTransition.Flags;
            TransitionType = (int)reportTransition.TransitionType;
            // Trailing '¤' characters are cut from the target before it is sent; a null target
            // leaves Target null.
            if (reportTransition.Target != null)
                Target = reportTransition.Target.TrimEnd('¤');
            Picture = reportTransition.Picture;
            TransitionCondition = reportTransition.TransionCondition;
            OrderNumber = reportTransition.OrderNumber;
        }
    }
    
}
