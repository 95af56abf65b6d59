using QUARATOR.Common;


namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// It loads on construction and keys rows by t80cnmk.
    /// </summary>
    [RReadCollection("SAFE_CELL2.GetRegisterTypes", ColID = "t80cnmk")]
    public class RegisterTypes : RObjectCollection<RRegisterType>
    {        
        /// <summary>Конструктор по умолчанию. Подгружает коллекцию из БД.
        /// </summary>
        public RegisterTypes()
        {
            Load();
        }
    }
}
