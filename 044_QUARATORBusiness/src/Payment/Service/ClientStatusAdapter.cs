/*
 * Parameter set for the SOURCEDOC.CLIENT_STATUS service: two optional ids sent as PSEID and PAGID,
 * an integer sent as POPERTYP, and a string return value of up to 200 characters in RetValue.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Проверка необходимости ввода признака СПР
    /// </summary>
    [RServiceName("SOURCEDOC.CLIENT_STATUS", AutoAddErrorParam = false)]
    public class ClientStatusAdapter : RExecServiceAdapter
    {
        [RServiceProperty("PSEID")]
        public decimal? PSEID { get; set; }
        [RServiceProperty("PAGID")]
        public decimal? PAGID { get; set; }
        /// <summary>
        /// The property name POPTP differs from its parameter name POPERTYP.
        /// </summary>
        [RServiceProperty("POPERTYP")]
        public int POPTP { get; set; }
        
        private string _RetValue;
        [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.String, Size = 200)]
        public string RetValue { get { return _RetValue; } set { _RetValue = value; } }
    }
}
