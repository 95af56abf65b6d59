/*
 * Collection of safe cell states filled by Load in the constructor, with a static accessor that
 * shares one loaded instance.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RReadCollection("SAFE_CELL2.GetSafeCellStates", ColID = "P04SCDE")]
    public class SafeCellStates : RObjectCollection<RSafeCellState>
    {
        private static SafeCellStates _SafeCellStates;

        
        /// <summary>
        /// Конструктор 
        /// </summary>
        public SafeCellStates()
        {
            Load();
        }
        /// <summary>
        /// Получить коллекцию
        /// </summary>
        public static SafeCellStates GetSafeCellStates()
        {
            // The first call constructs and loads; later calls return the cached instance, while
            // new SafeCellStates() loads again.
            if (_SafeCellStates == null)
            {
                _SafeCellStates = new SafeCellStates();
            }
            return _SafeCellStates;
        }
    }
}
