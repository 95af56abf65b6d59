/*
 * Wraps the TREASUREREG.TREASURE service call. The constructor sets three integer inputs: the
 * document code POPID, the ROLL value and the treasure type TREASURETYP. Because AutoAddErrorParam
 * is true, the base adapter is asked to add the error parameter.
 */
using QUARATOR.Common;


namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Отражение ценности - выполняется сервис отражения ценности на регистре ценности
    /// </summary>
    [RServiceName("TREASUREREG.TREASURE", AutoAddErrorParam = true)]
    public class RReflectionTreasureOnRegister : RExecServiceAdapter
    {
        /// <summary>
        /// Arguments map by position to POPID, ROLL and TREASURETYP. Roll is the value the property
        /// note describes as a hidden addition to the series.
        /// </summary>
        public RReflectionTreasureOnRegister(decimal operationID, decimal roll, decimal treasureType)
        {
            OperationID = operationID;
            Roll = roll;
            TreasureType = treasureType;
        }

        /// <summary>
        /// Код документа
        /// </summary>
        [RServiceProperty("POPID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.orInteger)]
        public decimal OperationID
        {
            get;
            set;
        }

        /// <summary>
        /// Скрытный параметр - добавка к серии
        /// </summary>
        [RServiceProperty("ROLL", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.orInteger)]
        public decimal Roll
        {
            get;
            set;
        }

        /// <summary>
        /// Ценность  
        /// </summary>
        [RServiceProperty("TREASURETYP", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.orInteger)]
        public decimal TreasureType
        {
            get;
            set;
        }
    }
}
