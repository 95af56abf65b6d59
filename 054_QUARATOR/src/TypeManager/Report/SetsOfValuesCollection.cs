using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Наборы допустимых значений для выбора в редакторе
    /// </summary>
    public class SetsOfValuesCollection : RBaseViewObjCollection<SetOfValues>
    {
        /// <summary>
        /// Заполняет коллекцию всеми наборами значений
        /// </summary>
        public new void Load()
        {
            Clear();
            foreach (SetOfValues set in ReportColumnPossibleValuesList.Values)
                Add(set);
        }
    }
}
