/*
 * Wraps a call of the AGREE.GET_GARANTEE_CREDIT procedure: the constructor fills the agreement id
 * and date parameters, and the numeric answer is placed in Result.
 */
using System;

using QUARATOR.Business.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Common;
using QUARATOR.ExecService;

namespace QUARATOR.Agree.Services
    {
    /// <summary>
    /// Сервис получения остатка по обязательствам по вознаграждению
    /// </summary>
    [RServiceName("AGREE.GET_GARANTEE_CREDIT", AutoAddErrorParam = false)]
    public class RGetGaranteeCreditSum : RExecServiceAdapter
        {
        [RServiceProperty("P_AGID")]
        public decimal AgreeId
            {
            get { return _agreeId; }
            set { _agreeId = value; }
            }
        private decimal _agreeId;

        [RServiceProperty("ODDT")]
        public System.DateTime Date
            {
            get { return _date; }
            set { _date = value; }
            }
        private System.DateTime _date;

        /// <summary>
        /// Marked with the ReturnValue direction, so it is not sent as input. It receives the
        /// numeric result of the call and stays 0 until then.
        /// </summary>
        [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.ntNumeric)]
        public decimal Result { get; set; }

        /// <param name="agreeId"> id договора </param>
        /// <param name="date"> дата </param>
        public RGetGaranteeCreditSum(decimal agreeId, System.DateTime date)
            {
            AgreeId = agreeId;
            Date = date;
            }
        }
    }
