using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// Переменные, доступные условиям: по переменной на каждую колонку отчета, значения
    /// которого проверяются, и добавленные к ним переменные документа.
    /// </summary>
    public class RVariableDescriptionCollection : ObservableCollection<IVariableDescription>
    {
        public RVariableDescriptionCollection()
        {
        }

        /// <summary>
        /// Переменные из неудаленных колонок отчета
        /// </summary>
        public RVariableDescriptionCollection(CydaLixReport report)
        {
            foreach (RReportColumn column in report.Columns)
            {
                if (!column.Deleted)
                    Add(new RVariableDescription(column));
            }
        }

        public void AddRange(IEnumerable<IVariableDescription> variables)
        {
            foreach (IVariableDescription variable in variables)
                Add(variable);
        }
    }
}
