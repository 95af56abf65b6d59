using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Зависимость параметра отчета от другого параметра (ParentParameter): через метку в
    /// запросе (Name) или, без SQL, сравнением поля FieldName по условию Condition.
    /// </summary>
    public class RDependedParameterLabel : RReportParameterRelatation
    {
        /// <summary>
        /// Новая зависимость параметра; так ее строит коллекция зависимостей, загружаемая вместе с параметром
        /// </summary>
        public RDependedParameterLabel(RReportParameter reportParameter)
            : this(reportParameter, true)
        {
        }

        public RDependedParameterLabel(RReportParameter reportParameter, bool isNew)
            : base(reportParameter, isNew)
        {
        }

        public RDependedParameterLabel(RReportParameter reportParameter, RReportParameter parentParameter,
            string token, string condition, string conditionField, RParameterRelatationType relatationType)
            : base(reportParameter, true)
        {
            _parentParameter = parentParameter;
            Name = token;
            Condition = condition;
            FieldName = conditionField;
            RelatationType = relatationType;
            SqlDependence = string.IsNullOrEmpty(conditionField);
            ResetAvaiableParameters();
        }

        private RReportParameter _parentParameter;
        /// <summary>
        /// Параметр, от значения которого зависит параметр
        /// </summary>
        public RReportParameter ParentParameter
        {
            get { return _parentParameter; }
            set
            {
                _parentParameter = value;
                NotifyPropertyChanged("ParentParameter");
                NotifyPropertyChanged("ParentParameterName");
                NotifyPropertyChanged("IsSelf");
            }
        }

        public string ParentParameterName
        {
            get { return _parentParameter == null ? string.Empty : _parentParameter.Name; }
        }

        /// <summary>
        /// Для зависимости первый участник - параметр, от которого зависят
        /// </summary>
        public override RObject Parent
        {
            get { return _parentParameter; }
        }

        /// <summary>
        /// Параметр зависит от собственного значения
        /// </summary>
        public bool IsSelf
        {
            get { return _parentParameter != null && ReferenceEquals(_parentParameter, ReportParameter); }
        }

        /// <summary>
        /// Зависимость задана в тексте запроса; иначе значения фильтруются по FieldName.
        /// </summary>
        public bool SqlDependence
        {
            get { return (Flags & RReportParameterRelatationFlags.NotSqlDependence) == 0; }
            set
            {
                if (value)
                    Flags &= ~RReportParameterRelatationFlags.NotSqlDependence;
                else
                    Flags |= RReportParameterRelatationFlags.NotSqlDependence;
                NotifyPropertyChanged("SqlDependence");
            }
        }

        private List<RReportParameter> _avaiableParameters = new List<RReportParameter>();
        /// <summary>
        /// Параметры отчета, от которых может зависеть параметр: неудаленные, кроме самого
        /// параметра, если у него нет поздней загрузки допустимых значений.
        /// </summary>
        public List<RReportParameter> AvaiableParameters
        {
            get { return _avaiableParameters; }
        }

        public void ResetAvaiableParameters()
        {
            List<RReportParameter> list = new List<RReportParameter>();
            if (ReportParameter != null && ReportParameter.Report != null)
            {
                foreach (RReportParameter parameter in ReportParameter.Report.Parameters)
                {
                    if (parameter.Deleted)
                        continue;
                    if (ReferenceEquals(parameter, ReportParameter) && !ReportParameter.LateLoadPossibleValues)
                        continue;
                    list.Add(parameter);
                }
            }
            _avaiableParameters = list;
            NotifyPropertyChanged("AvaiableParameters");
        }

        /// <summary>
        /// Снимает связь с параметром, от которого зависел параметр.
        /// </summary>
        public void ClerMetadata()
        {
            ParentParameter = null;
        }
    }
}
