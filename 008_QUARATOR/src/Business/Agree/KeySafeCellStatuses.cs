using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// It loads on construction and keys rows by P04SCDE.
    /// </summary>
    [RReadCollection("SAFE_CELL2.GetKeySafeCellStatuses", ColID = "P04SCDE")]
    public class KeySafeCellStatuses : RObjectCollection<RKeySafeCellStatus>
    {        
        /// <summary>Конструктор по умолчанию. Подгружает коллекцию из БД.
        /// </summary>
        public KeySafeCellStatuses()
        {
            Load();
        }
    }
}
