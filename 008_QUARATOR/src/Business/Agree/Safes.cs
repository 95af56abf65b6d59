/*
 * Collection of safes loaded in its constructor; GetSafes hands out one shared instance.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RReadCollection("SAFE_CELL2.GetSafes", ColID = "T81CNMK")]
    public class Safes : RObjectCollection<RSafe>
    {
        private static Safes _Safes;

       
        /// <summary>
        /// Конструктор 
        /// </summary>
        public Safes()
        {
            Load();
        }
        /// <summary>
        /// Получить коллекцию
        /// </summary>
        public static Safes GetSafes()
        {
            // Only the first call loads; later calls reuse the cached collection without
            // reloading.
            if (_Safes == null)
            {
                _Safes = new Safes();
            }
            return _Safes;
        }
    }
}
