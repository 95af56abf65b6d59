/*
 * Describes a call to the service named mux_online.GetRealBalance through attributes alone, tying
 * each property to a parameter with a p_ prefix. CardID and LimitCurrency carry no Direction,
 * while Available, OwnFunds, Credit, UsedCredit and Hold are all marked Output with a Float
 * database type. A caller therefore fills the first two and reads the five results afterwards.
 */
using QUARATOR.Common;
using System.Data;
using System.Windows;
using QUARATOR;

namespace QUARATOR.Card.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The OPID value comes from the context, not from a property, and is passed as p_nOPID.
    /// </summary>
    [RServiceName("mux_online.GetRealBalance")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID")]
    internal class RealCardLimitsAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор класса RealCardLimitsAdapter
        /// </summary>
        public RealCardLimitsAdapter()
        {
        }

        /// <summary>
        /// Идентификатор карточки
        /// </summary>
        [RServiceProperty("p_nCardID")]
        public decimal CardID
        {
            get;
            set;
        }

        /// <summary>
        /// Валюта лимитов
        /// </summary>
        [RServiceProperty("p_nCurrency")]
        public decimal? LimitCurrency
        {
            // This is nullable, so the currency can be left unset, unlike CardID, which is a plain
            // decimal and always has a value.
            get;
            set;
        }


        /// <summary>
        /// Доступно
        /// </summary>
        [RServiceProperty("p_nAvailable", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Float)]
        public decimal? Available
        {
            // This is the first of the five output properties. All five share the same Direction
            // and Float type, so a new result field should follow the same attribute pattern.
            get;
            set;
        }

        /// <summary>
        /// Собственные средства
        /// </summary>
        [RServiceProperty("p_nOwnFunds", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Float)]
        public decimal? OwnFunds
        {
            get;
            set;
        }

        /// <summary>
        /// Овердрафт
        /// </summary>
        [RServiceProperty("p_nCredit", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Float)]
        public decimal? Credit
        {
            get;
            set;
        }

        /// <summary>
        /// Использовано овердрафта
        /// </summary>
        [RServiceProperty("p_nUsedCredit", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Float)]
        public decimal? UsedCredit
        {
            get;
            set;
        }

        /// <summary>
        /// На холде
        /// </summary>
        [RServiceProperty("p_nHold", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Float)]
        public decimal? Hold
        {
            get;
            set;
        }
    }
}
