/*
 * Builds a call to the parameterless procedure REESTR113.GetRECDTEF. Its single output, a date, is
 * exposed as RECDTEF.
 */
using System;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Financial.Internal.Service
{
    /// <summary>
    /// Определение даты до которой действует курс
    /// </summary>
    [RServiceName("REESTR113.GetRECDTEF", AutoAddErrorParam = true)]
    internal class RGetRECDTEF : RExecServiceAdapter
    {
        #region Public properties
        /// <summary>
        /// The property is non-nullable, so it holds DateTime.MinValue until a value is written.
        /// </summary>
        [RServiceProperty("RECDTEF", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.OtDateTime)]
        public DateTime RECDTEF { get; set; }
        #endregion 
    }
}
