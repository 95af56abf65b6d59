using System.Collections.ObjectModel;
using QUARATOR.Business.Money;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Money.Applications.ViewModels
{
    /// <summary>
    /// Валидные Департаменты, привязанные к интерфейсу.
    /// </summary>
    public class RVisualValidDepartmentsCollection : ObservableCollection<RVisualValidDepartment>
    {
        /// <summary>
        /// Инициализирует экземпля.
        /// </summary>
        /// <param name="currentExchangeRate">Текущий курс</param>
        /// <param name="allColl">Коллекция всех департаментов</param>
        /// <param name="coll">Список департаментов, учавствующих в текущем курсе</param>
        public RVisualValidDepartmentsCollection(RExchangeRate currentExchangeRate, RDepartmentCollection allColl, RExchangeRateDepartmentsCollection coll)
        {
            // One entry is built for every department, checked or not, so the list shows all
            // departments with their current state.
            foreach(var entry in allColl)
            {
                // Ищем в списке по Id
                bool IsChecked = false;
                RExchangeRateForDepartment exchForDep = null;

                // Linear search per department, so the cost is departments times linked rows; the
                // first match wins if a department appears twice.
                foreach (RExchangeRateForDepartment item in coll)
                {
                    if(item.IdDepartment == entry.ID)
                    {
                        IsChecked = true;
                        exchForDep = item;
                        break;
                    } 
                }

                // Departments with no match get a null rate row and start unchecked.
                Add(new RVisualValidDepartment(currentExchangeRate, entry, IsChecked, exchForDep));
            }
        }
    }
}
