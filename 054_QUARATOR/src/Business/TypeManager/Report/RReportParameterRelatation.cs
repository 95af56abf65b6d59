/*
 * Represents one relation of a report parameter. It is loaded from an R03 row and written or
 * removed through SaveReportPatameterRelatationAdaprter. Property setters raise change
 * notifications. VirtLoad fills the properties from the row and marks the object as stored.
 * VirtSave and VirtDelete skip the database for objects that were never stored.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Отношение параметра отчета: метка параметра в запросе или зависимость от другого
    /// параметра. Сохраняется процедурой REPORT_MANAGER.Save_Parameter_Relatation.
    /// </summary>
    public class RReportParameterRelatation : RReportChildObject
    {
        /// <summary>
        /// The base class receives the parameter's report, or null when no parameter is given, so
        /// Report and Parent follow the owning parameter.
        /// </summary>
        public RReportParameterRelatation(RReportParameter reportParameter, bool isNew)
            : base(reportParameter == null ? null : reportParameter.Report)
        {
            ReportParameter = reportParameter;
            New = isNew;
        }

        /// <summary>
        /// Параметр, которому принадлежит отношение
        /// </summary>
        public RReportParameter ReportParameter { get; private set; }

        /// <summary>
        /// Первый участник отношения: отчет параметра
        /// </summary>
        public virtual RObject Parent
        {
            get { return Report; }
        }

        private RParameterRelatationType _relatationType = RParameterRelatationType.ParameterRelatation;
        [RSavedProperty("", "RelatationType")]
        public RParameterRelatationType RelatationType
        {
            get { return _relatationType; }
            set
            {
                _relatationType = value;
                NotifyPropertyChanged("RelatationType");
            }
        }

        private RReportParameterRelatationFlags _flags;
        [RSavedProperty("", "Flags")]
        public RReportParameterRelatationFlags Flags
        {
            get { return _flags; }
            set
            {
                _flags = value;
                NotifyPropertyChanged("Flags");
            }
        }

        private string _condition = string.Empty;
        /// <summary>
        /// Условие отношения (для зависимостей - знак сравнения)
        /// </summary>
        [RSavedProperty("", "Condition")]
        public string Condition
        {
            get { return _condition; }
            set
            {
                // A null value is stored as an empty string, so Condition is never null; FieldName
                // below follows the same rule.
                _condition = value ?? string.Empty;
                NotifyPropertyChanged("Condition");
            }
        }

        private string _fieldName = string.Empty;
        /// <summary>
        /// Поле, с которым сравнивается значение параметра
        /// </summary>
        [RSavedProperty("", "FieldName")]
        public string FieldName
        {
            get { return _fieldName; }
            set
            {
                _fieldName = value ?? string.Empty;
                NotifyPropertyChanged("FieldName");
            }
        }

        /// <summary>
        /// Reads the relation from its R03 row.
        /// </summary>
        protected override void VirtLoad(IDataRecord row)
        {
            ID = Convert.ToDecimal(row["R03RLID"]);
            Name = Convert.ToString(row["R03TOKN"]);
            RelatationType = (RParameterRelatationType)Convert.ToInt32(row["R03TYPE"]);
            object flags = row["R03FLAG"];
            // A NULL R03FLAG gives no flags; any other value is read as an unsigned number and
            // cast to the flags enum.
            Flags = flags == DBNull.Value ? 0 : (RReportParameterRelatationFlags)Convert.ToUInt32(flags);
            Condition = Convert.ToString(row["R03COND"]);
            FieldName = Convert.ToString(row["R03CFLD"]);
            // A loaded row is already stored, so a later save updates it instead of inserting it;
            // SetDinProp is called only for objects opened for editing.
            New = false;
            if (ForEdit)
                SavedPropColl.SetDinProp(this);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // An object that was created and then deleted before any save never reached the
            // database, so there is nothing to write.
            if (Deleted && New)
                return;
            SaveReportPatameterRelatationAdaprter adapter = new SaveReportPatameterRelatationAdaprter(this);
            adapter.Execute(provider);
            // For a new object the adapter returns the generated key, and that key becomes the ID
            // used by later saves and deletes.
            if (New)
                ID = adapter.ID;
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // A new object has no stored row, so there is nothing to remove.
            if (New)
                return;
            SaveReportPatameterRelatationAdaprter adapter = new SaveReportPatameterRelatationAdaprter(this);
            // The same adapter as for saving is used, but marked Deleted for this case.
            adapter.Deleted = true;
            adapter.Execute(provider);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
