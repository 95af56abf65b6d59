/*
 * Builds a call to the parameterless procedure REESTR113.GetRECRTDT. Its single output, a date, is
 * exposed as RECRTDT.
 */
using System;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Financial.Internal.Service
{
    /// <summary>
    /// Определение даты курса на которую действуют котировки
    /// </summary>
    [RServiceName("REESTR113.GetRECRTDT", AutoAddErrorParam = true)]
    internal class RGetRECRTDT : RExecServiceAdapter
    {
        #region Public properties
        /// <summary>
        /// The property is non-nullable, so it holds DateTime.MinValue until a value is written.
        /// </summary>
        [RServiceProperty("RECRTDT", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.OtDateTime)]
        public DateTime RECRTDT { get; set; }
        #endregion 
    }
}
