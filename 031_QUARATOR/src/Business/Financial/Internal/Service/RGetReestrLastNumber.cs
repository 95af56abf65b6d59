/*
 * Builds a call to REESTR113.GetMAX_NNUM. The operation date, employee and office go in as PODDT,
 * PEMID and POFID, and the NNUM output is read from LastNumber.
 */
using System;

using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
    /// <summary>
    /// Сервис получения последнего Номер реестра
    /// </summary>
    [RServiceName("REESTR113.GetMAX_NNUM", AutoAddErrorParam = false)]
    internal class RGetReestrLastNumber : RExecServiceAdapter
    {
        /// <summary>
        /// There is no parameterless constructor, so all three inputs must be supplied together.
        /// The properties are public, so they can still be changed before the call runs. LastNumber
        /// is non-nullable and reads 0 until the output is written.
        /// </summary>
        public RGetReestrLastNumber(DateTime operationDate, decimal employeeID, decimal officeID)
        {
            OperationDate = operationDate;
            EmployeeID = employeeID;
            OfficeID = officeID;

        }
        #region Public properties
        /// <summary>
        /// Дата операционного дня реестра
        /// </summary>
        [RServiceProperty("PODDT", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.OtDateTime)]
        public DateTime OperationDate { get; set; }

        /// <summary>
        /// Идентификатор сотрудника реестра
        /// </summary>
        [RServiceProperty("PEMID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.OtInt32)]
        public decimal EmployeeID { get; set; }

        /// <summary>
        /// Идентификатор подразделения
        /// </summary>
        [RServiceProperty("POFID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.OtInt32)]
        public decimal OfficeID { get; set; }

        /// <summary>
        /// Номер последнего реестра дня
        /// </summary>
        [RServiceProperty("NNUM", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.OtInt32)]
        public decimal LastNumber { get; set; }
        #endregion 
    }
}
