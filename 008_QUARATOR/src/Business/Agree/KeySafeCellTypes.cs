using QUARATOR.Common;


namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// It loads on construction and keys rows by T81CNMK.
    /// </summary>
    [RReadCollection("SAFE_CELL2.GetKeySafeCellTypes", ColID = "T81CNMK")]
    public class KeySafeCellTypes : RObjectCollection<RKeySafeCellType>
    {        
        /// <summary>Конструктор по умолчанию. Подгружает коллекцию из БД.
        /// </summary>
        public KeySafeCellTypes()
        {
            Load();
        }
    }
}
