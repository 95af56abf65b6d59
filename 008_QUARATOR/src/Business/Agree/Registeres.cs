using QUARATOR.Common;


namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Each instance queries the database once in its constructor. Rows are keyed by mbid.
    /// </summary>
    [RReadCollection("SAFE_CELL2.GetRegisteres", ColID = "mbid")]
    public class Registeres : RObjectCollection<RRegister>
    {        
        /// <summary>Конструктор по умолчанию. Подгружает коллекцию из БД.
        /// </summary>
        public Registeres()
        {
            Load();
        }
    }
}
