using QUARATOR.Common;
using System;
using System.Data;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    using QUARATOR.Agree.Agree;

    /// <summary>
    /// Reads the same procedure as the percent collection but fills StreamRepaymentDebt rows, so
    /// OVDR and OVNP are also mapped.
    /// </summary>
    [RReadCollection("CREDIT.GET_SHDREPAYMENTS", AutoAddErrorParam = false, ThisOnly = true)]
    public class StrmRepaymentDebtColl : RBaseObjectCollection<StreamRepaymentDebt>
    {
        /// <summary>
        /// Выборка операций долга по КД
        /// </summary>
        /// <param name="agid">ID кредитного договора</param>
        /// <param name="oddt">Дата опер-го дня</param>
        public StrmRepaymentDebtColl(decimal agid, DateTime oddt)
        {
            this.agid = agid;
            this.oddt = oddt;
            this.mode = 0;
            this.tpgr = 0;
        }

        /// <summary>
        /// Выборка операций долга по КД
        /// </summary>
        /// <param name="agid">ID кредитного договора</param>
        /// <param name="oddt">Дата опер-го дня</param>
        /// <param name="mode">Вид выборки: 0 - все,1 - действующие,2 - погашенные</param>
        /// <param name="tpgr">Группа типового графика: 0-все,1-графики долга,2-комиссии,3-проценты</param>
        public StrmRepaymentDebtColl(decimal agid, DateTime oddt,int mode, int tpgr)
        {
            this.agid = agid;
            this.oddt = oddt;
            this.mode = mode;
            this.tpgr = tpgr;
        }

        /// <summary>
        /// ID кредитного договора
        /// </summary>
        [RServiceProperty("P_AGID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal agid { get; set; }

        /// <summary>
        /// Вид выборки: 0 - все,1 - действующие,2 - погашенные
        /// </summary>
        [RServiceProperty("P_MODE", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
        public int mode { get; set; }

        /// <summary>
        /// Дата опер-го дня
        /// </summary>
        [RServiceProperty("P_ODDT", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Date)]
        public DateTime oddt { get; set; }

        /// <summary>
        /// Группа типового графика: 0-все,1-графики долга,2-комиссии,3-проценты
        /// </summary>
        [RServiceProperty("P_TPGR", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
        public int tpgr { get; set; }
    }
}
