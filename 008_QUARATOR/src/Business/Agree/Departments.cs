/*
 * Department collection filled by Load in its constructor; GetDepartments keeps one instance in a
 * static field, so only the first call loads and later calls return that same object.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RReadCollection("SAFE_CELL2.GetDepartments", ColID = "T28OWID")]
    public class Departments : RObjectCollection<RShortDepartment>
    {
        private static Departments _Departments;


        /// <summary>
        /// Конструктор 
        /// </summary>
        public Departments()
        {
            Load();
        }
        /// <summary>
        /// Получить коллекцию
        /// </summary>
        public static Departments GetDepartments()
        {
            if (_Departments == null)
            {
                _Departments = new Departments();
            }
            return _Departments;
        }
    }
}
