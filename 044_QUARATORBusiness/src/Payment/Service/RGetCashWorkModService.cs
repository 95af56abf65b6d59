/*
 * Parameter set for CASH.GetCashWorkModCRS that sends a department's ID as p_nOWID. The cash work
 * mode comes back through the decimal output parameter p_nCashWorkMod, which is bound to
 * CashWorkMode.
 */
#region Using Directives

using System;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;

#endregion

namespace QUARATOR.Business.Payment.Service
{
    [RServiceName("CASH.GetCashWorkModCRS", AutoAddErrorParam = false)]
    class RGetCashWorkModService: RExecServiceAdapter
    {
        #region fields

        private IDepartment objDepartment;
        /// <summary>
        /// Backing value for CashWorkMode, 0 until set.
        /// </summary>
        private decimal nCashWorkMode;

        #endregion

        #region constructors

        /// <summary>
        /// Создает экземпляр класса 
        /// </summary>
        /// <param name="p_objDepartment">экземпляр класса бизнес-сущности "Подразделение"</param>
        public RGetCashWorkModService(IDepartment p_objDepartment)
        {
            // The department is kept only for OWID, so a null department fails only when OWID is
            // read.
            this.objDepartment = p_objDepartment;
        }

        #endregion

        #region method properties

        /// <summary>
        /// Идентификатор подразделения
        /// </summary>
        [RServiceProperty("p_nOWID")]
        private decimal OWID
        {
            get { return objDepartment.ID; }
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        [RServiceProperty("p_nCashWorkMod", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal CashWorkMode
        {
            // Has a setter because it is bound to the output parameter, and it reads 0 before any
            // value is set.
            get { return this.nCashWorkMode; }
            set { this.nCashWorkMode = value; }
        }

        #endregion
    }
}
