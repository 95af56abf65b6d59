using System.Data;

using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels {
    /// <summary>
    /// Адаптер для создания сервиса SAFE_CELL.CheckSafeCellDelete
    /// </summary>
    [RServiceNameAttribute("SAFE_CELL.CheckSafeCellDelete", AutoAddErrorParam = false)]
    internal class RCheckSafeCellDeleteService : RExecServiceAdapter
    {

       /// <summary>
       /// Key of the box to check before deletion. The check service returns its verdict only
       /// through the two InputOutput error strings below, because the attribute turns off
       /// automatic adding of the error parameter.
       /// </summary>
       [RServicePropertyAttribute("p_OBID")]
       public decimal ID { get; set; }
       /// <summary>
       /// Список ошибок
       /// </summary>
        [RServicePropertyAttribute("P_ERROR", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string Errors { get; set; }
        /// <summary>
        /// Список параметров для ошибок
        /// </summary>
        [RServicePropertyAttribute("P_ERRORPARAM", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string ErrorParameters { get; set; }

     
    }


     /// <summary>
    /// Адаптер для запроса SAFE_CELL2.CheckUniqueC30NAME_C30SFID (проверка уникальности номера ячейки в рамках сейфа)
    /// </summary>
    [RReadCollection("SAFE_CELL2.CheckUniqueC30NAME_C30SFID", Method = RReadMethod.Procedure)]
    public class RCheckUniqueC30NAME_C30SFIDAdapter : RCollectionServiceAdapter
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public RCheckUniqueC30NAME_C30SFIDAdapter(decimal ID, string Name, decimal SFID)
        {
            // All three values are sent to the uniqueness query as they are. ID is included so
            // that the box being edited is not counted against its own number.
            this.ID = ID;
            this.Name = Name;
            // SFID is a plain decimal here, so the caller has to cast a nullable safe ID and must
            // not call this when no safe is chosen.
            this.SFID = SFID;
        }

        /// <summary>
        /// Наименование ячейки
        /// </summary>
        [RServiceProperty("p_sNAME")]
        public string Name { get; set; }

        /// <summary>
        /// ID ячейки 
        /// </summary>
        [RServiceProperty("p_nOBID")]
         public decimal ID { get; set; }

        /// <summary>
        /// ID сейфа
        /// </summary>
        [RServiceProperty("p_nSFID")]
         public decimal SFID { get; set; }

    }
    }
