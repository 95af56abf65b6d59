using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// It loads from the database on every construction and keys rows by T28OWID.
    /// </summary>
    [RReadCollection("SAFE_CELL2.GetTreasureDepartments", ColID = "T28OWID")]
    public class TreasureDepartments : RObjectCollection<RTreasureDepartment>
    {        
        /// <summary>Конструктор по умолчанию. Подгружает коллекцию из БД.
        /// </summary>
        public TreasureDepartments()
        {
            Load();
        }
    }
}
