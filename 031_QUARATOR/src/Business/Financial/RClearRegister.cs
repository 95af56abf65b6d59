/*
 * Describes one call to TREASUREREG.CLEARREGISTR: the constructor fills four input properties, and
 * each one is sent as the integer parameter named in its RServiceProperty attribute. Together the
 * four values pick out a single register entry by department, department status, treasure code and
 * treasure state. No error parameter is added automatically.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Очистка регистра - обнуление записи в регистре
    /// </summary>
    [RServiceName("TREASUREREG.CLEARREGISTR", AutoAddErrorParam = false)]
    public class RClearRegister : RExecServiceAdapter
    {
        /// <summary>
        /// All four values are required and map by position to PDBID, PDBST, PDRID and PDRST, so
        /// swapping two arguments silently targets a different entry.
        /// </summary>
        public RClearRegister(decimal memberId, decimal memberStatusCode, decimal treasureType, decimal treasureState)
        {
            MemberId = memberId;
            MemberStatusCode = memberStatusCode;
            TreasureType = treasureType;
            TreasureState = treasureState;
        }

        /// <summary>
        /// Код подразделения
        /// </summary>
        [RServiceProperty("PDBID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.orInteger)]
        public decimal MemberId
        {
            get;
            set;
        }

        /// <summary>
        /// Статус подразделения
        /// </summary>
        [RServiceProperty("PDBST", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.orInteger)]
        public decimal MemberStatusCode
        {
            get;
            set;
        }

        /// <summary>
        /// Код ценности
        /// </summary>
        [RServiceProperty("PDRID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.orInteger)]
        public decimal TreasureType
        {
            get;
            set;
        }

        /// <summary>
        /// Состояние ценности
        /// </summary>
        [RServiceProperty("PDRST", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.orInteger)]
        public decimal TreasureState
        {
            get;
            set;
        }

    }
}
