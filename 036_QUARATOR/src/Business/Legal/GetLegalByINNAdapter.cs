/*
 * Declares a read service, bound by its attribute to a procedure name, whose single input is an
 * INN tagged as p_INN. Because the INN is held as a decimal, a textual INN must be converted to a
 * number first, and any leading zeros are lost.
 */
using System;
using System.Data;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Common.ExecService;
using QUARATOR.Common.LoadService;
using QUARATOR.Core;

namespace QUARATOR.Business.Legal
{
    /// <summary>
    /// Декларация сервиса
    /// </summary>
    [RServiceName("LEGAL.GetLegalByINN", AutoAddErrorParam = false)]
    public class GetLegalByINNAdapter : RReadServiceAdapter
    {
        #region Конструктор
        /// <summary>
        /// The constructor sets the input, but the property stays publicly settable afterwards.
        /// </summary>
        public GetLegalByINNAdapter(decimal inn) {
            Inn = inn;
        }
        #endregion Конструктор
        #region IExtService
        /// <summary>
        /// ИНН организации
        /// </summary>
        [RServiceProperty("p_INN", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal Inn { get; set; }

        #endregion IExtService
    }
}
