/*
 * Holds the rules that carry values along a report transition: each mapping names a Source, which
 * is a column or parameter of the owning report, and a destination parameter name, plus a numeric
 * mapping type and a bit-flag word. RReportMapping loads these fields from a data record and
 * compares mappings. RReportTransitionMapping ties a mapping to a transition and keeps SourceType,
 * the MapColumn/MapParam bits and MappingType consistent through setters that update one another.
 * Column and Param resolve Source lazily against the owning report and stay cached until Source
 * changes. Saving and deleting go through SaveReportPatameterRelatationAdaprter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Common;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Класс для работы с условием перехода
    /// </summary>
    public class RReportMapping : RReportChildObject
    {
        #region fields
        
        /// <summary>
        /// Source names the column or parameter that supplies the value, and the destination is the
        /// parameter that receives it; both start as empty strings, not null.
        /// </summary>
        string _source = string.Empty /* Откуда брать данные */,
        _destinationParameterName = string.Empty /* Куда попадает параметр */;

        int _mappingType,
            _flags;
        #endregion field

        #region properties
        /// <summary>
        /// The owning report; ChangeReport replaces it.
        /// </summary>
        public CydaLixReport Report { get { return _report; } }
        #region vitual properties
        [RSavedProperty("", "MappingType")]
        internal virtual int MappingType
        {
            get { return _mappingType; }
            set { _mappingType = value; }
        }

        [RSavedProperty("", "Flags")]
        public virtual int Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }

        [RSavedProperty("", "Source")]
        public virtual string Source
        {
            get { return _source; }
            set { this._source = value; NotifyPropertyChanged(() => this.Source); }
        }


        [RSavedProperty("", "DestinationParameterName")]
        public virtual string DestinationParameterName
        {
            get { return _destinationParameterName; }
            set { _destinationParameterName = value; NotifyPropertyChanged(() => this.DestinationParameterName); }
        }

        #endregion vitual
        #endregion properties
        public RReportMapping(CydaLixReport report)
            : base(report)
        {
        }

        /// <summary>
        /// Reads the R03 columns in a fixed order. DestinationParameterName and Flags go through
        /// their properties so subclass overrides run, and Flags is assigned before MappingType so
        /// the MappingType override can infer the source kind from the flag bits. Source is written
        /// straight to the field, bypassing its notification and any cache reset.
        /// </summary>
        protected override void VirtLoad(IDataRecord rec)
        {
            this.ID = Convert.ToDecimal(rec["R03RLID"]);
            Object obj = rec["R03COND"];
            if (obj != DBNull.Value)
                this._source = (string)obj;
            obj = rec["R03CFLD"];
            if (obj != DBNull.Value)
                this.DestinationParameterName = (string)obj;
            // Assigning Flags replaces the whole word, including any bit the
            // DestinationParameterName setter has just set; a null column keeps the current flags.
            obj = rec["R03FLAG"];
            if (obj != DBNull.Value)
                Flags = Convert.ToInt32(obj);
            // R03TYPE has no DBNull check, and Convert.ToInt32 throws InvalidCastException on
            // DBNull.
            MappingType = Convert.ToInt32(rec["R03TYPE"]);
            New = false;
            if (this.ForEdit)
                SavedPropColl.SetDinProp(this);
        }

        protected override void SetSpecialAttribute(string name, string TypeName, string val)
        {
        }

        /// <summary>
        /// True for an object of the same runtime type whose DestinationParameterName, Name and
        /// Source all match; otherwise the result falls back to Equals. Null or a different runtime
        /// type gives false.
        /// </summary>
        public override bool SimpleEquals(object obj)
        {
            bool eq = false;
            if (obj != null && GetType() == obj.GetType())
            {
                RReportMapping o = obj as RReportMapping;
                if (DestinationParameterName == o.DestinationParameterName && Name == o.Name && Source == o.Source)
                {
                    eq = true;
                }
                else
                    eq = Equals(obj);
            }
            return eq;
        }

        /// <summary>
        /// Passes the property names ID and TransitionID to the base comparison together with the
        /// other object.
        /// </summary>
        protected override ICompareResult   VirtCompare(IComparableObject obj)
        {
 	         return base.VirtCompare(obj, new List<string>(new string[]{"ID", "TransitionID"}));
        }
        /// <summary>
        /// Moves the mapping to another report and marks it editable and New, so the next VirtSave
        /// runs the save adapter for it.
        /// </summary>
        internal  void  ChangeReport(CydaLixReport  prReport)
        {
            this._report = prReport;
            this.ForEdit = true;
            SavedPropColl.SetDinProp(this);
            this.New = true;
        }
    }


    /// <summary>
    /// Содержит данные для правила переноса параметров перехода
    /// </summary>
    public class RReportTransitionMapping : RReportMapping
    {
        /// <summary>
        /// The transition this mapping belongs to; SourceType's setter reads its TransitionType, so
        /// it must not be null when SourceType is assigned.
        /// </summary>
        readonly RReportTransition _transition;

        /// <summary>
        /// Cached source kind, kept in step with the MapColumn and MapParam bits of Flags.
        /// </summary>
        ReportMappingSourceType _sourceType;
        

        RReportColumn _column;

        RReportParameter _param;

        [RSavedProperty("", "DestinationParameterName")]
        public override string DestinationParameterName
        {
            get
            {
                return base.DestinationParameterName;
            }
            // A name that needs N02 turns IsOperDocumentParam on; any other name leaves that bit
            // as it was.
            set
            {
                base.DestinationParameterName = value;
                if (ParameterExt.IsParameterNeedN02(value))
                {
                    IsOperDocumentParam = true;
                }
                this.RaisePropertyChanged(() => this.IsParameterNeedN02);
            }
        }

        public bool IsParameterNeedN02
        {
            get
            {
                return ParameterExt.IsParameterNeedN02(this.DestinationParameterName);
            }
        }

        public RReportTransition Transition { get { return _transition; } }

        [RSavedProperty("R03TRID")]
        internal decimal TransitionID
        {
            // Yields 0 when no transition is attached.
            get { return (Transition == null ? 0 : Transition.ID); }
        }

        public ReportMappingSourceType SourceType
        {
            get
            {
                return _sourceType;
            }

            // Keeps MapColumn and MapParam mutually exclusive, with None clearing both, and picks
            // MappingType from the transition kind: with a source, 6 for report-to-operation and 5
            // otherwise; without one, 7 and 11. It writes base.Flags and base.MappingType
            // directly, bypassing the overrides, so they do not re-derive _sourceType.
            set
            {
                _sourceType = value;
                if (_sourceType == ReportMappingSourceType.Column)
                {
                    base.Flags = (int)((RReportTransitionMappingFlags)base.Flags).SetFlag(RReportTransitionMappingFlags.MapColumn, true);
                    
                    base.Flags = (int)((RReportTransitionMappingFlags)base.Flags).SetFlag(RReportTransitionMappingFlags.MapParam, false);
                }
                else if (_sourceType == ReportMappingSourceType.Param)
                {
                    base.Flags = (int)((RReportTransitionMappingFlags)base.Flags).SetFlag(RReportTransitionMappingFlags.MapParam, true);
                    
                    base.Flags = (int)((RReportTransitionMappingFlags)base.Flags).SetFlag(RReportTransitionMappingFlags.MapColumn, false);
                }
                else
                {
                    base.Flags = (int)((RReportTransitionMappingFlags)base.Flags).SetFlag(RReportTransitionMappingFlags.MapParam, false);
                    
                    base.Flags = (int)((RReportTransitionMappingFlags)base.Flags).SetFlag(RReportTransitionMappingFlags.MapColumn, false);
                }
                #region //ID 0114799
                if (this.Transition.TransitionType == RTransitionType.Report2Operation)
                {
                    if (_sourceType != ReportMappingSourceType.None)
                        base.MappingType = 6;
                    else
                        base.MappingType = 7;
                }
                else
                {
                    if (_sourceType != ReportMappingSourceType.None)
                        base.MappingType = 5;
                    else
                        base.MappingType = 11;
                }
                #endregion
                NotifyPropertyChanged(() => SourceType);
            }
        }


        /// <summary>
        /// When SourceType is Column, looks Source up among the owning report's columns; a miss
        /// adds an error on Source and leaves the cache null, so the lookup repeats on the next
        /// read. Param does the same against the report's parameters.
        /// </summary>
        public RReportColumn Column
        {
            get
            {
                if (_column == null && SourceType == ReportMappingSourceType.Column)
                {
                    _column = Report.Columns.FindByName(Source, false);
                    if (_column == null)
                        AddError("Source", "", false, "Ошибка описания перехода - не найдена колонка с именем " + Source);
                }
                return _column;
            }
        }

        public RReportParameter Param
        {
            get
            {
                if (_param == null && SourceType == ReportMappingSourceType.Param)
                {
                    _param = Report.Parameters.FindByName(Source, false);
                    if (_param == null)
                        AddError("Source", "", false, "Ошибка описания перехода - не найден параметр с именем " + Source);
                }
                return _param;
            }
        }

        [RSavedProperty("", "Flags")]
        public override int Flags
        {
            get
            {
                return base.Flags;
            }
            // MapParam wins when both bits are set; with neither bit set, _sourceType keeps its
            // previous value.
            set
            {
                base.Flags = value;
                if (((RReportTransitionMappingFlags)base.Flags).BitGet(RReportTransitionMappingFlags.MapParam))
                    _sourceType = ReportMappingSourceType.Param;
                else if(((RReportTransitionMappingFlags)base.Flags).BitGet(RReportTransitionMappingFlags.MapColumn))
                    _sourceType = ReportMappingSourceType.Column;
            }
        }

        [RSavedProperty("", "RefColumn")]
        public bool RefColumn
        {
            // RefColumn and IsOperDocumentParam are separate bits of the same Flags word, written
            // through base.Flags so the source kind is not re-derived.
            get
            {
                return ((RReportTransitionMappingFlags)base.Flags).BitGet(RReportTransitionMappingFlags.RefColumn); ;
            }
            set
            {
                base.Flags = (int)((RReportTransitionMappingFlags)base.Flags).SetFlag(RReportTransitionMappingFlags.RefColumn, value);
                NotifyPropertyChanged(() => RefColumn);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Детализация нужна для выполнения операции
        /// </summary>
        [RSavedProperty("", "IsOperDocumentParam")]
        public bool IsOperDocumentParam
        {
            get
            {
                return ((RReportTransitionMappingFlags)base.Flags).BitGet(RReportTransitionMappingFlags.OperDocumentParam);
            }
            set
            {
                base.Flags = (int)((RReportTransitionMappingFlags)base.Flags).SetFlag(RReportTransitionMappingFlags.OperDocumentParam, value);
                base.NotifyPropertyChanged(() => IsOperDocumentParam);
                base.NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("", "MappingType")]
        internal override int MappingType
        {
            get
            {
                return base.MappingType;
            }
            // For 5 or 6, an unset SourceType is inferred from the bits, defaulting to Column when
            // neither is set. Any other value goes through SourceType = None, whose setter
            // rewrites base.MappingType and clears both source bits: a value of 3 ends as 7 on a
            // report-to-operation transition and as 11 otherwise.
            set
            {
                base.MappingType = value;
                if (base.MappingType == 5 || base.MappingType == 6)
                {
                    if (SourceType == ReportMappingSourceType.None)
                    {
                        if (((RReportTransitionMappingFlags)base.Flags).BitGet(RReportTransitionMappingFlags.MapColumn))
                            _sourceType = ReportMappingSourceType.Column;
                        else if (((RReportTransitionMappingFlags)base.Flags).BitGet(RReportTransitionMappingFlags.MapParam))
                            _sourceType = ReportMappingSourceType.Param;
                        else
                            _sourceType = ReportMappingSourceType.Column;
                    }
                }
                else
                    SourceType = ReportMappingSourceType.None;
            }
        }

        [RSavedProperty("", "Source")]
        public override string Source
        {
            get
            {
                return base.Source;
            }
            // Changing Source drops the resolved column and parameter so the next read looks them
            // up under the new name.
            set
            {
                base.Source = value;
                _column = null;
                _param = null;
                NotifyPropertyChanged(() => Param);
                NotifyPropertyChanged(() => Column);
            }
        }

        public RReportTransitionMapping(CydaLixReport report, RReportTransition transition)
            : base(report)
        {
            this._transition = transition;
        }

        /// <summary>
        /// Writes only when New or Changed, then copies back the ID the adapter holds after
        /// executing.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            if (New || Changed)
            {
                SaveReportPatameterRelatationAdaprter save = new SaveReportPatameterRelatationAdaprter(this);
                save.Execute(pConnection);
                this.ID = save.ID;
            }
        }

        /// <summary>
        /// Deletion always runs the adapter, flagged as Deleted, whatever the New or Changed state.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            SaveReportPatameterRelatationAdaprter save = new SaveReportPatameterRelatationAdaprter(this);
            save.Deleted = true;
            save.Execute(provider);
        }

        /// <summary>
        /// Delegates to RReportMapping's override, so the same ID and TransitionID names reach the
        /// base comparison.
        /// </summary>
        protected override ICompareResult VirtCompare(IComparableObject obj)
        {
            return base.VirtCompare(obj);
        }
    }

}
